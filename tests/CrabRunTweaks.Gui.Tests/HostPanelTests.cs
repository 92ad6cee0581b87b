/*
 * Opens a HostPanel on a temporary settings file and finds controls by the setting key each one is
 * named with. It checks both what is loaded and what Apply writes back.
 */
using Xunit;

namespace CrabRunTweaks.Gui.Tests;

public class HostPanelTests
{
    private static T Find<T>(Control panel, string name) where T : Control =>
        (T)Assert.Single(panel.Controls.Find(name, true));

    /// <summary>
    /// Relies on AddSetting adding each slider directly before its number box in the same row
    /// panel.
    /// </summary>
    private static TrackBar SliderOf(NumericUpDown number) =>
        (TrackBar)number.Parent.Controls[number.Parent.Controls.IndexOf(number) - 1];

    [Fact]
    public void OpeningShowsEveryGroupAndTheLoadedValues()
    {
        // 20000 lies past the luck slider's range, so the slider is expected to sit at its Maximum
        // while the number keeps 20000.
        using var state = new TempState("revision=5", "enemy_count=2.5", "loot_luck_percent=20000", "mod_relaxed=1");
        using var panel = new HostPanel(state.Path);

        Assert.Equal(Program.WindowTitle, panel.Text);
        var tabs = Assert.Single(panel.Controls.OfType<TabControl>());
        Assert.Equal(
            new[] { "World", "Players", "Enemies", "Weapons", "Equipment" },
            tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
        Assert.All(SettingCatalog.All, spec => Find<Control>(panel, spec.Key));
        Assert.Equal(2.5m, Find<NumericUpDown>(panel, "enemy_count").Value);
        var luck = Find<NumericUpDown>(panel, "loot_luck_percent");
        Assert.Equal(20000m, luck.Value);
        Assert.Equal(SliderOf(luck).Maximum, SliderOf(luck).Value);
        Assert.True(Find<CheckBox>(panel, "mod_relaxed").Checked);
        Assert.False(Find<CheckBox>(panel, "mod_ironclad").Checked);
    }

    [Fact]
    public void ApplySavesEveryControlWithTheNextRevision()
    {
        using var state = new TempState("revision=5", "enemy_count=2.5", "mod_relaxed=1");
        using var panel = new HostPanel(state.Path);
        // The form is shown so the Apply button can be selected; PerformClick does nothing on a
        // button that can't be.
        panel.Show();

        var luck = Find<NumericUpDown>(panel, "loot_luck_percent");
        luck.Value = 30000m;
        Find<CheckBox>(panel, "mod_ironclad").Checked = true;
        // Moving the slider writes into the number box through its ValueChanged handler, and Apply
        // saves the number box: position 4 becomes 20.000.
        SliderOf(Find<NumericUpDown>(panel, "breakable_loot_chance")).Value = 4;
        var apply = Find<Button>(panel, "apply");
        apply.PerformClick();

        var saved = state.Read();
        Assert.Equal("6", saved["revision"]);
        Assert.Equal("30000.000", saved["loot_luck_percent"]);
        Assert.Equal(SliderOf(luck).Maximum, SliderOf(luck).Value);
        Assert.Equal("1.000", saved["mod_ironclad"]);
        Assert.Equal("20.000", saved["breakable_loot_chance"]);
        Assert.Equal("2.500", saved["enemy_count"]);
        Assert.Equal("1.000", saved["mod_relaxed"]);
        Assert.Equal("1.000", saved["crystal_gain"]);

        // The second click advances the in-memory revision again, from 6 to 7.
        apply.PerformClick();
        Assert.Equal("7", state.Read()["revision"]);
    }
}
