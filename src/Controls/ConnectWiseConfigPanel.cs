/*
 * Builds a scrollable settings panel for the ConnectWise Manage integration and copies its state
 * to and from a ConnectWiseConfigModel. LoadFromModel fills the controls and parks board, lookup
 * and company IDs in pending fields, because the combo boxes stay empty until the user fetches
 * data. SaveToModel writes the controls back and falls back to those pending values, or to the
 * stored group members, for anything not fetched. Every network action first calls
 * ConfigureService, so the shared ConnectWiseApiService uses whatever server and keys are
 * currently entered. Choosing a board triggers a second fetch that fills that board's type,
 * subtype, item and status lists.
 */
using System.Text.Json;
using DruidAdminTool.Models;
using DruidAdminTool.Services;
using DruidAdminTool.Shared;
using DruidAdminTool.Components;

namespace DruidAdminTool.Controls;

public partial class ConnectWiseConfigPanel : UserControl
{
    /// <summary>
    /// Control fields are assigned in InitializeComponent; null! only silences nullable warnings
    /// until then.
    /// </summary>
    private ToggleSwitch _enabledToggle = null!;
    /// <summary>
    /// Items are ServerUrlItem entries; ConfigureService and SaveToModel read their Url.
    /// </summary>
    private ComboBox _serverUrlComboBox = null!;
    private TextBox _companyIdTextBox = null!;
    private TextBox _publicKeyTextBox = null!;
    private TextBox _privateKeyTextBox = null!;
    private Button _testConnectionButton = null!;
    private Label _connectionStatusLabel = null!;
    private Button _fetchBoardsButton = null!;
    /// <summary>
    /// Holds ConnectWiseBoard objects; its SelectedIndexChanged handler reloads the type, subtype,
    /// item and status lists below it.
    /// </summary>
    private ComboBox _boardComboBox = null!;
    /// <summary>
    /// Type, subtype and item lists start with a "(None)" string once a board loads, so a selected
    /// item that is not a ConnectWiseBoardItem means no choice.
    /// </summary>
    private ComboBox _typeComboBox = null!;
    private ComboBox _subtypeComboBox = null!;
    private ComboBox _itemComboBox = null!;
    private ComboBox _priorityComboBox = null!;
    private ComboBox _statusComboBox = null!;
    /// <summary>
    /// Feeds SearchCompaniesAsync, whose ConnectWiseCompany results fill _defaultCompanyComboBox.
    /// </summary>
    private TextBox _companySearchTextBox = null!;
    private Button _searchCompanyButton = null!;
    private ComboBox _defaultCompanyComboBox = null!;
    private ToggleSwitch _assignmentGroupEnabledToggle = null!;
    private TextBox _groupNameTextBox = null!;
    private Button _fetchMembersButton = null!;
    /// <summary>
    /// Columns are InGroup (checkbox, index 0), Name, Identifier, Email and a hidden MemberId;
    /// SaveToModel and the count logic read them by name.
    /// </summary>
    private DataGridView _membersGridView = null!;
    private RadioButton _roundRobinRadio = null!;
    private RadioButton _leastLoadedRadio = null!;
    private RadioButton _unassignedRadio = null!;
    private Label _groupMemberCountLabel = null!;
    private ToggleSwitch _enableSmartMatchingToggle = null!;
    private ToggleSwitch _includeHtmlReportToggle = null!;
    private ToggleSwitch _includeZipArchiveToggle = null!;
    private ToggleSwitch _includeScreenshotsToggle = null!;
    private ToggleSwitch _includeVideoToggle = null!;
    private NumericUpDown _maxAttachmentSizeNumeric = null!;

    /// <summary>
    /// One service instance is reused by every fetch; ConfigureService reconfigures it before each
    /// call.
    /// </summary>
    private readonly ConnectWiseApiService _cwService = new();
    /// <summary>
    /// Filtered copies of the last fetch results; the combo boxes hold these same objects, which
    /// SaveToModel reads back through SelectedItem.
    /// </summary>
    private List<ConnectWiseBoard> _boards = new();
    private List<ConnectWiseBoardItem> _types = new();
    private List<ConnectWiseBoardItem> _subtypes = new();
    private List<ConnectWiseBoardItem> _items = new();
    private List<ConnectWisePriority> _priorities = new();
    private List<ConnectWiseBoardStatus> _statuses = new();
    private List<ConnectWiseCompany> _companies = new();
    private List<ConnectWiseMember> _members = new();
    /// <summary>
    /// The member list from the last LoadFromModel. It ticks matching rows when members are
    /// fetched, and SaveToModel writes it back unchanged when the grid has no rows.
    /// </summary>
    private List<ConnectWiseAssignmentMember> _storedGroupMembers = new();

    // Predefined server options for ConnectWise Manage
    private static readonly (string Url, string Name)[] ServerOptions =
    [
        ("na.myconnectwise.net", "North America (na.myconnectwise.net)"),
        ("eu.myconnectwise.net", "Europe (eu.myconnectwise.net)"),
        ("au.myconnectwise.net", "Australia (au.myconnectwise.net)"),
        ("staging.connectwisedev.com", "Staging (staging.connectwisedev.com)")
    ];

    // Pending values set by LoadFromModel before data is fetched
    private int _pendingBoardId;
    private int _pendingTypeId;
    /// <summary>
    /// Nullable to match the model, where null means no subtype or item.
    /// </summary>
    private int? _pendingSubtypeId;
    private int? _pendingItemId;
    private int _pendingPriorityId;
    private int _pendingStatusId;
    private int _pendingDefaultCompanyId;
    /// <summary>
    /// Names are kept only for board and default company; SaveToModel restores type, subtype, item,
    /// priority and status by ID alone, leaving the model's existing name values in place.
    /// </summary>
    private string _pendingBoardName = string.Empty;
    private string _pendingDefaultCompanyName = string.Empty;

    public ConnectWiseConfigPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds every control in code and adds them top to bottom to one FlowLayoutPanel in section
    /// order. Defaults set here (smart matching, ZIP, screenshots and video on, 25 MB limit, round
    /// robin) last only until LoadFromModel overwrites them. The grid's
    /// CurrentCellDirtyStateChanged handler commits a checkbox edit at once, because a DataGridView
    /// otherwise holds the new value until the cell loses focus, and CellValueChanged, which
    /// refreshes the member count, would lag behind the click.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();

