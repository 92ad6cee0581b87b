/*
 * Covers SettingsStore loading and saving. It also runs the --self-test mode as a separate process
 * under mono and checks its exit code and what it leaves on disk.
 */
using System.Diagnostics;
using System.Globalization;
using Xunit;

namespace CrabRunTweaks.Gui.Tests;

public class SettingsStoreTests
{
    [Fact]
    public void SelfTestAsUsersRunItPassesAndLeavesItsFile()
    {
        using var state = new TempState();
        // With --state, the self-test writes to the given path, which must afterwards hold
        // revision 42 and world_gravity -0.375.
        Assert.Equal(0, RunSelfTest($"--state \"{state.Path}\""));
        var saved = state.Read();
        Assert.Equal("42", saved["revision"]);
        Assert.Equal("-0.375", saved["world_gravity"]);
    }

    [Fact]
    public void SelfTestWithoutStateLeavesTheUsersSettingsAlone()
    {
        var exe = typeof(SettingsStore).Assembly.Location;
        // The test expects the default settings file in a runtime folder beside the assembly's
        // directory. A self-test run without --state must leave that file's text unchanged.
        var userSettings = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(exe)!, "..", "runtime", "settings.ini"));
        Directory.CreateDirectory(Path.GetDirectoryName(userSettings)!);
        File.WriteAllText(userSettings, "revision=7\nworld_gravity=2.000\n");
        try
        {
            Assert.Equal(0, RunSelfTest(""));
            Assert.Equal("revision=7\nworld_gravity=2.000\n", File.ReadAllText(userSettings));
        }
        finally
        {
            File.Delete(userSettings);
        }
    }

    private static int RunSelfTest(string stateArguments)
    {
        // UseShellExecute is set explicitly because its default differs between .NET Framework and
        // .NET Core. Starting "mono" by name needs mono on the PATH.
        var start = new ProcessStartInfo("mono", $"\"{typeof(SettingsStore).Assembly.Location}\" --self-test {stateArguments}")
        {
            UseShellExecute = false,
        };
        using var process = Process.Start(start)!;
        // ExitCode can only be read once the process has exited.
        process.WaitForExit();
        return process.ExitCode;
    }

    [Fact]
    public void LoadOfMissingFileGivesDefaultsAndRevisionOne()
    {
        using var state = new TempState();
        var document = SettingsStore.Load(state.Path);

        Assert.Equal(1, document.Revision);
        Assert.Equal(SettingsStore.Defaults(), document.Values);
    }

    [Fact]
    public void LoadSkipsWhatItCannotUseAndLetsLaterLinesWin()
    {
        // Each line is one case. Blank, commented, '='-less, empty-key, unknown-key and
        // non-numeric lines are skipped, and a repeated key keeps its last value. Out-of-range
        // values are clamped (500 to 100, -50 to -10), and revision=0 still yields revision 1.
        using var state = new TempState(
            "",
            "# enemy_count=3",
            "enemy_size 2",
            "=5",
            "no_such_key=2",
            "player_speed=fast",
            "crystal_gain=2",
            "crystal_gain=3",
            "breakable_loot_chance=500",
            "world_gravity=-50",
            "revision=0");
        var document = SettingsStore.Load(state.Path);

        var expected = SettingsStore.Defaults();
        expected["crystal_gain"] = 3m;
        expected["breakable_loot_chance"] = 100m;
        expected["world_gravity"] = -10m;
        Assert.Equal(expected, document.Values);
        Assert.Equal(1, document.Revision);
    }

    [Fact]
    public void SaveWritesCatalogOrderWithInvariantDecimalsClampedAndReplacesTheFile()
    {
        using var state = new TempState("revision=3", "stale=1");
        var values = SettingsStore.Defaults();
        values["world_gravity"] = -0.375m;
        values["breakable_loot_chance"] = 500m;
        // The unknown key must not be written, and the file's earlier stale key must not survive.
        values["no_such_key"] = 7m;
        var culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so this checks that Save writes
        // invariant decimals; the culture is restored in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            SettingsStore.Save(state.Path, values, 4);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        var lines = File.ReadAllLines(state.Path);
        Assert.Equal(
            new[] { "revision" }.Concat(SettingCatalog.All.Select(spec => spec.Key)),
            lines.Select(line => line.Split('=')[0]));
        Assert.Contains("revision=4", lines);
        Assert.Contains("world_gravity=-0.375", lines);
        Assert.Contains("breakable_loot_chance=100.000", lines);
        Assert.Contains("crystal_gain=1.000", lines);
        Assert.Equal(new[] { "settings.ini" }, Directory.GetFiles(state.Folder).Select(Path.GetFileName));
    }
}
