/*
 * Drives the installer's non-public members through reflection. One test installs into a fresh
 * temporary folder seeded with placeholder files, then checks the disk and the current user's
 * registry. The other builds the dialog and checks language switching and the terms gate on the
 * install button.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class InstallerTests
{
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
    /// <summary>
    /// With throwOnError set, a missing CalneRo assembly or type throws here instead of leaving a
    /// null for the lookups below.
    /// </summary>
    private static readonly Type ProgramType = Type.GetType("CalneRo.Program, CalneRo", throwOnError: true)!;

    [Fact]
    public void InstallReplacesTheLauncherRemovesTheUpdaterAndRegistersTheProtocol()
    {
        // The Guid keeps runs apart, and the space in the name makes the quoting in the registered
        // command matter.
        var folder = Path.Combine(Path.GetTempPath(), "selbevo test " + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var launcher = Path.Combine(folder, "SelbeVoLauncher.exe");
        // The "old" contents let the assertion below detect that the launcher was rewritten.
        File.WriteAllText(launcher, "old");
        File.WriteAllText(Path.Combine(folder, "UnityBasicLauncher.exe"), "old");
        try
        {
            ProgramType.GetMethod("InstallLauncher", Private)!.Invoke(null, new object[] { folder, true });

            Assert.NotEqual("old", File.ReadAllText(launcher));
            Assert.False(File.Exists(Path.Combine(folder, "UnityBasicLauncher.exe")));
            using var command = Registry.CurrentUser.OpenSubKey(@"Software\Classes\selbevo\shell\open\command");
            // The expected command is the quoted launcher path followed by a quoted "%1", so a
            // link arrives as one argument.
            Assert.Equal($"\"{launcher}\" \"%1\"", command?.GetValue(""));
        }
        finally
        {
            Directory.Delete(folder, recursive: true);
        }
    }

    [Fact]
    public void DialogSwitchesLanguageAndEnablesInstallOnceTermsAreAccepted()
    {
        using var form = (Form)Activator.CreateInstance(ProgramType.GetNestedType("InstallerForm", BindingFlags.NonPublic)!, nonPublic: true)!;
        T Field<T>(string name) => (T)form.GetType().GetField(name, Private)!.GetValue(form)!;
        string TextFor(string key) => (string)form.GetType().GetMethod("TextFor")!.Invoke(form, new object[] { key })!;

        // Index 1 picks the second language, and the title and button text should follow it at
        // once.
        Field<ComboBox>("_languageBox").SelectedIndex = 1;
        Assert.Equal("Instalar SelbeVo Launcher", form.Text);
        Assert.Equal("Cancelar", TextFor("Cancel"));
        // An unknown key comes back unchanged.
        Assert.Equal("NoSuchKey", TextFor("NoSuchKey"));

        var install = Field<Button>("_installButton");
        Assert.False(install.Enabled);
        Field<CheckBox>("_acceptCheckBox").Checked = true;
        Assert.True(install.Enabled);
    }
}
