/*
 * Immutable pairing of setting values with their revision number.
 */
namespace CrabRunTweaks.Gui;

internal sealed record SettingsDocument(
    Dictionary<string, decimal> Values,
    int Revision);
