namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using System;
    using VisualHint.SmartPropertyGrid;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

    /// <summary>
    /// Provides PropertyValue for EventHandling
    /// </summary>
    public class PropertyValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The property that changed; it may be null.
        /// </summary>
        private IPropertyValue property;
        /// <summary>
        /// Starts true, so handlers only need to set it when a change should be ignored.
        /// </summary>
        private bool changed = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueChangedEventArgs"/> class.
        /// </summary>
        /// <param name="property">The property, which shall be transferred.</param>
        public PropertyValueChangedEventArgs(IPropertyValue property)
        {
            this.property = property;
        }
        /// <summary>
        /// Gets the property.
        /// </summary>
        public IPropertyValue Property
        {
            get
            {
                return this.property;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has changed.
        /// </summary>
        /// <value><c>true</c> if changed; otherwise, <c>false</c>.</value>
        public bool Changed
        {
            get
            {
                return this.changed;
            }
            set
            {
                this.changed = value;
            }
        }
    }
}
