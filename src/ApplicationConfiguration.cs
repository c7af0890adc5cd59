static class ApplicationConfiguration
{
    /// <summary>
    /// Initializes application configuration for Druid Admin Tool.
    /// Sets up high DPI mode and visual styles.
    /// </summary>
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // DPI mode has to be set before any window is created, so this call must stay ahead of
        // Application.Run.
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
    }
}
