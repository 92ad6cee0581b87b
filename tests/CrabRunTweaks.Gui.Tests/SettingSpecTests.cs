/*
 * Checks the number box bounds that a SettingSpec derives for each branch: custom bounds, toggles,
 * and negative, zero or positive catalog minimums.
 */
using Xunit;

namespace CrabRunTweaks.Gui.Tests;

public class SettingSpecTests
{
    /// <summary>
    /// The last two values in each row are the expected input bounds; for example, a minimum of -1
    /// expects -10 to 10.
    /// </summary>
    [Theory]
    [InlineData(0.5, 5, false, -2.0, 7.0, -2.0, 7.0)] // custom bounds win
    [InlineData(0, 1, true, null, null, 0, 1)] // toggle keeps its own range
    [InlineData(-1, 3, false, null, null, -10, 10)] // negative minimum
    [InlineData(0, 10, false, null, null, 0, 100)] // zero minimum
    [InlineData(0.25, 5000, false, null, null, 0.01, 5000)] // positive minimum, maximum past 100
    public void InputBoundsFollowEachBranch(
        double minimum,
        double maximum,
        bool isToggle,
        double? customMinimum,
        double? customMaximum,
        double inputMinimum,
        double inputMaximum)
    {
        // Key, label, help, step and group are fixed; only the range, the toggle flag and the
        // custom bounds vary per row.
        var spec = new SettingSpec(
            "key", "Label", "Help", (decimal)minimum, (decimal)maximum, 1m, "Group",
            IsToggle: isToggle,
            CustomMinimum: (decimal?)customMinimum,
            CustomMaximum: (decimal?)customMaximum);

        Assert.Equal((decimal)inputMinimum, spec.InputMinimum);
        Assert.Equal((decimal)inputMaximum, spec.InputMaximum);
    }
}
