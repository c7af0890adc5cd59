/*
 * Checks that each application preference panel keeps its values through a saved AppPreference
 * file. A test sets controls found by field name, saves through the File menu, disposes that
 * window and reads the same fields from a window opened on the file. RoundTrip covers panels of
 * plain controls, and its setting switch and Read share one mapping from control type to value.
 * Grid, tree and list panels are driven through their buttons and compared with Rows. Two tests
 * write an AppPreferenceModel through ConfigFileService directly, to see how opening treats
 * out-of-range values and a new model.
 */
using DruidAdminTool.Components;
using DruidAdminTool.Models;
using DruidAdminTool.Services;

namespace DruidAdminTool.Tests;

/// <summary>
/// Jobs 4-11: each application panel's values survive File > Save AppPreference and File > Open.
/// </summary>
public class AppPanelTests
{
    /// <summary>
    /// Saves with File > Save AppPreference..., closes the window and opens the file in a new one.
    /// </summary>
    private static Ui SaveAndReopen(Ui ui)
    {
        var file = Path.Combine(Ui.NewFolder(), "AppPreference.json");
        // The path is queued before the menu click so that it is already waiting when the save
        // asks where to write.
        ui.Paths.Enqueue(file);
        ui.Menu("Save AppPreference...");
        // The success message must be the last one before the window is disposed; otherwise the
        // reopen below would check a file that was never written.
        Assert.Equal("AppPreference saved successfully!", ui.Messages.Last());
        ui.Dispose();
        return Ui.Open(file, "AppPreference");
    }

    /// <summary>
    /// Returns each control's value in the type RoundTrip stores for it, so the two can be compared
    /// as objects. A NumericUpDown's decimal is cast to int because a boxed 600m is not Equal to a
    /// boxed 600. A ComboBox gives the string of its selected item, or null when nothing is
    /// selected.
    /// </summary>
    private static object? Read(Control panel, string field) => Ui.Get<Control>(panel, field) switch
    {
        ToggleSwitch toggle => toggle.Checked,
        NumericUpDown number => (int)number.Value,
        ComboBox combo => combo.SelectedItem?.ToString(),
        var control => control.Text
    };

    /// <summary>
    /// Sets the panel's controls, saves, reopens and checks that the reopened panel shows them.
    /// </summary>
    private static void RoundTrip(string key, Dictionary<string, object> values)
    {
        var ui = new Ui();
        var panel = ui.Panel<Control>(key);
        foreach (var pair in values)
        {
            // Each value is cast to the type its control takes, so a dictionary entry of the wrong
            // type, such as an int for a text box, throws InvalidCastException here.
            switch (Ui.Get<Control>(panel, pair.Key))
            {
                case ToggleSwitch toggle: toggle.Checked = (bool)pair.Value; break;
                case NumericUpDown number: number.Value = (int)pair.Value; break;
                case ComboBox combo: combo.SelectedItem = pair.Value; break;
                case var control: control.Text = (string)pair.Value; break;
            }
        }

        using var reopened = SaveAndReopen(ui);
        var again = reopened.Panel<Control>(key);
        // A Dictionary enumerates Keys and Values in matching order, so each expected value lines
        // up with the field read back from the reopened panel.
        Assert.Equal(values.Values, values.Keys.Select(field => Read(again, field)));
    }

