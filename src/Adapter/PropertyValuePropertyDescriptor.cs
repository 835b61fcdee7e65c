/*
 * Exposes one IPropertyValue to System.ComponentModel as a descriptor whose reads and writes go
 * straight to the item's Value. The constructor saves the starting value as the reset default. It
 * then picks an inner converter: the item's CustomTypeDescriptor converter if there is one,
 * otherwise a DefaultTypeConverter match for the value's runtime type, otherwise
 * TypeDescriptor.GetConverter. That converter is wrapped together with the context and the item.
 * The component arguments of the descriptor methods are ignored.
 */
using System;
using System.ComponentModel;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
	/// <summary>
	/// Property descriptor for IPropertyValue
	/// </summary>
	internal class PropertyValuePropertyDescriptor : PropertyDescriptor
	{
		TypeConverter converter;
		IPropertyValue propertyValue;
		object defaultValue;

		public PropertyValuePropertyDescriptor(IPropertyValue propertyValue, IPropertyConfiguratorContext configuratorContext)
			: base(propertyValue.Name, null)
		{
			this.propertyValue = propertyValue;
			// Only the value at construction time is kept, so ResetValue restores it even after
			// many later edits.
			this.defaultValue = propertyValue.Value;

			TypeConverter innerConverter = null;

			if (propertyValue.CustomTypeDescriptor == null)
			{
				// The lookup uses the runtime type of the current value, so the converter follows
				// what the item holds now, not a declared type.
				if (!DefaultTypeConverter.TryGetConverter(propertyValue.Value.GetType(), out innerConverter))
				{
					innerConverter = TypeDescriptor.GetConverter(propertyValue.Value);
				}
			}
			else
			{
				innerConverter = propertyValue.CustomTypeDescriptor.GetConverter();
			}
			// Every conversion for this descriptor goes through the wrapper, which also receives
			// the context and the item.
			this.converter = new TypeConverterWrapper(innerConverter, configuratorContext, propertyValue);
		}

		#region PropertyDescriptor members

		/// <summary>
		/// Reports the runtime type of the wrapped item, because the component passed to the other
		/// methods is never used.
		/// </summary>
		public override Type ComponentType
		{
			get
            {
				return propertyValue.GetType();
			}
		}

		public override bool IsReadOnly
		{
			get
            {
				return propertyValue.ReadOnly;
			}
		}

		public override Type PropertyType
		{
			get
            {
				return propertyValue.Value.GetType();
			}
		}

		/// <summary>
		/// Reset is offered only when the captured starting value was not null.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return this.defaultValue != null;
		}

		public override object GetValue(object component)
		{
			return this.propertyValue.Value;
		}

		public override void ResetValue(object component)
		{
			this.SetValue(component, this.defaultValue);
		}

		public override void SetValue(object component, object value)
		{
            this.propertyValue.Value = value;
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override TypeConverter Converter
		{
			get
            {
                return this.converter;
			}
		}

		/// <summary>
		/// The base constructor receives the item's name, but this override always returns "Value",
		/// so every descriptor of this class has the same Name.
		/// </summary>
		public override string Name
		{
			get
            {
				return "Value";
			}
		}

        public override bool IsBrowsable
        {
            get
            {
                return this.propertyValue.Visible;
            }
        }
		#endregion

        public IPropertyValue PropertyValue
        {
            get { return propertyValue; }
        }
    }
}
