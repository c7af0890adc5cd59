/*
 * A WinForms control that edits a two-level tree of fault categories and their subcategories, plus
 * a version string and a last-updated date. Each tree node keeps its data object in Tag, a
 * FaultCategory at the root level or a FaultSubcategory beneath it, while the node text is what is
 * displayed. The constructor builds the controls and then seeds a built-in default tree.
 * LoadFromModel replaces the tree and metadata from an AppPreferenceModel, and SaveToModel writes
 * them back. Selecting a node fills the name and description boxes, which the add, update and
 * delete buttons then read.
 */
using DruidAdminTool.Models;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Controls;

public class FaultCategoriesPanel : UserControl
{
    /// <summary>
    /// These are assigned in InitializeComponent, which the constructor calls first, so null! only
    /// covers the gap before that call.
    /// </summary>
    private TextBox _versionTextBox = null!;
    private TextBox _lastUpdatedTextBox = null!;
    private TreeView _categoriesTreeView = null!;
    private TextBox _itemNameTextBox = null!;
    private TextBox _itemDescriptionTextBox = null!;
    private Button _addCategoryButton = null!;
    private Button _addSubcategoryButton = null!;
    private Button _editButton = null!;
    private Button _deleteButton = null!;

    public FaultCategoriesPanel()
    {
        // This must come before LoadDefaultCategories, because that method uses
        // _categoriesTreeView, which is created here.
        InitializeComponent();
        LoadDefaultCategories();
    }

    /// <summary>
    /// Stacks the sections top-down: a title, a metadata box whose date boxes use yyyy-MM-dd both
    /// at start and from Today, the tree beside a 230-wide edit panel, and an info box. The header
    /// text "&amp;&amp;" shows as a single ampersand, and HideSelection = false keeps the selected
    /// node highlighted while the user types in the edit boxes.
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
        mainPanel.Controls.Add(CreateTitle("Fault Categories"));
        mainPanel.Controls.Add(CreateDescription("Define ITIL-based fault categories and subcategories for issue classification."));
        mainPanel.Controls.Add(CreateSpacer(20));

