namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Implements a control that displays the font from the property
    /// in its look (label) and feel (display a dialog) when executing
    /// the button action.
    /// An assigenment of type of property controls this class must
    /// be defined as last property control assignments.
    /// </summary>
    public class PropertyFontCtrl : IPropertyCtrl
    {
        #region IPropertyCtrl Members

        /// <summary>
        /// No custom look is supplied. Only the feel, a font button, is customised.
        /// </summary>
        public PropertyValueLook Look
        {
            get { return PropertyValueLook.LookNone; }
        }

        public PropertyValueFeel Feel
        {
            get { return PropertyValueFeel.FeelFontButton; }
        }

        #endregion
    }
}
