/*
 * A WinForms panel that edits a JsmConfigModel: LoadFromModel copies the model into the controls,
 * and SaveToModel copies the control values back into a model. The Test Connection, Fetch Service
 * Desks and Fetch Engineers buttons each configure one shared JsmApiService from the current URL,
 * email and token boxes before calling it. Choosing a service desk reloads the request types and
 * empties the engineer grid. Assignment group membership is kept in the grid's InGroup checkboxes,
 * and the members read at load time pre-check fetched rows and stand in for the grid while it is
 * empty.
 */
using System.Drawing;
using Serilog;
using DruidAdminTool.Components;
using DruidAdminTool.Models;
using DruidAdminTool.Services;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls;

/// <summary>
/// Configuration panel for Jira Service Management integration.
/// </summary>
public class JsmConfigPanel : UserControl
{
    /// <summary>
    /// One service instance serves every call; its credentials are whatever was last passed to
    /// Configure, so methods that skip Configure rely on an earlier call having set them.
    /// </summary>
    private readonly JsmApiService _jsmService = new();
    /// <summary>
    /// Results of the last fetch; they back the combo box items and the engineer grid rows.
    /// </summary>
    private List<ServiceDeskInfo> _serviceDesks = [];
    private List<RequestTypeInfo> _requestTypes = [];
    private List<JiraUserInfo> _assignableUsers = [];
    /// <summary>
    /// Group members as they were at the last LoadFromModel. Nothing else in this class reassigns
    /// this list, so grid edits never change it.
    /// </summary>
    private List<AssignmentGroupMember> _storedGroupMembers = [];
    
    /// <summary>
    /// Builds every control before any other member runs, so the null! control fields are set once
    /// the constructor returns.
    /// </summary>
    public JsmConfigPanel()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// The service desk and request type combos are not filled from the model; they stay empty
    /// until Fetch Service Desks is used. The NumericUpDown accepts only 1 to 100, so a
    /// MaxAttachmentSizeMb outside that range makes the Value assignment throw.
    /// </summary>
    public void LoadFromModel(JsmConfigModel model)
    {
        _enabledToggle.Checked = model.Enabled;
        _instanceUrlTextBox.Text = model.InstanceUrl;
        _authEmailTextBox.Text = model.AuthEmail;
        _apiTokenTextBox.Text = model.ApiToken;
        
        // Reporter settings
        _enableSmartMatchingToggle.Checked = model.EnableSmartMatching;
        
        // Assignment group settings
        _assignmentGroupEnabledToggle.Checked = model.AssignmentGroup.Enabled;
        _groupNameTextBox.Text = model.AssignmentGroup.GroupName;
        // If Strategy matches neither value, both radios end up unchecked, and SaveToModel will
        // then write LeastLoaded.
        _roundRobinRadio.Checked = model.AssignmentGroup.Strategy == AssignmentStrategy.RoundRobin;
        _leastLoadedRadio.Checked = model.AssignmentGroup.Strategy == AssignmentStrategy.LeastLoaded;
        
        // Store the saved group members for later matching
        _storedGroupMembers = model.AssignmentGroup.Members.ToList();
        
        // Attachment settings
        _attachmentsPublicToggle.Checked = model.AttachmentsPublic;
        _includeHtmlReportToggle.Checked = model.IncludeHtmlReport;
        _includeZipArchiveToggle.Checked = model.IncludeZipArchive;
        _includeScreenshotsToggle.Checked = model.IncludeScreenshots;
        _includeVideoToggle.Checked = model.IncludeVideo;
        _maxAttachmentSizeNumeric.Value = model.MaxAttachmentSizeMb;
        
        // Update member count to reflect saved selections
        UpdateGroupMemberCount();
    }
    
