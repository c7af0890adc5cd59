/*
 * Lays out a settings page of three numeric boxes and a toggle for disk monitoring and throughput
 * testing, and copies their values to and from the model's DiskPerformanceSettings. Each numeric
 * box enforces its own range, and LoadFromModel and SaveToModel depend on those ranges.
 */
using DruidAdminTool.Components;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls;

public class DiskPerformancePanel : UserControl
{
    private NumericUpDown _monitoringDurationNumeric = null!;
    /// <summary>
    /// Increment 100 sets only the arrow step, so a typed value such as 250 is still accepted
    /// within 100–5000.
    /// </summary>
    private NumericUpDown _samplingIntervalNumeric = null!;
    private ToggleSwitch _enableThroughputTestsToggle = null!;
    private NumericUpDown _testFileSizeNumeric = null!;

    public DiskPerformancePanel()
    {
        InitializeComponent();
    }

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

        // Title
        mainFlow.Controls.Add(CreateTitle("Disk Performance"));
        mainFlow.Controls.Add(CreateDescription("Configure disk performance monitoring and throughput testing parameters."));
        mainFlow.Controls.Add(CreateSpacer(20));

        // === Monitoring Settings Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Monitoring Settings"));
        mainFlow.Controls.Add(CreateSpacer(10));

        var monitoringPanel = new Panel
        {
            Width = 600,
            Height = 100,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(15)
        };

        var lblMonitorDuration = new Label
        {
            Text = "Monitoring Duration (seconds):",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 15)
        };
        _monitoringDurationNumeric = new NumericUpDown
        {
            Minimum = 5,
            Maximum = 120,
            Value = 15,
            Width = 80,
            Location = new Point(250, 12)
        };
        var lblMonitorDurationHint = new Label
        {
            Text = "How long to monitor disk activity (5-120 seconds)",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(340, 15)
        };

        var lblSamplingInterval = new Label
        {
            Text = "Sampling Interval (ms):",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 50)
        };
        _samplingIntervalNumeric = new NumericUpDown
        {
            Minimum = 100,
            Maximum = 5000,
            Value = 500,
            Increment = 100,
            Width = 80,
            Location = new Point(250, 47)
        };
        var lblSamplingHint = new Label
        {
            Text = "How often to sample disk metrics (100-5000 ms)",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(340, 50)
        };

        monitoringPanel.Controls.Add(lblMonitorDuration);
        monitoringPanel.Controls.Add(_monitoringDurationNumeric);
        monitoringPanel.Controls.Add(lblMonitorDurationHint);
        monitoringPanel.Controls.Add(lblSamplingInterval);
        monitoringPanel.Controls.Add(_samplingIntervalNumeric);
        monitoringPanel.Controls.Add(lblSamplingHint);
        mainFlow.Controls.Add(monitoringPanel);

        mainFlow.Controls.Add(CreateSpacer(15));

        // === Throughput Testing Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Throughput Testing"));
        mainFlow.Controls.Add(CreateSpacer(10));

        var throughputPanel = new Panel
        {
            Width = 600,
            Height = 120,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(15)
        };

        var lblEnableThroughput = new Label
        {
            Text = "Enable Throughput Tests:",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 15)
        };
        _enableThroughputTestsToggle = new ToggleSwitch
        {
            Width = 50,
            Height = 24,
            Checked = true,
            Location = new Point(250, 12)
        };
        var lblEnableThroughputHint = new Label
        {
            Text = "Performs read/write speed tests on each drive",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(310, 15)
        };

        var lblTestFileSize = new Label
        {
            Text = "Test File Size (MB):",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 50)
        };
        _testFileSizeNumeric = new NumericUpDown
        {
            Minimum = 64,
            Maximum = 1024,
            Value = 256,
            Increment = 64,
            Width = 80,
            Location = new Point(250, 47)
        };
        var lblTestFileSizeHint = new Label
        {
            Text = "Larger files = more accurate but slower (64-1024 MB)",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(340, 50)
        };

        var lblThroughputNote = new Label
        {
            Text = "Note: Throughput tests create a temporary file on each drive to measure read/write speeds.",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = DruidPalette.AmethystDark,
            AutoSize = true,
            Location = new Point(10, 85)
        };

        throughputPanel.Controls.Add(lblEnableThroughput);
        throughputPanel.Controls.Add(_enableThroughputTestsToggle);
        throughputPanel.Controls.Add(lblEnableThroughputHint);
        throughputPanel.Controls.Add(lblTestFileSize);
        throughputPanel.Controls.Add(_testFileSizeNumeric);
        throughputPanel.Controls.Add(lblTestFileSizeHint);
        throughputPanel.Controls.Add(lblThroughputNote);
        mainFlow.Controls.Add(throughputPanel);

        Controls.Add(mainFlow);

        ResumeLayout(false);
    }

    private Label CreateTitle(string text)
    {
        return new Label
        {
            Text = text,
            Font = new Font("Segoe UI", 18F, FontStyle.Bold),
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
            Font = new Font("Segoe UI", 10F),
            ForeColor = Color.Gray,
            AutoSize = true,
            Margin = new Padding(0, 0, 0, 10)
        };
    }

    private Label CreateSectionHeader(string text)
    {
        return new Label
        {
            Text = text,
            Font = new Font("Segoe UI", 12F, FontStyle.Bold),
            ForeColor = DruidPalette.Amethyst,
            AutoSize = true,
            Margin = new Padding(0, 10, 0, 5)
        };
    }

    private Panel CreateSpacer(int height)
    {
        return new Panel { Height = height, Width = 1, Margin = new Padding(0) };
    }

    /// <summary>
    /// Assigning Value outside a box's Minimum–Maximum throws ArgumentOutOfRangeException. The
    /// model must therefore hold 5–120 seconds, 100–5000 ms and 64–1024 MB before this runs.
    /// </summary>
    public void LoadFromModel(AppPreferenceModel model)
    {
        _monitoringDurationNumeric.Value = model.DiskPerformanceSettings.MonitoringDurationSeconds;
        _samplingIntervalNumeric.Value = model.DiskPerformanceSettings.SamplingIntervalMs;
        _enableThroughputTestsToggle.Checked = model.DiskPerformanceSettings.EnableThroughputTests;
        _testFileSizeNumeric.Value = model.DiskPerformanceSettings.ThroughputTestFileSizeMB;
    }

    /// <summary>
    /// No decimal places are set on the boxes, so the int casts lose nothing, and each result stays
    /// within the range its box enforces.
    /// </summary>
    public void SaveToModel(AppPreferenceModel model)
    {
        model.DiskPerformanceSettings.MonitoringDurationSeconds = (int)_monitoringDurationNumeric.Value;
        model.DiskPerformanceSettings.SamplingIntervalMs = (int)_samplingIntervalNumeric.Value;
        model.DiskPerformanceSettings.EnableThroughputTests = _enableThroughputTestsToggle.Checked;
        model.DiskPerformanceSettings.ThroughputTestFileSizeMB = (int)_testFileSizeNumeric.Value;
    }
}
