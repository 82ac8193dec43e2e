/*
 * Checks that the launcher's settings and catalog types deserialize from JSON with
 * System.Text.Json.
 */
using System.Linq;
using System.Text.Json;
using UnityBasicLauncher;
using Xunit;

public class LauncherModelTests
{
    [Fact]
    public void SettingsFileKeepsDefaultsForAbsentFields()
    {
        // Only two fields are given, so every other field must equal LauncherConfig.Default().
        var config = JsonSerializer.Deserialize<LauncherConfig>("{\"WindowTitle\":\"Mine\",\"HttpTimeoutSeconds\":30}")!;
        var defaults = LauncherConfig.Default();

        Assert.Equal("Mine", config.WindowTitle);
        Assert.Equal(30, config.HttpTimeoutSeconds);
        Assert.Equal(defaults.CatalogUrl, config.CatalogUrl);
        Assert.Equal(defaults.LauncherManifestUrl, config.LauncherManifestUrl);
        Assert.Equal(defaults.InstallRoot, config.InstallRoot);
    }

    [Fact]
    public void CatalogGamesShowTheirNamesInListRows()
    {
        var catalog = JsonSerializer.Deserialize<LauncherCatalog>("{\"Title\":\"T\",\"Games\":[{\"Name\":\"Rally\"},{\"Name\":\"Moon\"}]}")!;

        // The version and empty third argument only fill the constructor, and each row's Name
        // comes from its game.
        var rows = catalog.Games.Select(game => new GameListItem(game, "1.0", "")).ToList();

        Assert.Equal(new[] { "Rally", "Moon" }, rows.Select(row => row.Name));
    }
}
