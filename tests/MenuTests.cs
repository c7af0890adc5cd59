/*
 * Drives the File and Help menus and the toolbar of a live MainForm through the Ui helper, which
 * answers file and folder dialogs from its Paths queue and records message-box texts. Each test
 * works in its own temp folder. Results are checked on the panels' private controls and by reading
 * the written files back through ConfigFileService.
 */
using DruidAdminTool.Forms;
using DruidAdminTool.Models;
using DruidAdminTool.Services;

namespace DruidAdminTool.Tests;

/// <summary>
/// Jobs 12-17: the File and Help menus and the toolbar.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Searches only under the toolbar panel, so a button elsewhere with the same caption is never
    /// pressed; Ui.Click takes the first visible button whose text matches exactly.
    /// </summary>
    private static void ClickToolbar(Ui ui, string caption) => ui.Click(ui.Get<Panel>("_toolbarPanel"), caption);

    [Fact]
    public void OpenDetectsEachKindOfFileAndRefusesOthers()
    {
        var folder = Ui.NewFolder();
        var service = new ConfigFileService();
        // Writes one file of each known kind, then a valid JSON file with no recognised key and a
        // truncated one, which must give two different failure messages.
        service.SaveAppPreference(new AppPreferenceModel { RegisteredName = "Acme", ItsmProvider = "JSM" }, Path.Combine(folder, "app.json"));
        service.SaveJsmConfig(new JsmConfigModel { InstanceUrl = "https://acme.example" }, Path.Combine(folder, "jsm.json"));
        service.SaveConnectWiseConfig(new ConnectWiseConfigModel { CompanyId = "acme" }, Path.Combine(folder, "cw.json"));
        File.WriteAllText(Path.Combine(folder, "other.json"), "{ \"Name\": \"not a configuration\" }");
        File.WriteAllText(Path.Combine(folder, "broken.json"), "{ \"ProductCode\": ");
        using var ui = new Ui();

        foreach (var name in new[] { "app.json", "jsm.json", "cw.json", "other.json", "broken.json" })
        {
            ui.Paths.Enqueue(Path.Combine(folder, name));
            ClickToolbar(ui, "Open...");
        }

        Assert.Equal(["AppPreference configuration loaded successfully!", "JSM configuration loaded successfully!",
            "ConnectWise configuration loaded successfully!", "Could not determine configuration file type."], ui.Messages.Take(4));
        // The truncated file fails while loading, so only the message prefix is checked.
        Assert.StartsWith("Failed to open file: ", ui.Messages[4]);
        Assert.Equal("Acme", Ui.Get<TextBox>(ui.Panel<Control>("General"), "_registeredNameTextBox").Text);
        // app.json names JSM as its provider, so loading it must also reveal that provider's
        // navigation button.
        Assert.True(ui.Get<Dictionary<string, Button>>("_itsmNavButtons")["JsmConfig"].Visible);
        Assert.Equal("https://acme.example", Ui.Get<TextBox>(ui.Panel<Control>("JsmConfig"), "_instanceUrlTextBox").Text);
        Assert.Equal("acme", Ui.Get<TextBox>(ui.Panel<Control>("ConnectWiseConfig"), "_companyIdTextBox").Text);
    }

    [Fact]
    public void SaveAppPrefsOnTheToolbarWritesAllEightPanels()
    {
        var file = Path.Combine(Ui.NewFolder(), "AppPreference.json");
        using var ui = new Ui();
        // One field on each of the eight panels is changed, so a panel left out of the save would
        // come back as a default in the reloaded file.
        Ui.Get<TextBox>(ui.Panel<Control>("General"), "_productCodeTextBox").Text = "DLX";
        Ui.Get<NumericUpDown>(ui.Panel<Control>("Collectors"), "_videoFrameRateNumeric").Value = 25;
        Ui.Get<NumericUpDown>(ui.Panel<Control>("Network"), "_defaultPingCountNumeric").Value = 3;
        Ui.Get<NumericUpDown>(ui.Panel<Control>("DiskPerformance"), "_monitoringDurationNumeric").Value = 30;
        Ui.Get<NumericUpDown>(ui.Panel<Control>("EventLog"), "_timeRangeHoursNumeric").Value = 72;
        Ui.Get<ComboBox>(ui.Panel<Control>("Locations"), "_defaultLocationComboBox").SelectedItem = "Roaming";
        Ui.Get<TextBox>(ui.Panel<Control>("FaultCategories"), "_versionTextBox").Text = "3.1";
        Ui.Get<TextBox>(ui.Panel<Control>("Contact"), "_serviceDeskNameTextBox").Text = "Desk";

        ui.Paths.Enqueue(file);
        ClickToolbar(ui, "Save AppPrefs");

        var saved = new ConfigFileService().LoadAppPreference(file);
        // The last value, five, is the fault category count, which the test never edits, so the
        // categories already on the panel must be saved too.
        Assert.Equal(("DLX", 25, 3, 30, 72, "Roaming", "3.1", "Desk", 5),
            (saved.ProductCode, saved.VideoFrameRate, saved.NetworkTargets.DefaultPingCount, saved.DiskPerformanceSettings.MonitoringDurationSeconds,
             saved.EventLogSettings.TimeRangeHours, saved.WorkLocations.DefaultLocation, saved.FaultCategories.Version, saved.ServiceDeskContact.Name,
             saved.FaultCategories.Categories.Count));
    }

    [Fact]
    public void SaveItsmConfigOnServiceNowAndAutoTaskWritesNoFile()
    {
        var folder = Ui.NewFolder();
        using var ui = new Ui();

        // One unimplemented provider is saved from the toolbar and the other from the File menu; a
        // path is queued each time in case a dialog opens, and the empty folder shows nothing was
        // written.
        ui.ChooseProvider("ServiceNow");
        ui.Navigate("ServiceNowConfig");
        ui.Paths.Enqueue(Path.Combine(folder, "ServiceNowConfiguration.json"));
        ClickToolbar(ui, "Save SN Config");
        ui.ChooseProvider("AutoTask");
        ui.Navigate("AutoTaskConfig");
        ui.Paths.Enqueue(Path.Combine(folder, "AutoTaskConfiguration.json"));
        ui.Menu("Save ITSM Config...");

        Assert.Equal(["This ITSM provider is not yet implemented.", "This ITSM provider is not yet implemented."], ui.Messages);
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Theory]
    [InlineData("None", new[] { "AppPreference.json" })]
    [InlineData("JSM", new[] { "AppPreference.json", "JsmConfiguration.json" })]
    [InlineData("ConnectWise", new[] { "AppPreference.json", "ConnectWiseConfiguration.json" })]
    public void ExportAllWritesAppPreferenceAndTheActiveProvidersFile(string provider, string[] expected)
    {
        var folder = Ui.NewFolder();
        using var ui = new Ui();
        ui.ChooseProvider(provider);

        ui.Paths.Enqueue(folder);
        ClickToolbar(ui, "Export All");

        // Export All reports in one message box; file lines begin with two spaces and a dash, and
        // Substring(4) strips that prefix.
        var listed = ui.Messages.Single().Split('\n').Where(l => l.StartsWith("  - ")).Select(l => l.Substring(4));
        Assert.Equal(expected, listed);
        // Ordering by length gives the expected order, since AppPreference.json, 18 characters, is
        // shorter than either provider file name.
        Assert.Equal(expected, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n.Length));
        Assert.Equal(provider, new ConfigFileService().LoadAppPreference(Path.Combine(folder, "AppPreference.json")).ItsmProvider);
    }

    [Fact]
    public void AboutShowsNameVersionAndLinksThatGoToTheBrowser()
    {
        var bin = Ui.NewFolder();
        var opened = Path.Combine(bin, "opened");
        // The script appends its first argument to the opened file; with its folder prepended to
        // PATH, a lookup of xdg-open finds it, so each launched link becomes one line.
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" >> '{opened}'\n");
        System.Diagnostics.Process.Start("chmod", $"+x {bin}/xdg-open").WaitForExit();
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", $"{bin}:{path}");
        var texts = new List<string>();
        using var ui = new Ui
        {
            OtherDialog = about =>
            {
                // Runs before the About window closes: collects every label text and fires the
                // protected OnLinkClicked by reflection for each link label with a link, as a
                // click would.
                var labels = Ui.Descendants(about).OfType<Label>().ToList();
                texts.AddRange(labels.Select(l => l.Text));
                foreach (var link in labels.OfType<LinkLabel>().Where(l => l.Links.Count > 0))
                {
                    Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                }
            }
        };

        try
        {
            ui.Menu("About Druid Admin Tool");
            // The script runs as a separate process, so messages are pumped until the file holds
            // three lines or the 30-second default timeout fails the test.
            Ui.Until(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 3);
        }
        finally
        {
            // Restores PATH even when waiting fails, so later tests in this process see the
            // original search path.
            Environment.SetEnvironmentVariable("PATH", path);
        }

        var version = typeof(MainForm).Assembly.GetName().Version!;
        Assert.Contains("Druid Admin Tool", texts);
        Assert.Contains($"Version {version.Major}.{version.Minor}.{version.Build}", texts);
        Assert.Contains("Configuration Builder for Druid Diagnostics", texts);
        Assert.Contains(texts, t => t.StartsWith("Copyright"));
        Assert.Equal(["https://www.northwindstudio.example", "https://www.northwindstudio.example/privacy",
            "https://www.northwindstudio.example/terms-and-conditions"], File.ReadAllLines(opened).OrderBy(url => url));
    }

    [Fact]
    public void ExitClosesTheWindow()
    {
        using var ui = new Ui();
        ui.Menu("Exit");
        Assert.True(ui.Form.IsDisposed);
    }
}
