/*
 * Builds a settings page with two numeric inputs, for the time range in hours and the maximum
 * events per log, and copies their values to and from the event log settings of an
 * AppPreferenceModel. LoadFromModel and SaveToModel use the fields created during construction, so
 * the control must be built before either is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls;

/// <summary>
/// Event Log settings page
/// </summary>
public class EventLogPanel : UserControl
{
    private NumericUpDown _timeRangeHoursNumeric = null!;
    private NumericUpDown _maxEventsPerLogNumeric = null!;

    public EventLogPanel()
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

        // Header
        var contentPanel = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = false,
            AutoScroll = true,
            Padding = new Padding(0)
        };

        contentPanel.Controls.Add(CreateTitle("Event Log"));
        contentPanel.Controls.Add(CreateDescription("Configure Windows event log collection and analysis parameters."));
        contentPanel.Controls.Add(CreateSpacer(20));

        // Collection Settings Section
        contentPanel.Controls.Add(CreateSectionHeader("Collection Settings"));
        contentPanel.Controls.Add(CreateSpacer(10));

        var settingsContainer = new Panel
        {
            Width = 600,
            Height = 100,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(15)
        };

        // Time Range
        var timeRangeLabel = new Label
        {
            Text = "Time Range (hours):",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 15)
        };
        settingsContainer.Controls.Add(timeRangeLabel);

        _timeRangeHoursNumeric = new NumericUpDown
        {
            Minimum = 1,
            Maximum = 168,
            Value = 24,
            Width = 80,
            Location = new Point(200, 12)
        };
        settingsContainer.Controls.Add(_timeRangeHoursNumeric);

        var timeRangeHint = new Label
        {
            Text = "How many hours of event logs to analyze (1-168 hours / 7 days)",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(290, 15)
        };
        settingsContainer.Controls.Add(timeRangeHint);

        // Max Events Per Log
        var maxEventsLabel = new Label
        {
            Text = "Max Events Per Log:",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 50)
        };
        settingsContainer.Controls.Add(maxEventsLabel);

        _maxEventsPerLogNumeric = new NumericUpDown
        {
            Minimum = 100,
            Maximum = 10000,
            Value = 1000,
            Increment = 100,
            Width = 80,
            Location = new Point(200, 47)
        };
        settingsContainer.Controls.Add(_maxEventsPerLogNumeric);

        var maxEventsHint = new Label
        {
            Text = "Maximum events to load per log (100-10000)",
            Font = new Font("Segoe UI", 8F, FontStyle.Italic),
            ForeColor = Color.Gray,
            AutoSize = true,
            Location = new Point(290, 50)
        };
        settingsContainer.Controls.Add(maxEventsHint);

        contentPanel.Controls.Add(settingsContainer);

        // Info Section
        contentPanel.Controls.Add(CreateSpacer(15));
        contentPanel.Controls.Add(CreateSectionHeader("About Event Log Collection"));
        contentPanel.Controls.Add(CreateSpacer(10));

        var infoContainer = new Panel
        {
            Width = 600,
            Height = 140,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.Moonstone,
            Padding = new Padding(15)
        };

        var infoLabel = new Label
        {
            Text = "Druid collects and analyzes events from the following Windows logs:\n\n" +
                   "  • Application - Application errors and warnings\n" +
                   "  • System - Windows system events and driver issues\n" +
                   "  • Security - Login attempts and security events\n\n" +
                   "Limiting the max events per log prevents memory issues on systems\n" +
                   "with large numbers of logged events.",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 10)
        };
        infoContainer.Controls.Add(infoLabel);

        contentPanel.Controls.Add(infoContainer);

        Controls.Add(contentPanel);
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
        // Width 1 keeps this blank panel from widening the top-down flow, so only its height adds
        // space.
        return new Panel { Height = height, Width = 1, Margin = new Padding(0) };
    }

    public void LoadFromModel(AppPreferenceModel model)
    {
        // Clamping matters because setting Value outside Minimum..Maximum throws, so a stored 200
        // hours loads as 168 and 50 events loads as 100.
        _timeRangeHoursNumeric.Value = Math.Clamp(model.EventLogSettings.TimeRangeHours, _timeRangeHoursNumeric.Minimum, _timeRangeHoursNumeric.Maximum);
        _maxEventsPerLogNumeric.Value = Math.Clamp(model.EventLogSettings.MaxEventsPerLog, _maxEventsPerLogNumeric.Minimum, _maxEventsPerLogNumeric.Maximum);
    }

    public void SaveToModel(AppPreferenceModel model)
    {
        // The cast truncates any fractional part, and the values stay within the ranges set in
        // InitializeComponent.
        model.EventLogSettings.TimeRangeHours = (int)_timeRangeHoursNumeric.Value;
        model.EventLogSettings.MaxEventsPerLog = (int)_maxEventsPerLogNumeric.Value;
    }
}
