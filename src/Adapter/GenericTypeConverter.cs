namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Converter, which is used to convert a given type into an other type and vice versa.
    /// </summary>
    /// <typeparam name="T">generic type for the converter, needs to implement the interface <see cref="IComparable{T}" />
    /// and <see cref="IEquatable{T}" />.</typeparam>
    public class GenericTypeConverter<T> : TypeConverter
        where T : IComparable<T>, IEquatable<T>
    {
        /// <summary>
        /// Unused by the shown code; it lists the first three parameters of the TryParse overload
        /// looked up in the constructor.
        /// </summary>
        private static readonly Type[] parameterTypes = new[] { typeof(string), typeof(NumberStyles), typeof(IFormatProvider) };

        private NumberStyles styles;
        private bool removeWhiteSpace;
        private bool hexFormat;
        private MethodInfo parseMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericTypeConverter{T}"/> class.
        /// </summary>
        public GenericTypeConverter()
            : this(NumberStyles.None, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericTypeConverter{T}"/> class.
        /// </summary>
        /// <param name="styles"><see cref="NumberStyles" />, which can be used for parsing/formatting values.</param>
        public GenericTypeConverter(NumberStyles styles)
            : this(styles, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericTypeConverter{T}"/> class.
        /// </summary>
        /// <param name="styles"><see cref="NumberStyles" />, which can be used for parsing/formatting values.</param>
        /// <param name="removeWhiteSpaces">If set to <c>true</c> all whitespaces will be removed.</param>
        public GenericTypeConverter(NumberStyles styles, bool removeWhiteSpaces)
        {
            // The by-ref type of T matches the out parameter of
            // TryParse(string, NumberStyles, IFormatProvider, out T).
            // Stays null when T has no such public static TryParse overload; ConvertFrom then
            // returns null for every input.
            parseMethod = typeof(T).GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null, CallingConventions.Standard, 
                new[] { typeof(string), typeof(NumberStyles), typeof(IFormatProvider), typeof(T).MakeByRefType() }, null);

            // The hex specifier flag is taken out of the stored styles and kept as a separate
            // switch, so prefixed hex text is turned into decimal before TryParse sees it.
            if ((styles & NumberStyles.AllowHexSpecifier) != 0)
            {
                this.hexFormat = true;
                // Subtraction clears just this one flag because the branch is only entered when
                // the flag is set. Example: HexNumber minus AllowHexSpecifier leaves
                // AllowLeadingWhite and AllowTrailingWhite.
                this.styles = (NumberStyles)(styles - NumberStyles.AllowHexSpecifier);    //does not work with long.TryParse because has the hexFormat flag
            }
            else
            {
                this.styles = styles;
            }

            this.removeWhiteSpace = removeWhiteSpaces;
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type 
        /// of this converter.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
        /// <returns>
        /// <c>true</c> if type can be converted, otherwise <c>false</c>.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are accepted here, because ConvertFrom reads the value with "as
            // string".
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert from.</param>
        /// <returns>
        /// <c>true</c> if the type can be converted, otherwise <c>false</c>.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The culture to use as the current culture.</param>
        /// <param name="value">The object to convert.</param>
        /// <returns>
        /// An <see cref="Object" /> that represents the converted value.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Without a TryParse overload for T there is nothing to parse with, so null is
            // returned.
            if (this.parseMethod == null)
            {
                return null;
            }

            // Any non-string value becomes null here, and RemoveWhitespaces or CheckHexFormat
            // would then throw on it.
            string val = value as string;
            // Only the space character is removed, so "1 000" becomes "1000"; tabs and other
            // whitespace stay.
            if (removeWhiteSpace)
            {
                val = FormatHelper.RemoveWhitespaces(val);
            }

            // Hex is only recognised with a prefix; "FF" without "0x" or "x" goes straight to
            // TryParse with the reduced styles.
            if (hexFormat)
            {
                HexPrefix hexPrefix = FormatHelper.CheckHexFormat(val, culture);
                if (hexPrefix != HexPrefix.None)
                {
                    val = FormatHelper.EnsureHexFormat(val, hexPrefix);

                    // Example: "0x1F" loses its prefix, parses to 31 and becomes "31" for
                    // TryParse. long.Parse throws on bad hex digits or values above the long range
                    // instead of returning null.
                    val = long.Parse(val, NumberStyles.HexNumber, culture).ToString(culture);
                }
            }

            // Slot 3 is the out argument; Invoke writes the parsed T back into this array.
            object[] parameters = new object[4];
            parameters[0] = val;
            parameters[1] = this.styles;
            parameters[2] = culture;

            object convertedValue = null;
            bool isParseSucceeded = (bool)this.parseMethod.Invoke(null, BindingFlags.InvokeMethod, null, parameters, culture);
            if (isParseSucceeded)
            {
                // Only read after a successful parse; on failure the result stays null rather than
                // the default of T.
                convertedValue = (T)parameters[3];
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="Object" /> to convert.</param>
        /// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to.</param>
        /// <returns>
        /// An <see cref="Object" /> that represents the converted value.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Formats with the given culture and no format string; a null value gives an empty
                // string.
                return string.Format(culture, "{0}", value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns whether the given value object is valid for this type and for the specified context.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <param name="value">The <see cref="Object" /> to test for validity.</param>
        /// <returns>
        /// <c>true</c> if the specified value is valid for this object, otherwise <c>false</c>.
        /// </returns>
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            // Without a context there is no property descriptor to reach a range, so the base
            // check is used.
            if (context != null)
            {
                // The cast throws if value is not a T. A range result of zero means valid.
                return CheckIsValid(context, (T)value) == 0;
            }

            return base.IsValid(context, value);
        }

        /// <summary>
        /// Any missing link in the descriptor, property value or range chain counts as valid
        /// (zero).
        /// </summary>
        private static int CheckIsValid(ITypeDescriptorContext context, T value)
        {
            PropertyValuePropertyDescriptor propDesc = context.PropertyDescriptor as PropertyValuePropertyDescriptor;
            if (propDesc != null)
            {
                var property = propDesc.PropertyValue;
                if (property != null)
                {
                    var range = property.Range;
                    if (range != null)
                    {
                        return range.Check(value);
                    }
                }
            }

           return 0;
        }
    }
}