    /// <summary>
    /// Leaves out the placeholder row a grid shows for adding entries and returns the named cells
    /// of every other row, so a whole grid can be compared with nested collection literals.
    /// </summary>
    private static IEnumerable<object[]> Rows(DataGridView grid, params string[] columns) =>
        grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => columns.Select(c => r.Cells[c].Value).ToArray());

    [Fact]
    public void GeneralSettingsAreSavedAndOpened() => RoundTrip("General", new()
    {
        ["_productCodeTextBox"] = "DLX",
        ["_registeredNameTextBox"] = "Acme Ltd",
        ["_licenseKeyTextBox"] = "AAAA-BBBB-CCCC-DDDD",
        ["_itsmProviderComboBox"] = "AutoTask",
        ["_enableNotificationToggle"] = false,
        ["_allowAutoRunToggle"] = false,
        ["_sendEmailReportsToggle"] = false,
        ["_fromEmailTextBox"] = "it@acme.example",
        ["_fromNameTextBox"] = "Acme IT"
    });

    /// <summary>
    /// The toggles alternate between true and false, so saving one value for all of them, or
    /// shifting values by one field, would fail the comparison.
    /// </summary>
    [Fact]
    public void CollectorTogglesAndVideoLimitsAreSavedAndOpened() => RoundTrip("Collectors", new()
    {
        ["_systemCollectorToggle"] = false,
        ["_systemResourcesToggle"] = true,
        ["_diskSpaceToggle"] = false,
        ["_diskPerformanceToggle"] = true,
        ["_networkToggle"] = false,
        ["_printerToggle"] = true,
        ["_softwareToggle"] = false,
        ["_eventLogToggle"] = true,
        ["_securityToggle"] = false,
        ["_screenshotToggle"] = true,
        ["_videoToggle"] = false,
        ["_videoMaxDurationNumeric"] = 600,
        ["_videoFrameRateNumeric"] = 5
    });

    [Fact]
    public void NetworkTargetsAreEditedSavedAndOpened()
    {
        var ui = new Ui();
        ui.Navigate("Network");
        var panel = ui.Panel<Control>("Network");
        Ui.Get<NumericUpDown>(panel, "_defaultPingCountNumeric").Value = 5;
        Ui.Get<NumericUpDown>(panel, "_defaultPingTimeoutNumeric").Value = 2000;
        var grid = Ui.Get<DataGridView>(panel, "_targetsGrid");

        grid.ClearSelection();
        grid.Rows[0].Selected = true;
        ui.Click(panel, "Remove Selected");
        ui.Click(panel, "Add Target");
        // Add Target is expected to leave the new row in edit mode, so the address goes into the
        // editing control and EndEdit commits it.
        grid.EditingControl.Text = "10.0.0.1";
        grid.EndEdit();
        // The last row is the grid's placeholder for new entries, so the row just committed is
        // second from the end.
        var added = grid.Rows[grid.Rows.Count - 2];
        added.Cells["Name"].Value = "Gateway";
        added.Cells["Enabled"].Value = false;
        added.Cells["PingCount"].Value = "abc";
        added.Cells["PingTimeout"].Value = "500";
        grid.Rows[0].Cells["PingCount"].Value = "";
        ui.Click(panel, "Add Target");
        grid.EndEdit();

        using var reopened = SaveAndReopen(ui);
        var again = reopened.Panel<Control>("Network");
        Assert.Equal([5, 2000], new[] { "_defaultPingCountNumeric", "_defaultPingTimeoutNumeric" }.Select(f => Read(again, f)));
        Assert.Equal(
            [["8.8.4.4", "Google DNS Secondary", true, "", ""], ["1.1.1.1", "Cloudflare DNS", true, "", ""], ["10.0.0.1", "Gateway", false, "", "500"]],
            Rows(Ui.Get<DataGridView>(again, "_targetsGrid"), "IpAddress", "Name", "Enabled", "PingCount", "PingTimeout"));
    }

    [Fact]
    public void DiskPerformanceSettingsAreSavedAndOpened() => RoundTrip("DiskPerformance", new()
    {
        ["_monitoringDurationNumeric"] = 60,
        ["_samplingIntervalNumeric"] = 1000,
        ["_enableThroughputTestsToggle"] = false,
        ["_testFileSizeNumeric"] = 512
    });

    [Fact]
    public void EventLogSettingsAreSavedAndOutOfRangeValuesAreClampedOnOpen()
    {
        RoundTrip("EventLog", new() { ["_timeRangeHoursNumeric"] = 48, ["_maxEventsPerLogNumeric"] = 2000 });

        // The model is written without the panel, whose controls would limit the values, so only
        // the open step can bring them into range. 500 hours comes back as 168 and 5 events as
        // 100: the first is capped from above and the second raised from below.
        var file = Path.Combine(Ui.NewFolder(), "AppPreference.json");
        var model = new AppPreferenceModel();
        model.EventLogSettings.TimeRangeHours = 500;
        model.EventLogSettings.MaxEventsPerLog = 5;
        new ConfigFileService().SaveAppPreference(model, file);
        using var ui = Ui.Open(file, "AppPreference");
        var panel = ui.Panel<Control>("EventLog");
        Assert.Equal([168, 100], new[] { "_timeRangeHoursNumeric", "_maxEventsPerLogNumeric" }.Select(f => Read(panel, f)));
    }

    [Fact]
    public void WorkLocationsKeepOneDefaultFollowTheComboAndDropRowsWithoutIdOrName()
    {
        var ui = new Ui();
        ui.Navigate("Locations");
        var panel = ui.Panel<Control>("Locations");
        var grid = Ui.Get<DataGridView>(panel, "_locationsGrid");
        var combo = Ui.Get<ComboBox>(panel, "_defaultLocationComboBox");

        // Row 1 is made the default before row 5 is removed and a new location is added; the
        // IsDefault column checked below then shows row 1 as the single default among six rows.
        grid.ClearSelection();
        grid.Rows[1].Selected = true;
        ui.Click(panel, "Set as Default");
        grid.ClearSelection();
        grid.Rows[5].Selected = true;
        ui.Click(panel, "Remove Selected");
        ui.Click(panel, "Add Location");
        grid.EndEdit();
        // Blanking row 2's Id keeps Roaming in the combo, which follows the grid's names, but
        // drops that row from the saved file. Row 3 is renamed Branch and keeps its Id, satellite.
        grid.Rows[2].Cells["Id"].Value = "";
        grid.Rows[3].Cells["Name"].Value = "Branch";

        Assert.Equal([false, true, false, false, false, false], Rows(grid, "IsDefault").Select(r => r[0]));
        Assert.Equal(["Office", "Home", "Roaming", "Branch", "Co-working Space", "New Location"], combo.Items.Cast<string>());
        Assert.Equal("Home", combo.SelectedItem);

        using var reopened = SaveAndReopen(ui);
        var again = reopened.Panel<Control>("Locations");
        Assert.Equal(
            [["office", "Office", false], ["home", "Home", true], ["satellite", "Branch", false], ["coworking", "Co-working Space", false], ["new_location", "New Location", false]],
            Rows(Ui.Get<DataGridView>(again, "_locationsGrid"), "Id", "Name", "IsDefault"));
        Assert.Equal("Home", Ui.Get<ComboBox>(again, "_defaultLocationComboBox").SelectedItem);
    }

    [Fact]
    public void FaultCategoriesAreEditedWithTheirChecksSavedAndOpened()
    {
        var ui = new Ui();
        ui.Navigate("FaultCategories");
        var panel = ui.Panel<Control>("FaultCategories");
        var tree = Ui.Get<TreeView>(panel, "_categoriesTreeView");
        var name = Ui.Get<TextBox>(panel, "_itemNameTextBox");
        TreeNode Node(string text) => tree.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
        Ui.Get<TextBox>(panel, "_versionTextBox").Text = "2.0";
        Ui.Get<TextBox>(panel, "_lastUpdatedTextBox").Text = "2020-01-01";
        ui.Click(panel, "Today");

        // Each refused action below adds one message, in order: Add Subcategory before any
        // category is selected, Add Category with a whitespace-only name, and Update with an empty
        // name. The two Delete prompts follow, showing that confirmations are recorded in Messages
        // too.
        name.Text = "Pen";
        ui.Click(panel, "Add Subcategory");
        name.Text = "  ";
        ui.Click(panel, "Add Category");
        name.Text = "Smart Board";
        Ui.Get<TextBox>(panel, "_itemDescriptionTextBox").Text = "Interactive displays";
        ui.Click(panel, "Add Category");
        name.Text = "Pen";
        // This Pen becomes Smart Board's only subcategory, with Id pen, so adding a category
        // leaves it selected. Smart Board itself gets the Id smart_board: lowercased, with the
        // space turned into an underscore.
        ui.Click(panel, "Add Subcategory");
        tree.SelectedNode = Node("Other");
        name.Text = "";
        ui.Click(panel, "Update");
        name.Text = "Miscellaneous";
        ui.Click(panel, "Update");
        tree.SelectedNode = Node("Security");
        ui.Click(panel, "Delete");
        // Security's absence after reopening shows the earlier confirmation was accepted; with No
        // set here, Network survives its Delete.
        ui.YesNoReply = DialogResult.No;
        tree.SelectedNode = Node("Network");
        ui.Click(panel, "Delete");

        Assert.Equal(["Please select a category first.", "Please enter a category name.", "Please enter a name.",
            "Are you sure you want to delete this category?\n\n\"Security\"", "Are you sure you want to delete this category?\n\n\"Network\""], ui.Messages);
        using var reopened = SaveAndReopen(ui);
        var again = reopened.Panel<Control>("FaultCategories");
        var categories = Ui.Get<TreeView>(again, "_categoriesTreeView").Nodes.Cast<TreeNode>().Select(n => (FaultCategory)n.Tag).ToList();
        Assert.Equal(["Hardware", "Software", "Network", "Miscellaneous", "Smart Board"], categories.Select(c => c.Name));
        Assert.Equal(("smart_board", "Interactive displays", "pen"), (categories[4].Id, categories[4].Description, categories[4].Subcategories.Single().Id));
        Assert.Equal(["2.0", DateTime.Now.ToString("yyyy-MM-dd")], new[] { "_versionTextBox", "_lastUpdatedTextBox" }.Select(f => Read(again, f)));

        // A file written from a new AppPreferenceModel opens with the same five categories the
        // edits above started from.
        var empty = Path.Combine(Ui.NewFolder(), "AppPreference.json");
        new ConfigFileService().SaveAppPreference(new AppPreferenceModel(), empty);
        using var defaults = Ui.Open(empty, "AppPreference");
        Assert.Equal(["Hardware", "Software", "Network", "Security", "Other"],
            Ui.Get<TreeView>(defaults.Panel<Control>("FaultCategories"), "_categoriesTreeView").Nodes.Cast<TreeNode>().Select(n => n.Text));
    }

    [Fact]
    public void ContactTimesRefuseBlankAndDuplicateAndContactDetailsAreSavedAndOpened()
    {
        var ui = new Ui();
        ui.Navigate("Contact");
        var panel = ui.Panel<Control>("Contact");
        var list = Ui.Get<ListBox>(panel, "_contactTimeListBox");
        var input = Ui.Get<TextBox>(panel, "_newContactTimeTextBox");

        input.Text = "Weekends";
        ui.Click(panel, "Add");
        input.Text = "   ";
        ui.Click(panel, "Add");
        input.Text = " Urgent ";
        ui.Click(panel, "Add");
        // The box still holds ' Urgent ' after Add, and the final list has Urgent only once, so
        // the padded entry was refused rather than added.
        Assert.Equal(" Urgent ", input.Text);
        list.SelectedIndex = 0;
        ui.Click(panel, "Remove");
        Ui.Get<TextBox>(panel, "_serviceDeskNameTextBox").Text = "Acme Help";
        Ui.Get<TextBox>(panel, "_serviceDeskPhoneTextBox").Text = "+64 4 555 0100";
        Ui.Get<TextBox>(panel, "_serviceDeskEmailTextBox").Text = "help@acme.example";

        using var reopened = SaveAndReopen(ui);
        var again = reopened.Panel<Control>("Contact");
        Assert.Equal(["Urgent", "Morning (8 AM - 12 PM)", "Afternoon (12 PM - 5 PM)", "Evening (5 PM - 9 PM)", "Weekends"],
            Ui.Get<ListBox>(again, "_contactTimeListBox").Items.Cast<string>());
        Assert.Equal(["Acme Help", "+64 4 555 0100", "help@acme.example"],
            new[] { "_serviceDeskNameTextBox", "_serviceDeskPhoneTextBox", "_serviceDeskEmailTextBox" }.Select(f => Read(again, f)));
    }
}
