/*
 * Starts the desktop application by configuring Serilog logging, applying visual style settings
 * and a menu color table process-wide, then running the main form until it closes. Any exception
 * that escapes the form's message loop is logged as fatal and reported in a message box, and the
 * log is flushed on every exit path.
 */
using DruidAdminTool.Forms;
using DruidAdminTool.Shared;
using Serilog;

namespace DruidAdminTool
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Logging is set up before anything else so that failures in later startup steps are
            // recorded. The file sink adds the date to the file name, rolls over daily and keeps
            // seven files.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.Debug(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                .WriteTo.File("Logs\\admin-tool-.log",
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 7,
                    outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                .CreateLogger();

            Log.Information("═══════════════════════════════════════════════════════");
            Log.Information("DRUID ADMIN TOOL STARTING");
            Log.Information("═══════════════════════════════════════════════════════");

            try
            {
                ApplicationConfiguration.Initialize();

                // Apply Druid color table to menus
                var colorTable = new DruidColorTable();
                var renderer = new ToolStripProfessionalRenderer(colorTable);
                ToolStripManager.Renderer = renderer;

                Application.Run(new MainForm());
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Application terminated unexpectedly");
                MessageBox.Show($"A fatal error occurred: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Log.Information("Application shutting down");
                Log.CloseAndFlush();
            }
        }
    }
}
