// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Checks the values set into a row. <see cref="PropertyValue.SetValue"/> calls
    /// <c>Check(value, false)</c> and refuses the value when it returns false.
    /// </summary>
    public abstract class PropertyValidatorBase
    {
        private readonly PropertyEnumerator enumerator;

        protected PropertyValidatorBase(PropertyEnumerator propEnum)
        {
            enumerator = propEnum == null ? null : (PropertyEnumerator)propEnum.Clone();
        }

        /// <summary>The row this validator belongs to.</summary>
        protected PropertyEnumerator Enumerator
        {
            get { return enumerator; }
        }

        /// <summary>
        /// Returns false to refuse the value. With <paramref name="modify"/> true the validator may
        /// put a corrected value into the row.
        /// </summary>
        public abstract bool Check(object value, bool modify);
    }

    /// <summary>Accepts values between a minimum and a maximum, both included.</summary>
    public class PropertyValidatorMinMax<T> : PropertyValidatorBase
        where T : IComparable<T>
    {
        private readonly T min;
        private readonly T max;

        public PropertyValidatorMinMax(PropertyEnumerator propEnum, T min, T max)
            : base(propEnum)
        {
            this.min = min;
            this.max = max;
        }

        internal T Min
        {
            get { return min; }
        }

        internal T Max
        {
            get { return max; }
        }

        /// <summary>
        /// Refuses a value outside [min, max] or one that cannot be turned into T. With
        /// <paramref name="modify"/> an out-of-range value is clamped and set into the row, but the
        /// check still reports false.
        /// </summary>
        public override bool Check(object value, bool modify)
        {
            T typed;
            if (!TryGetTyped(value, out typed))
            {
                return false;
            }

            T corrected;
            if (typed.CompareTo(min) < 0)
            {
                corrected = min;
            }
            else if (typed.CompareTo(max) > 0)
            {
                corrected = max;
            }
            else
            {
                return true;
            }

            if (modify && Enumerator != null && Enumerator.Property != null)
            {
                Enumerator.Property.Value.SetValue(corrected);
            }
            return false;
        }

        private bool TryGetTyped(object value, out T typed)
        {
            typed = default(T);
            if (value is T)
            {
                typed = (T)value;
                return true;
            }
            if (value == null)
            {
                return false;
            }

            CultureInfo culture = CultureInfo.CurrentCulture;
            if (Enumerator != null && Enumerator.Property != null)
            {
                culture = Enumerator.Property.Value.CultureInfo;
            }

            try
            {
                string text = value as string;
                if (text != null)
                {
                    typed = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, culture, text);
                }
                else
                {
                    typed = (T)Convert.ChangeType(value, typeof(T), culture);
                }
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException
                || ex is OverflowException || ex is NotSupportedException || ex is ArgumentException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Lists the strings a row shows for its possible values (and that can be chosen in its list).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertyValueDisplayedAsAttribute : Attribute
    {
        private readonly string[] displayedValues;

        public PropertyValueDisplayedAsAttribute(string[] displayedValues)
        {
            this.displayedValues = displayedValues ?? new string[0];
        }

        internal IList<string> DisplayedValues
        {
            get { return displayedValues; }
        }
    }

    /// <summary>
    /// The type descriptor context handed to a row's TypeConverter: the row's member descriptor and
    /// the object that holds the member.
    /// </summary>
    public class PropertyTypeDescriptorContext : ITypeDescriptorContext
    {
        private readonly PropertyDescriptor propertyDescriptor;
        private readonly object instance;
        private readonly PropertyGrid grid;

        internal PropertyTypeDescriptorContext(PropertyDescriptor propertyDescriptor, object instance,
            PropertyEnumerator propEnum, PropertyGrid grid)
        {
            this.propertyDescriptor = propertyDescriptor;
            this.instance = instance;
            this.grid = grid;
            PropertyEnum = propEnum;
        }

        public IContainer Container
        {
            get { return grid == null ? null : grid.Container; }
        }

        public object Instance
        {
            get { return instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return propertyDescriptor; }
        }

        internal PropertyEnumerator PropertyEnum { get; private set; }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITypeDescriptorContext))
            {
                return this;
            }
            return grid != null && grid.Site != null ? grid.Site.GetService(serviceType) : null;
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public void OnComponentChanged()
        {
        }
    }
}
