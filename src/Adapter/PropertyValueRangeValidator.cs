/*
 * Connects an IPropertyValueRange to the property grid's validation. The base validator checks the
 * value as given and, when modify is set, replaces a value below or above the range with Min or
 * Max. The grouped variant first converts the value to the range's type with the property's own
 * type converter and culture. It only reports whether the value fits and never changes the
 * property.
 */
using System;
using System.ComponentModel;
namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Validates a value against an IPropertyValueRange. Range.Check returning 0 accepts the value;
    /// -1 and 1 both reject it, and with modify the property is set to the limit it passed.
    /// </summary>
    class PropertyValueRangeValidator : VisualHint.SmartPropertyGrid.PropertyValidatorBase
    {
        private IPropertyValueRange range;

        public PropertyValueRangeValidator(VisualHint.SmartPropertyGrid.PropertyEnumerator propEnum, IPropertyValueRange range)
            : base(propEnum)
        {
            this.range = range;
        }

        public override bool Check(object value, bool modify)
        {
            bool bCheck = true;
            // Any result other than -1 or 1 counts as accepted. For example, 12 against a range of
            // 0 to 10 gives 1: it is rejected and, with modify set, the property becomes 10.
            int checkResult = range.Check(value);
            if (checkResult == -1)
            {
                if (modify)
                {
                    Enumerator.Property.Value.SetValue(range.Min);
                }
                bCheck = false;
            }
            else if (checkResult == 1)
            {
                if (modify)
                {
                    Enumerator.Property.Value.SetValue(range.Max);
                }
                bCheck = false;
            }
            return bCheck;
        }
        protected IPropertyValueRange Range
        {
            get { return range; }
        }
    }

    class PropertyValueGroupedRangeValidator : PropertyValueRangeValidator
    {
        #region constructors

        public PropertyValueGroupedRangeValidator(VisualHint.SmartPropertyGrid.PropertyEnumerator propEnum, IPropertyValueRange range)
            : base(propEnum, range)
        {
        }

        #endregion

        #region helper methods

        public override bool Check(object value, bool modify)
        {
            VisualHint.SmartPropertyGrid.Property prop = Enumerator.Property;
            Type valueType = value.GetType();
            object valueCandidate = value;

            // The type of Max stands for the range's type. Text such as "640" for an int range is
            // converted first, and a failed conversion rejects the value instead of throwing.
            if (valueType != Range.Max.GetType())
            {
                try
                {
                    valueCandidate = prop.Value.TypeConverter.ConvertFrom(
                        prop.Value.GetTypeDescriptorContext(Enumerator),
                        prop.Value.CultureInfo, value);
                }
                catch
                {
                    return false;
                }

            }

            // Only an exact 0 accepts the value. The property is left unchanged even when modify
            // is set.
            return (Range.Check(valueCandidate) == 0);
        }

        #endregion
    }
}
