/*
 * Builds a scrollable page of on/off switches for diagnostic collectors, plus two numeric video
 * limits, and copies those values to and from an AppPreferenceModel. The constructor lays out a
 * top-down FlowLayoutPanel from small factory helpers: title, description, spacers, section
 * headers, one row per collector, then the video settings block. Each switch or numeric box that
 * carries a setting is kept in a field so LoadFromModel and SaveToModel can reach it. Switches
 * start checked, so a model must be loaded for the page to show stored preferences.
 */
using DruidAdminTool.Components;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls;

/// <summary>
/// Collectors panel
/// </summary>
public class CollectorsPanel : UserControl
{
    /// <summary>
    /// Each switch field is assigned from the tuple CreateToggleRow returns while the constructor
    /// runs, so all are set once construction finishes.
    /// </summary>
    private ToggleSwitch _systemCollectorToggle;
    private ToggleSwitch _systemResourcesToggle;
    private ToggleSwitch _diskSpaceToggle;
    private ToggleSwitch _diskPerformanceToggle;
    private ToggleSwitch _networkToggle;
    private ToggleSwitch _printerToggle;
    private ToggleSwitch _softwareToggle;
    private ToggleSwitch _eventLogToggle;
    private ToggleSwitch _securityToggle;
    private ToggleSwitch _screenshotToggle;
    private ToggleSwitch _videoToggle;
    /// <summary>
    /// Video length limit in seconds, range 30 to 600, default 120.
    /// </summary>
    private NumericUpDown _videoMaxDurationNumeric;
    /// <summary>
    /// Video frame rate, range 5 to 60, default 15.
    /// </summary>
    private NumericUpDown _videoFrameRateNumeric;

    /// <summary>
    /// Constructor
    /// </summary>
    public CollectorsPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Initialize component
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();

        // Set the panel to fill the form and enable scrolling
        this.AutoScroll = true;
        this.Dock = DockStyle.Fill;
        this.Padding = new Padding(10);
        this.BackColor = Color.White;

