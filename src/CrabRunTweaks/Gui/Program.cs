/*
 * Launches the host panel once per session: the settings path comes from --state or from a runtime
 * folder beside the executable, and a named mutex held until Main returns blocks duplicate panels.
 * A second launch instead finds the first window by its exact title and brings it forward.
 * --self-test skips both steps and round-trips sample values through SettingsStore, returning 0 on
 * a match, 2 on a mismatch and 1 on any exception.
 */
using System.Runtime.InteropServices;

namespace CrabRunTweaks.Gui;

internal static class Program
{
    /// <summary>
    /// The Local\ prefix scopes the mutex to the current logon session.
    /// </summary>
    private const string MutexName = @"Local\CrabRunTweaks.HostPanel";
    /// <summary>
    /// Refocusing finds the running window by this exact caption text.
    /// </summary>
    internal const string WindowTitle = "Crab Run Tweaks • Host Control";

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string? className, string windowName);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr windowHandle);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr windowHandle, int command);

    [STAThread]
    private static int Main(string[] args)
    {
        // Defaults to ..\runtime\settings.ini relative to the executable folder, made absolute.
        string statePath = ArgumentValue(args, "--state")
            ?? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "runtime", "settings.ini"));

        if (args.Contains("--self-test", StringComparer.OrdinalIgnoreCase))
        {
            // Self-test runs before the single-instance check, so it works while a panel is open.
            // Without --state it writes a temporary file, so the user's settings are never replaced.
            return SelfTest(ArgumentValue(args, "--state")
                ?? Path.Combine(Path.GetTempPath(), "CrabRunTweaks.self-test.ini"));
        }

        using Mutex instance = new(true, MutexName, out bool createdNew);
        // Another process already owns the mutex.
        if (!createdNew)
        {
            FocusExistingWindow();
            return 0;
        }

        ApplicationConfiguration.Initialize();
        Application.Run(new HostPanel(statePath));
        return 0;
    }

    private static string? ArgumentValue(string[] args, string name)
    {
        // Stops one short of the end, so a trailing flag without a value yields null, e.g.
        // ["--state"].
        for (int index = 0; index < args.Length - 1; index++)
        {
            if (string.Equals(args[index], name, StringComparison.OrdinalIgnoreCase))
            {
                return args[index + 1];
            }
        }

        return null;
    }

    private static int SelfTest(string statePath)
    {
        try
        {
            Dictionary<string, decimal> values = SettingsStore.Defaults();
            values["world_gravity"] = -0.375m;
            values["enemy_count"] = 4.25m;
            values["fire_rate"] = 12.35m;
            values["ability_duration"] = 42.50m;
            values["magazine_size"] = 37.50m;
            SettingsStore.Save(statePath, values, 42);
            SettingsDocument document = SettingsStore.Load(statePath);
            // The last two keys were not set above, so their expected 0m comes from
            // SettingsStore.Defaults.
            bool passed = document.Revision == 42
                && document.Values["world_gravity"] == -0.375m
                && document.Values["enemy_count"] == 4.25m
                && document.Values["fire_rate"] == 12.35m
                && document.Values["ability_duration"] == 42.50m
                && document.Values["magazine_size"] == 37.50m
                && document.Values["loot_luck_percent"] == 0m
                && document.Values["mod_ultra_luck"] == 0m;
            return passed ? 0 : 2;
        }
        catch
        {
            return 1;
        }
    }

    private static void FocusExistingWindow()
    {
        IntPtr handle = FindWindow(null, WindowTitle);
        if (handle == IntPtr.Zero)
        {
            return;
        }

        // 9 is SW_RESTORE, which un-minimizes the window before it is focused.
        ShowWindow(handle, 9);
        SetForegroundWindow(handle);
    }
}
