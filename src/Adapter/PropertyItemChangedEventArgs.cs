using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Provides event data for the PropertyItemChanged event of the navigator tree on
    /// the PropertyConfigurator %interface.
    /// </summary>
    public class PropertyItemChangedEventArgs : EventArgs
    {
        #region class members
        private IPropertyItem item;
        private PropertyItemChangeStates itemState;

        /// <summary>
        /// Initializes a new instance of the PropertyItemChangedEventArgs class.
        /// </summary>
        /// <param name="item">Item which was changed.</param>
        /// <param name="itemState">Type of the changed item.</param>
        public PropertyItemChangedEventArgs(IPropertyItem item, PropertyItemChangeStates itemState)
        {
            // The item and state are stored unchecked, and both stay writable, so handlers can
            // replace them.
            this.item = item;
            this.itemState = itemState;
        }


        /// <summary>
        /// IPropertyItem object which has the changed value.
        /// </summary>
        /// <value>
        /// IPropertyItem of the changed item.
        /// </value>
        public IPropertyItem Item
        {
            get { return this.item; }
            set { this.item = value; }
        }


        /// <summary>
        /// Gets or sets the state of the changed property item.
        /// </summary>
        /// <value>
        /// The state of the change.
        /// </value>
        public PropertyItemChangeStates ChangeStates
        {
            get { return this.itemState; }
            set { this.itemState = value; }
        }
        #endregion
    }
}
