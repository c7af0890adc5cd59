/*
 * Presents an editable list of work locations and a drop-down for choosing the default one, and
 * copies both to and from an AppPreferenceModel. The grid is the source of truth.
 * RefreshDefaultLocationCombo rebuilds the drop-down from the grid's Name cells after edits, adds,
 * removals and default changes, and preselects the row whose IsDefault box is checked.
 * LoadFromModel replaces the six seeded rows with the model's locations. SaveToModel writes the
 * drop-down choice and every row that has both an Id and a Name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls
{
    /// <summary>
    /// Control for managing work locations
    /// </summary>
    public class LocationsPanel : UserControl
    {
        /// <summary>
        /// Holds location Names, not Ids. It is assigned in InitializeComponent, hence the
        /// null-forgiving initializer.
        /// </summary>
        private ComboBox _defaultLocationComboBox = null!;
        private DataGridView _locationsGrid = null!;

        public LocationsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout and seeds six rows, then calls RefreshDefaultLocationCombo. That call
        /// must come after the grid exists because it reads the grid's rows; with the seed data it
        /// selects Office, the only checked row.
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
            mainPanel.Controls.Add(CreateTitle("Work Locations"));
            mainPanel.Controls.Add(CreateDescription("Define available work locations for user selection during diagnostics."));
            mainPanel.Controls.Add(CreateSpacer(20));

            // Default Location Dropdown
            mainPanel.Controls.Add(CreateSectionHeader("Default Location"));
            mainPanel.Controls.Add(CreateSpacer(10));

            var defaultPanel = new Panel
            {
                Height = 35,
                Width = 500,
                Margin = new Padding(0, 5, 0, 15)
            };

            var lblDefault = new Label
            {
                Text = "Default Location:",
                Font = new Font("Segoe UI", 10F),
                ForeColor = DruidPalette.Onyx,
                AutoSize = false,
                Width = 150,
                Height = 25,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(0, 5)
            };

            _defaultLocationComboBox = new ComboBox
            {
                Font = new Font("Segoe UI", 10F),
                Width = 300,
                Location = new Point(155, 3),
                DropDownStyle = ComboBoxStyle.DropDownList
            };

            defaultPanel.Controls.Add(lblDefault);
            defaultPanel.Controls.Add(_defaultLocationComboBox);
            mainPanel.Controls.Add(defaultPanel);

            // Locations Grid
            mainPanel.Controls.Add(CreateSectionHeader("Available Locations"));
            mainPanel.Controls.Add(CreateSpacer(10));

            _locationsGrid = new DataGridView
            {
                Width = 700,
                Height = 300,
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

            _locationsGrid.Columns.Add("Id", "ID");
            _locationsGrid.Columns.Add("Name", "Name");
            _locationsGrid.Columns.Add("Description", "Description");
            _locationsGrid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "IsDefault", HeaderText = "Default" });

            _locationsGrid.Columns["Id"].FillWeight = 15;
            _locationsGrid.Columns["Name"].FillWeight = 25;
            _locationsGrid.Columns["Description"].FillWeight = 45;
            _locationsGrid.Columns["IsDefault"].FillWeight = 15;

            // Add default locations
            _locationsGrid.Rows.Add("office", "Office", "Working from main office location", true);
            _locationsGrid.Rows.Add("home", "Home", "Working from home/remote location", false);
            _locationsGrid.Rows.Add("roaming", "Roaming", "Working while traveling or at client site", false);
            _locationsGrid.Rows.Add("satellite", "Satellite Office", "Working from branch/satellite office", false);
            _locationsGrid.Rows.Add("coworking", "Co-working Space", "Working from shared workspace", false);
            _locationsGrid.Rows.Add("other", "Other Location", "Working from other location not listed", false);
            _locationsGrid.CellValueChanged += LocationsGrid_CellValueChanged;

            mainPanel.Controls.Add(_locationsGrid);

            // Control buttons
            var buttonPanel = new FlowLayoutPanel
            {
                Width = 700,
                Height = 40,
                FlowDirection = FlowDirection.LeftToRight,
                Margin = new Padding(0, 5, 0, 10)
            };

            var btnAdd = CreateButton("Add Location", (s, e) => AddLocation());
            var btnRemove = CreateButton("Remove Selected", (s, e) => RemoveSelectedLocation());
            var btnSetDefault = CreateButton("Set as Default", (s, e) => SetSelectedAsDefault());

            buttonPanel.Controls.Add(btnAdd);
            buttonPanel.Controls.Add(btnRemove);
            buttonPanel.Controls.Add(btnSetDefault);
            mainPanel.Controls.Add(buttonPanel);

            Controls.Add(mainPanel);
            RefreshDefaultLocationCombo();
            ResumeLayout(false);
        }

        private void LocationsGrid_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
        {
            // Negative indices come from header cells, so they are ignored.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                var columnName = _locationsGrid.Columns[e.ColumnIndex].Name;

                // Handle "Default" checkbox - only one can be checked
                if (columnName == "IsDefault")
                {
                    bool isChecked = _locationsGrid.Rows[e.RowIndex].Cells["IsDefault"].Value as bool? ?? false;

                    // Unchecking the other rows raises this handler again for each of them with
                    // false, which skips this branch, so the cascade stops after one level.
                    if (isChecked)
                    {
                        // Uncheck all other rows
                        foreach (DataGridViewRow row in _locationsGrid.Rows)
                        {
                            // The trailing placeholder row for new entries is skipped here and in
                            // every other row loop of this class.
                            if (row.Index != e.RowIndex && !row.IsNewRow)
                            {
                                row.Cells["IsDefault"].Value = false;
                            }
                        }
                    }
                }

                // Runs for any column, so renaming a location in its Name cell also updates the
                // drop-down.
                RefreshDefaultLocationCombo();
            }
        }

        private void RefreshDefaultLocationCombo()
        {
            _defaultLocationComboBox.Items.Clear();

            string? defaultLocation = null;

            foreach (DataGridViewRow row in _locationsGrid.Rows)
            {
                if (!row.IsNewRow)
                {
                    var name = row.Cells["Name"].Value?.ToString() ?? "";
                    // Rows with a blank Name stay in the grid but are left out of the drop-down.
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        _defaultLocationComboBox.Items.Add(name);

                        // If several rows are checked, the last one wins because defaultLocation
                        // is overwritten. A null or non-bool cell counts as unchecked.
                        bool isDefault = row.Cells["IsDefault"].Value as bool? ?? false;
                        if (isDefault)
                        {
                            defaultLocation = name;
                        }
                    }
                }
            }

            // Set the selected item based on IsDefault checkbox
            if (defaultLocation != null)
            {
                // Matching is by string equality, so with duplicate Names the first matching item
                // is selected.
                _defaultLocationComboBox.SelectedItem = defaultLocation;
            }
            else if (_defaultLocationComboBox.Items.Count > 0)
            {
                // With no checked row the first listed Name is chosen; with no Names at all
                // nothing is selected.
                _defaultLocationComboBox.SelectedIndex = 0;
            }
        }

        private void AddLocation()
        {
            // Every call adds the same values, so two calls give two rows whose Id is
            // new_location.
            _locationsGrid.Rows.Add("new_location", "New Location", "Description here", false);
            // Rows.Add inserts above the placeholder row, so the new row is second to last. With
            // six locations, Count is 8 and index 6 is the added row. Editing starts in its Id
            // cell.
            _locationsGrid.CurrentCell = _locationsGrid.Rows[_locationsGrid.Rows.Count - 2].Cells[0];
            _locationsGrid.BeginEdit(true);
            RefreshDefaultLocationCombo();
        }

        private void RemoveSelectedLocation()
        {
            // MultiSelect is off, so at most one row is selected, and the placeholder row is never
            // removed.
            if (_locationsGrid.SelectedRows.Count > 0 && !_locationsGrid.SelectedRows[0].IsNewRow)
            {
                _locationsGrid.Rows.Remove(_locationsGrid.SelectedRows[0]);
                RefreshDefaultLocationCombo();
            }
        }

        /// <summary>
        /// Clears every IsDefault box, then checks the selected row. Each assignment also fires
        /// LocationsGrid_CellValueChanged, and the final refresh leaves the drop-down on the new
        /// default.
        /// </summary>
        private void SetSelectedAsDefault()
        {
            if (_locationsGrid.SelectedRows.Count > 0 && !_locationsGrid.SelectedRows[0].IsNewRow)
            {
                // Uncheck all
                foreach (DataGridViewRow row in _locationsGrid.Rows)
                {
                    if (!row.IsNewRow)
                    {
                        row.Cells["IsDefault"].Value = false;
                    }
                }

                // Set selected as default
                _locationsGrid.SelectedRows[0].Cells["IsDefault"].Value = true;
                RefreshDefaultLocationCombo();
            }
        }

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

        /// <summary>
        /// A one-pixel-wide empty panel that adds vertical space in the top-down flow layout.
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
        /// Load settings into the control
        /// </summary>
        public void LoadFromModel(AppPreferenceModel model)
        {
            // Removes the seeded rows so only the model's locations remain.
            _locationsGrid.Rows.Clear();

            foreach (var location in model.WorkLocations.Locations)
            {
                _locationsGrid.Rows.Add(location.Id, location.Name, location.Description, location.IsDefault);
            }

            RefreshDefaultLocationCombo();

            // Applied after the refresh so that a stored DefaultLocation overrides the
            // checkbox-based choice. It is compared with location Names, not Ids.
            if (!string.IsNullOrEmpty(model.WorkLocations.DefaultLocation))
            {
                _defaultLocationComboBox.SelectedItem = model.WorkLocations.DefaultLocation;
            }
        }

        /// <summary>
        /// Save locations to model
        /// </summary>
        public void SaveToModel(AppPreferenceModel model)
        {
            // Saves the drop-down text, which is a Name, and falls back to Office when nothing is
            // selected. This value and the IsDefault flags are saved separately, so they can point
            // at different locations if the user picked another drop-down item.
            model.WorkLocations.DefaultLocation = _defaultLocationComboBox.SelectedItem?.ToString() ?? "Office";
            model.WorkLocations.Locations.Clear();

            foreach (DataGridViewRow row in _locationsGrid.Rows)
            {
                if (!row.IsNewRow)
                {
                    var id = row.Cells["Id"].Value?.ToString() ?? "";
                    var name = row.Cells["Name"].Value?.ToString() ?? "";

                    // Rows missing an Id or a Name are dropped; Description may be blank.
                    if (!string.IsNullOrWhiteSpace(id) && !string.IsNullOrWhiteSpace(name))
                    {
                        model.WorkLocations.Locations.Add(new WorkLocationItem
                        {
                            Id = id,
                            Name = name,
                            Description = row.Cells["Description"].Value?.ToString() ?? "",
                            IsDefault = (bool)(row.Cells["IsDefault"].Value ?? false)
                        });
                    }
                }
            }
        }
    }
}
