using System;
using System.IO;
using System.Text.Json;
using UnityBasicLauncher;

// Reads a settings file and a catalog file named on the command line and prints what they hold;
// settings absent from the file keep their defaults.
if (args.Length != 2)
{
    Console.Error.WriteLine("usage: mono Example.exe settings.json catalog.json");
    return 1;
}

var config = JsonSerializer.Deserialize<LauncherConfig>(File.ReadAllText(args[0])) ?? LauncherConfig.Default();
var catalog = JsonSerializer.Deserialize<LauncherCatalog>(File.ReadAllText(args[1])) ?? new LauncherCatalog();

Console.WriteLine($"WindowTitle: {config.WindowTitle}");
Console.WriteLine($"CatalogUrl: {config.CatalogUrl}");
Console.WriteLine($"InstallRoot: {config.InstallRoot}");
Console.WriteLine($"HttpTimeoutSeconds: {config.HttpTimeoutSeconds}");
Console.WriteLine($"Catalog: {catalog.Title}");
foreach (var game in catalog.Games)
{
    var item = new GameListItem(game, "", "");
    Console.WriteLine($"Game: {item.Name}");
}

return 0;