    /// <summary>
    /// Writes every field except ServiceDeskId and RequestTypeId unconditionally. Those two change
    /// only when a combo has a selection whose Id parses as an int; otherwise the model keeps its
    /// previous values.
    /// </summary>
    public void SaveToModel(JsmConfigModel model)
    {
        model.Enabled = _enabledToggle.Checked;
        model.InstanceUrl = _instanceUrlTextBox.Text;
        model.AuthEmail = _authEmailTextBox.Text;
        model.ApiToken = _apiTokenTextBox.Text;
        
        if (_serviceDeskComboBox.SelectedItem is ServiceDeskInfo deskInfo && int.TryParse(deskInfo.Id, out int deskId))
            model.ServiceDeskId = deskId;
        
        if (_requestTypeComboBox.SelectedItem is RequestTypeInfo reqType && int.TryParse(reqType.Id, out int reqTypeId))
            model.RequestTypeId = reqTypeId;
        
        // Assignment group settings
        model.AssignmentGroup.Enabled = _assignmentGroupEnabledToggle.Checked;
        model.AssignmentGroup.GroupName = _groupNameTextBox.Text;
        model.AssignmentGroup.Strategy = _roundRobinRadio.Checked 
            ? AssignmentStrategy.RoundRobin 
            : AssignmentStrategy.LeastLoaded;
        
        // Get selected members from each row's checkbox - this includes new and existing rows
        model.AssignmentGroup.Members.Clear();
        // A checkbox cell that was never set holds null rather than false, and the pattern test
        // treats that row as not in the group.
        foreach (DataGridViewRow row in _engineersGridView.Rows)
        {
            if (row.Cells["InGroup"].Value is bool inGroup && inGroup)
            {
                model.AssignmentGroup.Members.Add(new AssignmentGroupMember
                {
                    AccountId = row.Cells["AccountId"].Value?.ToString() ?? string.Empty,
                    DisplayName = row.Cells["DisplayName"].Value?.ToString() ?? string.Empty,
                    EmailAddress = row.Cells["Email"].Value?.ToString() ?? string.Empty,
                    IsActive = true
                });
            }
        }
        
        // If the grid has not been loaded but we have stored members,
        // use the stored members (this preserves selections when grid wasn't refreshed)
        if (model.AssignmentGroup.Members.Count == 0 && _storedGroupMembers.Count > 0 && _engineersGridView.Rows.Count == 0)
        {
            model.AssignmentGroup.Members = _storedGroupMembers.ToList();
        }
        
        // Reporter settings
        model.EnableSmartMatching = _enableSmartMatchingToggle.Checked;
        
        // Attachment settings
        model.AttachmentsPublic = _attachmentsPublicToggle.Checked;
        model.IncludeHtmlReport = _includeHtmlReportToggle.Checked;
        model.IncludeZipArchive = _includeZipArchiveToggle.Checked;
        model.IncludeScreenshots = _includeScreenshotsToggle.Checked;
        model.IncludeVideo = _includeVideoToggle.Checked;
        model.MaxAttachmentSizeMb = (int)_maxAttachmentSizeNumeric.Value;
    }
    
    /// <summary>
    /// The button stays disabled until the finally block runs, so a second test cannot start while
    /// one is pending. The status label turns green or red from the service's success flag, and any
    /// exception shows as red error text.
    /// </summary>
    private async Task TestConnectionAsync()
    {
        _testConnectionButton.Enabled = false;
        _connectionStatusLabel.Text = "Testing...";
        _connectionStatusLabel.ForeColor = Color.Gray;
        
        try
        {
            _jsmService.Configure(_instanceUrlTextBox.Text, _authEmailTextBox.Text, _apiTokenTextBox.Text);
            var (success, message) = await _jsmService.TestConnectionAsync();
            
            _connectionStatusLabel.Text = message;
            _connectionStatusLabel.ForeColor = success ? Color.Green : Color.Red;
        }
        catch (Exception ex)
        {
            _connectionStatusLabel.Text = $"Error: {ex.Message}";
            _connectionStatusLabel.ForeColor = Color.Red;
            Log.Error(ex, "Connection test failed");
        }
        finally
        {
            _testConnectionButton.Enabled = true;
        }
    }
    
