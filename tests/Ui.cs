using System.Reflection;
using DruidAdminTool.Forms;

namespace DruidAdminTool.Tests;

/// <summary>
/// Test helper: opens MainForm on screen as Program does, reaches its private parts, clicks its
/// buttons, pumps the message loop and answers the dialogs and message boxes it shows.
/// </summary>
internal sealed class Ui : IDisposable
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    private readonly Timer _timer = new() { Interval = 50 };

    /// <summary>
    /// The newest window; only it answers dialogs, so an older one left open takes none of its answers.
    /// </summary>
    private static Ui? _current;

    public MainForm Form { get; } = new();

    /// <summary>
    /// Texts of the message boxes shown so far, oldest first.
    /// </summary>
    public List<string> Messages { get; } = [];

    /// <summary>
    /// Paths typed into the next file or folder dialogs; an empty queue cancels them.
    /// </summary>
    public Queue<string> Paths { get; } = new();

    /// <summary>
    /// The answer given to message boxes that ask Yes or No.
    /// </summary>
    public DialogResult YesNoReply { get; set; } = DialogResult.Yes;

    public Ui()
    {
        // Continuations of the panels' async handlers come back to this thread, as under Application.Run.
        System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        _current = this;
        Form.Show();
        _timer.Tick += (_, _) =>
        {
            if (_current == this) AnswerDialogs();
        };
        _timer.Start();
        Pump();
    }

    /// <summary>
    /// Called with any other modal window, such as About, before it is closed.
    /// </summary>
    public Action<Form>? OtherDialog { get; set; }

    public T Get<T>(string field) => Get<T>(Form, field);

    public T Panel<T>(string key) where T : Control => (T)Get<Dictionary<string, Control>>("_configPanels")[key];

    /// <summary>
    /// Picks the ITSM provider in the General panel, as a person does.
    /// </summary>
    public void ChooseProvider(string provider) =>
        Get<ComboBox>(Panel<Control>("General"), "_itsmProviderComboBox").SelectedItem = provider;

    /// <summary>
    /// Opens a window, picks the provider, shows its panel and types the given text fields into it.
    /// </summary>
    public static (Ui ui, T panel) ShowItsmPanel<T>(string provider, string key, Dictionary<string, string> texts) where T : Control
    {
        var ui = new Ui();
        ui.ChooseProvider(provider);
        ui.Navigate(key);
        var panel = ui.Panel<T>(key);
        foreach (var text in texts) Get<TextBox>(panel, text.Key).Text = text.Value;
        return (ui, panel);
    }

    /// <summary>
    /// Clicks Test Connection and returns the status it ends on.
    /// </summary>
    public string TestConnection(Control panel)
    {
        var status = Get<Label>(panel, "_connectionStatusLabel");
        Click(panel, "Test Connection");
        Until(() => status.Text != "Testing...");
        return status.Text;
    }

    /// <summary>
    /// Opens the ITSM file in a new window, lets check look at the provider's panel, then saves it
    /// again without fetching anything: the copy must equal the file.
    /// </summary>
    public static void OpenAndSaveAgain(string file, string provider, string key, Action<Control> check)
    {
        using var ui = Open(file, provider);
        ui.ChooseProvider(provider);
        ui.Navigate(key);
        check(ui.Panel<Control>(key));
        var copy = file + ".copy";
        ui.Paths.Enqueue(copy);
        ui.Menu("Save ITSM Config...");
        Assert.Equal(File.ReadAllText(file), File.ReadAllText(copy));
    }

    /// <summary>
    /// Opens the file with File > Open Configuration... in a new window, which must report it as the given kind.
    /// </summary>
    public static Ui Open(string file, string kind)
    {
        var ui = new Ui();
        ui.Paths.Enqueue(file);
        ui.Menu("Open Configuration...");
        Assert.Equal([$"{kind} configuration loaded successfully!"], ui.Messages);
        return ui;
    }

    public static string NewFolder() =>
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "druid-tests", Guid.NewGuid().ToString("N"))).FullName;

    public static T Get<T>(object owner, string field)
    {
        var type = owner.GetType();
        while (type.GetField(field, Members) is null) type = type.BaseType!;
        return (T)type.GetField(field, Members)!.GetValue(owner)!;
    }

    public static void Call(object owner, string method, params object[] args) =>
        owner.GetType().GetMethod(method, Members)!.Invoke(owner, args);

    /// <summary>
    /// Clicks the visible button with this caption anywhere under root.
    /// </summary>
    public void Click(Control root, string caption)
    {
        var button = Descendants(root).OfType<Button>().First(b => b.Text == caption && b.Visible);
        button.PerformClick();
        Pump();
    }

    /// <summary>
    /// Clicks a File or Help menu entry by its caption without the access-key ampersand.
    /// </summary>
    public void Menu(string caption)
    {
        var strip = Get<MenuStrip>("_menuStrip");
        var item = strip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
            .First(i => i.Text.Replace("&", "") == caption);
        item.PerformClick();
        Pump();
    }

    public void Navigate(string key)
    {
        NavButtons().First(b => (string)b.Tag == key).PerformClick();
        Pump();
    }

    public IEnumerable<Button> NavButtons() => Get<Panel>("_navContentPanel").Controls.OfType<Button>();

    public static IEnumerable<Control> Descendants(Control root) =>
        root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

    /// <summary>
    /// Runs the message loop until done holds, failing after the timeout.
    /// </summary>
    public static void Until(Func<bool> done, int seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting for the program");
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
    }

    public static void Pump()
    {
        for (var i = 0; i < 5; i++) Application.DoEvents();
    }

    private void AnswerDialogs()
    {
        foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
        {
            var type = form.GetType();
            if (type.Name == "MessageBoxForm")
            {
                Messages.Add(Get<string>(form, "msgbox_text"));
                var buttons = Get<MessageBoxButtons>(form, "msgbox_buttons");
                form.DialogResult = buttons == MessageBoxButtons.YesNo ? YesNoReply : DialogResult.OK;
            }
            else if (type.GetField("owner", Members)?.GetValue(form) is CommonDialog dialog)
            {
                if (Paths.Count == 0)
                {
                    form.DialogResult = DialogResult.Cancel;
                }
                else if (dialog is FolderBrowserDialog folder)
                {
                    folder.SelectedPath = Paths.Dequeue();
                    form.DialogResult = DialogResult.OK;
                }
                else
                {
                    Get<ComboBox>(dialog, "fileNameComboBox").Text = Paths.Dequeue();
                    Get<Button>(dialog, "openSaveButton").PerformClick();
                }
            }
            else
            {
                OtherDialog?.Invoke(form);
                form.Close();
            }
        }
    }

    public void Dispose()
    {
        if (_current == this) _current = null;
        _timer.Dispose();
        Form.Dispose();
        Pump();
    }
}
