/*
 * Holds the fixed sizes, offsets and tooltip delays for the configurator's dialog, editor,
 * gripper, button panel and navigator tree. Every member is a const, so its value is built into
 * each use at compile time; changing one means rebuilding the code that reads it.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// layout and timing constants used by the property configurator
    /// </summary>
    internal static class PropertyConfiguratorConstants
    {
        /// <summary>
        /// The reshow and initial delays of 1 are tiny next to the autopop delay of 5000.
        /// </summary>
        internal const int COMMENTS_TOOLTIP_AUTOPOPDELAY = 5000;
        internal const int COMMENTS_TOOLTIP_RESHOWDELAY = 1;
        internal const int COMMENTS_TOOLTIP_INITIALDELAY = 1;
        internal const int NODE_TOOLTIP_AUTOPOPDELAY = 3000;
        internal const int NODE_TOOLTIP_RIGHTOFFSET = 16;
        internal const int NODE_NODEBOUND_EXTENDING = 6;
        internal const int DIALOG_MINIMUM_WIDTH = 330;
        internal const int DIALOG_MINIMUM_HEIGHT = 200;
        /// <summary>
        /// The minimum and maximum gripper step sizes pair up as 20 and 100.
        /// </summary>
        internal const int GRIPPER_DEFAULT_MINIMUM_STEPSIZE = 20;
        internal const int GRIPPER_DEFAULT_MAXIMUM_STEPSIZE = 100;
        internal const int GRIPPER_DEFAULT_WIDTH = 14;
        internal const int GRIPPER_DEFAULT_HEIGHT = 14;
        internal const int BUTTONPANEL_FIXED_HEIGHT = 40;
        /// <summary>
        /// Unlike the fixed height, this factor is a double, so any product with an int is a double
        /// and must be converted back to int.
        /// </summary>
        internal const double BUTTONPANEL_HEIGHT_FACTOR = 2.2;
        internal const int EDITOR_DEFAULT_COMMENTS_HEIGHT = 60;
        internal const int EDITOR_DEFAULT_LABELCOLUMN_WIDTH = 100;
        internal const int EDITOR_DEFAULT_LEFTCOLUMN_WIDTH = 16;
        internal const int EDITOR_VERTICAL_MARGIN_WIDTH = 4;
        internal const int BUTTON_PADDING_LEFT = 5;
        internal const int BUTTON_PADDING_RIGHT = 5;
        /// <summary>
        /// A single dash, and the only string constant here.
        /// </summary>
        internal const string FAILED_PROPERTY_UPDATE_STRING = "-";
        internal const int NAVIGATOR_GLYPH_WIDTH = 9;
        internal const int NAVIGATOR_GLYPH_HEIGHT = 9;
        internal const int NAVIGATOR_TOPINDENT_GLYPH = 4;
        /// <summary>
        /// Visual-styles and owner-drawn values come in pairs: glyph indent 8 versus 4, line offset
        /// 12 versus 8.
        /// </summary>
        internal const int NAVIGATOR_LEFTINDENT_VISUALSTYLES_GLYPH = 8;
        internal const int NAVIGATOR_LEFTINDENT_OWNERDRAWN_GLYPH = 4;
        internal const int NAVIGATOR_LINEOFFSET_VISUALSTYLES = 12;
        internal const int NAVIGATOR_LINEOFFSET_OWNERDRAWN = 8;
        internal const int NAVIGATOR_BASEINDENT = 19;
        internal const int NAVIGATOR_STATEIMAGE_SIZE = 16;
        internal const int NAVIGATOR_CHECKBOXOFFSET_LEFT = 2;
        /// <summary>
        /// The only negative value in this class.
        /// </summary>
        internal const int NAVIGATOR_CHECKBOXOFFSET_TOP = -1;
        internal const int NAVIGATOR_BOUNDSOFFSET = 2;
    }
}
