/*
 * Presents default ping settings and an editable grid of ping targets, and copies both to and from
 * an AppPreferenceModel. Two NumericUpDown controls bound the defaults to a count of 1–100 and a
 * timeout of 100–10000 ms. Each grid row holds an address, a name, an enabled flag and optional
 * count and timeout overrides kept as text. LoadFromModel replaces the three seeded rows.
 * SaveToModel rebuilds the model's target list and turns blank or non-numeric override text into
 * null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls
{
    /// <summary>
    /// Control for managing network targets and ping settings
    /// </summary>
    public class NetworkPanel : UserControl
    {
        private NumericUpDown _defaultPingCountNumeric = null!;
        private NumericUpDown _defaultPingTimeoutNumeric = null!;
        /// <summary>
        /// The Custom Count and Custom Timeout columns are plain text columns, so any text can be
        /// typed; only SaveToModel interprets it.
        /// </summary>
        private DataGridView _targetsGrid = null!;

        public NetworkPanel()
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
            mainPanel.Controls.Add(CreateTitle("Network Configuration"));
            mainPanel.Controls.Add(CreateDescription("Configure ping targets and network testing parameters."));
            mainPanel.Controls.Add(CreateSpacer(20));

            // Default Ping Settings Section
            mainPanel.Controls.Add(CreateSectionHeader("Default Ping Settings"));
            mainPanel.Controls.Add(CreateSpacer(10));

            var settingsPanel = new Panel
            {
                Width = 600,
                Height = 80,
                Margin = new Padding(0, 5, 0, 15),
                BackColor = DruidPalette.AmethystVeryLight,
                Padding = new Padding(10)
            };

            var lblPingCount = new Label
            {
                Text = "Default Ping Count:",
                Font = new Font("Segoe UI", 9F),
                ForeColor = DruidPalette.Onyx,
                AutoSize = true,
                Location = new Point(10, 15)
            };

            _defaultPingCountNumeric = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 100,
                Value = 15,
                Width = 80,
                Location = new Point(160, 12)
            };

            var lblPingTimeout = new Label
            {
                Text = "Ping Timeout (ms):",
                Font = new Font("Segoe UI", 9F),
                ForeColor = DruidPalette.Onyx,
                AutoSize = true,
                Location = new Point(10, 45)
            };

            _defaultPingTimeoutNumeric = new NumericUpDown
            {
                Minimum = 100,
                Maximum = 10000,
                Value = 1000,
                Increment = 100,
                Width = 80,
                Location = new Point(160, 42)
            };

            settingsPanel.Controls.Add(lblPingCount);
            settingsPanel.Controls.Add(_defaultPingCountNumeric);
            settingsPanel.Controls.Add(lblPingTimeout);
            settingsPanel.Controls.Add(_defaultPingTimeoutNumeric);
            mainPanel.Controls.Add(settingsPanel);

            // Network Targets Grid
            mainPanel.Controls.Add(CreateSectionHeader("Network Targets"));
            mainPanel.Controls.Add(CreateSpacer(10));

            _targetsGrid = new DataGridView
            {
                Width = 700,
                Height = 250,
                Margin = new Padding(0, 5, 0, 10),
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                RowHeadersVisible = false,
                AllowUserToResizeRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true
            };

            _targetsGrid.Columns.Add("IpAddress", "IP Address");
            _targetsGrid.Columns.Add("Name", "Name");
            _targetsGrid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Enabled", HeaderText = "Enabled" });
            _targetsGrid.Columns.Add("PingCount", "Custom Count");
            _targetsGrid.Columns.Add("PingTimeout", "Custom Timeout");

            _targetsGrid.Columns["IpAddress"].FillWeight = 25;
            _targetsGrid.Columns["Name"].FillWeight = 30;
            _targetsGrid.Columns["Enabled"].FillWeight = 15;
            _targetsGrid.Columns["PingCount"].FillWeight = 15;
            _targetsGrid.Columns["PingTimeout"].FillWeight = 15;

            // Add default targets
            _targetsGrid.Rows.Add("8.8.8.8", "Google DNS Primary", true, "", "");
            _targetsGrid.Rows.Add("8.8.4.4", "Google DNS Secondary", true, "", "");
            _targetsGrid.Rows.Add("1.1.1.1", "Cloudflare DNS", true, "", "");

            mainPanel.Controls.Add(_targetsGrid);

            // Control buttons
            var buttonPanel = new FlowLayoutPanel
            {
                Width = 700,
                Height = 40,
                FlowDirection = FlowDirection.LeftToRight,
                Margin = new Padding(0, 5, 0, 10)
            };

            var btnAdd = CreateButton("Add Target", (s, e) => AddTarget());
            var btnRemove = CreateButton("Remove Selected", (s, e) => RemoveSelectedTarget());

            buttonPanel.Controls.Add(btnAdd);
            buttonPanel.Controls.Add(btnRemove);
            mainPanel.Controls.Add(buttonPanel);

            Controls.Add(mainPanel);
            ResumeLayout(false);
        }

        private void AddTarget()
        {
            // The new row starts with an empty address, so if it is left blank SaveToModel drops
            // it.
            _targetsGrid.Rows.Add("", "", true, "", "");
            // The added row sits above the placeholder row, hence Count - 2; editing starts in its
            // IpAddress cell.
            _targetsGrid.CurrentCell = _targetsGrid.Rows[_targetsGrid.Rows.Count - 2].Cells[0];
            _targetsGrid.BeginEdit(true);
        }

        private void RemoveSelectedTarget()
        {
            // Only one row can be selected, and the placeholder row is never removed.
            if (_targetsGrid.SelectedRows.Count > 0 && !_targetsGrid.SelectedRows[0].IsNewRow)
            {
                _targetsGrid.Rows.Remove(_targetsGrid.SelectedRows[0]);
            }
        }

        private Button CreateButton(string text, EventHandler onClick)
        {
            var btn = new Button
            {
                Text = text,
                Width = 120,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = DruidPalette.Amethyst,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9F),
                Cursor = Cursors.Hand,
                Margin = new Padding(0, 0, 10, 0)
            };
            btn.FlatAppearance.BorderSize = 0;
            btn.Click += onClick;
            return btn;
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
            return new Panel
            {
                Height = height,
                Width = 1,
                Margin = new Padding(0)
            };
        }

        /// <summary>
        /// Load settings into the control
        /// </summary>
        public void LoadFromModel(AppPreferenceModel model)
        {
            // NumericUpDown throws if assigned a value outside its Minimum and Maximum, so the
            // model's defaults must lie within 1–100 and 100–10000.
            _defaultPingCountNumeric.Value = model.NetworkTargets.DefaultPingCount;
            _defaultPingTimeoutNumeric.Value = model.NetworkTargets.DefaultPingTimeout;

            _targetsGrid.Rows.Clear();
            foreach (var target in model.NetworkTargets.Targets)
            {
                // A null override is shown as an empty cell, which SaveToModel reads back as null.
                _targetsGrid.Rows.Add(
                    target.IpAddress,
                    target.Name,
                    target.Enabled,
                    target.PingCount?.ToString() ?? "",
                    target.PingTimeout?.ToString() ?? ""
                );
            }
        }

        /// <summary>
        /// Save targets to model
        /// </summary>
        public void SaveToModel(AppPreferenceModel model)
        {
            model.NetworkTargets.DefaultPingCount = (int)_defaultPingCountNumeric.Value;
            model.NetworkTargets.DefaultPingTimeout = (int)_defaultPingTimeoutNumeric.Value;
            model.NetworkTargets.Targets.Clear();

            foreach (DataGridViewRow row in _targetsGrid.Rows)
            {
                if (!row.IsNewRow)
                {
                    var ipAddress = row.Cells["IpAddress"].Value?.ToString() ?? "";
                    var name = row.Cells["Name"].Value?.ToString() ?? "";

                    // Only the address is required; a row with a blank Name is still saved.
                    if (!string.IsNullOrWhiteSpace(ipAddress))
                    {
                        int? pingCount = null;
                        int? pingTimeout = null;

                        // A null, empty or non-numeric cell makes TryParse fail and leaves the
                        // override null. No range check is applied, so "20" gives 20, and "0" or
                        // "-5" is kept as typed.
                        if (int.TryParse(row.Cells["PingCount"].Value?.ToString(), out var count))
                            pingCount = count;

                        if (int.TryParse(row.Cells["PingTimeout"].Value?.ToString(), out var timeout))
                            pingTimeout = timeout;

                        model.NetworkTargets.Targets.Add(new NetworkTargetItem
                        {
                            IpAddress = ipAddress,
                            Name = name,
                            Enabled = (bool)(row.Cells["Enabled"].Value ?? true),
                            PingCount = pingCount,
                            PingTimeout = pingTimeout
                        });
                    }
                }
            }
        }
    }
}
