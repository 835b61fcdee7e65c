namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Class PropertyItemTypeDescriptor.
    /// </summary>
    internal class PropertyItemTypeDescriptor : CustomTypeDescriptor
    {
        /// <summary>
        /// The single descriptor exposed for the wrapped item, created once in the constructor.
        /// </summary>
        private PropertyDescriptor proValDescriptor;

        public PropertyItemTypeDescriptor(IPropertyItem propertyItem, IPropertyConfiguratorContext configuratorContext)
        {
            // If the item is not an IPropertyValue, the descriptor is built with null.
            IPropertyValue proVal = propertyItem as IPropertyValue;
            this.proValDescriptor = new PropertyValuePropertyDescriptor(proVal, configuratorContext);
        }

        /// <summary>
        /// Returns the property descriptors for this instance of a component.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> containing the property descriptions for this component instance.
        /// </returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(null);
        }

        /// <summary>
        /// Returns the property descriptors for this instance of a component.
        /// </summary>
        /// <param name="attributes">An array of type <see cref="T:System.Attribute" /> that is used as a filter.</param>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> containing the property descriptions for this component instance.
        /// </returns>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored; the same single descriptor is always returned.
            return new PropertyDescriptorCollection(new PropertyDescriptor[] { this.proValDescriptor });
        }

        /// <summary>
        /// Returns the default property for this object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that represents the default property for this object, or null if this object does not have properties.
        /// </returns>
        public override PropertyDescriptor GetDefaultProperty()
        {
            // The default property is always the one value descriptor.
            return this.proValDescriptor;
        }
    }
}
