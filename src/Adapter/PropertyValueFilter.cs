/*
 * Pairs one fixed string with one fixed object so a property value can be shown as text and read
 * back. Both Filter overloads ignore their argument and return the stored counterpart, so
 * CanFilter is what picks the matching pair.
 */
using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// 1:1 mapping of a string value to an object value ...
    /// </summary>
    public class PropertyValueFilter : IPropertyValueFilter
    {
        private string strVal;
        private object value;

        public PropertyValueFilter(string stringValue, object value)
        {
            this.strVal = stringValue;
            this.value = value;
        }

        public string Filter(object value)
        { 
            return strVal; 
        }

        public object Filter(string stringValue)
        { 
            return value; 
        }

        public bool CanFilter(string stringValue)
        { 
            // Ordinal, case-sensitive match; two nulls count as equal.
            return string.Equals(stringValue, strVal);
        }

        public bool CanFilter(object value)
        {
            return this.value.Equals(value);
        }
    }
}
