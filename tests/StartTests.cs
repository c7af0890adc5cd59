/*
 * Checks the main window as it opens, how the navigation buttons show panels and switch the two
 * save buttons, and how the ITSM provider choice limits the integration entries. Parallel test
 * runs are turned off for the whole assembly, since each Ui shows a real window and the dialog
 * answering goes through a static field.
 */
using DruidAdminTool.Shared;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DruidAdminTool.Tests;

/// <summary>
/// Jobs 1-3: the main window, its navigation and the ITSM provider filter.
/// </summary>
public class StartTests
{
    private static readonly string[] AppKeys =
        ["General", "Collectors", "Network", "DiskPerformance", "EventLog", "Locations", "FaultCategories", "Contact"];

    [Fact]
    public void MainWindowOpensOnGeneralWithMenusNavigationAndToolbar()
    {
        using var ui = new Ui();

        Assert.Equal("Druid Admin Tool - Configuration Builder", ui.Form.Text);
        Assert.Equal(["&File", "&Help"], ui.Get<MenuStrip>("_menuStrip").Items.Cast<ToolStripItem>().Select(i => i.Text));
        // Visible navigation buttons, read top to bottom by their Tag keys, must be exactly the
        // eight app panels in order, so no ITSM entry shows before a provider is chosen.
        Assert.Equal(AppKeys, ui.NavButtons().Where(b => b.Visible).OrderBy(b => b.Top).Select(b => (string)b.Tag));
        Assert.Contains(Ui.Descendants(ui.Form).OfType<Label>(), l => l.Text == "ITSM INTEGRATIONS" && l.Visible);
        Assert.True(ui.Panel<Control>("General").Visible);
        var toolbar = Ui.Descendants(ui.Get<Panel>("_toolbarPanel")).OfType<Button>().ToList();
        Assert.Equal(["Open...", "Save AppPrefs", "Save ITSM Config", "Export All"], toolbar.Select(b => b.Text));
        // On General, Save AppPrefs is enabled and the ITSM save button is not.
        Assert.True(toolbar[1].Enabled);
        Assert.False(toolbar[2].Enabled);
    }

    [Fact]
    public void NavigationShowsAndHighlightsThePanelAndPicksTheSaveButton()
    {
        using var ui = new Ui();
        var panels = ui.Get<Dictionary<string, Control>>("_configPanels");
        var saveApp = ui.Get<Button>("_saveAppPrefsButton");
        var saveItsm = ui.Get<Button>("_saveItsmConfigButton");

        // Visits the other seven panels and then General last, so General is also checked after
        // leaving it.
        foreach (var key in AppKeys.Skip(1).Append("General"))
        {
            ui.Navigate(key);
            Assert.Equal([key], panels.Where(p => p.Value.Visible).Select(p => p.Key));
            Assert.Equal(DruidPalette.Amethyst, ui.NavButtons().Single(b => (string)b.Tag == key).BackColor);
            Assert.True(saveApp.Enabled);
            Assert.False(saveItsm.Enabled);
        }

        // Showing an ITSM panel flips which save button is enabled and renames the ITSM one after
        // its provider.
        ui.ChooseProvider("ServiceNow");
        ui.Navigate("ServiceNowConfig");
        Assert.True(panels["ServiceNowConfig"].Visible);
        Assert.Contains(Ui.Descendants(panels["ServiceNowConfig"]).OfType<Label>(), l => l.Text == "Coming Soon");
        Assert.False(saveApp.Enabled);
        Assert.True(saveItsm.Enabled);
        Assert.Equal("Save SN Config", saveItsm.Text);
    }

    [Fact]
    public void ItsmProviderShowsOnlyItsEntryAndHidingTheShownPanelFallsBackToGeneral()
    {
        using var ui = new Ui();
        var panels = ui.Get<Dictionary<string, Control>>("_configPanels");
        IEnumerable<string> ItsmShown() => ui.Get<Dictionary<string, Button>>("_itsmNavButtons").Where(b => b.Value.Visible).Select(b => b.Key);

        Assert.Empty(ItsmShown());
        ui.ChooseProvider("JSM");
        Assert.Equal(["JsmConfig"], ItsmShown());
        ui.ChooseProvider("ConnectWise");
        Assert.Equal(["ConnectWiseConfig"], ItsmShown());

        ui.Navigate("ConnectWiseConfig");
        Assert.Equal("Save CW Config", ui.Get<Button>("_saveItsmConfigButton").Text);
        ui.ChooseProvider("None");
        // Choosing None while the ConnectWise panel is shown must hide it and fall back to
        // General; ChooseProvider does not pump, so pending messages are run here before checking.
        Ui.Pump();
        Assert.Empty(ItsmShown());
        Assert.Equal(["General"], panels.Where(p => p.Value.Visible).Select(p => p.Key));
        Assert.True(ui.Get<Button>("_saveAppPrefsButton").Enabled);
    }
}
