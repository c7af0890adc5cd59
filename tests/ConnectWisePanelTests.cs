/*
 * Drives ConnectWiseConfigPanel against the server in stubs/Program.cs, whose data fixes the names
 * and ids asserted here. OpenPanel shows the panel with credentials filled in. Fetches complete in
 * the background, so FetchBoards, ChooseBoard and the local Search poll with Ui.Until for a state
 * that appears only once results are in. Later steps depend on earlier ones: boards must be
 * fetched before one can be chosen, and choosing a board fills its type, subtype, item and status
 * lists.
 */
using DruidAdminTool.Controls;
using DruidAdminTool.Models;
using DruidAdminTool.Services;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Tests;

/// <summary>
/// Jobs 22-26 against the stand-in in stubs/ (its credentials are in stubs/data.json).
/// </summary>
public class ConnectWisePanelTests
{
    /// <summary>
    /// The server compares the Authorization header with one built from
    /// companyId+publicKey:privateKey, so changing only the private key is enough to get a 401.
    /// </summary>
    private static (Ui ui, ConnectWiseConfigPanel panel) OpenPanel(string privateKey = "cw-private") =>
        Ui.ShowItsmPanel<ConnectWiseConfigPanel>("ConnectWise", "ConnectWiseConfig", new()
        {
            ["_companyIdTextBox"] = "druid",
            ["_publicKeyTextBox"] = "cw-public",
            ["_privateKeyTextBox"] = privateKey
        });

    private static IEnumerable<string?> Texts(ComboBox combo) => combo.Items.Cast<object>().Select(i => i.ToString());

    private static void FetchBoards(Ui ui, ConnectWiseConfigPanel panel)
    {
        ui.Click(panel, "Fetch Boards");
        // Waiting on the message alone could assert before the first board's lists load, so the
        // type list must also have items.
        Ui.Until(() => ui.Messages.Count > 0 && Ui.Get<ComboBox>(panel, "_typeComboBox").Items.Count > 0);
    }

    private static void ChooseBoard(ConnectWiseConfigPanel panel, string name)
    {
        var boards = Ui.Get<ComboBox>(panel, "_boardComboBox");
        // Single throws unless exactly one board has this name.
        boards.SelectedItem = boards.Items.Cast<ConnectWiseBoard>().Single(b => b.Name == name);
        Ui.Until(() => Ui.Get<ComboBox>(panel, "_statusComboBox").Items.Count > 0);
    }

    [Fact]
    public void TestConnectionShowsTheVersionOrAnAuthenticationFailure()
    {
        var (ui, panel) = OpenPanel(privateKey: "wrong");
        using var _ = ui;
        var status = Ui.Get<Label>(panel, "_connectionStatusLabel");

        Assert.Equal("Authentication failed. Check your Company ID, Public Key, and Private Key.", ui.TestConnection(panel));
        Assert.Equal(DruidPalette.RubyRed, status.ForeColor);
        Ui.Get<TextBox>(panel, "_privateKeyTextBox").Text = "cw-private";
        Assert.Equal("Connected to ConnectWise v2025.1.12345", ui.TestConnection(panel));
        Assert.Equal(DruidPalette.ForestGreen, status.ForeColor);
    }

