namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    using System.Collections.Generic;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
    using VisualHint.SmartPropertyGrid;

    /// <summary>
    /// Radio buttons are always drawn, not just while editing, using the given display values.
    /// </summary>
    public class PropertyRadioButtonCtrl : PropertyDisplayValueBase, IPropertyCtrl
    {
        public PropertyRadioButtonCtrl(IList<string> displayValues)
            : base(displayValues)
        {
        }

        #region IPropertyCtrl Members

        /// <summary>
        /// Returns the PropertyGrid Look for this property control, which determines whether the control is displayed
        /// while editing or in any case with the property name and value.
        /// </summary>
        public PropertyValueLook Look
        {
          // Always drawn with radio buttons, even when not editing.
          get { return PropertyValueLook.LookRadioButton; }
        }

        /// <summary>
        /// Returns the PropertyGrid Feel for this control, which determines how the control is used as
        /// editor
        /// </summary>
        public PropertyValueFeel Feel
        {
          get { return PropertyValueFeel.FeelRadioButton; }
        }

        #endregion
    }
}
