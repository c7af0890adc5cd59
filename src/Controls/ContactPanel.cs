/*
 * Builds a settings page with an editable list of contact-time options and three service-desk text
 * fields, and copies them to and from an AppPreferenceModel. The constructor seeds five default
 * options and default field text. LoadFromModel then replaces all of it. The Add and Remove
 * buttons edit the list in place, and SaveToModel reads whatever the list and fields hold at that
 * moment.
 */
using System.Linq;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls;

public class ContactPanel : UserControl
{
    /// <summary>
    /// Holds only strings, because every path that adds items adds a string; SaveToModel relies on
    /// this when it casts them.
    /// </summary>
    private ListBox _contactTimeListBox = null!;
    private TextBox _newContactTimeTextBox = null!;
    private TextBox _serviceDeskNameTextBox = null!;
    private TextBox _serviceDeskPhoneTextBox = null!;
    private TextBox _serviceDeskEmailTextBox = null!;

    public ContactPanel()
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
        mainFlow.Controls.Add(CreateTitle("Contact Options"));
        mainFlow.Controls.Add(CreateDescription("Configure contact time options and service desk information displayed to users."));
        mainFlow.Controls.Add(CreateSpacer(20));

        // === Contact Time Options Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Contact Time Options"));
        mainFlow.Controls.Add(CreateSpacer(10));

        var ctHelpText = new Label
        {
            Text = "These options are shown to users when selecting their preferred contact time.",
            Font = new Font("Segoe UI", 9F),
            ForeColor = Color.Gray,
            AutoSize = true,
            Margin = new Padding(0, 0, 0, 10)
        };
        mainFlow.Controls.Add(ctHelpText);

        // ListBox for contact time options
        _contactTimeListBox = new ListBox
        {
            Width = 400,
            Height = 150,
            Font = new Font("Segoe UI", 10F),
            Margin = new Padding(0, 5, 0, 10),
            BorderStyle = BorderStyle.FixedSingle
        };
        _contactTimeListBox.Items.Add("Anytime");
        _contactTimeListBox.Items.Add("Urgent");
        _contactTimeListBox.Items.Add("Morning (8 AM - 12 PM)");
        _contactTimeListBox.Items.Add("Afternoon (12 PM - 5 PM)");
        _contactTimeListBox.Items.Add("Evening (5 PM - 9 PM)");
        mainFlow.Controls.Add(_contactTimeListBox);

        // Add/Remove buttons row
        var ctButtonRow = new Panel { Width = 500, Height = 35, Margin = new Padding(0, 5, 0, 10) };

        _newContactTimeTextBox = new TextBox
        {
            Font = new Font("Segoe UI", 10F),
            Width = 300,
            Location = new Point(0, 3),
            PlaceholderText = "Enter new contact time option..."
        };

