namespace DruidAdminTool.Shared
{
    using System.Drawing;



    /// <summary>
    /// Defines the color palette for Druid Admin Tool.
    /// All controls should reference colors from this palette.
    /// </summary>
    public static class DruidPalette
    {
        /// <summary>
        /// White, as an HTML hex string.
        /// </summary>
        public static string White => "#FFFFFF";

        /// <summary>
        /// Primary brand color - used for borders, highlights, and accents.
        /// </summary>
        public static Color Amethyst => ColorTranslator.FromHtml("#782FB4");

        /// <summary>
        /// Lighter variant of Amethyst - used for selected and pressed menu items.
        /// </summary>
        public static readonly Color AmethystLight = ColorTranslator.FromHtml("#C6B3D1");

        /// <summary>
        /// Darker variant of Amethyst - used for hover states and shadows.
        /// </summary>
        public static Color AmethystDark => ColorTranslator.FromHtml("#54217E");

        /// <summary>
        /// Very light Amethyst tint - used for subtle backgrounds.
        /// </summary>
        public static Color AmethystVeryLight => ColorTranslator.FromHtml("#E6E0F8");

        /// <summary>
        /// Off-white background - used for application backgrounds.
        /// </summary>
        public static Color Moonstone => ColorTranslator.FromHtml("#FBF9F0");

        /// <summary>
        /// Dark text color - used for primary text.
        /// </summary>
        public static Color Onyx => ColorTranslator.FromHtml("#111111");

        /// <summary>
        /// Red - used for error states.
        /// </summary>
        public static Color RubyRed => ColorTranslator.FromHtml("#D30000");

        /// <summary>
        /// Yellow - used for warning states.
        /// </summary>
        public static Color AmberYellow => ColorTranslator.FromHtml("#FFBF00");

        /// <summary>
        /// Green - used for success states.
        /// </summary>
        public static Color ForestGreen => ColorTranslator.FromHtml("#228B22");

        /// <summary>
        /// Light gray - used for disabled control backgrounds.
        /// </summary>
        public static Color DisabledBackground => ColorTranslator.FromHtml("#DCDCDC");

        /// <summary>
        /// Medium gray - used for disabled control text.
        /// </summary>
        public static Color DisabledText => ColorTranslator.FromHtml("#A9A9A9");

        /// <summary>
        /// Light gray - used for disabled control borders.
        /// </summary>
        public static Color DisabledBorder => ColorTranslator.FromHtml("#C0C0C0");

        /// <summary>
        /// Light gray.
        /// </summary>
        public static Color Grey => ColorTranslator.FromHtml("#DCDCDC");
    }
}