    [Fact]
    public void FetchBoardsListsActiveBoardsAndPrioritiesAndABoardFillsItsLists()
    {
        var (ui, panel) = OpenPanel();
        using var _ = ui;
        var saved = new ConnectWiseConfigModel
        {
            CompanyId = "druid", PublicKey = "cw-public", PrivateKey = "cw-private",
            BoardId = 1, TypeId = 102, TypeName = "Request", SubtypeId = 111, ItemId = 122, StatusId = 131
        };
        panel.LoadFromModel(saved);

        FetchBoards(ui, panel);
        panel.SaveToModel(saved);
        // Board 1, which the save test below writes for Service Desk, is not reselected after the
        // fetch. The first listed board, Board 004 with id 4, is taken instead. The type falls
        // back to 0 and an empty name, subtype and item fall back to null, and status falls back
        // to 0.
        Assert.Equal((4, 0, "", null, null, 0), (saved.BoardId, saved.TypeId, saved.TypeName, saved.SubtypeId, saved.ItemId, saved.StatusId));

        var boards = Texts(Ui.Get<ComboBox>(panel, "_boardComboBox")).ToList();
        Assert.Equal(98, boards.Count);
        Assert.Equal(["Board 004", "Service Desk"], new[] { boards.First(), boards.Last() });
        Assert.DoesNotContain("Old Helpdesk", boards);
        Assert.Contains("Board 103", boards);
        Assert.Equal("Priority 3 - Normal", Ui.Get<ComboBox>(panel, "_priorityComboBox").Text);
        Assert.Equal("Found 98 active board(s) and 4 priority level(s).", ui.Messages[0]);

        ChooseBoard(panel, "Service Desk");
        // The type, subtype and item lists start with (None); the status list has no such entry.
        Assert.Equal(["(None)", "Incident", "Request"], Texts(Ui.Get<ComboBox>(panel, "_typeComboBox")));
        Assert.Equal(["(None)", "Hardware", "Software"], Texts(Ui.Get<ComboBox>(panel, "_subtypeComboBox")));
        Assert.Equal(["(None)", "Laptop", "Printer"], Texts(Ui.Get<ComboBox>(panel, "_itemComboBox")));
        Assert.Equal(["New", "In Progress"], Texts(Ui.Get<ComboBox>(panel, "_statusComboBox")));
        Assert.Equal("(None)", Ui.Get<ComboBox>(panel, "_typeComboBox").Text);
    }

    [Fact]
    public void SearchFindsCompaniesByNamePartListsAllWhenBlankAndSaysWhenNoneMatch()
    {
        var (ui, panel) = OpenPanel();
        using var _ = ui;
        var search = Ui.Get<TextBox>(panel, "_companySearchTextBox");
        var companies = Ui.Get<ComboBox>(panel, "_defaultCompanyComboBox");
        // A searching marker is added before the click so the wait can see the panel replace the
        // list. The re-enabled Search button marks the end even when no company matches.
        List<string?> Search(string text)
        {
            search.Text = text;
            companies.Items.Add("searching");
            ui.Click(panel, "Search");
            Ui.Until(() => !companies.Items.Contains("searching") && Ui.Get<Button>(panel, "_searchCompanyButton").Enabled);
            return Texts(companies).ToList();
        }

        // A quote and a backslash in the search text reach the server escaped and still find one
        // company each. Only the search with no match adds a message.
        Assert.Equal(["O'Brien & Sons (OBrien)"], Search("o'b"));
        Assert.Equal(["Back\\Slash Co (Backslash)"], Search("k\\s"));
        Assert.Equal(50, Search("  ").Count);
        Assert.Empty(Search("nothing like it"));
        Assert.Equal(["No companies found matching your search."], ui.Messages);
    }