        var btnAdd = new Button
        {
            Text = "Add",
            Width = 80,
            Height = 27,
            Location = new Point(310, 2),
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.Amethyst,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 9F),
            Cursor = Cursors.Hand
        };
        btnAdd.FlatAppearance.BorderSize = 0;
        btnAdd.Click += (s, e) => AddContactTime();

        var btnRemove = new Button
        {
            Text = "Remove",
            Width = 80,
            Height = 27,
            Location = new Point(400, 2),
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.AmethystDark,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 9F),
            Cursor = Cursors.Hand
        };
        btnRemove.FlatAppearance.BorderSize = 0;
        btnRemove.Click += (s, e) => RemoveSelectedContactTime();

        ctButtonRow.Controls.Add(_newContactTimeTextBox);
        ctButtonRow.Controls.Add(btnAdd);
        ctButtonRow.Controls.Add(btnRemove);
        mainFlow.Controls.Add(ctButtonRow);

        mainFlow.Controls.Add(CreateSpacer(20));

        // === Service Desk Contact Section ===
        mainFlow.Controls.Add(CreateSectionHeader("Service Desk Contact Information"));
        mainFlow.Controls.Add(CreateSpacer(10));

        var sdHelpText = new Label
        {
            Text = "This information is displayed to users for urgent support needs.",
            Font = new Font("Segoe UI", 9F),
            ForeColor = Color.Gray,
            AutoSize = true,
            Margin = new Padding(0, 0, 0, 10)
        };
        mainFlow.Controls.Add(sdHelpText);

        // Service desk settings panel
        var sdPanel = new Panel
        {
            Width = 600,
            Height = 130,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(15)
        };

        var lblSdName = new Label
        {
            Text = "Service Desk Name:",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 15)
        };
        _serviceDeskNameTextBox = new TextBox
        {
            Font = new Font("Segoe UI", 10F),
            Width = 350,
            Location = new Point(160, 12),
            Text = "IT Service Desk"
        };

        var lblSdPhone = new Label
        {
            Text = "Phone Number:",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 50)
        };
        _serviceDeskPhoneTextBox = new TextBox
        {
            Font = new Font("Segoe UI", 10F),
            Width = 350,
            Location = new Point(160, 47),
            PlaceholderText = "+64 4 123 4567"
        };

        var lblSdEmail = new Label
        {
            Text = "Email Address:",
            Font = new Font("Segoe UI", 9F),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 85)
        };
        _serviceDeskEmailTextBox = new TextBox
        {
            Font = new Font("Segoe UI", 10F),
            Width = 350,
            Location = new Point(160, 82),
            Text = "support@company.com"
        };

        sdPanel.Controls.Add(lblSdName);
        sdPanel.Controls.Add(_serviceDeskNameTextBox);
        sdPanel.Controls.Add(lblSdPhone);
        sdPanel.Controls.Add(_serviceDeskPhoneTextBox);
        sdPanel.Controls.Add(lblSdEmail);
        sdPanel.Controls.Add(_serviceDeskEmailTextBox);
        mainFlow.Controls.Add(sdPanel);

        Controls.Add(mainFlow);

        ResumeLayout(false);
    }

    /// <summary>
    /// Trims the input, then adds it unless it is blank or already present. Contains compares
    /// strings exactly, so "Urgent" and "urgent" can both be added. The text box is cleared only on
    /// success, so a rejected entry stays for editing.
    /// </summary>
    private void AddContactTime()
    {
        var text = _newContactTimeTextBox.Text.Trim();
        if (!string.IsNullOrWhiteSpace(text) && !_contactTimeListBox.Items.Contains(text))
        {
            _contactTimeListBox.Items.Add(text);
            _newContactTimeTextBox.Clear();
        }
    }

    private void RemoveSelectedContactTime()
    {
        // SelectedIndex is -1 when nothing is selected, so the click then does nothing.
        if (_contactTimeListBox.SelectedIndex >= 0)
        {
            _contactTimeListBox.Items.RemoveAt(_contactTimeListBox.SelectedIndex);
        }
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

    public void LoadFromModel(AppPreferenceModel model)
    {
        // Clearing first drops the five built-in options instead of merging them with the model's
        // list.
        _contactTimeListBox.Items.Clear();
        foreach (var option in model.ContactTimeOptions)
        {
            _contactTimeListBox.Items.Add(option);
        }

        _serviceDeskNameTextBox.Text = model.ServiceDeskContact.Name;
        _serviceDeskPhoneTextBox.Text = model.ServiceDeskContact.Phone;
        _serviceDeskEmailTextBox.Text = model.ServiceDeskContact.Email;
    }

    public void SaveToModel(AppPreferenceModel model)
    {
        model.ContactTimeOptions = _contactTimeListBox.Items.Cast<string>().ToArray();
        model.ServiceDeskContact.Name = _serviceDeskNameTextBox.Text;
        model.ServiceDeskContact.Phone = _serviceDeskPhoneTextBox.Text;
        model.ServiceDeskContact.Email = _serviceDeskEmailTextBox.Text;
    }
}
