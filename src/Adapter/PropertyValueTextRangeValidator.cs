using System;
using VisualHint.SmartPropertyGrid;
using System.Diagnostics.CodeAnalysis;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Represents a IPropertyValueRange testing a string for the length between the
    /// given range .
    /// </summary>
    internal class PropertyValueTextRangeValidator : PropertyValueRangeValidator
    {
        /// <summary>
        /// Initializes a new instance of the PropertyValueTextRangeValidator class.
        /// </summary>
        /// <param name="propEnum">Enumerator to the property grid.</param>
        /// <param name="range">PropertyValueRange object.</param>
        public PropertyValueTextRangeValidator(PropertyEnumerator propEnum, IPropertyValueRange range)
            : base(propEnum, range)
        {
        }


        /// <summary>
        /// Checks whether the string value is between the specified limits.
        /// </summary>
        /// <param name="value">String value which should be verified.</param>
        /// <param name="modify"> false: don't modify (autocorrect) the string length. true: modify</param>
        /// <returns>True: Check succeeded, else false</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Convert.ChangeType(System.Object,System.Type,System.IFormatProvider)")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Convert.ChangeType(System.Object,System.Type,System.IFormatProvider)")]
        public override bool Check(object value, bool modify)
        {
            // A value that is not a string becomes null, and text.Length then throws.
            string text = value as string;
            // The length is converted to the type of Range.Max so that Range.Check compares like
            // types; for example, with a double Max a length of 5 becomes 5.0.
            object newLength = System.Convert.ChangeType(text.Length, Range.Max.GetType(), base.Enumerator.Property.Value.CultureInfo);
            int result = Range.Check(newLength);
            // Only 0 from Range.Check counts as within range; the modify argument is ignored, so
            // the text is never shortened.
            return (result == 0);
        }

    }
}
