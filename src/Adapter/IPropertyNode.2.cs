using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// this interface is used by the Adapter customers to create property nodes.
    /// </summary>
    public interface IPropertyNode : IPropertyItem, IDataItem
    {
        /// <summary>
        /// gets/sets the property items
        /// </summary>
        ICollection<IPropertyItem> PropertyItems { get; set; } 
    }
}