        AutoScroll = true;
        Dock = DockStyle.Fill;
        Padding = new Padding(10);
        BackColor = Color.White;

        var mainPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = false,
            AutoScroll = true,
            Padding = new Padding(0)
        };

        // Title
        mainPanel.Controls.Add(CreateTitle("ConnectWise Manage"));
        mainPanel.Controls.Add(CreateDescription("Configure ConnectWise integration for automatic ticket creation."));
        mainPanel.Controls.Add(CreateSpacer(20));

        // Enable toggle
        var (enabledToggle, enabledRow) = CreateToggleRow("Enable ConnectWise Integration", "Automatically create tickets in ConnectWise Manage");
        _enabledToggle = enabledToggle;
        mainPanel.Controls.Add(enabledRow);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Connection Settings
        mainPanel.Controls.Add(CreateSectionHeader("Connection Settings"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var (serverUrlComboBox, serverUrlRow) = CreateServerUrlComboBoxRow("Server:", 400);
        _serverUrlComboBox = serverUrlComboBox;
        mainPanel.Controls.Add(serverUrlRow);

        var (companyIdTextBox, companyIdRow) = CreateTextBoxRow("Company ID:", "your_company", 300);
        _companyIdTextBox = companyIdTextBox;
        mainPanel.Controls.Add(companyIdRow);

        var (publicKeyTextBox, publicKeyRow) = CreateTextBoxRow("Public Key:", "API public key", 300);
        _publicKeyTextBox = publicKeyTextBox;
        mainPanel.Controls.Add(publicKeyRow);

        var (privateKeyTextBox, privateKeyRow) = CreatePasswordRow("Private Key:", "API private key", 300);
        _privateKeyTextBox = privateKeyTextBox;
        mainPanel.Controls.Add(privateKeyRow);

        var testConnectionPanel = new Panel
        {
            Height = 40,
            Width = 600,
            Margin = new Padding(0, 10, 0, 10)
        };
        _testConnectionButton = CreateButton("Test Connection", async (_, _) => await TestConnectionAsync());
        _testConnectionButton.Location = new Point(0, 5);
        _connectionStatusLabel = new Label
        {
            Text = "",
            Font = new Font("Segoe UI", 9),
            AutoSize = true,
            Location = new Point(140, 10)
        };
        testConnectionPanel.Controls.Add(_testConnectionButton);
        testConnectionPanel.Controls.Add(_connectionStatusLabel);
        mainPanel.Controls.Add(testConnectionPanel);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Service Board Selection
        mainPanel.Controls.Add(CreateSectionHeader("Service Board Selection"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var fetchBoardsPanel = new Panel
        {
            Height = 40,
            Width = 600,
            Margin = new Padding(0, 5, 0, 10)
        };
        _fetchBoardsButton = CreateButton("Fetch Boards", async (_, _) => await FetchBoardsAsync());
        _fetchBoardsButton.Location = new Point(0, 5);
        fetchBoardsPanel.Controls.Add(_fetchBoardsButton);
        mainPanel.Controls.Add(fetchBoardsPanel);

        var (boardComboBox, boardRow) = CreateComboBoxRow("Service Board:", 400);
        _boardComboBox = boardComboBox;
        _boardComboBox.SelectedIndexChanged += async (_, _) => await OnBoardChangedAsync();
        mainPanel.Controls.Add(boardRow);

        var (typeComboBox, typeRow) = CreateComboBoxRow("Ticket Type:", 400);
        _typeComboBox = typeComboBox;
        mainPanel.Controls.Add(typeRow);

        var (subtypeComboBox, subtypeRow) = CreateComboBoxRow("Subtype:", 400);
        _subtypeComboBox = subtypeComboBox;
        mainPanel.Controls.Add(subtypeRow);

        var (itemComboBox, itemRow) = CreateComboBoxRow("Item:", 400);
        _itemComboBox = itemComboBox;
        mainPanel.Controls.Add(itemRow);

        var (priorityComboBox, priorityRow) = CreateComboBoxRow("Priority:", 400);
        _priorityComboBox = priorityComboBox;
        mainPanel.Controls.Add(priorityRow);

        var (statusComboBox, statusRow) = CreateComboBoxRow("Initial Status:", 400);
        _statusComboBox = statusComboBox;
        mainPanel.Controls.Add(statusRow);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Default Company
        mainPanel.Controls.Add(CreateSectionHeader("Default Company"));
        mainPanel.Controls.Add(CreateDescription("Fallback company when contact matching fails."));
        mainPanel.Controls.Add(CreateSpacer(10));

        var companySearchPanel = new Panel
        {
            Height = 35,
            Width = 700,
            Margin = new Padding(0, 5, 0, 5)
        };
        _companySearchTextBox = new TextBox
        {
            Font = new Font("Segoe UI", 10),
            Width = 300,
            Location = new Point(155, 3),
            BorderStyle = BorderStyle.FixedSingle,
            PlaceholderText = "Search companies..."
        };

        var companySearchLabel = new Label
        {
            Text = "Search:",
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = false,
            Width = 150,
            Height = 25,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(0, 5)
        };

        _searchCompanyButton = new Button
        {
            Text = "Search",
            Width = 80,
            Height = 28,
            Location = new Point(465, 3),
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.Amethyst,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 9),
            Cursor = Cursors.Hand
        };
        _searchCompanyButton.FlatAppearance.BorderSize = 0;
        _searchCompanyButton.Click += async (_, _) => await SearchCompaniesAsync();

        companySearchPanel.Controls.Add(companySearchLabel);
        companySearchPanel.Controls.Add(_companySearchTextBox);
        companySearchPanel.Controls.Add(_searchCompanyButton);
        mainPanel.Controls.Add(companySearchPanel);

        var (defaultCompanyComboBox, defaultCompanyRow) = CreateComboBoxRow("Default Company:", 400);
        _defaultCompanyComboBox = defaultCompanyComboBox;
        mainPanel.Controls.Add(defaultCompanyRow);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Assignment Group
        mainPanel.Controls.Add(CreateSectionHeader("Assignment Group"));
        mainPanel.Controls.Add(CreateDescription("Configure automatic ticket assignment to engineers."));
        mainPanel.Controls.Add(CreateSpacer(10));

        var (assignmentGroupEnabledToggle, assignmentGroupEnabledRow) = CreateToggleRow("Enable Auto-Assignment", "Automatically assign tickets to engineers in this group");
        _assignmentGroupEnabledToggle = assignmentGroupEnabledToggle;
        mainPanel.Controls.Add(assignmentGroupEnabledRow);

        var (groupNameTextBox, groupNameRow) = CreateTextBoxRow("Group Name:", "Service Desk Team", 300);
        _groupNameTextBox = groupNameTextBox;
        mainPanel.Controls.Add(groupNameRow);

        // Fetch members button
        var fetchMembersPanel = new Panel
        {
            Height = 40,
            Width = 700,
            Margin = new Padding(0, 10, 0, 5)
        };
        _fetchMembersButton = CreateButton("Fetch Members", async (_, _) => await FetchMembersAsync());
        _fetchMembersButton.Location = new Point(0, 5);
        _groupMemberCountLabel = new Label
        {
            Text = "0 members in group",
            Font = new Font("Segoe UI", 9),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(145, 10)
        };
        fetchMembersPanel.Controls.Add(_fetchMembersButton);
        fetchMembersPanel.Controls.Add(_groupMemberCountLabel);
        mainPanel.Controls.Add(fetchMembersPanel);

        // Members grid with Add/Remove buttons
        var gridContainer = new Panel
        {
            Width = 700,
            Height = 200,
            Margin = new Padding(0, 5, 0, 10)
        };

        _membersGridView = new DataGridView
        {
            Width = 580,
            Height = 200,
            Location = new Point(0, 0),
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = true,
            RowHeadersVisible = false,
            BackgroundColor = Color.White,
            BorderStyle = BorderStyle.FixedSingle,
            Font = new Font("Segoe UI", 9)
        };

        _membersGridView.Columns.Add(new DataGridViewCheckBoxColumn
        {
            Name = "InGroup",
            HeaderText = "In Group",
            Width = 60,
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None
        });

        _membersGridView.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Name",
            HeaderText = "Member Name",
            ReadOnly = true
        });

        _membersGridView.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Identifier",
            HeaderText = "Identifier",
            ReadOnly = true,
            Width = 100,
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None
        });

        _membersGridView.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Email",
            HeaderText = "Email",
            ReadOnly = true
        });

        _membersGridView.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "MemberId",
            HeaderText = "ID",
            ReadOnly = true,
            Visible = false
        });

        _membersGridView.CellValueChanged += MembersGridView_CellValueChanged;
        _membersGridView.CurrentCellDirtyStateChanged += (_, _) =>
        {
            if (_membersGridView.IsCurrentCellDirty)
                _membersGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        };

        // Button panel on the right of the grid
        var gridButtonPanel = new Panel
        {
            Width = 110,
            Height = 200,
            Location = new Point(590, 0)
        };

        var addSelectedButton = CreateSmallButton("Add Selected", 0, 0);
        addSelectedButton.Click += (_, _) => SetSelectedMembersInGroup(true);

        var removeSelectedButton = CreateSmallButton("Remove Selected", 0, 35);
        removeSelectedButton.Click += (_, _) => SetSelectedMembersInGroup(false);

        var selectAllButton = CreateSmallButton("Select All", 0, 80);
        selectAllButton.Click += (_, _) => SetAllMembersInGroup(true);

        var clearAllButton = CreateSmallButton("Clear All", 0, 115);
        clearAllButton.Click += (_, _) => SetAllMembersInGroup(false);

        gridButtonPanel.Controls.Add(addSelectedButton);
        gridButtonPanel.Controls.Add(removeSelectedButton);
        gridButtonPanel.Controls.Add(selectAllButton);
        gridButtonPanel.Controls.Add(clearAllButton);

        gridContainer.Controls.Add(_membersGridView);
        gridContainer.Controls.Add(gridButtonPanel);
        mainPanel.Controls.Add(gridContainer);
        mainPanel.Controls.Add(CreateSpacer(5));

        // Assignment Strategy
        var strategyLabel = new Label
        {
            Text = "Assignment Strategy:",
            Font = new Font("Segoe UI", 10, FontStyle.Bold),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Margin = new Padding(0, 5, 0, 5)
        };
        mainPanel.Controls.Add(strategyLabel);

        var strategyPanel = new Panel
        {
            Width = 600,
            Height = 95,
            Margin = new Padding(0, 5, 0, 10),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(15)
        };

        _roundRobinRadio = new RadioButton
        {
            Text = "Round Robin - Assign tickets in rotation through the group",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 10),
            Checked = true
        };

        _leastLoadedRadio = new RadioButton
        {
            Text = "Least Loaded - Assign to member with fewest open tickets",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 35)
        };

        _unassignedRadio = new RadioButton
        {
            Text = "Unassigned - Leave tickets unassigned for queue pickup",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 60)
        };

        strategyPanel.Controls.Add(_roundRobinRadio);
        strategyPanel.Controls.Add(_leastLoadedRadio);
        strategyPanel.Controls.Add(_unassignedRadio);
        mainPanel.Controls.Add(strategyPanel);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Contact Matching
        mainPanel.Controls.Add(CreateSectionHeader("Contact Matching"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var (enableSmartMatchingToggle, enableSmartMatchingRow) = CreateToggleRow("Enable Smart Matching", "Automatically match contacts by email domain to companies");
        _enableSmartMatchingToggle = enableSmartMatchingToggle;
        _enableSmartMatchingToggle.Checked = true;
        mainPanel.Controls.Add(enableSmartMatchingRow);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Attachment Settings
        mainPanel.Controls.Add(CreateSectionHeader("Attachment Settings"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var (includeHtmlReportToggle, includeHtmlReportRow) = CreateToggleRow("Include HTML Report", "Attach the HTML diagnostic report");
        _includeHtmlReportToggle = includeHtmlReportToggle;
        mainPanel.Controls.Add(includeHtmlReportRow);

        var (includeZipArchiveToggle, includeZipArchiveRow) = CreateToggleRow("Include ZIP Archive", "Attach the ZIP archive of all diagnostic files");
        _includeZipArchiveToggle = includeZipArchiveToggle;
        _includeZipArchiveToggle.Checked = true;
        mainPanel.Controls.Add(includeZipArchiveRow);

        var (includeScreenshotsToggle, includeScreenshotsRow) = CreateToggleRow("Include Screenshots", "Attach captured screenshots");
        _includeScreenshotsToggle = includeScreenshotsToggle;
        _includeScreenshotsToggle.Checked = true;
        mainPanel.Controls.Add(includeScreenshotsRow);

        var (includeVideoToggle, includeVideoRow) = CreateToggleRow("Include Video", "Attach recorded video");
        _includeVideoToggle = includeVideoToggle;
        _includeVideoToggle.Checked = true;
        mainPanel.Controls.Add(includeVideoRow);

        var maxAttachmentSizePanel = new Panel
        {
            Height = 40,
            Width = 600,
            Margin = new Padding(0, 10, 0, 10)
        };
        var maxAttachmentLabel = new Label
        {
            Text = "Max Attachment Size (MB):",
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(0, 8)
        };
        _maxAttachmentSizeNumeric = new NumericUpDown
        {
            Minimum = 1,
            Maximum = 100,
            Value = 25,
            Width = 80,
            Location = new Point(200, 5)
        };
        maxAttachmentSizePanel.Controls.Add(maxAttachmentLabel);
        maxAttachmentSizePanel.Controls.Add(_maxAttachmentSizeNumeric);
        mainPanel.Controls.Add(maxAttachmentSizePanel);

        mainPanel.Controls.Add(CreateSpacer(50));
        Controls.Add(mainPanel);

        ResumeLayout(false);
    }

    /// <summary>
    /// Disables the button for the whole call so tests cannot overlap, then shows the service's
    /// (success, message) result in green or red. Exceptions are shown in the label and logged
    /// rather than rethrown, and the finally block re-enables the button on every path.
    /// </summary>
    private async Task TestConnectionAsync()
    {
        _testConnectionButton.Enabled = false;
        _connectionStatusLabel.Text = "Testing...";
        _connectionStatusLabel.ForeColor = Color.Gray;

        try
        {
            // Uses the values currently in the fields, so credentials can be tested before they
            // are saved.
            ConfigureService();
            var (success, message) = await _cwService.TestConnectionAsync();
            _connectionStatusLabel.Text = message;
            _connectionStatusLabel.ForeColor = success ? DruidPalette.ForestGreen : DruidPalette.RubyRed;
        }
        catch (Exception ex)
        {
            _connectionStatusLabel.Text = $"Error: {ex.Message}";
            _connectionStatusLabel.ForeColor = DruidPalette.RubyRed;
            Serilog.Log.Error(ex, "ConnectWise connection test failed");
        }
        finally
        {
            _testConnectionButton.Enabled = true;
        }
    }

    /// <summary>
    /// Clears every board-related list, then loads boards and priorities concurrently. Priorities
    /// are not tied to a board, so they are fetched here and not in OnBoardChangedAsync.
    /// </summary>
    private async Task FetchBoardsAsync()
    {
        _fetchBoardsButton.Enabled = false;
        _boardComboBox.Items.Clear();
        _typeComboBox.Items.Clear();
        _subtypeComboBox.Items.Clear();
        _itemComboBox.Items.Clear();
        _priorityComboBox.Items.Clear();
        // Lists are cleared before the try, so a failed fetch leaves them empty and SaveToModel
        // falls back to the pending IDs for board, priority and, with the type list empty, type,
        // subtype, item and status.
        _statusComboBox.Items.Clear();

        try
        {
            ConfigureService();

            var boardsTask = _cwService.GetBoardsAsync();
            var prioritiesTask = _cwService.GetPrioritiesAsync();

            // Both requests run at once; if either fails, the await throws into the catch. Once
            // WhenAll has completed, reading Result does not block.
            await Task.WhenAll(boardsTask, prioritiesTask);

            // Inactive boards are dropped and the rest sorted by name; every priority is kept,
            // ordered by SortOrder.
            _boards = boardsTask.Result.Where(b => !b.InactiveFlag).OrderBy(b => b.Name).ToList();
            _priorities = prioritiesTask.Result.OrderBy(p => p.SortOrder).ToList();

            foreach (var board in _boards)
                _boardComboBox.Items.Add(board);

            foreach (var priority in _priorities)
                _priorityComboBox.Items.Add(priority);

            // Preselects the priority flagged as default, else the first. Example: priorities with
            // SortOrder 1, 2, 3 where the second has DefaultFlag selects the second.
            var defaultPriority = _priorities.FirstOrDefault(p => p.DefaultFlag);
            if (defaultPriority != null)
                _priorityComboBox.SelectedItem = defaultPriority;
            else if (_priorityComboBox.Items.Count > 0)
                _priorityComboBox.SelectedIndex = 0;

            // Setting index 0 raises SelectedIndexChanged, which starts OnBoardChangedAsync for
            // that board through an async lambda that is not awaited here, so the summary message
            // can appear before the board's lists are filled.
            if (_boardComboBox.Items.Count > 0)
                _boardComboBox.SelectedIndex = 0;

            MessageBox.Show($"Found {_boards.Count} active board(s) and {_priorities.Count} priority level(s).",
                "ConnectWise Data Loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Failed to fetch boards: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Serilog.Log.Error(ex, "Failed to fetch ConnectWise boards");
        }
        finally
        {
            _fetchBoardsButton.Enabled = true;
        }
    }

    /// <summary>
    /// Reloads the type, subtype, item and status lists for the selected board and leaves
    /// priorities alone. When no ConnectWiseBoard is selected it only clears. Failures are logged,
    /// not shown, and leave the four lists empty.
    /// </summary>
    private async Task OnBoardChangedAsync()
    {
        _typeComboBox.Items.Clear();
        _subtypeComboBox.Items.Clear();
        _itemComboBox.Items.Clear();
        _statusComboBox.Items.Clear();

        if (_boardComboBox.SelectedItem is ConnectWiseBoard board)
        {
            try
            {
                ConfigureService();

                var typesTask = _cwService.GetBoardTypesAsync(board.Id);
                var subtypesTask = _cwService.GetBoardSubtypesAsync(board.Id);
                var itemsTask = _cwService.GetBoardItemsAsync(board.Id);
                var statusesTask = _cwService.GetBoardStatusesAsync(board.Id);

                // The four board lookups run concurrently and are awaited together.
                await Task.WhenAll(typesTask, subtypesTask, itemsTask, statusesTask);

                _types = typesTask.Result.Where(t => !t.InactiveFlag).OrderBy(t => t.Name).ToList();
                _subtypes = subtypesTask.Result.Where(t => !t.InactiveFlag).OrderBy(t => t.Name).ToList();
                _items = itemsTask.Result.Where(t => !t.InactiveFlag).OrderBy(t => t.Name).ToList();
                // Only active, non-closed statuses are offered as the initial status, ordered by
                // SortOrder rather than name.
                _statuses = statusesTask.Result.Where(s => !s.InactiveFlag && !s.ClosedStatus).OrderBy(s => s.SortOrder).ToList();

                // Types
                _typeComboBox.Items.Add("(None)");
                // Each of these three lists gets a "(None)" string at index 0 and starts on it, so
                // nothing is chosen until the user picks. SaveToModel treats a non-empty type list
                // as the sign that a board's lists were loaded.
                foreach (var type in _types)
                    _typeComboBox.Items.Add(type);
                _typeComboBox.SelectedIndex = 0;

                // Subtypes
                _subtypeComboBox.Items.Add("(None)");
                foreach (var item in _subtypes)
                    _subtypeComboBox.Items.Add(item);
                _subtypeComboBox.SelectedIndex = 0;

                // Items
                _itemComboBox.Items.Add("(None)");
                foreach (var item in _items)
                    _itemComboBox.Items.Add(item);
                _itemComboBox.SelectedIndex = 0;

                foreach (var status in _statuses)
                    _statusComboBox.Items.Add(status);

                // Status has no "(None)" entry; a board with no open status leaves this list empty
                // and unselected.
                if (_statusComboBox.Items.Count > 0)
                    _statusComboBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Failed to fetch board details for board {BoardId}", board.Id);
            }
        }
    }

    /// <summary>
    /// Replaces the default-company list with up to 50 companies from the service. The search term
    /// is trimmed, and a blank term is sent as null. The first result is preselected, and an empty
    /// result shows an information message.
    /// </summary>
    private async Task SearchCompaniesAsync()
    {
        _searchCompanyButton.Enabled = false;
        // Cleared before the try, so a failed search leaves no company selected and SaveToModel
        // falls back to the pending default company.
        _defaultCompanyComboBox.Items.Clear();

        try
        {
            ConfigureService();
            var searchTerm = _companySearchTextBox.Text.Trim();
            var companies = await _cwService.GetCompaniesAsync(string.IsNullOrEmpty(searchTerm) ? null : searchTerm, 50);
            _companies = companies;

            foreach (var company in _companies)
                _defaultCompanyComboBox.Items.Add(company);

            if (_defaultCompanyComboBox.Items.Count > 0)
                _defaultCompanyComboBox.SelectedIndex = 0;

            if (_companies.Count == 0)
                MessageBox.Show("No companies found matching your search.", "Search Results", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Failed to search companies: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Serilog.Log.Error(ex, "Failed to search ConnectWise companies");
        }
        finally
        {
            _searchCompanyButton.Enabled = true;
        }
    }

    /// <summary>
    /// Fetches all members and rebuilds the grid with one row per member, sorted by full name,
    /// ticking InGroup for members whose ID is in _storedGroupMembers. Stored members that the
    /// fetch does not return get no row. Because SaveToModel rebuilds the group from the grid once
    /// it has rows, those members are not written back.
    /// </summary>
    private async Task FetchMembersAsync()
    {
        _fetchMembersButton.Enabled = false;
        _groupMemberCountLabel.Text = "Fetching...";

        try
        {
            ConfigureService();
            _members = await _cwService.GetMembersAsync();

            _membersGridView.Rows.Clear();

            // Add all members to grid (InGroup checkbox shows if they were selected previously)
            foreach (var member in _members.OrderBy(m => m.FullName))
            {
                // Matching is by member ID only; name, identifier and email come from the fresh
                // fetch. Example: stored IDs {7, 12} and fetched members 5, 7, 9 tick only member
                // 7's row.
                var wasInGroup = _storedGroupMembers.Any(m => m.MemberId == member.Id);
                _membersGridView.Rows.Add(wasInGroup, member.FullName, member.Identifier, member.PrimaryEmail, member.Id);
            }

            UpdateGroupMemberCount();

            var count = _members.Count;
            // Counted from the grid after filling it, which equals the number of stored IDs that
            // matched a fetched member.
            var groupMemberCount = _membersGridView.Rows.Cast<DataGridViewRow>()
                .Count(r => r.Cells["InGroup"].Value is true);
            var message = $"Found {count} active member(s).";
            if (groupMemberCount > 0)
                message += $"\n\n{groupMemberCount} previously selected member(s) have been restored to the group.";
            MessageBox.Show(message, "Members Loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Failed to fetch members: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Serilog.Log.Error(ex, "Failed to fetch ConnectWise members");
            // If the fetch itself throws, Rows.Clear never runs, so the previous grid rows stay
            // while the label shows the error.
            _groupMemberCountLabel.Text = "Error fetching";
        }
        finally
        {
            _fetchMembersButton.Enabled = true;
        }
    }

    /// <summary>
    /// Pushes the current server choice and the three text fields into the shared service. With no
    /// ServerUrlItem selected it falls back to the host of the first ServerOptions entry, the same
    /// default SaveToModel uses. Text is passed as typed, without trimming.
    /// </summary>
    private void ConfigureService()
    {
        var serverUrl = (_serverUrlComboBox.SelectedItem as ServerUrlItem)?.Url ?? "na.myconnectwise.net";
        _cwService.Configure(serverUrl, _companyIdTextBox.Text, _publicKeyTextBox.Text, _privateKeyTextBox.Text);
    }

    /// <summary>
    /// Sets InGroup on every highlighted row (multi-select is on), then recounts once.
    /// </summary>
    private void SetSelectedMembersInGroup(bool inGroup)
    {
        foreach (DataGridViewRow row in _membersGridView.SelectedRows)
        {
            row.Cells["InGroup"].Value = inGroup;
        }
        UpdateGroupMemberCount();
    }

    /// <summary>
    /// Sets InGroup on every row regardless of selection; with no rows fetched it only refreshes
    /// the label.
    /// </summary>
    private void SetAllMembersInGroup(bool inGroup)
    {
        foreach (DataGridViewRow row in _membersGridView.Rows)
        {
            row.Cells["InGroup"].Value = inGroup;
        }
        UpdateGroupMemberCount();
    }

    /// <summary>
    /// Column 0 is InGroup, and row index -1 is the header, so only real checkbox changes update
    /// the count.
    /// </summary>
    private void MembersGridView_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
    {
        if (e.ColumnIndex == 0 && e.RowIndex >= 0)
        {
            UpdateGroupMemberCount();
        }
    }

    /// <summary>
    /// Counts rows whose InGroup value is the boolean true; null or false cells do not count. When
    /// the grid is empty but stored members exist, the label shows the stored count with a hint to
    /// fetch. Example: 3 stored members and no fetch gives "3 members in group (click Fetch to
    /// view)"; after a fetch with 2 ticked rows it gives "2 members in group".
    /// </summary>
    private void UpdateGroupMemberCount()
    {
        var count = 0;

        // First try to count from the grid (when members have been fetched)
        foreach (DataGridViewRow row in _membersGridView.Rows)
        {
            var value = row.Cells["InGroup"].Value;
            if (value is true)
                count++;
        }

        // If no members fetched, fall back to stored group members count
        if (_membersGridView.Rows.Count == 0 && _storedGroupMembers.Count > 0)
        {
            count = _storedGroupMembers.Count;
            _groupMemberCountLabel.Text = count == 1
                ? "1 member in group (click Fetch to view)"
                : $"{count} members in group (click Fetch to view)";
            _groupMemberCountLabel.ForeColor = DruidPalette.Amethyst;
        }
        else
        {
            _groupMemberCountLabel.Text = count == 1
                ? "1 member in group"
                : $"{count} members in group";
            // Grey marks an empty group, amethyst a non-empty one.
            _groupMemberCountLabel.ForeColor = count > 0 ? DruidPalette.Amethyst : Color.Gray;
        }
    }

    /// <summary>
    /// Same layout as CreateComboBoxRow, but filled with one ServerUrlItem per ServerOptions entry.
    /// DropDownList prevents typing a custom host, so only these entries can be chosen.
    /// </summary>
    private (ComboBox ComboBox, Panel Panel) CreateServerUrlComboBoxRow(string label, int width)
    {
        var panel = new Panel { Height = 35, Width = width + 200, Margin = new Padding(0, 5, 0, 5) };

        var labelControl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = false,
            Width = 150,
            Height = 25,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(0, 5)
        };

        var comboBox = new ComboBox
        {
            Font = new Font("Segoe UI", 10),
            Width = width,
            Location = new Point(155, 3),
            DropDownStyle = ComboBoxStyle.DropDownList
        };

        // Add predefined server options
        foreach (var (url, name) in ServerOptions)
        {
            comboBox.Items.Add(new ServerUrlItem(url, name));
        }

        // Starts on index 3, the fourth ServerOptions entry; LoadFromModel replaces this with the
        // model's server or index 0.
        comboBox.SelectedIndex = 3;

        panel.Controls.Add(labelControl);
        panel.Controls.Add(comboBox);
        return (comboBox, panel);
    }

    /// <summary>
    /// Fixed-position button for the panel beside the members grid; unlike CreateButton, callers
    /// attach Click themselves.
    /// </summary>
    private Button CreateSmallButton(string text, int x, int y)
    {
        var btn = new Button
        {
            Text = text,
            Width = 105,
            Height = 28,
            Location = new Point(x, y),
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.Amethyst,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 8),
            Cursor = Cursors.Hand
        };
        btn.FlatAppearance.BorderSize = 0;
        return btn;
    }

    #region Helper Methods

    /// <summary>
    /// Shared style for the main action buttons; the caller's handler is attached here, and callers
    /// set Location afterwards.
    /// </summary>
    private Button CreateButton(string text, EventHandler onClick)
    {
        var btn = new Button
        {
            Text = text,
            Width = 130,
            Height = 30,
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.Amethyst,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 9),
            Cursor = Cursors.Hand
        };
        btn.FlatAppearance.BorderSize = 0;
        btn.Click += onClick;
        return btn;
    }

    private Label CreateTitle(string text) => new()
    {
        Text = text,
        Font = new Font("Segoe UI", 18, FontStyle.Bold),
        ForeColor = DruidPalette.AmethystDark,
        AutoSize = true,
        Margin = new Padding(0, 0, 0, 5)
    };

    private Label CreateDescription(string text) => new()
    {
        Text = text,
        Font = new Font("Segoe UI", 10),
        ForeColor = Color.Gray,
        AutoSize = true,
        Margin = new Padding(0, 0, 0, 10)
    };

    private Label CreateSectionHeader(string text) => new()
    {
        Text = text,
        Font = new Font("Segoe UI", 12, FontStyle.Bold),
        ForeColor = DruidPalette.Amethyst,
        AutoSize = true,
        Margin = new Padding(0, 10, 0, 5)
    };

    /// <summary>
    /// A 1-pixel-wide panel that only adds vertical space in the top-down flow.
    /// </summary>
    private Panel CreateSpacer(int height) => new() { Height = height, Width = 1, Margin = new Padding(0) };

    /// <summary>
    /// Each labelled row is a fixed panel: a 150-pixel right-aligned label at x 0 and the input at
    /// x 155, with the panel width+200 wide to fit both.
    /// </summary>
    private (TextBox TextBox, Panel Panel) CreateTextBoxRow(string label, string placeholder, int width)
    {
        var panel = new Panel { Height = 35, Width = width + 200, Margin = new Padding(0, 5, 0, 5) };
        var labelControl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = false,
            Width = 150,
            Height = 25,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(0, 5)
        };
        var textBox = new TextBox
        {
            Font = new Font("Segoe UI", 10),
            Width = width,
            Location = new Point(155, 3),
            BorderStyle = BorderStyle.FixedSingle,
            PlaceholderText = placeholder
        };
        panel.Controls.Add(labelControl);
        panel.Controls.Add(textBox);
        return (textBox, panel);
    }

    /// <summary>
    /// Reuses CreateTextBoxRow and only masks the displayed characters.
    /// </summary>
    private (TextBox TextBox, Panel Panel) CreatePasswordRow(string label, string placeholder, int width)
    {
        var (textBox, panel) = CreateTextBoxRow(label, placeholder, width);
        textBox.UseSystemPasswordChar = true;
        return (textBox, panel);
    }

    private (ComboBox ComboBox, Panel Panel) CreateComboBoxRow(string label, int width)
    {
        var panel = new Panel { Height = 35, Width = width + 200, Margin = new Padding(0, 5, 0, 5) };
        var labelControl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = false,
            Width = 150,
            Height = 25,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(0, 5)
        };
        var comboBox = new ComboBox
        {
            Font = new Font("Segoe UI", 10),
            Width = width,
            Location = new Point(155, 3),
            DropDownStyle = ComboBoxStyle.DropDownList
        };
        panel.Controls.Add(labelControl);
        panel.Controls.Add(comboBox);
        return (comboBox, panel);
    }

    /// <summary>
    /// Places the switch at the left, with a bold label and a grey description stacked to its right
    /// at x 60.
    /// </summary>
    private (ToggleSwitch Toggle, Panel Panel) CreateToggleRow(string label, string description)
    {
        var panel = new Panel { Height = 50, Width = 600, Margin = new Padding(0, 5, 0, 5) };
        var toggle = new ToggleSwitch { Width = 50, Height = 24, Location = new Point(0, 5) };
        var labelControl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10, FontStyle.Bold),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(60, 5)
        };
        var descControl = new Label
        {
            Text = description,
            Font = new Font("Segoe UI", 9),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(60, 25)
        };
        panel.Controls.Add(toggle);
        panel.Controls.Add(labelControl);
        panel.Controls.Add(descControl);
        return (toggle, panel);
    }

    #endregion

    #region Data Access

    /// <summary>
    /// Copies the model into the controls and records IDs for lists that are still empty, so a
    /// later SaveToModel without any fetch keeps them. It fetches nothing and selects no board,
    /// company or lookup entry.
    /// </summary>
    public void LoadFromModel(ConnectWiseConfigModel model)
    {
        _enabledToggle.Checked = model.Enabled;

        // Find server by URL (case-insensitive)
        var selectedIndex = -1;
        // Server match ignores case; a URL matching no entry selects index 0.
        for (int i = 0; i < _serverUrlComboBox.Items.Count; i++)
        {
            if (_serverUrlComboBox.Items[i] is ServerUrlItem item &&
                item.Url.Equals(model.ServerUrl, StringComparison.OrdinalIgnoreCase))
            {
                selectedIndex = i;
                break;
            }
        }
        _serverUrlComboBox.SelectedIndex = selectedIndex >= 0 ? selectedIndex : 0;

        _companyIdTextBox.Text = model.CompanyId;
        _publicKeyTextBox.Text = model.PublicKey;
        _privateKeyTextBox.Text = model.PrivateKey;

        _enableSmartMatchingToggle.Checked = model.EnableSmartMatching;
        _includeHtmlReportToggle.Checked = model.IncludeHtmlReport;
        _includeZipArchiveToggle.Checked = model.IncludeZipArchive;
        _includeScreenshotsToggle.Checked = model.IncludeScreenshots;
        _includeVideoToggle.Checked = model.IncludeVideo;
        // The model value must lie in 1–100, since NumericUpDown throws when Value is outside its
        // Minimum and Maximum.
        _maxAttachmentSizeNumeric.Value = model.MaxAttachmentSizeMb;

        _assignmentGroupEnabledToggle.Checked = model.AssignmentGroup.Enabled;
        _groupNameTextBox.Text = model.AssignmentGroup.GroupName;
        // Each radio is set from its own comparison, so a strategy matching none of the three
        // leaves all unchecked, and SaveToModel then reads it back as Unassigned.
        _roundRobinRadio.Checked = model.AssignmentGroup.Strategy == ConnectWiseAssignmentStrategy.RoundRobin;
        _leastLoadedRadio.Checked = model.AssignmentGroup.Strategy == ConnectWiseAssignmentStrategy.LeastLoaded;
        _unassignedRadio.Checked = model.AssignmentGroup.Strategy == ConnectWiseAssignmentStrategy.Unassigned;

        // Store members to restore state when user fetches members
        _storedGroupMembers = model.AssignmentGroup.Members.ToList();
        // Unless an earlier fetch left rows in the grid, this shows the stored count with the
        // fetch hint.
        UpdateGroupMemberCount();

        // Store pending values so they are preserved if boards are not fetched
        _pendingBoardId = model.BoardId;
        _pendingBoardName = model.BoardName;
        _pendingTypeId = model.TypeId;
        _pendingSubtypeId = model.SubtypeId;
        _pendingItemId = model.ItemId;
        _pendingPriorityId = model.PriorityId;
        _pendingStatusId = model.StatusId;
        _pendingDefaultCompanyId = model.DefaultCompanyId;
        _pendingDefaultCompanyName = model.DefaultCompanyName;
    }

    /// <summary>
    /// Writes every control back into the model. For board, lookups and default company it prefers
    /// the selected object. Depending on the field, it then either clears the value or falls back
    /// to the pending ID from LoadFromModel. Fields with neither keep the values the model already
    /// had.
    /// </summary>
    public void SaveToModel(ConnectWiseConfigModel model)
    {
        model.Enabled = _enabledToggle.Checked;
        model.ServerUrl = (_serverUrlComboBox.SelectedItem as ServerUrlItem)?.Url ?? "na.myconnectwise.net";
        model.CompanyId = _companyIdTextBox.Text;
        model.PublicKey = _publicKeyTextBox.Text;
        model.PrivateKey = _privateKeyTextBox.Text;

        // With no board selected, a positive pending ID restores board ID and name; otherwise
        // BoardId and BoardName stay unchanged.
        if (_boardComboBox.SelectedItem is ConnectWiseBoard board)
        {
            model.BoardId = board.Id;
            model.BoardName = board.Name;
        }
        else if (_pendingBoardId > 0)
        {
            // Preserve pending values if boards haven't been fetched
            model.BoardId = _pendingBoardId;
            model.BoardName = _pendingBoardName;
        }

        if (_typeComboBox.SelectedItem is ConnectWiseBoardItem type)
        {
            model.TypeId = type.Id;
            model.TypeName = type.Name;
        }
        else if (_typeComboBox.Items.Count > 0)
        {
            // (None) on a board whose types are listed clears the type.
            model.TypeId = 0;
            model.TypeName = string.Empty;
        }
        else
        {
            // An empty type list means no board data was loaded, so the pending ID is written back
            // and TypeName keeps the model's value.
            model.TypeId = _pendingTypeId;
        }

        // Subtype and item follow the type pattern, but clearing sets null instead of 0.
        if (_subtypeComboBox.SelectedItem is ConnectWiseBoardItem subtype)
        {
            model.SubtypeId = subtype.Id;
            model.SubtypeName = subtype.Name;
        }
        else if (_subtypeComboBox.Items.Count > 0)
        {
            model.SubtypeId = null;
            model.SubtypeName = string.Empty;
        }
        else
        {
            model.SubtypeId = _pendingSubtypeId;
        }

        if (_itemComboBox.SelectedItem is ConnectWiseBoardItem item2)
        {
            model.ItemId = item2.Id;
            model.ItemName = item2.Name;
        }
        else if (_itemComboBox.Items.Count > 0)
        {
            model.ItemId = null;
            model.ItemName = string.Empty;
        }
        else
        {
            model.ItemId = _pendingItemId;
        }

        // Priority has no "(None)" entry and no clearing branch: with nothing selected it keeps a
        // positive pending ID, else leaves the model alone.
        if (_priorityComboBox.SelectedItem is ConnectWisePriority priority)
        {
            model.PriorityId = priority.Id;
            model.PriorityName = priority.Name;
        }
        else if (_pendingPriorityId > 0)
        {
            model.PriorityId = _pendingPriorityId;
        }

        // Status checks the type list's count, not its own. Once a board's lists load, the type
        // list holds at least "(None)", so an empty status list then means the status is cleared.
        // Example: board loaded, status list empty, type list count 1 gives StatusId 0.
        if (_statusComboBox.SelectedItem is ConnectWiseBoardStatus status)
        {
            model.StatusId = status.Id;
            model.StatusName = status.Name;
        }
        else if (_typeComboBox.Items.Count > 0)
        {
            // The chosen board's lists are loaded and it has no open status.
            model.StatusId = 0;
            model.StatusName = string.Empty;
        }
        else if (_pendingStatusId > 0)
        {
            model.StatusId = _pendingStatusId;
        }

        // Keeps the pending ID and name only when no company is selected and the pending ID is
        // positive.
        if (_defaultCompanyComboBox.SelectedItem is ConnectWiseCompany company)
        {
            model.DefaultCompanyId = company.Id;
            model.DefaultCompanyName = company.Name;
        }
        else if (_pendingDefaultCompanyId > 0)
        {
            model.DefaultCompanyId = _pendingDefaultCompanyId;
            model.DefaultCompanyName = _pendingDefaultCompanyName;
        }

        model.EnableSmartMatching = _enableSmartMatchingToggle.Checked;
        model.IncludeHtmlReport = _includeHtmlReportToggle.Checked;
        model.IncludeZipArchive = _includeZipArchiveToggle.Checked;
        model.IncludeScreenshots = _includeScreenshotsToggle.Checked;
        model.IncludeVideo = _includeVideoToggle.Checked;
        // The cast truncates the decimal Value; the control's range keeps it within 1–100.
        model.MaxAttachmentSizeMb = (int)_maxAttachmentSizeNumeric.Value;

        model.AssignmentGroup.Enabled = _assignmentGroupEnabledToggle.Checked;
        model.AssignmentGroup.GroupName = _groupNameTextBox.Text;

        if (_roundRobinRadio.Checked)
            model.AssignmentGroup.Strategy = ConnectWiseAssignmentStrategy.RoundRobin;
        else if (_leastLoadedRadio.Checked)
            model.AssignmentGroup.Strategy = ConnectWiseAssignmentStrategy.LeastLoaded;
        else
            model.AssignmentGroup.Strategy = ConnectWiseAssignmentStrategy.Unassigned;

        // Members are rebuilt from ticked grid rows, each marked active, with MemberId converted
        // from the hidden column.
        model.AssignmentGroup.Members.Clear();
        foreach (DataGridViewRow row in _membersGridView.Rows)
        {
            var isInGroup = row.Cells["InGroup"].Value;
            if (isInGroup is true)
            {
                model.AssignmentGroup.Members.Add(new ConnectWiseAssignmentMember
                {
                    MemberId = Convert.ToInt32(row.Cells["MemberId"].Value),
                    Identifier = row.Cells["Identifier"].Value?.ToString() ?? string.Empty,
                    Name = row.Cells["Name"].Value?.ToString() ?? string.Empty,
                    Email = row.Cells["Email"].Value?.ToString() ?? string.Empty,
                    IsActive = true
                });
            }
        }

        // If members were not fetched, preserve the stored ones
        if (_membersGridView.Rows.Count == 0 && _storedGroupMembers.Count > 0)
        {
            // Applies only when no fetch filled the grid: a copy of the stored list replaces the
            // empty rebuild, so saving without fetching keeps the group as loaded.
            model.AssignmentGroup.Members = _storedGroupMembers.ToList();
        }
    }

    #endregion
}
