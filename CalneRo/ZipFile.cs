using System.IO.Compression;

namespace CalneRo;

/// <summary>
/// The ExtractToDirectory overload with overwriteFiles that .NET Framework 4.8 lacks; names in
/// namespace CalneRo are found before System.IO.Compression's.
/// </summary>
internal static class ZipFile
{
    public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, bool overwriteFiles)
    {
        var root = Path.GetFullPath(destinationDirectoryName).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        using var archive = System.IO.Compression.ZipFile.OpenRead(sourceArchiveFileName);
        foreach (var entry in archive.Entries)
        {
            var path = Path.GetFullPath(Path.Combine(root, entry.FullName));
            if (!path.StartsWith(root, StringComparison.Ordinal))
            {
                throw new IOException($"Extracting {entry.FullName} would write outside {root}.");
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // An entry with no file name is a folder, made by the line above.
            if (entry.Name.Length > 0)
            {
                entry.ExtractToFile(path, overwriteFiles);
            }
        }
    }
}
