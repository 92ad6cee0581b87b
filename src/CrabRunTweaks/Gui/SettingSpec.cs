/*
 * Describes one tunable setting and derives the limits its input accepts.
 */
namespace CrabRunTweaks.Gui;

internal sealed record SettingSpec(
    string Key,
    string Label,
    string Help,
    decimal Minimum,
    decimal Maximum,
    decimal Step,
    string Group,
    decimal DefaultValue = 1.000m,
    string Suffix = "x",
    bool IsToggle = false,
    decimal? CustomMinimum = null,
    decimal? CustomMaximum = null)
{
    /// <summary>
    /// Unless overridden, negative minimums widen to -10, zero stays and positive ones drop to
    /// 0.01; toggles keep theirs.
    /// </summary>
    internal decimal InputMinimum => CustomMinimum
        ?? (IsToggle ? Minimum : Minimum < 0m ? -10m : Minimum == 0m ? 0m : 0.01m);

    /// <summary>
    /// E.g. Minimum 0.1 and Maximum 5 allow input from 0.01 to 100.
    /// </summary>
    internal decimal InputMaximum => CustomMaximum
        ?? (IsToggle ? Maximum : Minimum < 0m ? 10m : Math.Max(Maximum, 100m));
}
