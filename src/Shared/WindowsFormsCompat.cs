// Stand-in for Windows Forms members that newer .NET has and .NET Framework 4.8 under Mono lacks:
// HighDpiMode with Application.SetHighDpiMode, and TextBox.PlaceholderText. Written as C# 14
// extension members so the callers compile unchanged.
using System.Runtime.CompilerServices;

namespace System.Windows.Forms;

/// <summary>
/// DPI awareness modes that Application.SetHighDpiMode accepts.
/// </summary>
public enum HighDpiMode
{
    DpiUnaware,
    SystemAware,
    PerMonitor,
    PerMonitorV2,
    DpiUnawareGdiScaled
}

internal static class WindowsFormsCompat
{
    private static readonly ConditionalWeakTable<TextBox, string> _placeholders = new();

    extension(Application)
    {
        /// <summary>
        /// Mono has no DPI switch, so the mode cannot be set and false is returned, as .NET does
        /// when it cannot set the mode.
        /// </summary>
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }

    extension(TextBox textBox)
    {
        /// <summary>
        /// Hint text for an empty box; kept per text box, not drawn by Mono.
        /// </summary>
        public string PlaceholderText
        {
            get => _placeholders.TryGetValue(textBox, out var text) ? text : string.Empty;
            set
            {
                _placeholders.Remove(textBox);
                _placeholders.Add(textBox, value);
            }
        }
    }
}