    /// <summary>
    /// Both combos are emptied first, so after a failed fetch nothing is selected and SaveToModel
    /// leaves the IDs unchanged.
    /// </summary>
    private async Task FetchServiceDesksAsync()
    {
        _fetchServiceDesksButton.Enabled = false;
        _serviceDeskComboBox.Items.Clear();
        _requestTypeComboBox.Items.Clear();
        
        try
        {
            _jsmService.Configure(_instanceUrlTextBox.Text, _authEmailTextBox.Text, _apiTokenTextBox.Text);
            _serviceDesks = await _jsmService.GetServiceDesksAsync();
            
            // Populate ComboBox with service desks
            foreach (var desk in _serviceDesks)
            {
                _serviceDeskComboBox.Items.Add(desk);
            }
            
            // Selecting index 0 raises SelectedIndexChanged, which runs OnServiceDeskChangedAsync
            // and loads request types for the first desk.
            if (_serviceDeskComboBox.Items.Count > 0)
                _serviceDeskComboBox.SelectedIndex = 0;
            
            // The dialog lists each desk's Id, project name and key; an empty result still shows
            // "Found 0 service desk(s)".
            var message = $"Found {_serviceDesks.Count} service desk(s):\n\n";
            foreach (var desk in _serviceDesks)
            {
                message += $"  ID: {desk.Id} - {desk.ProjectName} ({desk.ProjectKey})\n";
            }
            
            MessageBox.Show(message, "Service Desks", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Failed to fetch service desks: {ex.Message}", "Error", 
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            Log.Error(ex, "Failed to fetch service desks");
        }
        finally
        {
            _fetchServiceDesksButton.Enabled = true;
        }
    }
    
    /// <summary>
    /// Runs on every selection change and clears the request types and the engineer grid first.
    /// Rows fetched for the previous desk therefore disappear, and the member count label falls
    /// back to the stored members. It does not call Configure, so it uses the credentials set by
    /// the fetch that filled the combo.
    /// </summary>
    private async Task OnServiceDeskChangedAsync()
    {
        // Clear request types
        _requestTypeComboBox.Items.Clear();
        _engineersGridView.Rows.Clear();
        UpdateGroupMemberCount();
        
        if (_serviceDeskComboBox.SelectedItem is not ServiceDeskInfo selectedDesk)
            return;
        
        try
        {
            // A desk whose Id is not an integer leaves the request type list empty. Fetch errors
            // are only logged, with no dialog.
            if (int.TryParse(selectedDesk.Id, out var deskId))
            {
                // Fetch request types for this service desk
                _requestTypes = await _jsmService.GetRequestTypesAsync(deskId);
                
                foreach (var reqType in _requestTypes)
                {
                    _requestTypeComboBox.Items.Add(reqType);
                }
                
                if (_requestTypeComboBox.Items.Count > 0)
                    _requestTypeComboBox.SelectedIndex = 0;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to fetch request types");
        }
    }
    
    /// <summary>
    /// Needs a selected service desk, because assignable users are looked up by that desk's
    /// ProjectKey.
    /// </summary>
    private async Task FetchEngineersAsync()
    {
        if (_serviceDeskComboBox.SelectedItem is not ServiceDeskInfo selectedDesk)
        {
            MessageBox.Show("Please select a Service Desk first.", "Information", 
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        
        _fetchEngineersButton.Enabled = false;
        _groupMemberCountLabel.Text = "Fetching...";
        
        try
        {
            _jsmService.Configure(_instanceUrlTextBox.Text, _authEmailTextBox.Text, _apiTokenTextBox.Text);
            
            // Fetch assignable users for this project
            _assignableUsers = await _jsmService.GetAssignableUsersAsync(selectedDesk.ProjectKey);
            
            // Clear and populate the grid
            _engineersGridView.Rows.Clear();
            
            // Only active users are listed, sorted by display name. A row starts checked when its
            // AccountId matches a stored member, so fetching again restores the loaded selection
            // and drops unsaved checkbox edits. Stored members who are inactive or no longer
            // returned get no row, and once the grid has rows SaveToModel no longer carries them
            // into the model.
            foreach (var user in _assignableUsers.Where(u => u.Active).OrderBy(u => u.DisplayName))
            {
                // Check if this user was in the saved group
                var wasInGroup = _storedGroupMembers.Any(m => m.AccountId == user.AccountId);
                
                _engineersGridView.Rows.Add(
                    wasInGroup, 
                    user.DisplayName, 
                    user.EmailAddress, 
                    user.AccountId
                );
            }
            
            UpdateGroupMemberCount();
            
            // Counts active users from the raw result instead of grid rows; since only active
            // users become rows, the two counts agree.
            var totalCount = _assignableUsers.Count(u => u.Active);
            var inGroupCount = _engineersGridView.Rows.Cast<DataGridViewRow>()
                .Count(r => r.Cells["InGroup"].Value is true);
            
            var message = $"Found {totalCount} active engineer(s).";
            if (inGroupCount > 0)
            {
                message += $"\n\n{inGroupCount} previously selected engineer(s) have been restored to the group.";
            }
            message += "\n\nUse the checkboxes or buttons to modify the Assignment Group.";
            
            MessageBox.Show(message, "Engineers Loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Failed to fetch engineers: {ex.Message}", "Error", 
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            Log.Error(ex, "Failed to fetch engineers");
            _groupMemberCountLabel.Text = "Error fetching";
        }
        finally
        {
            _fetchEngineersButton.Enabled = true;
        }
    }
    
    /// <summary>
    /// Acts on rows highlighted with full-row selection, not on checkbox state, then refreshes the
    /// count label.
    /// </summary>
    private void SetSelectedEngineersInGroup(bool inGroup)
    {
        foreach (DataGridViewRow row in _engineersGridView.SelectedRows)
        {
            row.Cells["InGroup"].Value = inGroup;
        }
        UpdateGroupMemberCount();
    }
    
    /// <summary>
    /// Checks or unchecks every row; on an empty grid nothing changes and the label still shows the
    /// stored member count.
    /// </summary>
    private void SetAllEngineersInGroup(bool inGroup)
    {
        foreach (DataGridViewRow row in _engineersGridView.Rows)
        {
            row.Cells["InGroup"].Value = inGroup;
        }
        UpdateGroupMemberCount();
    }
    
    /// <summary>
    /// Column 0 is InGroup, the first column added. RowIndex -1 is the header row, so header events
    /// are ignored.
    /// </summary>
    private void EngineersGridView_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
    {
        if (e.ColumnIndex == 0 && e.RowIndex >= 0)
        {
            UpdateGroupMemberCount();
        }
    }
    
    /// <summary>
    /// Counts rows whose InGroup value is exactly true. For example, 2 checked rows give "2
    /// engineers in group" in Amethyst, and 0 gives "0 engineers in group" in gray.
    /// </summary>
    private void UpdateGroupMemberCount()
    {
        var count = 0;
        foreach (DataGridViewRow row in _engineersGridView.Rows)
        {
            if (row.Cells["InGroup"].Value is true) count++;
        }
        
        // If grid is empty but we have stored members, show the stored count
        if (count == 0 && _storedGroupMembers.Count > 0 && _engineersGridView.Rows.Count == 0)
        {
            count = _storedGroupMembers.Count;
            _groupMemberCountLabel.Text = count == 1 
                ? "1 engineer in group (click Fetch to view)" 
                : $"{count} engineers in group (click Fetch to view)";
            _groupMemberCountLabel.ForeColor = DruidPalette.Amethyst;
            return;
        }
        
        _groupMemberCountLabel.Text = count == 1 
            ? "1 engineer in group" 
            : $"{count} engineers in group";
        _groupMemberCountLabel.ForeColor = count > 0 
            ? DruidPalette.Amethyst 
            : Color.Gray;
    }
    
    /// <summary>
    /// Makes the 105x28 buttons in the grid's side panel. The caller sets the click handler, unlike
    /// CreateButton.
    /// </summary>
    private Button CreateSmallButton(string text, int x, int y)
    {
        var button = new Button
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
        button.FlatAppearance.BorderSize = 0;
        return button;
    }
    
    // Connection settings controls
    private ToggleSwitch _enabledToggle = null!;
    private TextBox _instanceUrlTextBox = null!;
    private TextBox _authEmailTextBox = null!;
    private TextBox _apiTokenTextBox = null!;
    private Button _testConnectionButton = null!;
    private Label _connectionStatusLabel = null!;
    
    // Service desk controls
    private Button _fetchServiceDesksButton = null!;
    private ComboBox _serviceDeskComboBox = null!;
    private ComboBox _requestTypeComboBox = null!;
    
    // Assignment group controls
    private ToggleSwitch _assignmentGroupEnabledToggle = null!;
    private TextBox _groupNameTextBox = null!;
    private Button _fetchEngineersButton = null!;
    private DataGridView _engineersGridView = null!;
    private RadioButton _roundRobinRadio = null!;
    private RadioButton _leastLoadedRadio = null!;
    private Button _addToGroupButton = null!;
    private Button _removeFromGroupButton = null!;
    private Label _groupMemberCountLabel = null!;
    
    // Reporter controls
    private ToggleSwitch _enableSmartMatchingToggle = null!;
    
    // Attachment controls
    private ToggleSwitch _attachmentsPublicToggle = null!;
    private ToggleSwitch _includeHtmlReportToggle = null!;
    private ToggleSwitch _includeZipArchiveToggle = null!;
    private ToggleSwitch _includeScreenshotsToggle = null!;
    private ToggleSwitch _includeVideoToggle = null!;
    private NumericUpDown _maxAttachmentSizeNumeric = null!;
    
    /// <summary>
    /// Controls are stacked top to bottom in a non-wrapping, scrolling FlowLayoutPanel. Inside it,
    /// the grid's CurrentCellDirtyStateChanged handler commits checkbox edits at once; a
    /// DataGridView otherwise raises CellValueChanged for a checkbox only when the cell loses
    /// focus, so the count would lag. Round Robin, smart matching, ZIP, screenshots, video and a 25
    /// MB limit are the defaults shown until LoadFromModel overwrites them.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        
        AutoScroll = true;
        Dock = DockStyle.Fill;
        Padding = new Padding(10);
        BackColor = Color.White;
        
        var mainFlow = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = false,
            AutoScroll = true,
            Padding = new Padding(0)
        };
        
        // Header
        mainFlow.Controls.Add(CreateTitle("Jira Service Management"));
        mainFlow.Controls.Add(CreateDescription("Configure JSM integration for automatic ticket creation."));
        mainFlow.Controls.Add(CreateSpacer(20));
        
        // === Enable Toggle ===
        var (enabledToggle, togglePanel) = CreateToggleRow("Enable JSM Integration", 
            "Automatically create tickets in Jira Service Management");
        _enabledToggle = enabledToggle;
        mainFlow.Controls.Add(togglePanel);
        mainFlow.Controls.Add(CreateSpacer(15));
        
        // === Connection Settings Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Connection Settings"));
        mainFlow.Controls.Add(CreateSpacer(10));
        
        var (instanceUrlTb, instancePanel) = CreateTextBoxRow("Instance URL:", "https://your-company.atlassian.net", 400);
        _instanceUrlTextBox = instanceUrlTb;
        mainFlow.Controls.Add(instancePanel);
        
        var (emailTb, emailPanel) = CreateTextBoxRow("Auth Email:", "admin@company.com", 400);
        _authEmailTextBox = emailTb;
        mainFlow.Controls.Add(emailPanel);
        
        var (tokenTb, tokenPanel) = CreatePasswordRow("API Token:", "Enter API token from Atlassian", 400);
        _apiTokenTextBox = tokenTb;
        mainFlow.Controls.Add(tokenPanel);
        
        // Test connection button
        var testPanel = new Panel { Height = 40, Width = 600, Margin = new Padding(0, 10, 0, 10) };
        _testConnectionButton = CreateButton("Test Connection", async (_, _) => await TestConnectionAsync());
        _testConnectionButton.Location = new Point(0, 5);
        _connectionStatusLabel = new Label
        {
            Text = "",
            Font = new Font("Segoe UI", 9),
            AutoSize = true,
            Location = new Point(140, 10)
        };
        testPanel.Controls.Add(_testConnectionButton);
        testPanel.Controls.Add(_connectionStatusLabel);
        mainFlow.Controls.Add(testPanel);
        
        mainFlow.Controls.Add(CreateSpacer(15));
        
        // === Service Desk Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Service Desk Selection"));
        mainFlow.Controls.Add(CreateSpacer(10));
        
        var fetchDeskPanel = new Panel { Height = 40, Width = 600, Margin = new Padding(0, 5, 0, 10) };
        _fetchServiceDesksButton = CreateButton("Fetch Service Desks", async (_, _) => await FetchServiceDesksAsync());
        _fetchServiceDesksButton.Location = new Point(0, 5);
        fetchDeskPanel.Controls.Add(_fetchServiceDesksButton);
        mainFlow.Controls.Add(fetchDeskPanel);
        
        var (deskCombo, deskComboPanel) = CreateComboBoxRow("Service Desk:", 400);
        _serviceDeskComboBox = deskCombo;
        _serviceDeskComboBox.SelectedIndexChanged += async (_, _) => await OnServiceDeskChangedAsync();
        mainFlow.Controls.Add(deskComboPanel);
        
        var (requestCombo, requestComboPanel) = CreateComboBoxRow("Request Type:", 400);
        _requestTypeComboBox = requestCombo;
        mainFlow.Controls.Add(requestComboPanel);
        
        mainFlow.Controls.Add(CreateSpacer(15));
        
        // === Assignment Group Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Assignment Group"));
        mainFlow.Controls.Add(CreateDescription("Configure automatic ticket assignment to Tier 1 support engineers."));
        mainFlow.Controls.Add(CreateSpacer(10));
        
        var (groupEnabled, groupEnabledPanel) = CreateToggleRow("Enable Auto-Assignment", 
            "Automatically assign tickets to engineers in this group");
        _assignmentGroupEnabledToggle = groupEnabled;
        mainFlow.Controls.Add(groupEnabledPanel);
        
        var (groupNameTb, groupNamePanel) = CreateTextBoxRow("Group Name:", "Service Desk Team", 300);
        _groupNameTextBox = groupNameTb;
        mainFlow.Controls.Add(groupNamePanel);
        
        // Fetch engineers button
        var fetchEngineersPanel = new Panel { Height = 40, Width = 700, Margin = new Padding(0, 10, 0, 5) };
        _fetchEngineersButton = CreateButton("Fetch Engineers", async (_, _) => await FetchEngineersAsync());
        _fetchEngineersButton.Location = new Point(0, 5);
        _groupMemberCountLabel = new Label
        {
            Text = "0 engineers in group",
            Font = new Font("Segoe UI", 9),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(145, 10)
        };
        fetchEngineersPanel.Controls.Add(_fetchEngineersButton);
        fetchEngineersPanel.Controls.Add(_groupMemberCountLabel);
        mainFlow.Controls.Add(fetchEngineersPanel);
        
        // Engineers DataGrid (multi-select with checkboxes)
        var gridPanel = new Panel { Width = 700, Height = 200, Margin = new Padding(0, 5, 0, 10) };
        _engineersGridView = new DataGridView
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
        
        // Checkbox column
        var checkCol = new DataGridViewCheckBoxColumn
        {
            Name = "InGroup",
            HeaderText = "In Group",
            Width = 60,
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None
        };
        _engineersGridView.Columns.Add(checkCol);
        
        var nameCol = new DataGridViewTextBoxColumn
        {
            Name = "DisplayName",
            HeaderText = "Engineer Name",
            ReadOnly = true
        };
        _engineersGridView.Columns.Add(nameCol);
        
        var emailCol = new DataGridViewTextBoxColumn
        {
            Name = "Email",
            HeaderText = "Email",
            ReadOnly = true
        };
        _engineersGridView.Columns.Add(emailCol);
        
        var accountIdCol = new DataGridViewTextBoxColumn
        {
            Name = "AccountId",
            HeaderText = "Account ID",
            ReadOnly = true,
            Visible = false  // Hidden column
        };
        _engineersGridView.Columns.Add(accountIdCol);
        
        _engineersGridView.CellValueChanged += EngineersGridView_CellValueChanged;
        _engineersGridView.CurrentCellDirtyStateChanged += (_, _) =>
        {
            if (_engineersGridView.IsCurrentCellDirty)
            {
                _engineersGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        };
        
        // Buttons panel on the right
        var btnPanel = new Panel { Width = 110, Height = 200, Location = new Point(590, 0) };
        _addToGroupButton = CreateSmallButton("Add Selected", 0, 0);
        _addToGroupButton.Click += (_, _) => SetSelectedEngineersInGroup(true);
        _removeFromGroupButton = CreateSmallButton("Remove Selected", 0, 35);
        _removeFromGroupButton.Click += (_, _) => SetSelectedEngineersInGroup(false);
        var selectAllBtn = CreateSmallButton("Select All", 0, 80);
        selectAllBtn.Click += (_, _) => SetAllEngineersInGroup(true);
        var deselectAllBtn = CreateSmallButton("Clear All", 0, 115);
        deselectAllBtn.Click += (_, _) => SetAllEngineersInGroup(false);
        
        btnPanel.Controls.Add(_addToGroupButton);
        btnPanel.Controls.Add(_removeFromGroupButton);
        btnPanel.Controls.Add(selectAllBtn);
        btnPanel.Controls.Add(deselectAllBtn);
        
        gridPanel.Controls.Add(_engineersGridView);
        gridPanel.Controls.Add(btnPanel);
        mainFlow.Controls.Add(gridPanel);
        
        mainFlow.Controls.Add(CreateSpacer(5));
        
        // Assignment strategy
        mainFlow.Controls.Add(new Label 
        { 
            Text = "Assignment Strategy:", 
            Font = new Font("Segoe UI", 10, FontStyle.Bold), 
            ForeColor = DruidPalette.Onyx, 
            AutoSize = true, 
            Margin = new Padding(0, 5, 0, 5) 
        });
        
        var strategyPanel = new Panel { Width = 600, Height = 70, Margin = new Padding(0, 5, 0, 10), BackColor = DruidPalette.AmethystVeryLight, Padding = new Padding(15) };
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
            Text = "Least Loaded - Assign to engineer with fewest open tickets",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 35)
        };
        strategyPanel.Controls.Add(_roundRobinRadio);
        strategyPanel.Controls.Add(_leastLoadedRadio);
        mainFlow.Controls.Add(strategyPanel);
        
        mainFlow.Controls.Add(CreateSpacer(15));
        
        // === Reporter Settings Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Reporter Settings"));
        mainFlow.Controls.Add(CreateSpacer(10));
        
        var (smartMatchToggle, smartMatchPanel) = CreateToggleRow("Enable Smart Matching", 
            "Automatically match users and organizations by email domain");
        _enableSmartMatchingToggle = smartMatchToggle;
        _enableSmartMatchingToggle.Checked = true;
        mainFlow.Controls.Add(smartMatchPanel);
        
        mainFlow.Controls.Add(CreateSpacer(15));
        
        // === Attachment Settings Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Attachment Settings"));
        mainFlow.Controls.Add(CreateSpacer(10));
        
        var (publicToggle, publicPanel) = CreateToggleRow("Attachments Public", 
            "Make attachments visible to customers (not internal only)");
        _attachmentsPublicToggle = publicToggle;
        mainFlow.Controls.Add(publicPanel);
        
        var (htmlToggle, htmlPanel) = CreateToggleRow("Include HTML Report", 
            "Attach the HTML diagnostic report");
        _includeHtmlReportToggle = htmlToggle;
        mainFlow.Controls.Add(htmlPanel);
        
        var (zipToggle, zipPanel) = CreateToggleRow("Include ZIP Archive", 
            "Attach the ZIP archive of all diagnostic files");
        _includeZipArchiveToggle = zipToggle;
        _includeZipArchiveToggle.Checked = true;
        mainFlow.Controls.Add(zipPanel);
        
        var (screenshotToggle, screenshotPanel) = CreateToggleRow("Include Screenshots", 
            "Attach captured screenshots");
        _includeScreenshotsToggle = screenshotToggle;
        _includeScreenshotsToggle.Checked = true;
        mainFlow.Controls.Add(screenshotPanel);
        
        var (videoToggle, videoPanel) = CreateToggleRow("Include Video", 
            "Attach recorded video");
        _includeVideoToggle = videoToggle;
        _includeVideoToggle.Checked = true;
        mainFlow.Controls.Add(videoPanel);
        
        // Max attachment size
        var attachSizePanel = new Panel { Height = 40, Width = 600, Margin = new Padding(0, 10, 0, 10) };
        var attachSizeLabel = new Label 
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
        attachSizePanel.Controls.Add(attachSizeLabel);
        attachSizePanel.Controls.Add(_maxAttachmentSizeNumeric);
        mainFlow.Controls.Add(attachSizePanel);
        
        Controls.Add(mainFlow);
        ResumeLayout(false);
    }
    
    /// <summary>
    /// Gives 130x30 buttons in the panel's Amethyst style and attaches the handler; callers set
    /// Location themselves.
    /// </summary>
    private Button CreateButton(string text, EventHandler onClick)
    {
        var button = new Button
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
        button.FlatAppearance.BorderSize = 0;
        button.Click += onClick;
        return button;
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
    /// A 1-pixel-wide panel whose Height gives vertical spacing inside the top-down flow.
    /// </summary>
    private Panel CreateSpacer(int height) => new()
    {
        Height = height,
        Width = 1,
        Margin = new Padding(0)
    };
    
    /// <summary>
    /// The label takes the first 150 pixels and the text box starts at x 155, so the panel is width
    /// + 200 wide to fit both. For width 400 the panel is 600 wide and the box ends at 555.
    /// </summary>
    private (TextBox textBox, Panel panel) CreateTextBoxRow(string label, string placeholder, int width)
    {
        var panel = new Panel
        {
            Height = 35,
            Width = width + 200,
            Margin = new Padding(0, 5, 0, 5)
        };
        
        var lbl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = false,
            Width = 150,
            Height = 25,
            TextAlign = ContentAlignment.MiddleLeft,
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
        
        panel.Controls.Add(lbl);
        panel.Controls.Add(textBox);
        
        return (textBox, panel);
    }
    
    /// <summary>
    /// Uses the same layout as a text row but masks the typed characters with the system password
    /// character; the Text property still returns the plain value.
    /// </summary>
    private (TextBox textBox, Panel panel) CreatePasswordRow(string label, string placeholder, int width)
    {
        var (textBox, panel) = CreateTextBoxRow(label, placeholder, width);
        textBox.UseSystemPasswordChar = true;
        return (textBox, panel);
    }
    
    /// <summary>
    /// The DropDownList style lets users pick only from fetched items, so SelectedItem is always a
    /// fetched object or null.
    /// </summary>
    private (ComboBox comboBox, Panel panel) CreateComboBoxRow(string label, int width)
    {
        var panel = new Panel
        {
            Height = 35,
            Width = width + 200,
            Margin = new Padding(0, 5, 0, 5)
        };
        
        var lbl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10),
            ForeColor = DruidPalette.Onyx,
            AutoSize = false,
            Width = 150,
            Height = 25,
            TextAlign = ContentAlignment.MiddleLeft,
            Location = new Point(0, 5)
        };
        
        var comboBox = new ComboBox
        {
            Font = new Font("Segoe UI", 10),
            Width = width,
            Location = new Point(155, 3),
            DropDownStyle = ComboBoxStyle.DropDownList
        };
        
        panel.Controls.Add(lbl);
        panel.Controls.Add(comboBox);
        
        return (comboBox, panel);
    }
    
    /// <summary>
    /// Stacks a bold label over a gray description to the right of the toggle, in a 600x50 row;
    /// only the toggle is returned for binding.
    /// </summary>
    private (ToggleSwitch toggle, Panel panel) CreateToggleRow(string label, string description)
    {
        var panel = new Panel
        {
            Height = 50,
            Width = 600,
            Margin = new Padding(0, 5, 0, 5)
        };
        
        var toggle = new ToggleSwitch
        {
            Width = 50,
            Height = 24,
            Location = new Point(0, 5)
        };
        
        var lbl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10, FontStyle.Bold),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(60, 5)
        };
        
        var desc = new Label
        {
            Text = description,
            Font = new Font("Segoe UI", 9),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(60, 25)
        };
        
        panel.Controls.Add(toggle);
        panel.Controls.Add(lbl);
        panel.Controls.Add(desc);
        
        return (toggle, panel);
    }
}
