using System.ComponentModel;
using System.Diagnostics;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
	/// <summary>
	/// Internal helper class to support inheritance.
	/// </summary>
	internal class PropertyNodeDescriptorCollection
	{
		/// <summary>
		/// Returns a collection of dynamic property descriptors.
		/// </summary>
		/// <param name="node">Containing a list of IPropertyItem's.</param>
		/// <param name="configuratorContext">The context of the configuration.</param>
		/// <returns>Returns a property descriptors.</returns>
		internal static PropertyDescriptorCollection GetProperties(PropertyNode node, IPropertyConfiguratorContext configuratorContext)
		{
			return RecursiveGetProperties(node, configuratorContext, null);
		}

		private static PropertyDescriptorCollection RecursiveGetProperties(PropertyNode node
			, IPropertyConfiguratorContext configuratorContext
			, PropertyDescriptorCollection pdc)
		{
			if (pdc == null)
			{
				// A single collection is created once and passed down so every level adds to it.
				pdc = new PropertyDescriptorCollection(null);
			}

			foreach (IPropertyItem item in node.PropertyItems)
			{
				// Recursion depth equals node nesting depth; a node reachable from itself would
				// recurse endlessly.
				if (item is PropertyNode)
				{
					pdc = RecursiveGetProperties((PropertyNode)item, configuratorContext, pdc);
				}
				else
				{
					IPropertyValue propertyValue = item as IPropertyValue;

					if (propertyValue != null)
					{
						pdc.Add(new PropertyValuePropertyDescriptor(propertyValue, configuratorContext));
					}
					else
					{
						// Other item types are skipped in release builds and only asserted in
						// debug.
						Debug.Fail("A PropertyNode contains a PropertyItem, which is not IPropertyNode or IPropertyValue.");
					}
				}
			}

			return pdc;
		}
	}
}
