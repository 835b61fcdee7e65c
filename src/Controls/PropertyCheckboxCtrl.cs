using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Editing and displaying a check box
    /// </summary>
    public class PropertyCheckboxCtrl : PropertyDisplayValueBase, IPropertyCtrl
    {
        private bool keepAfterEdit;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="displayValues">the associated strings</param>
        public PropertyCheckboxCtrl(IList<string> displayValues)
            : this(displayValues, true)
        { }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="displayValues">the associated strings</param>
        /// <param name="keepAfterEdit">keep checkbox after edit</param>
        public PropertyCheckboxCtrl(IList<string> displayValues, bool keepAfterEdit) : base(displayValues)
        {
            this.keepAfterEdit = keepAfterEdit;
        }

        /// <summary>
        /// @see IPropertyCtrl.Look
        /// </summary>
        public PropertyValueLook Look
        {
            get
            {
                // With keepAfterEdit false the field shows no check box outside editing, though
                // editing still uses one.
                if (!keepAfterEdit)
                {
                    return PropertyValueLook.LookNone;
                }
                return PropertyValueLook.LookCheckbox;
            }
        }

        /// <summary>
        /// @see IPropertyCtrl.Feel
        /// </summary>
        public PropertyValueFeel Feel
        {
            get { return PropertyValueFeel.FeelCheckbox; }
        }
    }
}
