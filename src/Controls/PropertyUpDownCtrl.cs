using torneTec.ConfigurationDesk.PropertyConfiguration.Model;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Provides information about how a property value control should be displayed at the 
    /// property navigator.
    /// </summary>
    /// <remarks>This class is not designed for inheritance.</remarks>
    public class PropertyUpDownCtrl : IPropertyCtrl
    {
        /// <summary>
        /// Gets the look of the property value control.
        /// </summary>
        public PropertyValueLook Look
        {
            get
            {
                return PropertyValueLook.LookNone;
            }
        }

        /// <summary>
        /// Gets the feel of the property value control.
        /// </summary>
        public PropertyValueFeel Feel
        {
            get
            {
                // The up/down feel is fixed; this descriptor carries no range or step of its own,
                // so any limits must come from elsewhere.
                return PropertyValueFeel.FeelUpDown;
            }
        }
    }
}