    [Fact]
    public void FetchMembersListsActiveMembersTicksSavedOnesAndTheButtonsChangeTheGroup()
    {
        var (ui, panel) = OpenPanel();
        using var _ = ui;
        var grid = Ui.Get<DataGridView>(panel, "_membersGridView");
        var count = Ui.Get<Label>(panel, "_groupMemberCountLabel");
        var saved = new ConnectWiseConfigModel { CompanyId = "druid", PublicKey = "cw-public", PrivateKey = "cw-private" };
        saved.AssignmentGroup.Members.Add(new ConnectWiseAssignmentMember { MemberId = 153, Name = "Dana Ray" });
        panel.LoadFromModel(saved);
        Assert.Equal("1 member in group (click Fetch to view)", count.Text);

        ui.Click(panel, "Fetch Members");
        Ui.Until(() => ui.Messages.Count == 1);

        Assert.Equal(["Alex Lee", "Bo Kim", "Dana Ray"], grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value));
        Assert.Equal([false, false, true], grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["InGroup"].Value));
        Assert.Equal("1 member in group", count.Text);
        ui.Click(panel, "Select All");
        Assert.Equal("3 members in group", count.Text);
        // Row 0 stays selected after Remove Selected because nothing clears it. Add Selected below
        // therefore adds both row 0 and row 1, giving two members and an InGroup column of true,
        // true, false.
        grid.ClearSelection();
        grid.Rows[0].Selected = true;
        ui.Click(panel, "Remove Selected");
        Assert.Equal("2 members in group", count.Text);
        ui.Click(panel, "Clear All");
        grid.Rows[1].Selected = true;
        ui.Click(panel, "Add Selected");
        Assert.Equal("2 members in group", count.Text);
        Assert.Equal([true, true, false], grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["InGroup"].Value));
        ui.Click(panel, "Clear All");
        Assert.Equal("0 members in group", count.Text);
        panel.SaveToModel(saved);
        Assert.Empty(saved.AssignmentGroup.Members);
    }

    [Fact]
    public void SaveItsmConfigWritesTheChoicesAndOpenThenSaveKeepsTheIds()
    {
        var file = Path.Combine(Ui.NewFolder(), "ConnectWiseConfiguration.json");
        var (ui, panel) = OpenPanel();
        using (ui)
        {
            Ui.Get<ComboBox>(panel, "_serverUrlComboBox").SelectedIndex = 1;
            FetchBoards(ui, panel);
            ChooseBoard(panel, "Service Desk");
            // (None) sits at index 0 of the type, subtype and item lists, so these picks are
            // Request 102, Hardware 111 and Printer 122. Statuses have no (None), so status index
            // 1 is In Progress, 132, as checked below.
            Ui.Get<ComboBox>(panel, "_typeComboBox").SelectedIndex = 2;
            Ui.Get<ComboBox>(panel, "_subtypeComboBox").SelectedIndex = 1;
            Ui.Get<ComboBox>(panel, "_itemComboBox").SelectedIndex = 2;
            Ui.Get<ComboBox>(panel, "_priorityComboBox").SelectedIndex = 0;
            Ui.Get<ComboBox>(panel, "_statusComboBox").SelectedIndex = 1;
            Ui.Get<TextBox>(panel, "_companySearchTextBox").Text = "fabrikam";
            ui.Click(panel, "Search");
            Ui.Until(() => Ui.Get<ComboBox>(panel, "_defaultCompanyComboBox").Items.Count == 1);
            ui.Click(panel, "Fetch Members");
            // Two messages are expected, one from Fetch Boards and one from Fetch Members, because
            // a search that finds a company adds none.
            Ui.Until(() => ui.Messages.Count == 2);
            // Grid row 1 is written as the single member 151.
            Ui.Get<DataGridView>(panel, "_membersGridView").Rows[1].Cells["InGroup"].Value = true;
            Ui.Get<RadioButton>(panel, "_unassignedRadio").Checked = true;

            ui.Paths.Enqueue(file);
            ui.Menu("Save ITSM Config...");
            Assert.Equal("ConnectWise configuration saved successfully!", ui.Messages.Last());
        }

        var written = new ConfigFileService().LoadConnectWiseConfig(file);
        Assert.Equal(("eu.myconnectwise.net", 1, 102, 111, 122, 1, 132, 252, "Fabrikam Inc"),
            (written.ServerUrl, written.BoardId, written.TypeId, written.SubtypeId, written.ItemId, written.PriorityId,
             written.StatusId, written.DefaultCompanyId, written.DefaultCompanyName));
        Assert.Equal((151, ConnectWiseAssignmentStrategy.Unassigned),
            (written.AssignmentGroup.Members.Single().MemberId, written.AssignmentGroup.Strategy));

        // After reopening, the server combo must show the Europe label for the
        // eu.myconnectwise.net picked at index 1.
        Ui.OpenAndSaveAgain(file, "ConnectWise", "ConnectWiseConfig", panel =>
            Assert.Equal("Europe (eu.myconnectwise.net)", Ui.Get<ComboBox>(panel, "_serverUrlComboBox").Text));
    }
}
