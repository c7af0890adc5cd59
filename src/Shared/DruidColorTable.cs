/*
 * Supplies the menu and toolstrip colors that Program installs process-wide through a
 * ToolStripProfessionalRenderer, so every ToolStrip and MenuStrip without its own renderer draws
 * with these values. Each override returns a DruidPalette color, and properties that are not
 * overridden keep the base ProfessionalColorTable colors.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DruidAdminTool.Shared
{
    /// <summary>
    /// Custom color table for ToolStrip/MenuStrip menus with Druid branding.
    /// </summary>
    public class DruidColorTable : ProfessionalColorTable
    {
        // Menu background colors
        public override Color MenuStripGradientBegin => DruidPalette.AmethystVeryLight;
        /// <summary>
        /// Begin and end share one color, so the menu bar gradient renders as a flat fill. The same
        /// pattern repeats for the selected, pressed, image margin and overflow gradients.
        /// </summary>
        public override Color MenuStripGradientEnd => DruidPalette.AmethystVeryLight;
        public override Color ToolStripDropDownBackground => DruidPalette.Moonstone;

        // Menu borders
        public override Color MenuBorder => DruidPalette.Amethyst;

        // Menu items - selected state
        public override Color MenuItemSelected => DruidPalette.AmethystLight;
        /// <summary>
        /// Most palette colors are computed properties that parse a hex string on every read, and
        /// the renderer reads these overrides while painting, so a new Color is built each time.
        /// AmethystLight is the exception, as a readonly field.
        /// </summary>
        public override Color MenuItemSelectedGradientBegin => DruidPalette.AmethystLight;
        public override Color MenuItemSelectedGradientEnd => DruidPalette.AmethystLight;
        public override Color MenuItemBorder => DruidPalette.Amethyst;

        // Menu items - pressed state
        public override Color MenuItemPressedGradientBegin => DruidPalette.AmethystLight;
        public override Color MenuItemPressedGradientMiddle => DruidPalette.AmethystLight;
        public override Color MenuItemPressedGradientEnd => DruidPalette.AmethystLight;

        // Separators
        public override Color SeparatorDark => DruidPalette.AmethystDark;
        public override Color SeparatorLight => DruidPalette.AmethystVeryLight;

        // Image margin (icon area)
        public override Color ImageMarginGradientBegin => DruidPalette.Moonstone;
        public override Color ImageMarginGradientMiddle => DruidPalette.Moonstone;
        public override Color ImageMarginGradientEnd => DruidPalette.Moonstone;

        // Grip (toolstrip resize handle)
        public override Color GripDark => DruidPalette.AmethystDark;
        public override Color GripLight => DruidPalette.AmethystLight;

        // Overflow button
        public override Color OverflowButtonGradientBegin => DruidPalette.Moonstone;
        public override Color OverflowButtonGradientMiddle => DruidPalette.Moonstone;
        public override Color OverflowButtonGradientEnd => DruidPalette.Moonstone;
    }
}
