/*
 * Static helpers that turn a property value into its display string and prepare typed numbers for
 * parsing. FormatValueToString uses the first usable source among a value filter, a format
 * provider with its format, a bare format string, a type converter and plain culture formatting.
 * CheckHexFormat finds a hex prefix and EnsureHexFormat strips that many leading characters.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using System.ComponentModel;
    using System.Globalization;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

    internal class FormatHelper
    {
        /// <summary>
        /// Composite format template: formatting it with "N2" yields "{0:N2}", because the doubled
        /// braces become literal braces.
        /// </summary>
        public const string FormatString = "{{0:{0}}}";

        public static string FormatValueToString(object value, CultureInfo culture, DisplayValueFormatter formatter, TypeConverter converter)
        {
            string displayVal = string.Empty;

            if (formatter == null)
            {
                if (converter == null)
                {
                    displayVal = string.Format(culture, "{0}", value);
                }
                else
                {
                    // The result is null when the converter returns something other than a string.
                    displayVal = converter.ConvertTo(null, culture, value, typeof(string)) as string;
                }
            }
            else
            {
                // A filter that accepts the value wins over every format setting, and its result
                // is returned as is.
                if (formatter.PropertyValueFilter != null)
                {
                    IPropertyValueFilter filter = formatter.PropertyValueFilter;
                    if (filter.CanFilter(value))
                    {
                        return filter.Filter(value);
                    }
                }

                // With a provider, Format is used as a full composite format string such as
                // "{0:X4}", and culture is not used.
                if (formatter.FormatProvider != null)
                {
                    displayVal = string.Format(formatter.FormatProvider, formatter.Format, value);
                }
                else if (formatter.Format != null)
                {
                    // Example: Format "X4" becomes "{0:X4}", so the integer 255 is shown as
                    // "00FF".
                    var format = string.Format(culture, FormatString, formatter.Format);
                    displayVal = string.Format(culture, format, value);
                }
                else
                {
                    displayVal = string.Format(culture, "{0}", value);
                }
            }

            return displayVal;
        }

        /// <summary>
        /// Removes the whitespaces.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns>System.String.</returns>
        public static string RemoveWhitespaces(string val)
        {
            return val.Replace(" ", string.Empty);
        }

        /// <summary>
        /// Checks the hexadecimal prefix.
        /// </summary>
        /// <param name="hexVal">The hexadecimal val.</param>
        /// <param name="culture">The culture used for comparing the prefix.</param>
        /// <returns>HexPrefix.</returns>
        public static HexPrefix CheckHexFormat(string hexVal, CultureInfo culture)
        {
            HexPrefix hexPrefix = HexPrefix.None;

            // Leading whitespace is ignored and the match is case-insensitive, so " 0X1f" gives
            // LeadingZero and "x1f" gives LeadingX.
            if (hexVal.Trim().StartsWith("0x", true, culture))
            {
                hexPrefix = HexPrefix.LeadingZero;
            }
            else if (hexVal.Trim().StartsWith("x", true, culture))
            {
                hexPrefix = HexPrefix.LeadingX;
            }

            return hexPrefix;
        }

        /// <summary>
        /// Ensures the hexadecimal format.
        /// </summary>
        /// <param name="hexVal">The hexadecimal value.</param>
        /// <param name="hexPrefix">The hexadecimal prefix.</param>
        /// <returns>System.String.</returns>
        public static string EnsureHexFormat(string hexVal, HexPrefix hexPrefix)
        {
            int pos = 0;
            if (hexPrefix == HexPrefix.LeadingX)
            {
                pos = 1;
            }
            else if (hexPrefix == HexPrefix.LeadingZero)
            {
                pos = 2;
            }

            // Example: "0x1F" with LeadingZero becomes "1F", "x1F" with LeadingX becomes "1F", and
            // None returns the string unchanged.
            return hexVal.Remove(0, pos);
        }
    }
}
