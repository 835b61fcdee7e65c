using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
	/// <summary>
	/// Defines properties and a method used to access the child nodes (also called subnodes) 
	/// of a PropertyDataItem.
	/// </summary>
	public interface IPropertyNode : IPropertyItem, IDataItem
	{
		/// <summary>
		/// The list of sub property nodes or property values.
		/// </summary>
		/// <value>Contains the list of sub property nodes or property values.</value>
		ICollection<IPropertyItem> PropertyItems
		{
			// Implementations may create the collection lazily, as PropertyNode does.
			get;
			set;
		}
	}
}
