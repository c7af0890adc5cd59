/*
 * Main window of a configuration editor. It builds a menu bar, a left navigation column, a bottom
 * toolbar and a content area that shows one settings panel at a time. String keys tie these parts
 * together: each nav button's Tag, the keys of _configPanels and the switch cases in the save
 * handlers must all agree. Panels are filled from three models (AppPreference, JSM, ConnectWise)
 * at start and after a file is opened, and are copied back into those models before any save or
 * export, all of which goes through ConfigFileService. The ITSM provider in the AppPreference
 * model decides which ITSM nav entry is shown, and the selected section decides whether
 * AppPreference saving or ITSM saving is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Serilog;
using DruidAdminTool.Controls;
using DruidAdminTool.Models;
using DruidAdminTool.Services;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Forms;

public class MainForm : Form
{
    /// <summary>
    /// Reads, detects and writes the JSON files; every open, save and export path below goes
    /// through this one instance.
    /// </summary>
    private readonly ConfigFileService _configService = new();
    /// <summary>
    /// These three models hold the data the panels edit. Opening a file replaces the matching model
    /// object, and each save first copies panel values back into whichever objects these fields
    /// hold at that moment.
    /// </summary>
    private AppPreferenceModel _appPreferenceModel = new();
    private JsmConfigModel _jsmConfigModel = new();
    private ConnectWiseConfigModel _connectWiseConfigModel = new();

    private IContainer? components;

    // UI Components
    private Panel _navPanel = null!;
    private Panel _contentPanel = null!;
    private Panel _toolbarPanel = null!;
    private MenuStrip _menuStrip = null!;
    /// <summary>
    /// Set by SelectNavItem to the highlighted button. It stays null until a key matches a button,
    /// and UpdateItsmNavButtonStates compares against it to tell whether a button it is hiding is
    /// the one on screen.
    /// </summary>
    private Button _selectedNavButton = null!;
    private Button _saveAppPrefsButton = null!;
    private Button _saveItsmConfigButton = null!;
    /// <summary>
    /// Kept as fields, like the two toolbar save buttons, so UpdateSaveButtonStates can enable and
    /// disable them as the section changes; the other File items stay enabled.
    /// </summary>
    private ToolStripMenuItem _saveAppPrefsMenuItem = null!;
    private ToolStripMenuItem _saveItsmConfigMenuItem = null!;

    // Config panels
    private GeneralSettingsPanel _generalPanel = null!;
    private CollectorsPanel _collectorsPanel = null!;
    private NetworkPanel _networkPanel = null!;
    private DiskPerformancePanel _diskPerformancePanel = null!;
    private EventLogPanel _eventLogPanel = null!;
    private LocationsPanel _locationsPanel = null!;
    private FaultCategoriesPanel _faultCategoriesPanel = null!;
    private ContactPanel _contactPanel = null!;
    private JsmConfigPanel _jsmPanel = null!;
    private ConnectWiseConfigPanel _connectWisePanel = null!;

    // ITSM Placeholder Panels
    private Panel _serviceNowPanel = null!;
    private Panel _autoTaskPanel = null!;
    /// <summary>
    /// Nav key of the ITSM section on screen, or empty while an application settings section is
    /// shown; SaveItsmConfig_Click reads it to pick the file name and which model to write.
    /// </summary>
    private string _currentItsmSection = string.Empty;

    // Navigation content container
    private Panel _navContentPanel = null!;

    // Panels keyed by navigation key
    private readonly Dictionary<string, Control> _configPanels = new();

    // Track which ITSM nav buttons exist
    private readonly Dictionary<string, Button> _itsmNavButtons = new();

    public MainForm()
    {
        // The order of these calls matters. SelectNavItem and UpdateItsmNavButtonStates, reached
        // from CreateConfigPanels and from the last line, use the nav buttons, the toolbar save
        // buttons and the menu save items, so navigation, menu and toolbar must exist before the
        // panels are built.
        InitializeComponent();
        SetupForm();
        CreateMenuStrip();
        CreateNavigation();
        CreateToolbar();
        CreateConfigPanels();

        // Reorder controls - ensure content panel fills the middle
        Controls.Clear();
        // WinForms docks children from the last one added toward the first. The menu strip takes
        // the top edge, the nav panel takes the left edge below it, the toolbar takes the bottom
        // of what remains (to the right of the nav panel), and the content panel fills the rest.
        // Clearing first leaves these four adds as the only ones that set that order.
        Controls.Add(_contentPanel);
        Controls.Add(_toolbarPanel);
        Controls.Add(_navPanel);
        Controls.Add(_menuStrip);

        // Starts on the General section, which also puts the save controls in their application
        // settings state.
        SelectNavItem("General");
    }

    private void SetupForm()
    {
        // Replaces the title set in InitializeComponent.
        Text = "Druid Admin Tool - Configuration Builder";
        Size = new Size(1200, 800);
        MinimumSize = new Size(900, 600);
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.White;

        // Load Druid icon
        try
        {
            // The icon is looked up in a Resources folder beside the executable; a missing file or
            // any load error leaves the default form icon.
            var iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "druid.ico");
            if (File.Exists(iconPath))
            {
                Icon = new Icon(iconPath);
            }
        }
        catch { /* Ignore if icon can't be loaded */ }
    }

    private void CreateMenuStrip()
    {
        _menuStrip = new MenuStrip
        {
            BackColor = DruidPalette.AmethystVeryLight,
            ForeColor = DruidPalette.Onyx
        };

        // File Menu
        var fileMenu = new ToolStripMenuItem("&File");
        // The ampersand marks the access key, so Alt+F opens this menu and O then picks this item.
        fileMenu.DropDownItems.Add("&Open Configuration...", null, (s, e) => OpenConfig_Click(s, e));
        fileMenu.DropDownItems.Add(new ToolStripSeparator());
        
        _saveAppPrefsMenuItem = new ToolStripMenuItem("Save &AppPreference...", null, (s, e) => SaveAppPrefs_Click(s, e));
        _saveItsmConfigMenuItem = new ToolStripMenuItem("Save &ITSM Config...", null, (s, e) => SaveItsmConfig_Click(s, e));
        
        fileMenu.DropDownItems.Add(_saveAppPrefsMenuItem);
        fileMenu.DropDownItems.Add(_saveItsmConfigMenuItem);
        fileMenu.DropDownItems.Add("&Export Both...", null, (s, e) => ExportBoth_Click(s, e));
        fileMenu.DropDownItems.Add(new ToolStripSeparator());
        fileMenu.DropDownItems.Add("E&xit", null, (s, e) => Close());

        // Help Menu
        var helpMenu = new ToolStripMenuItem("&Help");
        helpMenu.DropDownItems.Add("&About Druid Admin Tool", null, (s, e) => ShowAboutDialog());

        _menuStrip.Items.Add(fileMenu);
        _menuStrip.Items.Add(helpMenu);
    }

    private void ShowAboutDialog()
    {
        // ShowDialog blocks until the About window closes; the using declaration then disposes it,
        // since a form shown modally is not disposed when it closes.
        using var aboutForm = new AboutForm();
        aboutForm.ShowDialog(this);
    }

    private void CreateNavigation()
    {
        // The nav column is 280 px wide. Inside it, a 200 px footer is docked to the bottom and a
        // scrolling panel fills the rest, so the nav items scroll while the logo stays in place.
        _navPanel = new Panel
        {
            Dock = DockStyle.Left,
            Width = 280,
            BackColor = DruidPalette.AmethystVeryLight
        };
        
        // Logo + Footer Panel (BOTTOM) - completely independent
        var logoFooterPanel = new Panel
        {
            Dock = DockStyle.Bottom,
            Height = 200,
            BackColor = Color.Transparent,
            Padding = new Padding(10, 0, 10, 50) // 50px bottom padding for footer
        };
        
        // Logo PictureBox (centered)
        var logoPictureBox = new PictureBox
        {
            Size = new Size(180, 140),
            SizeMode = PictureBoxSizeMode.Zoom,
            BackColor = Color.Transparent
        };
        
        // A missing or unreadable logo leaves the picture box empty; the footer still keeps its
        // 200 px height.
        try
        {
            var logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "druid.png");
            if (File.Exists(logoPath))
            {
                logoPictureBox.Image = Image.FromFile(logoPath);
            }
        }
        catch { /* Ignore if image can't be loaded */ }
        
        logoFooterPanel.Controls.Add(logoPictureBox);
        
        // Center the logo within the footer area
        logoFooterPanel.Resize += (s, e) =>
        {
            // Centres the 180x140 logo horizontally and within the space above the 50 px kept free
            // at the bottom. With a 280 px width and 200 px height: x = (280 - 180) / 2 = 50 and y
            // = (200 - 140 - 50) / 2 = 5.
            logoPictureBox.Location = new Point(
                (logoFooterPanel.Width - logoPictureBox.Width) / 2,
                (logoFooterPanel.Height - logoPictureBox.Height - 50) / 2 // Account for 50px bottom padding for footer
            );
        };
        
        _navPanel.Controls.Add(logoFooterPanel);
        
        // Create scrollable content container (fills remaining space above footer)
        _navContentPanel = new Panel
        {
            Dock = DockStyle.Fill,
            AutoScroll = true,
            BackColor = Color.Transparent,
            Padding = new Padding(0, 10, 0, 0)
        };
        _navPanel.Controls.Add(_navContentPanel);
        // Docked last, so it fills only the space the footer leaves.
        _navContentPanel.BringToFront();

        // Header
        var headerPanel = new Panel 
        { 
            Dock = DockStyle.Top, 
            Height = 50,
            Padding = new Padding(10, 10, 10, 10)
        };
        var navHeader = new Label
        {
            Text = "Druid Admin",
            Font = new Font("Segoe UI", 16F, FontStyle.Bold),
            ForeColor = DruidPalette.AmethystDark,
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter
        };
        headerPanel.Controls.Add(navHeader);
        // Every item added after the header is brought to the front, which docks it after the
        // earlier Top items, so the nav list reads top to bottom in the order of the calls below.
        _navContentPanel.Controls.Add(headerPanel);

        // Section: Application Settings
        var appSettingsLabel = CreateSectionLabel("Application Settings");
        _navContentPanel.Controls.Add(appSettingsLabel);
        // Without BringToFront this label would dock above the header instead of below it.
        appSettingsLabel.BringToFront();

        // Each first argument is the key that also names a panel in _configPanels and that
        // SelectNavItem matches, so a new section needs the same key in both places.
        AddNavButton("General", "General Settings");
        AddNavButton("Collectors", "Diagnostic Collectors");
        AddNavButton("Network", "Network Targets");
        AddNavButton("DiskPerformance", "Disk Performance");
        AddNavButton("EventLog", "Event Log");
        AddNavButton("Locations", "Work Locations");
        AddNavButton("FaultCategories", "Fault Categories");
        AddNavButton("Contact", "Contact Options");

        // Add spacer
        var spacer = new Panel
        {
            Dock = DockStyle.Top,
            Height = 20,
            BackColor = Color.Transparent
        };
        _navContentPanel.Controls.Add(spacer);
        spacer.BringToFront();

        // Section: ITSM Integrations
        var itsmLabel = CreateSectionLabel("ITSM Integrations");
        _navContentPanel.Controls.Add(itsmLabel);
        itsmLabel.BringToFront();

        // Marked as ITSM so that UpdateItsmNavButtonStates can hide all of these except the one
        // matching the chosen provider.
        AddNavButton("JsmConfig", "Jira Service Management", isItsmButton: true);
        AddNavButton("ConnectWiseConfig", "ConnectWise", isItsmButton: true);
        AddNavButton("ServiceNowConfig", "ServiceNow", isItsmButton: true);
        AddNavButton("AutoTaskConfig", "AutoTask", isItsmButton: true);
    }

    private Label CreateSectionLabel(string text)
    {
        // Text is upper-cased, so "ITSM Integrations" shows as "ITSM INTEGRATIONS". The 10 px top
        // padding with bottom-left alignment separates the label from the item above it.
        return new Label
        {
            Text = text.ToUpper(),
            Dock = DockStyle.Top,
            Height = 30,
            Font = new Font("Segoe UI", 8F, FontStyle.Bold),
            ForeColor = DruidPalette.AmethystDark,
            Padding = new Padding(15, 10, 0, 0),
            TextAlign = ContentAlignment.BottomLeft
        };
    }

    private void AddNavButton(string key, string text, bool isItsmButton = false)
    {
        // Tag carries the key that NavButton_Click passes to SelectNavItem; Text is only the
        // caption.
        var btn = new Button
        {
            Text = text,
            Tag = key,
            Dock = DockStyle.Top,
            Height = 40,
            FlatStyle = FlatStyle.Flat,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(20, 0, 0, 0),
            Font = new Font("Segoe UI", 10F),
            ForeColor = DruidPalette.AmethystDark,
            BackColor = Color.Transparent,
            Cursor = Cursors.Hand
        };
        btn.FlatAppearance.BorderSize = 0;
        btn.FlatAppearance.MouseOverBackColor = DruidPalette.AmethystLight;
        btn.Click += NavButton_Click;
        _navContentPanel.Controls.Add(btn);
        // Brought to the front so it docks below the previously added item, the same as the
        // section labels.
        btn.BringToFront();

        if (isItsmButton)
        {
            // A repeated key would replace the earlier button here, which would leave that earlier
            // button out of provider-based hiding.
            _itsmNavButtons[key] = btn;
        }
    }

    private void NavButton_Click(object? sender, EventArgs e)
    {
        // Buttons without a string Tag are ignored.
        if (sender is Button btn && btn.Tag is string tag)
        {
            SelectNavItem(tag);
        }
    }

    /// <summary>
    /// Highlights the matching button, shows the panel with the same key, hides all others, then
    /// sets the save controls. For example, "Network" turns that button Amethyst with white text,
    /// makes only _networkPanel visible and enables AppPreference saving. A key with no button
    /// leaves _selectedNavButton unchanged, and a key with no panel hides every panel.
    /// </summary>
    private void SelectNavItem(string key)
    {
        // Update button highlighting
        foreach (Control ctrl in _navContentPanel.Controls)
        {
            if (ctrl is Button navItem)
            {
                // Only buttons are checked, so the section labels, the header and the spacer in
                // the same list are skipped.
                if (navItem.Tag as string == key)
                {
                    navItem.BackColor = DruidPalette.Amethyst;
                    navItem.ForeColor = Color.White;
                    _selectedNavButton = navItem;
                }
                else
                {
                    navItem.BackColor = Color.Transparent;
                    navItem.ForeColor = DruidPalette.AmethystDark;
                }
            }
        }

        // Show/hide panels
        foreach (var panel in _configPanels)
        {
            panel.Value.Visible = (panel.Key == key);
        }

        // Update save buttons based on panel type
        var isItsmSection = key == "JsmConfig" || key == "ConnectWiseConfig" || 
                           key == "ServiceNowConfig" || key == "AutoTaskConfig";
        UpdateSaveButtonStates(isItsmSection, isItsmSection ? key : string.Empty);

        Log.Information("Selected configuration panel: {Key}", key);
    }

    /// <summary>
    /// Enables either AppPreference saving or ITSM saving, never both, on the toolbar and the File
    /// menu alike, and records the ITSM key for SaveItsmConfig_Click. For example,
    /// "ConnectWiseConfig" disables Save AppPrefs, enables the ITSM button, captions it "Save CW
    /// Config" and colours it Amethyst while the other button turns light grey.
    /// </summary>
    private void UpdateSaveButtonStates(bool isItsmSection, string itsmKey = "")
    {
        _currentItsmSection = itsmKey;
        
        // Enable appropriate buttons
        _saveAppPrefsButton.Enabled = !isItsmSection;
        _saveItsmConfigButton.Enabled = isItsmSection;
        
        // Update menu items
        _saveAppPrefsMenuItem.Enabled = !isItsmSection;
        _saveItsmConfigMenuItem.Enabled = isItsmSection;

        // Update button text for clarity
        var itsmButtonText = itsmKey switch
        {
            "JsmConfig" => "Save JSM Config",
            "ConnectWiseConfig" => "Save CW Config",
            "ServiceNowConfig" => "Save SN Config",
            "AutoTaskConfig" => "Save AT Config",
            _ => "Save ITSM Config"
        };
        _saveItsmConfigButton.Text = itsmButtonText;

        // Visual feedback for disabled state
        _saveAppPrefsButton.BackColor = isItsmSection ? Color.LightGray : DruidPalette.Amethyst;
        _saveItsmConfigButton.BackColor = isItsmSection ? DruidPalette.Amethyst : Color.LightGray;
    }

    private void CreateToolbar()
    {
        _toolbarPanel = new Panel
        {
            Dock = DockStyle.Bottom,
            Height = 60,
            BackColor = DruidPalette.Moonstone,
            Padding = new Padding(20, 10, 20, 10)
        };

        // Docked right and auto-sized, so the buttons sit against the toolbar's right edge in the
        // order added: Open, Save AppPrefs, Save ITSM, Export All.
        var buttonPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Right,
            AutoSize = true,
            FlowDirection = FlowDirection.LeftToRight,
            WrapContents = false
        };

        buttonPanel.Controls.Add(CreateToolbarButton("Open...", OpenConfig_Click));
        _saveAppPrefsButton = CreateToolbarButton("Save AppPrefs", SaveAppPrefs_Click);
        _saveItsmConfigButton = CreateToolbarButton("Save ITSM Config", SaveItsmConfig_Click);
        // Made wider than the 120 px default from CreateToolbarButton because its caption changes
        // with the ITSM section.
        _saveItsmConfigButton.Width = 130;
        buttonPanel.Controls.Add(_saveAppPrefsButton);
        buttonPanel.Controls.Add(_saveItsmConfigButton);
        buttonPanel.Controls.Add(CreateToolbarButton("Export All", ExportBoth_Click));

        _toolbarPanel.Controls.Add(buttonPanel);
    }

    /// <summary>
    /// Every toolbar button gets the same 120x36 flat Amethyst style with 5 px side margins; the
    /// caller supplies the click handler through onClick.
    /// </summary>
    private Button CreateToolbarButton(string text, EventHandler onClick)
    {
        var btn = new Button
        {
            Text = text,
            Size = new Size(120, 36),
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.Amethyst,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 9F, FontStyle.Bold),
            Margin = new Padding(5, 0, 5, 0),
            Cursor = Cursors.Hand
        };
        btn.FlatAppearance.BorderSize = 0;
        btn.Click += onClick;
        return btn;
    }

    private void CreateConfigPanels()
    {
        // Holds every config panel stacked on top of one another, each filling the area;
        // SelectNavItem decides which one is visible.
        _contentPanel = new Panel
        {
            Dock = DockStyle.Fill,
            BackColor = Color.White,
            Padding = new Padding(20)
        };

        // AppPreference panels
        _generalPanel = new GeneralSettingsPanel { Dock = DockStyle.Fill, Visible = false };
        // When the provider changes on the General panel, the ITSM nav entries are shown or hidden
        // to match right away, without waiting for a save.
        _generalPanel.ItsmProviderChanged += (s, provider) => UpdateItsmNavButtonStates(provider);
        
        _collectorsPanel = new CollectorsPanel { Dock = DockStyle.Fill, Visible = false };
        _networkPanel = new NetworkPanel { Dock = DockStyle.Fill, Visible = false };
        _diskPerformancePanel = new DiskPerformancePanel { Dock = DockStyle.Fill, Visible = false };
        _eventLogPanel = new EventLogPanel { Dock = DockStyle.Fill, Visible = false };
        _locationsPanel = new LocationsPanel { Dock = DockStyle.Fill, Visible = false };
        _faultCategoriesPanel = new FaultCategoriesPanel { Dock = DockStyle.Fill, Visible = false };
        _contactPanel = new ContactPanel { Dock = DockStyle.Fill, Visible = false };

        // ITSM panels - implemented
        _jsmPanel = new JsmConfigPanel { Dock = DockStyle.Fill, Visible = false };
        _connectWisePanel = new ConnectWiseConfigPanel { Dock = DockStyle.Fill, Visible = false };

        // ITSM panels - placeholders for now
        _serviceNowPanel = CreateItsmPlaceholderPanel("ServiceNow", "ServiceNow integration enables seamless incident creation and management through ServiceNow's ITSM platform.");
        _autoTaskPanel = CreateItsmPlaceholderPanel("AutoTask", "AutoTask/Datto PSA integration provides ticket automation for AutoTask service desk workflows.");

        // These keys must equal the Tag values given to AddNavButton, because SelectNavItem shows
        // a panel only when the two match.
        _configPanels["General"] = _generalPanel;
        _configPanels["Collectors"] = _collectorsPanel;
        _configPanels["Network"] = _networkPanel;
        _configPanels["DiskPerformance"] = _diskPerformancePanel;
        _configPanels["EventLog"] = _eventLogPanel;
        _configPanels["Locations"] = _locationsPanel;
        _configPanels["FaultCategories"] = _faultCategoriesPanel;
        _configPanels["Contact"] = _contactPanel;
        _configPanels["JsmConfig"] = _jsmPanel;
        _configPanels["ConnectWiseConfig"] = _connectWisePanel;
        _configPanels["ServiceNowConfig"] = _serviceNowPanel;
        _configPanels["AutoTaskConfig"] = _autoTaskPanel;

        // Add panels to content area
        _contentPanel.Controls.Add(_generalPanel);
        _contentPanel.Controls.Add(_collectorsPanel);
        _contentPanel.Controls.Add(_networkPanel);
        _contentPanel.Controls.Add(_diskPerformancePanel);
        _contentPanel.Controls.Add(_eventLogPanel);
        _contentPanel.Controls.Add(_locationsPanel);
        _contentPanel.Controls.Add(_faultCategoriesPanel);
        _contentPanel.Controls.Add(_contactPanel);
        _contentPanel.Controls.Add(_jsmPanel);
        _contentPanel.Controls.Add(_connectWisePanel);
        _contentPanel.Controls.Add(_serviceNowPanel);
        _contentPanel.Controls.Add(_autoTaskPanel);

        // Load all panels with model data
        LoadModelsIntoPanels();

        // Initialize ITSM nav button visibility based on current provider
        UpdateItsmNavButtonStates(_appPreferenceModel.ItsmProvider);
    }

    /// <summary>
    /// Builds a hidden panel with a title, a description wrapped at 600 px (a height of 0 leaves it
    /// unlimited) and a 500x120 "Coming Soon" box. The box's labels use fixed positions, with the
    /// text at x = 90 to clear the icon at x = 20.
    /// </summary>
    private Panel CreateItsmPlaceholderPanel(string providerName, string description)
    {
        var panel = new Panel
        {
            Dock = DockStyle.Fill,
            BackColor = Color.White,
            Padding = new Padding(20),
            Visible = false
        };

        // A top-down flow without wrapping stacks the title, description and box; AutoScroll adds
        // scrollbars when the window is too small to show them.
        var mainPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = false,
            AutoScroll = true
        };

        var title = new Label
        {
            Text = $"{providerName} Configuration",
            Font = new Font("Segoe UI", 18F, FontStyle.Bold),
            ForeColor = DruidPalette.AmethystDark,
            AutoSize = true,
            Margin = new Padding(0, 0, 0, 10)
        };
        mainPanel.Controls.Add(title);

        var desc = new Label
        {
            Text = description,
            Font = new Font("Segoe UI", 10F),
            ForeColor = Color.Gray,
            AutoSize = true,
            MaximumSize = new Size(600, 0),
            Margin = new Padding(0, 0, 0, 30)
        };
        mainPanel.Controls.Add(desc);

        var comingSoonPanel = new Panel
        {
            Width = 500,
            Height = 120,
            BackColor = DruidPalette.AmethystVeryLight,
            Margin = new Padding(0, 20, 0, 0)
        };

        var comingSoonIcon = new Label
        {
            Text = "🚧",
            Font = new Font("Segoe UI", 32F),
            AutoSize = true,
            Location = new Point(20, 30)
        };

        var comingSoonText = new Label
        {
            Text = "Coming Soon",
            Font = new Font("Segoe UI", 16F, FontStyle.Bold),
            ForeColor = DruidPalette.AmethystDark,
            AutoSize = true,
            Location = new Point(90, 25)
        };

        var comingSoonDesc = new Label
        {
            Text = $"{providerName} integration is currently under development.\nConfiguration options will be available in a future release.",
            Font = new Font("Segoe UI", 10F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(90, 55)
        };

        comingSoonPanel.Controls.Add(comingSoonIcon);
        comingSoonPanel.Controls.Add(comingSoonText);
        comingSoonPanel.Controls.Add(comingSoonDesc);
        mainPanel.Controls.Add(comingSoonPanel);

        panel.Controls.Add(mainPanel);
        return panel;
    }

    /// <summary>
    /// Shows only the ITSM nav button for the given provider code and hides the rest. For example,
    /// "ConnectWise" maps to "ConnectWiseConfig", so only the ConnectWise button stays visible,
    /// while an unmapped code or an empty string hides all four. If the button on screen gets
    /// hidden, the view returns to General, which also resets the save controls.
    /// </summary>
    public void UpdateItsmNavButtonStates(string selectedProvider)
    {
        // Map provider codes to panel keys
        var providerToPanelKey = new Dictionary<string, string>
        {
            { "JSM", "JsmConfig" },
            { "ConnectWise", "ConnectWiseConfig" },
            { "ServiceNow", "ServiceNowConfig" },
            { "AutoTask", "AutoTaskConfig" }
        };

        // Show/hide ITSM nav buttons based on selection
        foreach (var kvp in _itsmNavButtons)
        {
            var button = kvp.Value;
            var isVisible = providerToPanelKey.TryGetValue(selectedProvider, out var panelKey) && panelKey == kvp.Key;
            
            button.Visible = isVisible;
            
            // If this is the provider we're hiding and it's currently selected, go back to General
            if (!isVisible && _selectedNavButton == button)
            {
                SelectNavItem("General");
            }
        }

        Log.Information("Updated ITSM nav button visibility for provider: {Provider}", selectedProvider);
    }

    /// <summary>
    /// All eight application settings panels receive the same AppPreference object; the JSM and
    /// ConnectWise panels each get their own model.
    /// </summary>
    private void LoadModelsIntoPanels()
    {
        _generalPanel.LoadFromModel(_appPreferenceModel);
        _collectorsPanel.LoadFromModel(_appPreferenceModel);
        _networkPanel.LoadFromModel(_appPreferenceModel);
        _diskPerformancePanel.LoadFromModel(_appPreferenceModel);
        _eventLogPanel.LoadFromModel(_appPreferenceModel);
        _locationsPanel.LoadFromModel(_appPreferenceModel);
        _faultCategoriesPanel.LoadFromModel(_appPreferenceModel);
        _contactPanel.LoadFromModel(_appPreferenceModel);
        _jsmPanel.LoadFromModel(_jsmConfigModel);
        _connectWisePanel.LoadFromModel(_connectWiseConfigModel);
    }

    /// <summary>
    /// Copies every panel's values back into the current model objects. Each save and export calls
    /// this first, so a written file includes unsaved edits from all panels, not only the one on
    /// screen.
    /// </summary>
    private void SavePanelsToModels()
    {
        _generalPanel.SaveToModel(_appPreferenceModel);
        _collectorsPanel.SaveToModel(_appPreferenceModel);
        _networkPanel.SaveToModel(_appPreferenceModel);
        _diskPerformancePanel.SaveToModel(_appPreferenceModel);
        _eventLogPanel.SaveToModel(_appPreferenceModel);
        _locationsPanel.SaveToModel(_appPreferenceModel);
        _faultCategoriesPanel.SaveToModel(_appPreferenceModel);
        _contactPanel.SaveToModel(_appPreferenceModel);
        _jsmPanel.SaveToModel(_jsmConfigModel);
        _connectWisePanel.SaveToModel(_connectWiseConfigModel);
    }

    private void OpenConfig_Click(object? sender, EventArgs e)
    {
        using var openDialog = new OpenFileDialog
        {
            Title = "Open Configuration File",
            Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
            FilterIndex = 1
        };

        // Cancelling the dialog does nothing.
        if (openDialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                Log.Information("Opening config file: {FileName}", openDialog.FileName);
                // The service decides the file's type, not the filter the user picked, and that
                // type decides which model is replaced.
                var fileType = _configService.DetectFileType(openDialog.FileName);

                switch (fileType)
                {
                    case ConfigFileType.AppPreference:
                        // The old AppPreference object is discarded. Reloading the eight panels
                        // and then the ITSM button visibility keeps the screen in step with the
                        // new provider.
                        _appPreferenceModel = _configService.LoadAppPreference(openDialog.FileName);
                        _generalPanel.LoadFromModel(_appPreferenceModel);
                        _collectorsPanel.LoadFromModel(_appPreferenceModel);
                        _networkPanel.LoadFromModel(_appPreferenceModel);
                        _diskPerformancePanel.LoadFromModel(_appPreferenceModel);
                        _eventLogPanel.LoadFromModel(_appPreferenceModel);
                        _locationsPanel.LoadFromModel(_appPreferenceModel);
                        _faultCategoriesPanel.LoadFromModel(_appPreferenceModel);
                        _contactPanel.LoadFromModel(_appPreferenceModel);
                        UpdateItsmNavButtonStates(_appPreferenceModel.ItsmProvider);
                        MessageBox.Show("AppPreference configuration loaded successfully!", "Success",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;

                    case ConfigFileType.JsmConfiguration:
                        _jsmConfigModel = _configService.LoadJsmConfig(openDialog.FileName);
                        _jsmPanel.LoadFromModel(_jsmConfigModel);
                        MessageBox.Show("JSM configuration loaded successfully!", "Success",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;

                    case ConfigFileType.ConnectWiseConfiguration:
                        _connectWiseConfigModel = _configService.LoadConnectWiseConfig(openDialog.FileName);
                        _connectWisePanel.LoadFromModel(_connectWiseConfigModel);
                        MessageBox.Show("ConnectWise configuration loaded successfully!", "Success",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;

                    // An undetected type leaves every model and panel unchanged.
                    default:
                        MessageBox.Show("Could not determine configuration file type.", "Warning",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure while detecting, loading or filling a panel lands here; a model that
                // was already replaced before the failure stays replaced.
                Log.Error(ex, "Failed to open config file");
                MessageBox.Show($"Failed to open file: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Writes only AppPreference, although all panels are copied into their models first.
    /// </summary>
    private void SaveAppPrefs_Click(object? sender, EventArgs e)
    {
        using var saveDialog = new SaveFileDialog
        {
            Title = "Save AppPreference.json",
            Filter = "JSON files (*.json)|*.json",
            FileName = "AppPreference.json"
        };

        if (saveDialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                SavePanelsToModels();
                _configService.SaveAppPreference(_appPreferenceModel, saveDialog.FileName);
                Log.Information("Saved AppPreference to: {FileName}", saveDialog.FileName);
                MessageBox.Show("AppPreference saved successfully!", "Success",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to save AppPreference");
                MessageBox.Show($"Failed to save: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// The file name, dialog title and name used in messages all come from _currentItsmSection
    /// before the dialog opens. For ServiceNow and AutoTask the dialog still appears, then a notice
    /// is shown and the method returns without writing a file or logging a save.
    /// </summary>
    private void SaveItsmConfig_Click(object? sender, EventArgs e)
    {
        var (fileName, title, providerName) = _currentItsmSection switch
        {
            "JsmConfig" => ("JsmConfiguration.json", "Save JSM Configuration", "JSM"),
            "ConnectWiseConfig" => ("ConnectWiseConfiguration.json", "Save ConnectWise Configuration", "ConnectWise"),
            "ServiceNowConfig" => ("ServiceNowConfiguration.json", "Save ServiceNow Configuration", "ServiceNow"),
            "AutoTaskConfig" => ("AutoTaskConfiguration.json", "Save AutoTask Configuration", "AutoTask"),
            _ => ("ITSMConfiguration.json", "Save ITSM Configuration", "ITSM")
        };

        using var saveDialog = new SaveFileDialog
        {
            Title = title,
            Filter = "JSON files (*.json)|*.json",
            FileName = fileName
        };

        if (saveDialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                SavePanelsToModels();

                switch (_currentItsmSection)
                {
                    case "JsmConfig":
                        _configService.SaveJsmConfig(_jsmConfigModel, saveDialog.FileName);
                        break;
                    case "ConnectWiseConfig":
                        _configService.SaveConnectWiseConfig(_connectWiseConfigModel, saveDialog.FileName);
                        break;
                    // Also reached when the section is empty, a case the disabled ITSM controls
                    // normally prevent.
                    default:
                        MessageBox.Show("This ITSM provider is not yet implemented.", "Not Implemented",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                }

                Log.Information("Saved {Provider} configuration to: {FileName}", providerName, saveDialog.FileName);
                MessageBox.Show($"{providerName} configuration saved successfully!", "Success",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to save {Provider} configuration", providerName);
                MessageBox.Show($"Failed to save: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Writes AppPreference.json into the chosen folder and, for provider "JSM" or "ConnectWise",
    /// that provider's file as well. For example, provider "ConnectWise" writes two files and lists
    /// "AppPreference.json" and "ConnectWiseConfiguration.json"; any other provider writes only
    /// AppPreference.json.
    /// </summary>
    private void ExportBoth_Click(object? sender, EventArgs e)
    {
        using var folderDialog = new FolderBrowserDialog
        {
            Description = "Select folder to export configuration files"
        };

        if (folderDialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                SavePanelsToModels();

                var exportedFiles = new List<string>();

                // Always export AppPreference
                var appPrefsPath = Path.Combine(folderDialog.SelectedPath, "AppPreference.json");
                _configService.SaveAppPreference(_appPreferenceModel, appPrefsPath);
                exportedFiles.Add("AppPreference.json");

                // Export active ITSM config
                var activeProvider = _appPreferenceModel.ItsmProvider;
                switch (activeProvider)
                {
                    case "JSM":
                        var jsmConfigPath = Path.Combine(folderDialog.SelectedPath, "JsmConfiguration.json");
                        _configService.SaveJsmConfig(_jsmConfigModel, jsmConfigPath);
                        exportedFiles.Add("JsmConfiguration.json");
                        break;
                    case "ConnectWise":
                        var cwConfigPath = Path.Combine(folderDialog.SelectedPath, "ConnectWiseConfiguration.json");
                        _configService.SaveConnectWiseConfig(_connectWiseConfigModel, cwConfigPath);
                        exportedFiles.Add("ConnectWiseConfiguration.json");
                        break;
                }

                Log.Information("Exported configs to: {FolderPath}", folderDialog.SelectedPath);
                // Join puts each name after the first on its own "  - " line, and the message adds
                // the prefix before the first name, so a single file shows as "  -
                // AppPreference.json".
                var fileList = string.Join("\n  - ", exportedFiles);
                MessageBox.Show($"Configuration files exported to:\n{folderDialog.SelectedPath}\n\nFiles:\n  - {fileList}", 
                    "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // If the ITSM save fails, AppPreference.json has already been written and stays in
                // the folder.
                Log.Error(ex, "Failed to export configs");
                MessageBox.Show($"Failed to export: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Disposes the designer container when one is present; base.Dispose then disposes the form and
    /// its child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Font-based autoscaling with a 7x15 base lets WinForms scale the form when the system font
    /// differs; the title set here is replaced in SetupForm.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(1200, 800);
        Name = "MainForm";
        Text = "Druid Admin Tool";
        ResumeLayout(false);
    }
}
