namespace CrabRunTweaks.Gui.Tests;

/// <summary>
/// A settings file path in a fresh temporary folder, and the key=value lines read back from it.
/// </summary>
internal sealed class TempState : IDisposable
{
    internal string Folder { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "crabrun-" + Guid.NewGuid().ToString("N"));

    internal string Path => System.IO.Path.Combine(Folder, "settings.ini");

    internal TempState(params string[] lines)
    {
        Directory.CreateDirectory(Folder);
        if (lines.Length > 0)
        {
            File.WriteAllLines(Path, lines);
        }
    }

    internal Dictionary<string, string> Read() =>
        File.ReadAllLines(Path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]);

    public void Dispose() => Directory.Delete(Folder, true);
}
