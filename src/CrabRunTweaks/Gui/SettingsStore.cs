/*
 * Reads and writes settings as a plain key=value text file whose keys come from SettingCatalog.
 * Load starts from catalog defaults and overlays recognised lines. Save writes a revision line
 * followed by every catalog entry. Both directions clamp each value to its entry's input range.
 */
using System.Globalization;

namespace CrabRunTweaks.Gui;

internal static class SettingsStore
{
    internal static Dictionary<string, decimal> Defaults() =>
        SettingCatalog.All.ToDictionary(
            spec => spec.Key,
            spec => spec.DefaultValue,
            StringComparer.Ordinal);

    internal static SettingsDocument Load(string path)
    {
        // Defaults come first, so settings absent from the file keep their catalog value.
        var values = Defaults();
        var revision = 1;
        // A missing file returns defaults with revision 1.
        if (!File.Exists(path))
        {
            return new SettingsDocument(values, revision);
        }

        foreach (var rawLine in File.ReadLines(path))
        {
            var line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith('#'))
            {
                continue;
            }

            var separator = line.IndexOf('=');
            // A negative index means there is no '=', and zero means an empty key, so both cases
            // are skipped.
            if (separator < 1)
            {
                continue;
            }

            var key = line[..separator].Trim();
            var raw = line[(separator + 1)..].Trim();
            if (key == "revision" && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedRevision))
            {
                // "revision=0" or "revision=-5" both give 1.
                revision = Math.Max(1, parsedRevision);
                continue;
            }

            var spec = SettingCatalog.All.FirstOrDefault(candidate => candidate.Key == key);
            // Unknown keys and unparsable numbers are ignored, and a later duplicate line
            // overwrites an earlier one.
            if (spec is not null && decimal.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedValue))
            {
                values[key] = Math.Clamp(parsedValue, spec.InputMinimum, spec.InputMaximum);
            }
        }

        return new SettingsDocument(values, revision);
    }

    internal static void Save(
        string path,
        IReadOnlyDictionary<string, decimal> values,
        int revision)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)) ?? AppContext.BaseDirectory);
        var builder = new System.Text.StringBuilder();
        builder.Append("revision=")
            .Append(revision.ToString(CultureInfo.InvariantCulture))
            .AppendLine();

        foreach (var spec in SettingCatalog.All)
        {
            // Entries missing from values fall back to their default, so every catalog key is
            // written.
            var current = values.TryGetValue(spec.Key, out var value)
                ? value
                : spec.DefaultValue;
            var clamped = Math.Clamp(
                current,
                spec.InputMinimum,
                spec.InputMaximum);
            // Values are written with three decimals, so 1.23456 becomes "1.235".
            builder.Append(spec.Key)
                .Append('=')
                .Append(clamped.ToString("0.000", CultureInfo.InvariantCulture))
                .AppendLine();
        }

        // The text goes to a per-process temporary file first, so the target is replaced only
        // after the full text is written.
        var temporaryPath = path + "." + Environment.ProcessId + ".tmp";
        File.WriteAllText(
            temporaryPath,
            builder.ToString(),
            new System.Text.UTF8Encoding(false));
        File.Move(temporaryPath, path, overwrite: true);
    }
}
