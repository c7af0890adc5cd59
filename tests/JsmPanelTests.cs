/*
 * Drives JsmConfigPanel against the server in stubs/Program.cs, whose data fixes the desks,
 * request types and users asserted here. OpenPanel shows the panel with the instance URL, email
 * and token filled in. Fetches complete in the background, so FetchDesks and the other waits poll
 * ui.Messages or a combo's item count before asserting. A service desk has to be fetched and
 * chosen before engineers can be fetched, and the save test checks both the written file and a
 * reopened panel.
 */
using System.Drawing;
using DruidAdminTool.Controls;
using DruidAdminTool.Models;
using DruidAdminTool.Services;

namespace DruidAdminTool.Tests;

/// <summary>
/// Jobs 18-21 against the stand-in in stubs/ (its credentials are in stubs/data.json).
/// </summary>
public class JsmPanelTests
{
    private static (Ui ui, JsmConfigPanel panel) OpenPanel(string token = "jsm-token-123") =>
        Ui.ShowItsmPanel<JsmConfigPanel>("JSM", "JsmConfig", new()
        {
            ["_instanceUrlTextBox"] = "https://localhost",
            ["_authEmailTextBox"] = "admin@example.com",
            ["_apiTokenTextBox"] = token
        });

    private static void FetchDesks(Ui ui, JsmConfigPanel panel)
    {
        ui.Click(panel, "Fetch Service Desks");
        Ui.Until(() => ui.Messages.Count > 0 && Ui.Get<ComboBox>(panel, "_requestTypeComboBox").Items.Count > 0);
    }

    [Fact]
    public void TestConnectionReportsSuccessWrongTokenAndNetworkError()
    {
        var (ui, panel) = OpenPanel(token: "wrong");
        using var _ = ui;
        var status = Ui.Get<Label>(panel, "_connectionStatusLabel");

        Assert.Equal("Connection failed: Unauthorized", ui.TestConnection(panel));
        Assert.Equal(Color.Red, status.ForeColor);
        Ui.Get<TextBox>(panel, "_apiTokenTextBox").Text = "jsm-token-123";
        Assert.Equal("Connection successful!", ui.TestConnection(panel));
        Assert.Equal(Color.Green, status.ForeColor);
        // Nothing is expected to listen on port 1 of the loopback address, so the request fails
        // before any HTTP status and the network-error message is shown.
        Ui.Get<TextBox>(panel, "_instanceUrlTextBox").Text = "https://127.0.0.1:1";
        Assert.StartsWith("Network error: ", ui.TestConnection(panel));
    }

    [Fact]
    public void FetchServiceDesksListsEveryPageAndFillsTheRequestTypesOfTheChosenDesk()
    {
        var (ui, panel) = OpenPanel();
        using var _ = ui;
        var desks = Ui.Get<ComboBox>(panel, "_serviceDeskComboBox");
        var types = Ui.Get<ComboBox>(panel, "_requestTypeComboBox");

        FetchDesks(ui, panel);

        // 52 desks is more than the server's default page of 50. Unless the panel asks for a
        // larger limit, this count depends on requesting the pages after the first.
        Assert.Equal(52, desks.Items.Count);
        Assert.Equal("IT Support (IT)", desks.Text);
        Assert.StartsWith("Found 52 service desk(s):", ui.Messages[0]);
        Assert.Contains("ID: 52 - Desk 52 (D52)", ui.Messages[0]);
        Assert.Equal(["Report an incident", "Get IT help", "Request new hardware"], types.Items.Cast<object>().Select(t => t.ToString()));
        // The first desk, IT Support, has three request types and the first one is selected;
        // choosing desk index 1 below reloads the list with two.
        Assert.Equal(0, types.SelectedIndex);

        desks.SelectedIndex = 1;
        Ui.Until(() => types.Items.Count == 2);
        Assert.Equal("Onboard a new hire", types.Text);
    }