        // Metadata section
        mainPanel.Controls.Add(CreateSectionHeader("Metadata"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var metaPanel = new Panel
        {
            Width = 600,
            Height = 80,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(15)
        };

        var versionLabel = new Label { Text = "Version:", Font = new Font("Segoe UI", 9), ForeColor = DruidPalette.Onyx, AutoSize = true, Location = new Point(10, 15) };
        _versionTextBox = new TextBox { Font = new Font("Segoe UI", 9), Width = 100, Location = new Point(120, 12), Text = "1.0" };

        var updatedLabel = new Label { Text = "Last Updated:", Font = new Font("Segoe UI", 9), ForeColor = DruidPalette.Onyx, AutoSize = true, Location = new Point(250, 15) };
        _lastUpdatedTextBox = new TextBox { Font = new Font("Segoe UI", 9), Width = 120, Location = new Point(360, 12), Text = DateTime.Now.ToString("yyyy-MM-dd") };

        var nowButton = new Button
        {
            Text = "Today",
            Width = 60,
            Height = 23,
            Location = new Point(490, 11),
            FlatStyle = FlatStyle.Flat,
            BackColor = DruidPalette.Amethyst,
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 8),
            Cursor = Cursors.Hand
        };
        nowButton.FlatAppearance.BorderSize = 0;
        nowButton.Click += (s, e) => _lastUpdatedTextBox.Text = DateTime.Now.ToString("yyyy-MM-dd");

        metaPanel.Controls.Add(versionLabel);
        metaPanel.Controls.Add(_versionTextBox);
        metaPanel.Controls.Add(updatedLabel);
        metaPanel.Controls.Add(_lastUpdatedTextBox);
        metaPanel.Controls.Add(nowButton);

        mainPanel.Controls.Add(metaPanel);
        mainPanel.Controls.Add(CreateSpacer(10));

        // Categories section
        mainPanel.Controls.Add(CreateSectionHeader("Categories && Subcategories"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var treePanel = new Panel
        {
            Width = 700,
            Height = 300,
            Margin = new Padding(0, 5, 0, 10)
        };

        _categoriesTreeView = new TreeView
        {
            Width = 450,
            Height = 300,
            Location = new Point(0, 0),
            Font = new Font("Segoe UI", 10),
            BorderStyle = BorderStyle.FixedSingle,
            HideSelection = false,
            ShowLines = true,
            ShowPlusMinus = true,
            ShowRootLines = true
        };
        _categoriesTreeView.AfterSelect += CategoriesTreeView_AfterSelect;

        // Category editing panel
        var editPanel = new Panel
        {
            Width = 230,
            Height = 300,
            Location = new Point(460, 0),
            BackColor = DruidPalette.AmethystVeryLight,
            Padding = new Padding(10)
        };

        var nameLabel = new Label { Text = "Name:", Font = new Font("Segoe UI", 9), ForeColor = DruidPalette.Onyx, AutoSize = true, Location = new Point(10, 10) };
        _itemNameTextBox = new TextBox { Font = new Font("Segoe UI", 9), Width = 200, Location = new Point(10, 30) };

        var descLabel = new Label { Text = "Description:", Font = new Font("Segoe UI", 9), ForeColor = DruidPalette.Onyx, AutoSize = true, Location = new Point(10, 60) };
        _itemDescriptionTextBox = new TextBox { Font = new Font("Segoe UI", 9), Width = 200, Height = 60, Location = new Point(10, 80), Multiline = true };

        _addCategoryButton = CreateSmallButton("Add Category", 10, 155);
        _addCategoryButton.Click += (s, e) => AddCategory();

        _addSubcategoryButton = CreateSmallButton("Add Subcategory", 115, 155);
        _addSubcategoryButton.Click += (s, e) => AddSubcategory();

        _editButton = CreateSmallButton("Update", 10, 190);
        _editButton.Click += (s, e) => UpdateSelectedItem();

        _deleteButton = CreateSmallButton("Delete", 115, 190);
        _deleteButton.BackColor = Color.IndianRed;
        _deleteButton.Click += (s, e) => DeleteSelectedItem();

        editPanel.Controls.Add(nameLabel);
        editPanel.Controls.Add(_itemNameTextBox);
        editPanel.Controls.Add(descLabel);
        editPanel.Controls.Add(_itemDescriptionTextBox);
        editPanel.Controls.Add(_addCategoryButton);
        editPanel.Controls.Add(_addSubcategoryButton);
        editPanel.Controls.Add(_editButton);
        editPanel.Controls.Add(_deleteButton);

        treePanel.Controls.Add(_categoriesTreeView);
        treePanel.Controls.Add(editPanel);

        mainPanel.Controls.Add(treePanel);
        mainPanel.Controls.Add(CreateSpacer(15));

        // Info section
        mainPanel.Controls.Add(CreateSectionHeader("About Fault Categories"));
        mainPanel.Controls.Add(CreateSpacer(10));

        var infoPanel = new Panel
        {
            Width = 600,
            Height = 80,
            Margin = new Padding(0, 5, 0, 15),
            BackColor = DruidPalette.Moonstone,
            Padding = new Padding(15)
        };

        var infoLabel = new Label
        {
            Text = "Fault categories follow ITIL best practices for incident classification.\n" +
                   "Categories help organize and route support tickets effectively.\n" +
                   "Each category can have multiple subcategories for detailed classification.",
            Font = new Font("Segoe UI", 9),
            ForeColor = DruidPalette.Onyx,
            AutoSize = true,
            Location = new Point(10, 10)
        };
        infoPanel.Controls.Add(infoLabel);
        mainPanel.Controls.Add(infoPanel);

        Controls.Add(mainPanel);
        ResumeLayout(false);
    }

    /// <summary>
    /// Builds a 95x28 flat button; the x values 10 and 115 used by callers give two columns of
    /// buttons inside the edit panel.
    /// </summary>
    private Button CreateSmallButton(string text, int x, int y)
    {
        var button = new Button
        {
            Text = text,
            Width = 95,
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

    /// <summary>
    /// Clears the tree first, so calling this again replaces the nodes instead of appending a
    /// second copy. It then adds five categories with fixed lowercase ids.
    /// </summary>
    private void LoadDefaultCategories()
    {
        _categoriesTreeView.Nodes.Clear();

        var hardwareCategory = new TreeNode("Hardware")
        {
            Tag = new FaultCategory { Id = "hardware", Name = "Hardware", Description = "Physical hardware issues" }
        };
        hardwareCategory.Nodes.Add(CreateSubcategoryNode("Desktop/Laptop", "desktop", "Desktop or laptop computer issues"));
        hardwareCategory.Nodes.Add(CreateSubcategoryNode("Monitor/Display", "monitor", "Monitor or display issues"));
        hardwareCategory.Nodes.Add(CreateSubcategoryNode("Keyboard/Mouse", "keyboard", "Input device issues"));
        hardwareCategory.Nodes.Add(CreateSubcategoryNode("Printer/Scanner", "printer", "Printing or scanning device issues"));
        hardwareCategory.Nodes.Add(CreateSubcategoryNode("Docking Station", "docking", "Docking station or port replicator issues"));

        var softwareCategory = new TreeNode("Software")
        {
            Tag = new FaultCategory { Id = "software", Name = "Software", Description = "Software and application issues" }
        };
        softwareCategory.Nodes.Add(CreateSubcategoryNode("Operating System", "os", "Windows or OS issues"));
        softwareCategory.Nodes.Add(CreateSubcategoryNode("Microsoft Office", "office", "Office application issues"));
        softwareCategory.Nodes.Add(CreateSubcategoryNode("Email/Outlook", "email", "Email client issues"));
        softwareCategory.Nodes.Add(CreateSubcategoryNode("Browser", "browser", "Web browser issues"));
        softwareCategory.Nodes.Add(CreateSubcategoryNode("Line of Business App", "lob", "Business application issues"));

        var networkCategory = new TreeNode("Network")
        {
            Tag = new FaultCategory { Id = "network", Name = "Network", Description = "Network and connectivity issues" }
        };
        networkCategory.Nodes.Add(CreateSubcategoryNode("Internet Connectivity", "internet", "Internet access issues"));
        networkCategory.Nodes.Add(CreateSubcategoryNode("VPN", "vpn", "VPN connection issues"));
        networkCategory.Nodes.Add(CreateSubcategoryNode("Wi-Fi", "wifi", "Wireless network issues"));
        networkCategory.Nodes.Add(CreateSubcategoryNode("Network Drives", "drives", "Mapped drive or file share issues"));

        var securityCategory = new TreeNode("Security")
        {
            Tag = new FaultCategory { Id = "security", Name = "Security", Description = "Security-related issues" }
        };
        securityCategory.Nodes.Add(CreateSubcategoryNode("Password Reset", "password", "Password reset requests"));
        securityCategory.Nodes.Add(CreateSubcategoryNode("Account Locked", "locked", "Account lockout issues"));
        securityCategory.Nodes.Add(CreateSubcategoryNode("Permissions", "permissions", "Access permission issues"));
        securityCategory.Nodes.Add(CreateSubcategoryNode("Suspicious Activity", "suspicious", "Potential security incidents"));

        var otherCategory = new TreeNode("Other")
        {
            Tag = new FaultCategory { Id = "other", Name = "Other", Description = "Miscellaneous issues" }
        };
        otherCategory.Nodes.Add(CreateSubcategoryNode("General Inquiry", "inquiry", "General questions"));
        otherCategory.Nodes.Add(CreateSubcategoryNode("Training Request", "training", "Training or how-to requests"));
        otherCategory.Nodes.Add(CreateSubcategoryNode("New Equipment", "newequip", "New hardware or software requests"));

        _categoriesTreeView.Nodes.Add(hardwareCategory);
        _categoriesTreeView.Nodes.Add(softwareCategory);
        _categoriesTreeView.Nodes.Add(networkCategory);
        _categoriesTreeView.Nodes.Add(securityCategory);
        _categoriesTreeView.Nodes.Add(otherCategory);

        // Expands every category so all subcategories are visible without clicking.
        _categoriesTreeView.ExpandAll();
    }

    /// <summary>
    /// The node text and the tag's Name start equal; both the defaults and AddSubcategory build
    /// subcategory nodes through here.
    /// </summary>
    private TreeNode CreateSubcategoryNode(string name, string id, string description)
    {
        return new TreeNode(name)
        {
            Tag = new FaultSubcategory { Id = id, Name = name, Description = description }
        };
    }

    /// <summary>
    /// Copies the selected item's name and description into the edit boxes. Add Subcategory is
    /// enabled only while a category is selected, and it keeps that state until another node is
    /// chosen. A node whose tag is neither type leaves the boxes as they were.
    /// </summary>
    private void CategoriesTreeView_AfterSelect(object? sender, TreeViewEventArgs e)
    {
        if (e.Node?.Tag is FaultCategory cat)
        {
            _itemNameTextBox.Text = cat.Name;
            _itemDescriptionTextBox.Text = cat.Description;
            _addSubcategoryButton.Enabled = true;
        }
        else if (e.Node?.Tag is FaultSubcategory sub)
        {
            _itemNameTextBox.Text = sub.Name;
            _itemDescriptionTextBox.Text = sub.Description;
            _addSubcategoryButton.Enabled = false;
        }
    }

    /// <summary>
    /// Appends a new root category built from the edit boxes; surrounding spaces are trimmed and
    /// blank names are rejected with a warning.
    /// </summary>
    private void AddCategory()
    {
        var name = _itemNameTextBox.Text.Trim();
        if (string.IsNullOrWhiteSpace(name))
        {
            MessageBox.Show("Please enter a category name.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // Derives the id by lowercasing and replacing spaces with underscores, e.g. "Remote
        // Access" becomes "remote_access"; other characters are kept.
        var id = name.ToLowerInvariant().Replace(" ", "_");
        var newCategory = new FaultCategory
        {
            Id = id,
            Name = name,
            Description = _itemDescriptionTextBox.Text.Trim()
        };

        var node = new TreeNode(name) { Tag = newCategory };
        _categoriesTreeView.Nodes.Add(node);
        // Selecting the node raises AfterSelect, which copies the new name back into the boxes,
        // and the clears that follow then empty them, so the new node is selected with blank
        // fields.
        _categoriesTreeView.SelectedNode = node;

        _itemNameTextBox.Clear();
        _itemDescriptionTextBox.Clear();
    }

    /// <summary>
    /// Adds a child under the selected category. A subcategory or empty selection is refused, so
    /// the tree never grows past two levels through this method.
    /// </summary>
    private void AddSubcategory()
    {
        var selectedNode = _categoriesTreeView.SelectedNode;
        if (selectedNode?.Tag is not FaultCategory)
        {
            MessageBox.Show("Please select a category first.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        var name = _itemNameTextBox.Text.Trim();
        if (string.IsNullOrWhiteSpace(name))
        {
            MessageBox.Show("Please enter a subcategory name.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        var id = name.ToLowerInvariant().Replace(" ", "_");
        var newSub = new FaultSubcategory
        {
            Id = id,
            Name = name,
            Description = _itemDescriptionTextBox.Text.Trim()
        };

        // The node's tag is built here from the same name, id and trimmed description.
        var node = CreateSubcategoryNode(name, id, _itemDescriptionTextBox.Text.Trim());
        selectedNode.Nodes.Add(node);
        // Expands the parent so the new child is visible before it is selected.
        selectedNode.Expand();
        _categoriesTreeView.SelectedNode = node;

        _itemNameTextBox.Clear();
        _itemDescriptionTextBox.Clear();
    }

    /// <summary>
    /// Writes the trimmed name to both the node text and its tag, and the description to the tag.
    /// The id is left unchanged, so a renamed item keeps its original id. With nothing selected it
    /// returns silently.
    /// </summary>
    private void UpdateSelectedItem()
    {
        var node = _categoriesTreeView.SelectedNode;
        if (node == null) return;

        var name = _itemNameTextBox.Text.Trim();
        if (string.IsNullOrWhiteSpace(name))
        {
            MessageBox.Show("Please enter a name.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        node.Text = name;

        if (node.Tag is FaultCategory cat)
        {
            cat.Name = name;
            cat.Description = _itemDescriptionTextBox.Text.Trim();
        }
        else if (node.Tag is FaultSubcategory sub)
        {
            sub.Name = name;
            sub.Description = _itemDescriptionTextBox.Text.Trim();
        }
    }

    private void DeleteSelectedItem()
    {
        var node = _categoriesTreeView.SelectedNode;
        if (node == null) return;

        // Any tag that is not a FaultCategory is labelled "subcategory" in the prompt.
        var type = node.Tag is FaultCategory ? "category" : "subcategory";
        var result = MessageBox.Show($"Are you sure you want to delete this {type}?\n\n\"{node.Text}\"",
            "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        if (result == DialogResult.Yes)
        {
            // Removing a category node also removes all of its subcategory nodes; nothing changes
            // unless the user answers Yes.
            node.Remove();
            _itemNameTextBox.Clear();
            _itemDescriptionTextBox.Clear();
        }
    }

    /// <summary>
    /// Large bold heading, used once for the panel title.
    /// </summary>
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
    /// A 1-pixel-wide empty panel whose height adds vertical space between items in the top-down
    /// flow panel.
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
    /// Sets the metadata and rebuilds the tree from the model. Each node's Tag is the model's own
    /// category or subcategory object, so later edits through UpdateSelectedItem change those
    /// objects in place.
    /// </summary>
    public void LoadFromModel(AppPreferenceModel model)
    {
        _versionTextBox.Text = model.FaultCategories.Version;
        _lastUpdatedTextBox.Text = model.FaultCategories.LastUpdated;

        _categoriesTreeView.Nodes.Clear();
        foreach (var category in model.FaultCategories.Categories)
        {
            var catNode = new TreeNode(category.Name) { Tag = category };
            foreach (var sub in category.Subcategories)
            {
                var subNode = new TreeNode(sub.Name) { Tag = sub };
                catNode.Nodes.Add(subNode);
            }
            _categoriesTreeView.Nodes.Add(catNode);
        }
        _categoriesTreeView.ExpandAll();

        // An empty category list falls back to the defaults, but the version and date already read
        // from the model are kept.
        if (_categoriesTreeView.Nodes.Count == 0)
        {
            LoadDefaultCategories();
        }
    }

    /// <summary>
    /// Rebuilds the model's category list in tree order, copying each tagged object into a new
    /// instance. Nodes whose tags are not the expected type are skipped.
    /// </summary>
    public void SaveToModel(AppPreferenceModel model)
    {
        model.FaultCategories.Version = _versionTextBox.Text;
        model.FaultCategories.LastUpdated = _lastUpdatedTextBox.Text;

        // The list is cleared before the loop. This is still safe to read from because the node
        // tags keep their own references to the objects, even when those objects came from this
        // same list.
        model.FaultCategories.Categories.Clear();
        foreach (TreeNode catNode in _categoriesTreeView.Nodes)
        {
            if (catNode.Tag is FaultCategory category)
            {
                var newCat = new FaultCategory
                {
                    Id = category.Id,
                    Name = category.Name,
                    Description = category.Description,
                    Subcategories = new List<FaultSubcategory>()
                };

                foreach (TreeNode subNode in catNode.Nodes)
                {
                    if (subNode.Tag is FaultSubcategory sub)
                    {
                        newCat.Subcategories.Add(new FaultSubcategory
                        {
                            Id = sub.Id,
                            Name = sub.Name,
                            Description = sub.Description
                        });
                    }
                }

                model.FaultCategories.Categories.Add(newCat);
            }
        }
    }
}
