/*
 * Pairs a URL with a display label; ToString returns the label for list display.
 */
namespace DruidAdminTool.Controls;

internal class ServerUrlItem
{
    public string Url { get; }
    public string DisplayName { get; }

    public ServerUrlItem(string url, string displayName)
    {
        Url = url;
        DisplayName = displayName;
    }

    public override string ToString() => DisplayName;
}
