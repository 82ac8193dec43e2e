/*
 * Runs a per-user installer for the launcher. A modal form collects the install folder, the
 * desktop-shortcut choice and acceptance of the embedded terms, then Main passes those values to
 * InstallLauncher. InstallLauncher copies the embedded Payload.zip to a temporary file, extracts
 * it, removes a bundled updater executable, creates Start Menu and optional desktop shortcuts, and
 * registers a URL protocol under the current user. Main then reports success and starts the
 * launcher, or shows the exception message if any step throws. All user-facing strings come from
 * the form's TextFor, so the chosen language also applies to the closing message boxes.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;

namespace CalneRo;

internal static class Program
{
    /// <summary>
    /// Serves as the install folder name, the shortcut file name, the shortcut description and the
    /// form's title label.
    /// </summary>
    private const string AppName = "SelbeVo Launcher";
    private const string LauncherExeName = "SelbeVoLauncher.exe";
    /// <summary>
    /// Defaults to a folder under the user's local application data, so the default path needs no
    /// elevation.
    /// </summary>
    private static readonly string DefaultInstallDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        AppName);

    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();

        using var form = new InstallerForm();
        // The dialog returns OK only through the install button, whose DialogResult is OK. Closing
        // the window or pressing Cancel ends the program without touching the disk.
        if (form.ShowDialog() != DialogResult.OK)
        {
            return;
        }

        try
        {
            // Reads the folder and checkbox only after the dialog has closed. The form stays
            // undisposed until the end of Main, so its values and TextFor remain usable here and
            // in the catch block.
            InstallLauncher(form.InstallDirectory, form.CreateDesktopShortcut);
            MessageBox.Show(form.TextFor("CompleteMessage"), form.TextFor("CompleteTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);

            var exePath = Path.Combine(form.InstallDirectory, LauncherExeName);
            // Shell execution starts the extracted executable with the install folder as its
            // working directory.
            Process.Start(new ProcessStartInfo
            {
                FileName = exePath,
                WorkingDirectory = form.InstallDirectory,
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            // Any failure in the steps above, such as an empty path that makes CreateDirectory
            // throw, ends up here as a localized message followed by the exception text.
            MessageBox.Show(form.TextFor("InstallError") + "\n\n" + ex.Message, form.TextFor("ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static void InstallLauncher(string installDirectory, bool createDesktopShortcut)
    {
        Directory.CreateDirectory(installDirectory);

        // The "N" format gives 32 hex digits with no hyphens, so each run gets a distinct temp
        // name.
        var tempZip = Path.Combine(Path.GetTempPath(), $"selbevo-launcher-payload-{Guid.NewGuid():N}.zip");
        try
        {
            using (var payload = GetResource("Payload.zip"))
            using (var output = File.Create(tempZip))
            {
                payload.CopyTo(output);
            }

            // Overwriting lets a reinstall into an existing folder replace older files instead of
            // failing on the first file that already exists.
            ZipFile.ExtractToDirectory(tempZip, installDirectory, overwriteFiles: true);

            var externalUpdater = Path.Combine(installDirectory, "UnityBasicLauncher.exe");
            if (File.Exists(externalUpdater))
            {
                File.Delete(externalUpdater);
            }

            // A COM error while creating a shortcut propagates out of this method, so the URL
            // protocol is not registered. The finally block still removes the temp zip.
            CreateShortcut(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), AppName + ".lnk"),
                installDirectory);

            if (createDesktopShortcut)
            {
                CreateShortcut(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), AppName + ".lnk"),
                    installDirectory);
            }

            RegisterUrlProtocol(installDirectory);
        }
        finally
        {
            // Runs on success and on failure, so the extracted payload copy never stays in the
            // temp folder.
            if (File.Exists(tempZip))
            {
                File.Delete(tempZip);
            }
        }
    }

    /// <summary>
    /// Looks up the resource by its exact logical name and throws instead of returning null, so
    /// callers can use the stream directly.
    /// </summary>
    private static Stream GetResource(string logicalName)
    {
        var assembly = Assembly.GetExecutingAssembly();
        return assembly.GetManifestResourceStream(logicalName)
               ?? throw new InvalidOperationException($"Internal resource was not found: {logicalName}.");
    }

    /// <summary>
    /// Called from the form constructor. A missing terms resource therefore throws while the form
    /// is being built, before the dialog is ever shown.
    /// </summary>
    private static string ReadTerms()
    {
        using var stream = GetResource("TermsAndConditions.txt");
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Builds a .lnk file through the WScript.Shell COM object using late-bound dynamic calls. The
    /// shortcut points at the launcher executable and uses the install folder as its working
    /// directory.
    /// </summary>
    private static void CreateShortcut(string shortcutPath, string installDirectory)
    {
        var target = Path.Combine(installDirectory, LauncherExeName);
        var iconPath = Path.Combine(installDirectory, "Assets", "selbevo.ico");
        // Without WScript.Shell registered, the shortcut is skipped silently and the install
        // continues. Mono, which has no COM, throws NotImplementedException where Windows returns
        // null, and that counts as not registered.
        Type? shellType;
        try
        {
            shellType = Type.GetTypeFromProgID("WScript.Shell");
        }
        catch (NotImplementedException)
        {
            shellType = null;
        }
        if (shellType is null)
        {
            return;
        }

        dynamic shellObject = Activator.CreateInstance(shellType)!;
        dynamic shortcut = shellObject.CreateShortcut(shortcutPath);
        shortcut.TargetPath = target;
        shortcut.WorkingDirectory = installDirectory;
        shortcut.Description = AppName;
        // The icon is assigned only when the file was present in the extracted payload.
        if (File.Exists(iconPath))
        {
            shortcut.IconLocation = iconPath;
        }
        shortcut.Save();
        // Releasing both runtime callable wrappers right away frees the COM objects now instead of
        // leaving them for the garbage collector. The shortcut is released first because it was
        // created by the shell object.
        Marshal.FinalReleaseComObject(shortcut);
        Marshal.FinalReleaseComObject(shellObject);
    }

    private static void RegisterUrlProtocol(string installDirectory)
    {
        var exePath = Path.Combine(installDirectory, LauncherExeName);
        var iconPath = Path.Combine(installDirectory, "Assets", "selbevo.ico");

        // Registering under HKCU\Software\Classes makes the selbevo: scheme per-user, so no
        // elevation is needed. CreateSubKey opens the key if it already exists, so a reinstall
        // overwrites the values in place.
        using var protocolKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\selbevo");
        if (protocolKey is null)
        {
            return;
        }

        // The empty value name sets the key's default value. The empty "URL Protocol" value on the
        // next line marks the key as a URL scheme handler.
        protocolKey.SetValue("", "URL:SelbeVo Launcher Protocol");
        protocolKey.SetValue("URL Protocol", "");

        using (var iconKey = protocolKey.CreateSubKey("DefaultIcon"))
        {
            // The quotes keep an icon path that contains spaces intact.
            iconKey?.SetValue("", $"\"{iconPath}\"");
        }

        using var commandKey = protocolKey.CreateSubKey(@"shell\open\command");
        // The shell replaces %1 with the full URL that was opened. Quoting both parts keeps an
        // install path with spaces and a URL with spaces as single arguments.
        commandKey?.SetValue("", $"\"{exePath}\" \"%1\"");
    }

    /// <summary>
    /// Modal setup dialog with fixed size and positions. It holds the chosen language in _language,
    /// and every caption is re-read through TextFor whenever that language changes.
    /// </summary>
    private sealed class InstallerForm : Form
    {
        private readonly ComboBox _languageBox;
        private readonly Label _subtitle;
        private readonly Label _languageLabel;
        private readonly RichTextBox _termsBox;
        private readonly Label _pathLabel;
        private readonly TextBox _pathBox;
        private readonly Button _browseButton;
        private readonly CheckBox _desktopShortcutCheckBox;
        private readonly CheckBox _acceptCheckBox;
        private readonly Button _cancelButton;
        private readonly Button _installButton;

        /// <summary>
        /// Leading and trailing whitespace typed into the box is removed. An all-blank entry
        /// becomes an empty string.
        /// </summary>
        public string InstallDirectory => _pathBox.Text.Trim();
        public bool CreateDesktopShortcut => _desktopShortcutCheckBox.Checked;
        /// <summary>
        /// Starts as "en" to match the English item selected at index 0.
        /// </summary>
        private string _language = "en";

        public InstallerForm()
        {
            Text = "Install SelbeVo Launcher";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(760, 620);
            BackColor = Color.FromArgb(18, 20, 27);
            ForeColor = Color.White;
            Font = new Font("Segoe UI", 9F);

            var title = new Label
            {
                Text = AppName,
                Font = new Font("Segoe UI", 22, FontStyle.Bold),
                Location = new Point(28, 22),
                Size = new Size(500, 42)
            };

            _languageLabel = new Label
            {
                Location = new Point(560, 24),
                Size = new Size(168, 20),
                ForeColor = Color.FromArgb(185, 194, 211)
            };

            _languageBox = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(560, 48),
                Size = new Size(168, 26)
            };
            _languageBox.Items.Add(new LanguageItem("en", "English"));
            _languageBox.Items.Add(new LanguageItem("es", "Español"));
            // Index 0 is selected before the handler is attached, so the handler does not run
            // during construction. At that point _subtitle and the other labels that ApplyLanguage
            // sets do not exist yet.
            _languageBox.SelectedIndex = 0;
            _languageBox.SelectedIndexChanged += (_, _) =>
            {
                if (_languageBox.SelectedItem is LanguageItem item)
                {
                    _language = item.Code;
                    ApplyLanguage();
                }
            };

            _subtitle = new Label
            {
                ForeColor = Color.FromArgb(185, 194, 211),
                Location = new Point(31, 80),
                Size = new Size(700, 24)
            };

            _termsBox = new RichTextBox
            {
                Text = ReadTerms(),
                ReadOnly = true,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.FromArgb(8, 10, 14),
                ForeColor = Color.FromArgb(235, 238, 245),
                Location = new Point(32, 116),
                Size = new Size(696, 300)
            };

            _pathLabel = new Label
            {
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Location = new Point(32, 436),
                Size = new Size(240, 22)
            };

            _pathBox = new TextBox
            {
                Text = DefaultInstallDir,
                Location = new Point(32, 460),
                Size = new Size(590, 24)
            };

            _browseButton = new Button
            {
                Location = new Point(636, 458),
                Size = new Size(92, 29)
            };
            // Opens the folder picker at the current text. A cancelled pick leaves the path
            // unchanged.
            _browseButton.Click += (_, _) =>
            {
                using var folderDialog = new FolderBrowserDialog
                {
                    Description = TextFor("FolderDialog"),
                    SelectedPath = _pathBox.Text
                };

                if (folderDialog.ShowDialog(this) == DialogResult.OK)
                {
                    _pathBox.Text = folderDialog.SelectedPath;
                }
            };

            _desktopShortcutCheckBox = new CheckBox
            {
                Checked = true,
                ForeColor = Color.FromArgb(220, 227, 242),
                Location = new Point(32, 502),
                Size = new Size(360, 24)
            };

            // Starts unchecked, which keeps the install button disabled until the terms are
            // accepted.
            _acceptCheckBox = new CheckBox
            {
                ForeColor = Color.FromArgb(220, 227, 242),
                Location = new Point(32, 532),
                Size = new Size(360, 24)
            };

            _cancelButton = new Button
            {
                Location = new Point(516, 550),
                Size = new Size(96, 34),
                DialogResult = DialogResult.Cancel
            };

            _installButton = new Button
            {
                Enabled = false,
                Location = new Point(626, 550),
                Size = new Size(102, 34),
                DialogResult = DialogResult.OK
            };

            // Unchecking the box disables the button again, so the dialog can return OK only while
            // the box is checked.
            _acceptCheckBox.CheckedChanged += (_, _) => _installButton.Enabled = _acceptCheckBox.Checked;

            Controls.AddRange(new Control[]
            {
                title, _languageLabel, _languageBox, _subtitle, _termsBox, _pathLabel, _pathBox, _browseButton, _desktopShortcutCheckBox,
                _acceptCheckBox, _cancelButton, _installButton
            });
            // Must run after every control above exists, because it sets the caption of each one,
            // including the window title.
            ApplyLanguage();

            AcceptButton = _installButton;
            CancelButton = _cancelButton;
        }

        /// <summary>
        /// Both tables are rebuilt on each call. The table is chosen by _language: "es" selects
        /// Spanish and any other code selects English. A key missing from the chosen table is
        /// returned as is, so TextFor("Missing") yields "Missing".
        /// </summary>
        public string TextFor(string key)
        {
            var english = new Dictionary<string, string>
            {
                ["WindowTitle"] = "Install SelbeVo Launcher",
                ["Language"] = "Language",
                ["Subtitle"] = "Read and accept the terms. Games will be installed inside the launcher's Games folder.",
                ["InstallPath"] = "Installation folder",
                ["Browse"] = "Change",
                ["DesktopShortcut"] = "Create desktop shortcut",
                ["Accept"] = "I accept the terms and conditions",
                ["Cancel"] = "Cancel",
                ["Install"] = "Install",
                ["FolderDialog"] = "Select where SelbeVo Launcher will be installed",
                ["CompleteTitle"] = "Installation complete",
                ["CompleteMessage"] = "SelbeVo Launcher was installed successfully.\n\nGames will be downloaded into the Games folder inside the installation directory.",
                ["ErrorTitle"] = "Installation error",
                ["InstallError"] = "SelbeVo Launcher could not be installed."
            };

            var spanish = new Dictionary<string, string>
            {
                ["WindowTitle"] = "Instalar SelbeVo Launcher",
                ["Language"] = "Idioma",
                ["Subtitle"] = "Lee y acepta los terminos. Los juegos se instalaran dentro de la carpeta Games del launcher.",
                ["InstallPath"] = "Carpeta de instalacion",
                ["Browse"] = "Cambiar",
                ["DesktopShortcut"] = "Crear acceso directo en el escritorio",
                ["Accept"] = "Acepto los terminos y condiciones",
                ["Cancel"] = "Cancelar",
                ["Install"] = "Instalar",
                ["FolderDialog"] = "Selecciona la carpeta donde se instalara SelbeVo Launcher",
                ["CompleteTitle"] = "Instalacion completada",
                ["CompleteMessage"] = "SelbeVo Launcher se instalo correctamente.\n\nLos juegos se descargaran dentro de la carpeta Games de la instalacion.",
                ["ErrorTitle"] = "Error de instalacion",
                ["InstallError"] = "No se pudo instalar SelbeVo Launcher."
            };

            var table = _language == "es" ? spanish : english;
            return table.TryGetValue(key, out var value) ? value : key;
        }

        private void ApplyLanguage()
        {
            Text = TextFor("WindowTitle");
            _languageLabel.Text = TextFor("Language");
            _subtitle.Text = TextFor("Subtitle");
            _pathLabel.Text = TextFor("InstallPath");
            _browseButton.Text = TextFor("Browse");
            _desktopShortcutCheckBox.Text = TextFor("DesktopShortcut");
            _acceptCheckBox.Text = TextFor("Accept");
            _cancelButton.Text = TextFor("Cancel");
            _installButton.Text = TextFor("Install");
        }
    }

    /// <summary>
    /// ComboBox entry that pairs a language code with the name shown in the list.
    /// </summary>
    private sealed class LanguageItem
    {
        private readonly string _displayName;

        public LanguageItem(string code, string displayName)
        {
            _displayName = displayName;
            Code = code;
        }

        public string Code { get; }

        /// <summary>
        /// The combo box sets no DisplayMember, so it shows each item through ToString. This makes
        /// the list show "Español" while Code holds "es".
        /// </summary>
        public override string ToString() => _displayName;
    }
}
