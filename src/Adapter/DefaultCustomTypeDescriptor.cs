using System;
using System.ComponentModel;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
	/// <summary>
	/// The DefaultCustomTypeDescriptor class provides a default 
	/// implementation of the ICustomTypeDescriptor interface.
	/// </summary>
	/// <remarks>
	/// Inheriting from the DefaultCustomTypeDescriptor class 
	/// is the easiest way to implement the ICustomTypeDescriptor 
	/// interface. You may inherit from this class and override 
	/// only the members for which you want to supply a custom 
	/// implementation.
	/// </remarks>
	public class DefaultCustomTypeDescriptor : CustomTypeDescriptor
	{
		/// <summary>
		/// May be null; GetConverter then returns null and callers must handle that.
		/// </summary>
		private TypeConverter converter;

		/// <summary>
		/// Constructs a new instance of a custom type descriptor.
		/// </summary>
		/// <param name="converter">Type converter used to convert 
		/// the object's value and display string.</param>
		public DefaultCustomTypeDescriptor(TypeConverter converter)
		{
			this.converter = converter;
		}

		/// <summary>
		/// Returns a type converter for this instance of a component.
		/// </summary>
		/// <returns>A TypeConverter that is the converter for this object, 
		/// or a null reference (Nothing in Visual Basic) if there is no converter 
		/// for this object.</returns>
		public override TypeConverter GetConverter()
		{
			// Returns the converter given at construction, ignoring whatever the base descriptor
			// would supply.
			return this.converter;
		}
	}
}
