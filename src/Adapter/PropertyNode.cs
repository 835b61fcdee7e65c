using System.Collections.Generic;
using System.Diagnostics;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
	/// <summary>
	/// Represents a PropertyNode. This class inherits all members from PropertyItemBase.
	/// </summary>
	[DebuggerDisplay("Name={Name}; DisplayName={DisplayName}; Value={Value}")]
	public class PropertyNode : PropertyItemBase, IPropertyNode
	{
		#region private members
		/// <summary>
		/// Created on first access of PropertyItems, so the getter never returns null unless null
		/// was assigned.
		/// </summary>
		private ICollection<IPropertyItem> propItems;
		#endregion

		/// <summary>
		/// Constructs a new instance of a property node.
		/// </summary>
		/// <param name="name">Unique property name.</param>
		public PropertyNode(string name)
			: base(name, null)
		{
		}

		/// <summary>
		/// Constructs a new instance of a property node.
		/// </summary>
		/// <param name="name">Unique property name.</param>
		/// <param name="value">Holds the property's value. The type must correspond to the values 
		/// in type of <see cref="T:DataType"/>.</param>
		public PropertyNode(string name, object value)
			: base(name, value)
		{
		}


		#region IPropertyNode Members

		/// <summary>
		/// The list of sub property nodes or property values.
		/// </summary>
		/// <value>Contains the list of sub property nodes or property values.</value>
		public ICollection<IPropertyItem> PropertyItems
		{
			get
			{
				// Assigning null through the setter is allowed; the next read replaces it with a
				// new empty list.
				if (this.propItems == null)
				{
					return this.propItems = new List<IPropertyItem>();
				}
				else
				{
					return this.propItems;
				}
			}
			set
			{
				this.propItems = value; 
			}
		}

		#endregion
	}
}
