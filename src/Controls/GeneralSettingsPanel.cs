/*
 * Builds a scrolling settings form for license details, an ITSM provider, behavior toggles and
 * sender email fields, and copies values between those controls and an AppPreferenceModel.
 * InitializeComponent fills one top-down FlowLayoutPanel with rows from helper methods. Each
 * helper returns the input control along with its container panel, so the input can be kept in a
 * field while the panel goes into the layout. LoadFromModel pushes model values into the controls
 * and SaveToModel reads them back. Both need the fields the constructor assigns. Changing the
 * provider selection raises ItsmProviderChanged with the selected text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DruidAdminTool.Models;
using DruidAdminTool.Components;

namespace DruidAdminTool.Controls
{
    /// <summary>
    /// General Settings Panel - license, ITSM, application behavior and email options
    /// </summary>
    public class GeneralSettingsPanel : UserControl
    {
        #region UI Controls
        /// <summary>
        /// These are assigned only inside InitializeComponent; the null-forgiving initializers rely
        /// on the constructor always running it before any other member touches them.
        /// </summary>
        private TextBox _productCodeTextBox = null!;
        private TextBox _registeredNameTextBox = null!;
        private TextBox _licenseKeyTextBox = null!;
        private ComboBox _itsmProviderComboBox = null!;
        private ToggleSwitch _enableNotificationToggle = null!;
        private ToggleSwitch _allowAutoRunToggle = null!;
        private ToggleSwitch _sendEmailReportsToggle = null!;
        private TextBox _fromEmailTextBox = null!;
        private TextBox _fromNameTextBox = null!;
        #endregion

        #region Events
        /// <summary>
        /// Event raised when the selected ITSM provider changes
        /// </summary>
        public event EventHandler<string>? ItsmProviderChanged;
        #endregion

        public GeneralSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SuspendLayout and ResumeLayout(false) batch the many Controls.Add calls into one layout
        /// pass. With a top-down, non-wrapping flow, the order of the Add calls is the vertical
        /// order on screen. The doubled ampersand in the title is needed because Label treats a
        /// single ampersand as a mnemonic marker. The ITSM handler is attached after
        /// CreateComboBoxRow has already selected index 0, so building the panel does not raise
        /// ItsmProviderChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // Main container
            this.AutoScroll = true;
            this.Dock = DockStyle.Fill;
            this.Padding = new Padding(10);
            this.BackColor = Color.White;

            // Create main layout panel
            var mainLayout = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(0),
                AutoSize = false
            };

            // Title
            var titleLabel = CreateTitle("License && Email Settings");
            mainLayout.Controls.Add(titleLabel);

            // Description
            var descLabel = CreateDescription("Configure product code, license key, email settings, and application behavior.");
            mainLayout.Controls.Add(descLabel);

            // Add spacing
            mainLayout.Controls.Add(CreateSpacer(20));

            // License Section
            var licenseSection = CreateSectionHeader("License Configuration");
            mainLayout.Controls.Add(licenseSection);
            mainLayout.Controls.Add(CreateSpacer(10));

            var (productCodeTextBox, productCodePanel) = CreateTextBoxRow("Product Code:", "DLP", 350);
            _productCodeTextBox = productCodeTextBox;
            mainLayout.Controls.Add(productCodePanel);

            var (registeredNameTextBox, registeredNamePanel) = CreateTextBoxRow("Registered Name:", "Your Company Name", 350);
            _registeredNameTextBox = registeredNameTextBox;
            mainLayout.Controls.Add(registeredNamePanel);

            var (licenseKeyTextBox, licenseKeyPanel) = CreateTextBoxRow("License Key:", "XXXX-XXXX-XXXX-XXXX", 350);
            _licenseKeyTextBox = licenseKeyTextBox;
            mainLayout.Controls.Add(licenseKeyPanel);

            // ITSM Section
            mainLayout.Controls.Add(CreateSpacer(20));
            var itsmSection = CreateSectionHeader("ITSM Integration");
            mainLayout.Controls.Add(itsmSection);
            mainLayout.Controls.Add(CreateSpacer(10));

            var (itsmComboBox, itsmPanel) = CreateComboBoxRow(
                "ITSM Provider:",
                "Select the ITSM tool for ticket creation",
                new[] { "None", "JSM", "ConnectWise", "ServiceNow", "AutoTask" },
                200);
            _itsmProviderComboBox = itsmComboBox;
            _itsmProviderComboBox.SelectedIndexChanged += (s, e) =>
            {
                var provider = _itsmProviderComboBox.SelectedItem?.ToString() ?? "None";
                ItsmProviderChanged?.Invoke(this, provider);
            };
            mainLayout.Controls.Add(itsmPanel);

            // App Behavior Section
            mainLayout.Controls.Add(CreateSpacer(20));
            var behaviorSection = CreateSectionHeader("Application Behavior");
            mainLayout.Controls.Add(behaviorSection);
            mainLayout.Controls.Add(CreateSpacer(10));

            var (enableNotificationToggle, enableNotificationPanel) = CreateToggleRow(
                "Enable Notifications",
                "Show desktop notifications during diagnostics");
            _enableNotificationToggle = enableNotificationToggle;
            _enableNotificationToggle.Checked = true;
            mainLayout.Controls.Add(enableNotificationPanel);

            var (allowAutoRunToggle, allowAutoRunPanel) = CreateToggleRow(
                "Allow Auto Run",
                "Start diagnostic collection automatically on launch");
            _allowAutoRunToggle = allowAutoRunToggle;
            _allowAutoRunToggle.Checked = true;
            mainLayout.Controls.Add(allowAutoRunPanel);

            // Email Section
            mainLayout.Controls.Add(CreateSpacer(20));
            var emailSection = CreateSectionHeader("Email Configuration");
            mainLayout.Controls.Add(emailSection);
            mainLayout.Controls.Add(CreateSpacer(10));

            var (sendEmailReportsToggle, sendEmailReportsPanel) = CreateToggleRow(
                "Send Email Reports",
                "Email diagnostic reports to configured recipients");
            _sendEmailReportsToggle = sendEmailReportsToggle;
            _sendEmailReportsToggle.Checked = true;
            mainLayout.Controls.Add(sendEmailReportsPanel);

            var (fromEmailTextBox, fromEmailPanel) = CreateTextBoxRow("From Email:", "noreply@company.com", 350);
            _fromEmailTextBox = fromEmailTextBox;
            mainLayout.Controls.Add(fromEmailPanel);

            var (fromNameTextBox, fromNamePanel) = CreateTextBoxRow("From Name:", "Druid-Diagnostics", 350);
            _fromNameTextBox = fromNameTextBox;
            mainLayout.Controls.Add(fromNamePanel);

            // Add main layout to form
            this.Controls.Add(mainLayout);

            this.ResumeLayout(false);
        }

        #region Control Creation Helpers
        private Label CreateTitle(string text)
        {
            return new Label
            {
                Text = text,
                Font = new Font("Segoe UI", 18F, FontStyle.Bold),
                ForeColor = Shared.DruidPalette.AmethystDark,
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
                ForeColor = Shared.DruidPalette.Amethyst,
                AutoSize = true,
                Margin = new Padding(0, 10, 0, 5)
            };
        }

        /// <summary>
        /// The panel is empty and one pixel wide, with zero margin, so in the flow it adds a
        /// vertical gap of exactly the given height and nothing else.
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
        /// The label is 150 pixels wide, right-aligned at x 0, and the text box starts at x 155.
        /// The panel is width plus 200, so for width 350 the panel is 550 and the box ends at 505.
        /// The placeholder is only a grey hint: it is never the Text, so an untouched box still
        /// saves an empty string.
        /// </summary>
        private (TextBox textBox, Panel panel) CreateTextBoxRow(string label, string placeholder, int width)
        {
            var panel = new Panel
            {
                Height = 35,
                Width = width + 200,
                Margin = new Padding(0, 5, 0, 5)
            };

            var textLabel = new Label
            {
                Text = label,
                Font = new Font("Segoe UI", 10F),
                ForeColor = Shared.DruidPalette.Onyx,
                AutoSize = false,
                Width = 150,
                Height = 25,
                TextAlign = ContentAlignment.MiddleRight,
                Location = new Point(0, 5)
            };

            var textBox = new TextBox
            {
                Font = new Font("Segoe UI", 10F),
                Width = width,
                Location = new Point(155, 3),
                BorderStyle = BorderStyle.FixedSingle,
                PlaceholderText = placeholder
            };

            panel.Controls.Add(textLabel);
            panel.Controls.Add(textBox);

            return (textBox, panel);
        }

        /// <summary>
        /// The toggle sits at the left edge, with the bold label and grey description stacked at x
        /// 60 to its right. The panel's width is fixed at 600 and does not depend on the text.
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

            var textLabel = new Label
            {
                Text = label,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                ForeColor = Shared.DruidPalette.Onyx,
                AutoSize = true,
                Location = new Point(60, 5)
            };

            var descLabel = new Label
            {
                Text = description,
                Font = new Font("Segoe UI", 9F),
                ForeColor = Color.Gray,
                AutoSize = true,
                Location = new Point(60, 25)
            };

            panel.Controls.Add(toggle);
            panel.Controls.Add(textLabel);
            panel.Controls.Add(descLabel);

            return (toggle, panel);
        }

        /// <summary>
        /// DropDownList blocks typed text, so SelectedItem can only be one of the supplied items.
        /// The description sits under the combo box at the same x offset of 155.
        /// </summary>
        private (ComboBox comboBox, Panel panel) CreateComboBoxRow(string label, string description, string[] items, int width)
        {
            var panel = new Panel
            {
                Height = 55,
                Width = 600,
                Margin = new Padding(0, 5, 0, 5)
            };

            var textLabel = new Label
            {
                Text = label,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                ForeColor = Shared.DruidPalette.Onyx,
                AutoSize = false,
                Width = 150,
                Height = 25,
                TextAlign = ContentAlignment.MiddleRight,
                Location = new Point(0, 5)
            };

            var comboBox = new ComboBox
            {
                Font = new Font("Segoe UI", 10F),
                Width = width,
                Location = new Point(155, 3),
                DropDownStyle = ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Flat
            };
            comboBox.Items.AddRange(items);
            // Setting SelectedIndex to 0 on an empty list throws, so an empty items array leaves
            // the index at -1 and SelectedItem null.
            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }

            var descLabel = new Label
            {
                Text = description,
                Font = new Font("Segoe UI", 9F),
                ForeColor = Color.Gray,
                AutoSize = true,
                Location = new Point(155, 32)
            };

            panel.Controls.Add(textLabel);
            panel.Controls.Add(comboBox);
            panel.Controls.Add(descLabel);

            return (comboBox, panel);
        }
        #endregion

        #region Data Binding
        /// <summary>
        /// Load data from AppPreferenceModel into UI controls
        /// </summary>
        public void LoadFromModel(AppPreferenceModel model)
        {
            // Any value the model holds is shown as it is; the placeholders appear only when the
            // text is empty.
            _productCodeTextBox.Text = model.ProductCode;
            _registeredNameTextBox.Text = model.RegisteredName;
            _licenseKeyTextBox.Text = model.LicenseKey;

            // IndexOf compares strings exactly, so "servicenow" or an unlisted name gives -1. The
            // next line then falls back to index 0, "None".
            var itsmIndex = _itsmProviderComboBox.Items.IndexOf(model.ItsmProvider);
            // If this changes the selection, the handler set up in InitializeComponent raises
            // ItsmProviderChanged during loading, not only on user input.
            _itsmProviderComboBox.SelectedIndex = itsmIndex >= 0 ? itsmIndex : 0;

            _enableNotificationToggle.Checked = model.EnableNotification;
            _allowAutoRunToggle.Checked = model.AllowAutoRun;
            _sendEmailReportsToggle.Checked = model.SendEmailReports;
            _fromEmailTextBox.Text = model.FromEmail;
            _fromNameTextBox.Text = model.FromName;
        }

        /// <summary>
        /// Save data from UI controls into AppPreferenceModel
        /// </summary>
        public void SaveToModel(AppPreferenceModel model)
        {
            // Every model property listed here is overwritten. A load followed by a save returns
            // the same values, except an unrecognized ITSM provider, which comes back as "None".
            model.ProductCode = _productCodeTextBox.Text;
            model.RegisteredName = _registeredNameTextBox.Text;
            model.LicenseKey = _licenseKeyTextBox.Text;
            // The fallback matches the event handler, so a missing selection is stored the same
            // way as choosing the first item.
            model.ItsmProvider = _itsmProviderComboBox.SelectedItem?.ToString() ?? "None";
            model.EnableNotification = _enableNotificationToggle.Checked;
            model.AllowAutoRun = _allowAutoRunToggle.Checked;
            model.SendEmailReports = _sendEmailReportsToggle.Checked;
            model.FromEmail = _fromEmailTextBox.Text;
            model.FromName = _fromNameTextBox.Text;
        }
        #endregion
    }
}
