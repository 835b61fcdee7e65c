namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Represents a control where the property feel and look is allowed
    /// to define and edit multiline texts
    /// </summary>
    public class PropertyMultilineTextboxCtrl : IPropertyCtrl
    {
        /// <summary>
        /// Create instance
        /// </summary>
        public PropertyMultilineTextboxCtrl()
        {
        }

        #region IPropertyCtrl Members

        public PropertyValueLook Look
        {
            // Look and feel are both the multiline variants, so display and editing match.
            get { return PropertyValueLook.LookMultilineEdit; }
        }

        public PropertyValueFeel Feel
        {
            get { return PropertyValueFeel.FeelMultilineEdit; }
        }
        #endregion
    }
}
