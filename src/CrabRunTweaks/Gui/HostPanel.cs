/*
 * Builds the settings window from the catalog and keeps one reader closure per setting key, so
 * Apply need not know which control holds each value. The constructor loads the saved document
 * once, taking its revision and passing each loaded value to AddSetting. Apply runs every reader
 * and saves the results with the next revision.
 */
namespace CrabRunTweaks.Gui;

/// <summary>
/// Main window: one tab per catalog group, and Apply writes every value with the next revision.
/// </summary>
internal sealed class HostPanel : Form
{
    private readonly string statePath;
    /// <summary>
    /// AddSetting fills this through the indexer, so a key seen twice keeps only its last reader.
    /// </summary>
    private readonly Dictionary<string, Func<decimal>> readers = new(StringComparer.Ordinal);
    private readonly ToolTip toolTip = new();
    private readonly Label status = new() { AutoSize = true, Anchor = AnchorStyles.Left };
    private int revision;

    internal HostPanel(string statePath)
    {
        this.statePath = statePath;
        var document = SettingsStore.Load(statePath);
        revision = document.Revision;
        Text = Program.WindowTitle;
        ClientSize = new Size(640, 560);

        var tabs = new TabControl { Dock = DockStyle.Fill };
        // GroupBy keeps the order in which groups and their settings first appear in the catalog.
        foreach (var group in SettingCatalog.All.GroupBy(spec => spec.Group))
        {
            var rows = new TableLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, ColumnCount = 4 };
            foreach (var spec in group)
            {
                AddSetting(rows, spec, document.Values[spec.Key]);
            }

            var page = new TabPage(group.Key);
            page.Controls.Add(rows);
            tabs.TabPages.Add(page);
        }

        var apply = new Button { Name = "apply", Text = "Apply", AutoSize = true };
        apply.Click += (_, _) => Apply();
        var footer = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        footer.Controls.Add(apply);
        footer.Controls.Add(status);
        // Docking is laid out from the last-added control back, so the footer takes the bottom
        // strip before the tab control fills what remains.
        Controls.Add(tabs);
        Controls.Add(footer);
    }

    private void AddSetting(TableLayoutPanel rows, SettingSpec spec, decimal value)
    {
        if (spec.IsToggle)
        {
            // Any non-zero stored value shows as checked and is written back as exactly 1; for
            // example, 2.5 loads as checked and saves as 1.
            var check = new CheckBox { Name = spec.Key, Text = spec.Label, AutoSize = true, Checked = value != 0m };
            toolTip.SetToolTip(check, spec.Help);
            rows.Controls.Add(check);
            rows.SetColumnSpan(check, 4);
            readers[spec.Key] = () => check.Checked ? 1m : 0m;
            return;
        }

        var label = new Label { Text = spec.Label, AutoSize = true, Anchor = AnchorStyles.Left };
        toolTip.SetToolTip(label, spec.Help);
        // Positions run from 0 to the step count of the catalog maximum; for example, minimum 0,
        // maximum 100 and step 5 give positions 0 to 20.
        var slider = new TrackBar
        {
            Minimum = 0,
            Maximum = Position(spec, spec.Maximum),
            TickStyle = TickStyle.None,
            Width = 240,
        };
        // Value is assigned after Minimum and Maximum in this initializer, so it is checked
        // against the spec's input bounds rather than the control's default range.
        var number = new NumericUpDown
        {
            Name = spec.Key,
            Minimum = spec.InputMinimum,
            Maximum = spec.InputMaximum,
            Increment = spec.Step,
            DecimalPlaces = 3,
            Value = value,
        };
        slider.Value = SliderPosition(spec, slider, number.Value);
        // The number may lie past the slider's ends; a slider that only follows it writes nothing
        // back, so a typed value within the hard limits is kept.
        number.ValueChanged += (_, _) => slider.Value = SliderPosition(spec, slider, number.Value);
        slider.ValueChanged += (_, _) =>
        {
            if (slider.Value != SliderPosition(spec, slider, number.Value))
            {
                // Maps a position back to a value; for example, minimum 0, step 5 and position 4
                // give 20.
                number.Value = spec.Minimum + slider.Value * spec.Step;
            }
        };
        rows.Controls.Add(label);
        rows.Controls.Add(slider);
        rows.Controls.Add(number);
        rows.Controls.Add(new Label { Text = spec.Suffix, AutoSize = true, Anchor = AnchorStyles.Left });
        // Apply saves the number box, not the slider.
        readers[spec.Key] = () => number.Value;
    }

    /// <summary>
    /// Slider positions count steps from the minimum.
    /// </summary>
    private static int Position(SettingSpec spec, decimal value) =>
        (int)Math.Round((value - spec.Minimum) / spec.Step);

    /// <summary>
    /// Clamps because the number box's wider bounds can give positions outside the slider, and
    /// TrackBar rejects an out-of-range Value. For example, minimum 0, step 1 and value -10 give
    /// position -10, which is clamped to 0.
    /// </summary>
    private static int SliderPosition(SettingSpec spec, TrackBar slider, decimal value) =>
        Math.Clamp(Position(spec, value), slider.Minimum, slider.Maximum);

    private void Apply()
    {
        var values = readers.ToDictionary(pair => pair.Key, pair => pair.Value(), StringComparer.Ordinal);
        // The revision advances only after Save returns, so a failing save leaves the next attempt
        // on the same number.
        SettingsStore.Save(statePath, values, revision + 1);
        revision++;
        status.Text = $"Saved revision {revision}.";
    }
}