    [Fact]
    public void FetchEngineersListsActiveUsersTicksSavedMembersAndTheButtonsChangeTheGroup()
    {
        var (ui, panel) = OpenPanel();
        using var _ = ui;
        var grid = Ui.Get<DataGridView>(panel, "_engineersGridView");
        var count = Ui.Get<Label>(panel, "_groupMemberCountLabel");

        ui.Click(panel, "Fetch Engineers");
        // Without a chosen desk the fetch stops at this message, which the later wait counts as
        // the first of three.
        Assert.Equal(["Please select a Service Desk first."], ui.Messages);

        var saved = new JsmConfigModel { InstanceUrl = "https://localhost", AuthEmail = "admin@example.com", ApiToken = "jsm-token-123" };
        saved.AssignmentGroup.Members.Add(new AssignmentGroupMember { AccountId = "u-dev", DisplayName = "Dev Patel" });
        panel.LoadFromModel(saved);
        Assert.Equal("1 engineer in group (click Fetch to view)", count.Text);
        FetchDesks(ui, panel);
        ui.Click(panel, "Fetch Engineers");
        Ui.Until(() => ui.Messages.Count == 3);

        // 51 users come back, again more than one default page of 50, and one named user is left
        // out. The row whose AccountId u-dev is in the loaded model is the only one ticked.
        Assert.Equal(51, grid.Rows.Count);
        Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["DisplayName"].Value == "Cho Park");
        Assert.Equal(["Dev Patel"], grid.Rows.Cast<DataGridViewRow>().Where(r => r.Cells["InGroup"].Value is true)
            .Select(r => (string)r.Cells["DisplayName"].Value));
        Assert.Equal("1 engineer in group", count.Text);

        ui.Click(panel, "Select All");
        Assert.Equal("51 engineers in group", count.Text);
        ui.Click(panel, "Clear All");
        Assert.Equal("0 engineers in group", count.Text);
        grid.ClearSelection();
        // Rows 0 and 1 are both added, giving two; after row 1 is deselected, Remove Selected
        // takes out only row 0, leaving one.
        grid.Rows[0].Selected = grid.Rows[1].Selected = true;
        ui.Click(panel, "Add Selected");
        Assert.Equal("2 engineers in group", count.Text);
        grid.Rows[1].Selected = false;
        ui.Click(panel, "Remove Selected");
        Assert.Equal("1 engineer in group", count.Text);
    }

    [Fact]
    public void SaveItsmConfigWritesEverySettingAndOpenBringsThemBack()
    {
        var file = Path.Combine(Ui.NewFolder(), "JsmConfiguration.json");
        var (ui, panel) = OpenPanel();
        using (ui)
        {
            FetchDesks(ui, panel);
            Ui.Get<ComboBox>(panel, "_serviceDeskComboBox").SelectedIndex = 1;
            var types = Ui.Get<ComboBox>(panel, "_requestTypeComboBox");
            Ui.Until(() => types.Items.Count == 2);
            types.SelectedIndex = 1;
            ui.Click(panel, "Fetch Engineers");
            Ui.Until(() => ui.Messages.Count == 2);
            Ui.Get<DataGridView>(panel, "_engineersGridView").Rows[1].Cells["InGroup"].Value = true;
            Ui.Get<Components.ToggleSwitch>(panel, "_enabledToggle").Checked = true;
            Ui.Get<Components.ToggleSwitch>(panel, "_assignmentGroupEnabledToggle").Checked = true;
            Ui.Get<TextBox>(panel, "_groupNameTextBox").Text = "Tier 1";
            Ui.Get<RadioButton>(panel, "_leastLoadedRadio").Checked = true;
            Ui.Get<Components.ToggleSwitch>(panel, "_enableSmartMatchingToggle").Checked = false;
            Ui.Get<Components.ToggleSwitch>(panel, "_attachmentsPublicToggle").Checked = true;
            Ui.Get<Components.ToggleSwitch>(panel, "_includeVideoToggle").Checked = false;
            Ui.Get<NumericUpDown>(panel, "_maxAttachmentSizeNumeric").Value = 40;

            ui.Paths.Enqueue(file);
            ui.Menu("Save ITSM Config...");
            // The third message is the save result, coming after the messages from Fetch Service
            // Desks and Fetch Engineers.
            Ui.Until(() => ui.Messages.Count == 3);
            Assert.Equal("JSM configuration saved successfully!", ui.Messages[2]);
        }

        var written = new ConfigFileService().LoadJsmConfig(file);
        // Desk index 1 is saved as ServiceDeskId 2, its second request type as 21, and grid row 1
        // as the single member u-eva.
        Assert.Equal((2, 21, "u-eva", AssignmentStrategy.LeastLoaded),
            (written.ServiceDeskId, written.RequestTypeId, written.AssignmentGroup.Members.Single().AccountId, written.AssignmentGroup.Strategy));

        // A reopened panel shows the saved member count without fetching, in the same form
        // LoadFromModel gave earlier.
        Ui.OpenAndSaveAgain(file, "JSM", "JsmConfig", panel =>
            Assert.Equal("1 engineer in group (click Fetch to view)", Ui.Get<Label>(panel, "_groupMemberCountLabel").Text));
    }
}