        // Create main content panel with FlowLayout
        var contentPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = false,
            AutoScroll = true,
            Padding = new Padding(0)
        };

        // Title
        var title = CreateTitle("Diagnostic Collectors");
        contentPanel.Controls.Add(title);
        
        // Description
        var description = CreateDescription("Enable or disable individual diagnostic collectors.");
        contentPanel.Controls.Add(description);
        
        // Add some spacing
        contentPanel.Controls.Add(CreateSpacer(20));
        
        // System collectors section
        var systemHeader = CreateSectionHeader("System Information");
        contentPanel.Controls.Add(systemHeader);
        contentPanel.Controls.Add(CreateSpacer(10));
        
        var (systemToggle, systemRow) = CreateToggleRow(
            "System Collector",
            "Basic system information (OS, hardware, etc.)"
        );
        _systemCollectorToggle = systemToggle;
        _systemCollectorToggle.Checked = true;
        contentPanel.Controls.Add(systemRow);

        var (resourcesToggle, resourcesRow) = CreateToggleRow(
            "System Resources",
            "CPU, memory, and process information"
        );
        _systemResourcesToggle = resourcesToggle;
        _systemResourcesToggle.Checked = true;
        contentPanel.Controls.Add(resourcesRow);

        contentPanel.Controls.Add(CreateSpacer(15));
        
        // Storage collectors section
        var storageHeader = CreateSectionHeader("Storage");
        contentPanel.Controls.Add(storageHeader);
        contentPanel.Controls.Add(CreateSpacer(10));
        
        var (diskSpaceToggle, diskSpaceRow) = CreateToggleRow(
            "Disk Space",
            "Drive capacity and usage information"
        );
        _diskSpaceToggle = diskSpaceToggle;
        _diskSpaceToggle.Checked = true;
        contentPanel.Controls.Add(diskSpaceRow);

        var (diskPerfToggle, diskPerfRow) = CreateToggleRow(
            "Disk Performance",
            "Disk I/O and throughput testing"
        );
        _diskPerformanceToggle = diskPerfToggle;
        _diskPerformanceToggle.Checked = true;
        contentPanel.Controls.Add(diskPerfRow);
        
        contentPanel.Controls.Add(CreateSpacer(15));
        
        // Network & Peripherals section
        var networkHeader = CreateSectionHeader("Network && Peripherals");
        contentPanel.Controls.Add(networkHeader);
        contentPanel.Controls.Add(CreateSpacer(10));
        
        var (networkToggle, networkRow) = CreateToggleRow(
            "Network Collector",
            "Network adapters and connectivity tests"
        );
        _networkToggle = networkToggle;
        _networkToggle.Checked = true;
        contentPanel.Controls.Add(networkRow);

        var (printerToggle, printerRow) = CreateToggleRow(
            "Printer Collector",
            "Installed printers and print queues"
        );
        _printerToggle = printerToggle;
        _printerToggle.Checked = true;
        contentPanel.Controls.Add(printerRow);
        
        contentPanel.Controls.Add(CreateSpacer(15));
        
        // Software & logs section
        var softwareHeader = CreateSectionHeader("Software && Logs");
        contentPanel.Controls.Add(softwareHeader);
        contentPanel.Controls.Add(CreateSpacer(10));
        
        var (softwareToggle, softwareRow) = CreateToggleRow(
            "Software Collector",
            "Installed applications list"
        );
        _softwareToggle = softwareToggle;
        _softwareToggle.Checked = true;
        contentPanel.Controls.Add(softwareRow);

        var (eventLogToggle, eventLogRow) = CreateToggleRow(
            "Event Log Collector",
            "Windows event log analysis"
        );
        _eventLogToggle = eventLogToggle;
        _eventLogToggle.Checked = true;
        contentPanel.Controls.Add(eventLogRow);

        var (securityToggle, securityRow) = CreateToggleRow(
            "Security Collector",
            "Security software and Windows Defender status"
        );
        _securityToggle = securityToggle;
        _securityToggle.Checked = true;
        contentPanel.Controls.Add(securityRow);
        
        contentPanel.Controls.Add(CreateSpacer(15));
        
        // Media section
        var mediaHeader = CreateSectionHeader("Media Capture");
        contentPanel.Controls.Add(mediaHeader);
        contentPanel.Controls.Add(CreateSpacer(10));
        
        var (screenshotToggle, screenshotRow) = CreateToggleRow(
            "Screenshot Collector",
            "Capture screenshots during diagnostics"
        );
        _screenshotToggle = screenshotToggle;
        _screenshotToggle.Checked = true;
        contentPanel.Controls.Add(screenshotRow);

        var (videoToggle, videoRow) = CreateToggleRow(
            "Video Collector",
            "Record screen video during diagnostics"
        );
        _videoToggle = videoToggle;
        _videoToggle.Checked = true;
        contentPanel.Controls.Add(videoRow);
        
        // Video settings panel
        var videoSettingsPanel = CreateVideoSettingsPanel();
        contentPanel.Controls.Add(videoSettingsPanel);
        
        // Add the content panel to the main panel
        this.Controls.Add(contentPanel);
        
        this.ResumeLayout(false);
    }

    /// <summary>
    /// The left margin of 60 indents the block to line up with the toggle rows' text at x 60.
    /// Labels sit at y 15 and 45, with their numeric boxes at x 180.
    /// </summary>
    private Panel CreateVideoSettingsPanel()
    {
        var panel = new Panel
        {
            Width = 600,
            Height = 80,
            Margin = new Padding(60, 5, 0, 10),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(10)
        };
        
        var maxDurationLabel = new Label
        {
            Text = "Max Duration (seconds):",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 15)
        };
        
        // NumericUpDown throws when Value is set outside Minimum..Maximum, so the initial 120 must
        // stay within 30..600.
        _videoMaxDurationNumeric = new NumericUpDown
        {
            Minimum = 30,
            Maximum = 600,
            Value = 120,
            Width = 80,
            Location = new Point(180, 12)
        };
        
        var frameRateLabel = new Label
        {
            Text = "Frame Rate (fps):",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 45)
        };
        
        _videoFrameRateNumeric = new NumericUpDown
        {
            Minimum = 5,
            Maximum = 60,
            Value = 15,
            Width = 80,
            Location = new Point(180, 42)
        };
        
        panel.Controls.Add(maxDurationLabel);
        panel.Controls.Add(_videoMaxDurationNumeric);
        panel.Controls.Add(frameRateLabel);
        panel.Controls.Add(_videoFrameRateNumeric);
        
        return panel;
    }

    private Label CreateTitle(string text)  
    {
        return new Label
        {
            Text = text,
            Font = new Font("Segoe UI", 18, FontStyle.Bold),
            ForeColor = DruidPalette.AmethystDark,
            AutoSize = true,
            Margin = new Padding(0, 0, 0, 5)
        };
    }
    
    private Label CreateDescription(string text)
    {
        return new Label
        {
            Text = text,
            Font = new Font("Segoe UI", 10),
            ForeColor = Color.Gray,
            AutoSize = true,
            Margin = new Padding(0, 0, 0, 10)
        };
    }
    
    /// <summary>
    /// Callers pass "&amp;&amp;" because a Label treats a lone "&amp;" as a mnemonic marker and
    /// shows a doubled one as a single ampersand.
    /// </summary>
    private Label CreateSectionHeader(string text)
    {
        return new Label
        {
            Text = text,
            Font = new Font("Segoe UI", 12, FontStyle.Bold),
            ForeColor = DruidPalette.Amethyst,
            AutoSize = true,
            Margin = new Padding(0, 10, 0, 5)
        };
    }
    
    /// <summary>
    /// An empty 1-pixel-wide panel whose height becomes a vertical gap in the top-down flow.
    /// </summary>
    private Panel CreateSpacer(int height)
    {
        return new Panel
        {
            Height = height,
            Width = 1,
            Margin = new Padding(0)
        };
    }

    /// <summary>
    /// Builds one fixed-size row with the switch at x 0. The bold name sits at x 60, which is the
    /// 50-pixel switch plus a 10-pixel gap, and the gray description sits 20 pixels below the name.
    /// The switch is returned with the row so the caller can keep it in a field.
    /// </summary>
    private (ToggleSwitch toggle, Panel row) CreateToggleRow(string label, string description)
    {
        var row = new Panel
        {
            Height = 50,
            Width = 600, // Fixed width for vertical scroll
            Margin = new Padding(0, 5, 0, 5)
        };
        
        var toggle = new ToggleSwitch
        {
            Width = 50,
            Height = 24,
            Location = new Point(0, 5)
        };
        
        var labelControl = new Label
        {
            Text = label,
            Font = new Font("Segoe UI", 10, FontStyle.Bold),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(60, 5)
        };
        
        var descLabel = new Label
        {
            Text = description,
            Font = new Font("Segoe UI", 9),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(60, 25)
        };
        
        row.Controls.Add(toggle);
        row.Controls.Add(labelControl);
        row.Controls.Add(descLabel);
        
        return (toggle, row);
    }

    /// <summary>
    /// Load from model
    /// </summary>
    public void LoadFromModel(AppPreferenceModel model)
    {
        // Values are copied in order, so if a later assignment throws, the earlier switches
        // already show the model's values.
        _systemCollectorToggle.Checked = model.AllowSystemCollector;
        _systemResourcesToggle.Checked = model.AllowSystemResourcesCollector;
        _diskSpaceToggle.Checked = model.AllowDiskSpaceCollector;
        _diskPerformanceToggle.Checked = model.AllowDiskPerformanceCollector;
        _networkToggle.Checked = model.AllowNetworkCollector;
        _printerToggle.Checked = model.AllowPrinterCollector;
        _softwareToggle.Checked = model.AllowSoftwareCollector;
        _eventLogToggle.Checked = model.AllowEventLogCollector;
        _securityToggle.Checked = model.AllowSecurityCollector;
        _screenshotToggle.Checked = model.AllowScreenshotCollector.AllowScreenshot;
        _videoToggle.Checked = model.AllowVideoCollector;
        // Out-of-range values throw here, so the model must hold 30..600 seconds on this line and
        // 5..60 fps on the next.
        _videoMaxDurationNumeric.Value = model.VideoMaxDurationSeconds;
        _videoFrameRateNumeric.Value = model.VideoFrameRate;
    }

    /// <summary>
    /// Save to model
    /// </summary>
    public void SaveToModel(AppPreferenceModel model)
    {
        model.AllowSystemCollector = _systemCollectorToggle.Checked;
        model.AllowSystemResourcesCollector = _systemResourcesToggle.Checked;
        model.AllowDiskSpaceCollector = _diskSpaceToggle.Checked;
        model.AllowDiskPerformanceCollector = _diskPerformanceToggle.Checked;
        model.AllowNetworkCollector = _networkToggle.Checked;
        model.AllowPrinterCollector = _printerToggle.Checked;
        model.AllowSoftwareCollector = _softwareToggle.Checked;
        model.AllowEventLogCollector = _eventLogToggle.Checked;
        model.AllowSecurityCollector = _securityToggle.Checked;
        // The screenshot flag is read from a nested object, unlike the other plain boolean
        // properties.
        model.AllowScreenshotCollector.AllowScreenshot = _screenshotToggle.Checked;
        model.AllowVideoCollector = _videoToggle.Checked;
        // Value is a decimal, and with no decimal places set it holds whole numbers, so the int
        // cast keeps the number, e.g. 120m becomes 120.
        model.VideoMaxDurationSeconds = (int)_videoMaxDurationNumeric.Value;
        model.VideoFrameRate = (int)_videoFrameRateNumeric.Value;
    }
}
