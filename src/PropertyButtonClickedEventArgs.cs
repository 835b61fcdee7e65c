namespace torneTec.ConfigurationDesk.PropertyConfiguration 
{
    using System;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

    /// <summary>
    /// Provides PropertyValue for EventHandling
    /// </summary>
    public class PropertyButtonClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only; it is set once in the constructor and may be null.
        /// </summary>
        private IPropertyValue property;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyButtonClickedEventArgs"/> class.
        /// </summary>
        /// <param name="property">The property, which shall be transferred.</param>
        public PropertyButtonClickedEventArgs(IPropertyValue property)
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
    }
}
