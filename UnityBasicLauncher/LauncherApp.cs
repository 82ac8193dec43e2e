/*
 * Plain data types for a game launcher: settings with built-in defaults, a game catalog, a
 * per-game manifest naming version, executable, package location and an optional SHA-256, locally
 * stored install state, an index of protected game files, a list-row wrapper and two enums. None
 * of them holds logic beyond property defaults and one forwarded name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace UnityBasicLauncher;

public sealed class LauncherConfig
{
    public string WindowTitle { get; set; } = "BeldeDor";
    public string CatalogUrl { get; set; } = "https://example.com/launcher/catalog.json";
    public string LauncherManifestUrl { get; set; } = "";
    public string InstallRoot { get; set; } = "Games";
    /// <summary>
    /// Seconds, so the default of 120 allows two minutes.
    /// </summary>
    public int HttpTimeoutSeconds { get; set; } = 120;
    /// <summary>
    /// Returns a new instance built from the property initializers, so callers never share one
    /// mutable object.
    /// </summary>
    public static LauncherConfig Default() => new();
}

public sealed class LauncherCatalog
{
    public string Title { get; set; } = "";
    public List<CatalogGame> Games { get; set; } = new();
}

public sealed class CatalogGame
{
    public string Name { get; set; } = "";
}

public sealed class GameManifest
{
    public string Version { get; set; } = "";
    public string GameExe { get; set; } = "";
    public string PackageUrl { get; set; } = "";
    /// <summary>
    /// Nullable, unlike the other manifest fields, so a manifest may carry no hash.
    /// </summary>
    public string? Sha256 { get; set; }
}

public sealed class LocalGameState
{
    public string? Version { get; set; }
    public string? GameExe { get; set; }
    public bool ProtectedInstall { get; set; }
    public string? ProtectedVersion { get; set; }
    /// <summary>
    /// Nullable, so it can hold an unset state apart from true and false.
    /// </summary>
    public bool? CreateDesktopShortcut { get; set; }
    public string? LogoVersion { get; set; }
    public string? LogoUrl { get; set; }
}

public sealed class ProtectedGameIndex
{
    public string Version { get; set; } = "";
    public string GameExe { get; set; } = "";
    public DateTime CreatedUtc { get; set; }
    public List<ProtectedGameFile> Files { get; set; } = new();
}

public sealed class ProtectedGameFile
{
    public string Path { get; set; } = "";
    public string Blob { get; set; } = "";
    public long Size { get; set; }
    public string Sha256 { get; set; } = "";
}

public sealed class GameListItem
{
    public GameListItem(CatalogGame game, string versionText, string imagePath)
    {
        Game = game;
        ImagePath = imagePath;
        VersionText = versionText;
    }

    public CatalogGame Game { get; }
    /// <summary>
    /// Read through from Game on each access, while ImagePath and VersionText can be replaced on
    /// their own.
    /// </summary>
    public string Name => Game.Name;
    public string ImagePath { get; set; }
    public string VersionText { get; set; }
}

public enum GameAction
{
    None,
    Download,
    Update,
    Play
}

public enum LauncherGateMode
{
    None,
    UpdateRequired,
    ConnectionError
}
