/*
 * A property value holding a collection of further property values, with a Linked flag and a
 * Separator character.
 */
using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    public interface IPropertyValueGrouped : IPropertyValue, IPropertyItem, IDataItem
    {
        ICollection<IPropertyValue> PropertyValues { get; set; }

        bool Linked { get; set; }

        char Separator { get; set; }  
    }
}
