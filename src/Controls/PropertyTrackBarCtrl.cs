namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    using VisualHint.SmartPropertyGrid;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

    /// <summary>
    /// A trackbar editor whose visibility outside editing depends on keepAfterEdit.
    /// </summary>
    public class PropertyTrackBarCtrl : IPropertyCtrl
    {
        private bool keepAfterEdit;
        private string formatStr;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyTrackBarCtrl"/> class.
        /// </summary>
        public PropertyTrackBarCtrl()
            : this(false, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyTrackBarCtrl"/> class.
        /// </summary>
        /// <param name="keepAfterEdit">if set to <c>true</c> the trackbar will be displayed as long the
        /// property is selected. If set to <c>false</c> it will be displayed only while editing.</param>
        /// <param name="formatStr">Format string for the property name.</param>
        public PropertyTrackBarCtrl(bool keepAfterEdit, string formatStr)
        {
            this.keepAfterEdit = keepAfterEdit;
            this.formatStr = formatStr;
        }

        /// <summary>
        /// Gets the format String.
        /// </summary>
        internal string FormatString
        {
            get
            {
                return this.formatStr;
            }
        }
        
        #region IPropertyCtrl Members

        /// <summary>
        /// Returns the PropertyGrid Look for this control, which determines whether the control is displayed
        /// while editing or in any case.
        /// </summary>
        public PropertyValueLook Look
        {
            get 
            {
                // LookNone shows the trackbar only while editing; LookTrackBar keeps it drawn
                // while the property is shown.
                if (!this.keepAfterEdit)
                {
                    return PropertyValueLook.LookNone;
                }
                else
                {
                    return PropertyValueLook.LookTrackBar;
                }
            }
        }

        /// <summary>
        /// Returns the PropertyGrid Feel for this property control, which determines how the control is used as
        /// editor.
        /// </summary>
        public PropertyValueFeel Feel
        {
          get { return PropertyValueFeel.FeelTrackbar; }
        }

        #endregion
    }
}
