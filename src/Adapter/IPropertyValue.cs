using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System.ComponentModel;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;

    /// <summary>
    /// this interface is used by the torneTec.ConfigurationDesk.PropertyConfiguration.Adapter customer 
    /// to create properties.
    /// </summary>
    public interface IPropertyValue : IPropertyItem, IDataItem
    {
        /// <summary>
        /// gets the Window-Control
        /// </summary>
        IPropertyCtrl PropertyControl { get; set; }

        /// <summary>
        /// gets/sets the unit of this property
        /// </summary>
        string Unit { get; set; }

        /// <summary>
        /// Descriptor for the value's type, used in place of plain reflection when describing and
        /// converting the value.
        /// </summary>
        ICustomTypeDescriptor CustomTypeDescriptor { get; set; }

        /// <summary>
        /// defines range properties
        /// </summary>
        IPropertyValueRange Range { get; set; }

        /// <summary>
        /// read-only switch
        /// </summary>
        bool ReadOnly { get; set; }       
    }
}
