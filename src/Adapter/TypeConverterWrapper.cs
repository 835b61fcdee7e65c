using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
using System.Windows.Forms;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// The type converter wrapper class provides some
    /// format enhancement functionality for the type converter
    /// from the IPropertyItem class.
    /// For example formatting depending on the LineType of a Property.
    /// </summary>
    internal class TypeConverterWrapper : TypeConverter
    {
        // The member of type TypeConverter
        private TypeConverter converter;
        // The member of type IPropertyItem
        private IPropertyItem propertyItem;
        // The member of type IPropertyConfiguratorContext
        private IPropertyConfiguratorContext configuratorContext;


        /// <summary>
        /// Constructor of class TypeConverterWrapper
        /// </summary>
        /// <param name="converter">
        /// The converter member of the string will be assigned
        /// </param>
        /// <param name="configuratorContext">
        /// The configuratorContext member of the string will be assigned
        /// </param>
        /// <param name="propertyItem">
        /// The propertyItem member of the string will be assigned
        /// </param>
        public TypeConverterWrapper(TypeConverter converter, 
                                    IPropertyConfiguratorContext configuratorContext,
                                    IPropertyItem propertyItem)
        {
            this.converter = converter;
            this.propertyItem = propertyItem;
            this.configuratorContext = configuratorContext;
        }

        /// <summary>
        /// Capability queries are delegated unchanged; only ConvertFrom and ConvertTo add
        /// filtering, formatting and message reporting.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return this.converter.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return this.converter.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Override of the ConvertFrom() method from the TypeConverter class.
        /// The method uses internally the ConvertFrom() method of its member
        /// TypeConverter.
        /// 
        /// It handles the conversion of the value which should be formatted 
        /// according to the rules stored in the propertyItems LineType variable.
        /// </summary>
        /// <param name="context">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <param name="culture">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <param name="value">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <returns>
        /// That is an object.
        /// </returns>
        /// <exception cref="System.FormatException">
        /// The exception is thrown if the value is not valid for the datatype
        /// and the converter is not able to convert the value.
        /// </exception>
        /// <exception cref="System.NotSupportedException">
        /// The exception is thrown if conversion is not supported by the 
        /// converter.
        /// </exception>
        public override object ConvertFrom(ITypeDescriptorContext context, 
                                            CultureInfo culture,
                                            object value)
        {
            // A filter that accepts the text short-circuits the whole conversion, so its result is
            // returned unchecked and no null test or message applies to it.
            try
            {
                // Look up for a associated PropertyValueFilter and if available and "capable" of
                // filtering the incoming value string, uses it to filter the string value and returns it. Otherwise
                // the original value.
                DisplayValueFormatter format = this.propertyItem.DisplayValueFormat;
                if ((null != format) && (null != format.PropertyValueFilter))
                {
                    IPropertyValueFilter filter = format.PropertyValueFilter;
                    // A non-string value becomes null here, and the filter's CanFilter decides
                    // whether null text is accepted.
                    string textValue = value as string;
                    if(filter.CanFilter(textValue))
                        return filter.Filter(textValue);
                }
                // here the re-conversion W-E is performed
                object returnValue = this.converter.ConvertFrom(context,
                                                                culture,
                                                                value);
                // Converters that signal failure by returning null instead of throwing are turned
                // into a FormatException, so both failure styles reach the same handler below.
                if (returnValue == null)
                {
                    // This exception will be catched within the catch block
                    throw new FormatException(string.Format("{0} is not a valid {1}; Property: {2}", value,
                        this.propertyItem.Value?.GetType().Name,
                        this.propertyItem.Name));
                }
                return returnValue;
            }
            // If the value is not valid, a message will be submitted to the 
            // messageWrapper and the exception will be rethrown and catched 
            // further up.
            catch (FormatException)
            {
                // The expected type name comes from the current value; a property whose Value is
                // null reports no type name.
                String valueType = this.propertyItem.Value?.GetType().Name;
                this.configuratorContext.MessageWrapper.Submit(
                    new InvalidParameterType(this.propertyItem.DisplayName,
                                             value,
                                             valueType));
                // The message is submitted before rethrowing, so the caller still sees the
                // original exception and the user sees a typed error entry; removing the rethrow
                // would let the grid accept the unconverted input.
                throw;
            }
            // If the conversion fails due to an unsupported casting from the 
            // TypeConverter, a message will be submitted to the messageWrapper
            // and the exception will be rethrown and catched further up.
            catch (NotSupportedException)
            {
                // Unsupported conversions are reported with the same message type as invalid
                // formats, so the user cannot tell the two cases apart from the message alone.
                String valueType = this.propertyItem.Value?.GetType().Name;
                this.configuratorContext.MessageWrapper.Submit(
                    new InvalidParameterType(this.propertyItem.DisplayName,
                                             value,
                                             valueType));
                throw;
            }
        }

        /// <summary>
        /// Overrride of the ConvertTo() method from the TypeConverter class.
        /// The method uses internally the ConvertTo() method of its member
        /// TypeConverter.
        /// 
        /// The method handles the conversion of the passed value according to
        /// the rules of the value's LineType.
        /// </summary>
        /// <param name="context">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <param name="culture">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <param name="value">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <param name="destinationType">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <returns>
        /// That is an object.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context,
                                            CultureInfo culture,
                                            object value,
                                            Type destinationType)
        {
            object returnValue;
            // Only conversions to string go through the display formatter; every other destination
            // type is passed straight to the wrapped converter.
            if (destinationType == typeof(System.String))
            {
                try
                {
                    // A formatted string will be returned.
                    returnValue = FormatHelper.FormatValueToString(value,
                                                    culture,
                                                    this.propertyItem.DisplayValueFormat,
                                                    this.converter);                                                                      
                }
                // If the conversion fails due to an invalid value, a message 
                // will be submitted to the messageWrapper and the default
                // format information will be set to the propertyItem and 
                // the value will be converted with the member TypeConverter.
                catch (FormatException)
                {
                    String valueType = this.propertyItem.Value?.GetType().Name;
                    this.configuratorContext.MessageWrapper.Submit(
                        new InvalidParameterType(this.propertyItem.DisplayName,
                                                 value,
                                                 valueType));
                    // Clearing the format and provider stays in effect after this call, so every
                    // later display of this property uses the plain converter output and does not
                    // hit the same FormatException again.
                    this.propertyItem.DisplayValueFormat.Format = null;
                    this.propertyItem.DisplayValueFormat.FormatProvider = null;
                    // The fallback converts the value passed in with the plain converter.
                    returnValue = this.converter.ConvertTo(context,
                                                            culture,
                                                            value,
                                                            destinationType);
                }
                // If the conversion fails due to an unsupported casting from the 
                // TypeConverter, a message will be submitted to the messageWrapper
                // and the value will be converted with the member TypeConverter.
                catch (NotSupportedException)
                {
                    String valueType = this.propertyItem.Value?.GetType().Name;
                    this.configuratorContext.MessageWrapper.Submit(
                        new InvalidParameterType(this.propertyItem.DisplayName,
                                                 value,
                                                 valueType));
                    // Here the format is left in place, so the same value can raise this error
                    // again on the next repaint.
                    returnValue = this.converter.ConvertTo(context,
                                                            culture,
                                                            value,
                                                            destinationType);
                }
            }
            else
            {
                returnValue = this.converter.ConvertTo(context,
                                                        culture,
                                                        value,
                                                        destinationType);
            }
            return returnValue;
        }

        /// <summary>
        /// Override of the IsValid() method from the TypeConverter class.
        /// The method uses internally the IsValid() method of its member
        /// TypeConverter.
        /// </summary>
        /// <param name="context">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <param name="value">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <returns>
        /// That is a boolean.
        /// </returns>
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            return this.converter.IsValid(context, value);
        }

        /// <summary>
        /// Override of the GetStandardValues() method from the TypeConverter 
        /// class.
        /// The method uses internally the GetStandardValues() method of its 
        /// member TypeConverter.
        /// </summary>
        /// <param name="context">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <returns>
        /// That is a
        /// TypeConverter.StandardValuesCollection.
        /// </returns>
        public override TypeConverter.StandardValuesCollection 
                            GetStandardValues(ITypeDescriptorContext context)
        {
            return this.converter.GetStandardValues(context);
        }

        /// <summary>
        /// Override of the GetStandardValuesSupported() method from the 
        /// TypeConverter class.
        /// The method uses internally the GetStandardValuesSupported() method
        /// of its member TypeConverter.
        /// </summary>
        /// <param name="context">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <returns>
        /// That is a boolean.
        /// </returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return this.converter.GetStandardValuesSupported(context);
        }

        /// <summary>
        /// Override of the GetStandardValuesExclusive() method from the 
        /// TypeConverter class.
        /// The method uses internally the GetStandardValuesExclusive() method
        /// of its member TypeConverter.
        /// </summary>
        /// <param name="context">
        /// This parameter will be passed to the member TypeConverter.
        /// </param>
        /// <returns>
        /// That is a boolean.
        /// </returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return this.converter.GetStandardValuesExclusive(context);
        }
    }

}
