// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// A value of a row. It is either bound to a member of a container object (reached through
    /// <c>TypeDescriptor.GetProperties(container)[member]</c>), or managed (stored by the grid
    /// itself), or empty (category and hyperlink rows). Values are read and written through the
    /// member's PropertyDescriptor and turned into text by its TypeConverter in
    /// <see cref="CultureInfo"/>.
    /// <para>
    /// A managed row with a <see cref="GroupedValueSeparator"/> and children (and without
    /// <see cref="NoLinkWithChildren"/>) is a linked group: its value is its children's texts joined
    /// by the separator, and a text set into it is split back into the children.
    /// </para>
    /// <para>
    /// With a <see cref="PropertyValueDisplayedAsAttribute"/> whose strings match the converter's
    /// standard values one to one, the strings are shown for those values and a string set into
    /// the value selects the standard value at the same position; otherwise the displayed strings
    /// are the value texts themselves.
    /// </para>
    /// </summary>
    public class PropertyValue
    {
        private readonly Property owner;
        private readonly object component;
        private readonly PropertyDescriptor descriptor;
        private string[] displayedValues;
        private CultureInfo cultureInfo = CultureInfo.CurrentCulture;
        private bool? readOnly;
        private Font font;
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Empty;
        private Size imageSize;
        private char groupedValueSeparator;

        /// <summary>An empty value (category and hyperlink rows).</summary>
        internal PropertyValue(Property owner)
        {
            this.owner = owner;
            ImageIndex = -1;
            EditboxLeftMargin = -1;
        }

        /// <summary>A value bound to a member of a container.</summary>
        internal PropertyValue(Property owner, object key, object container, string memberName, Attribute[] attributes)
            : this(owner)
        {
            Key = key;
            component = container;
            descriptor = FindDescriptor(container, memberName);
            TakeAttributes(attributes);
        }

        /// <summary>A value stored by the grid.</summary>
        internal PropertyValue(Property owner, Type valueType, object defaultValue, Attribute[] attributes)
            : this(owner)
        {
            component = this;
            descriptor = new ManagedPropertyDescriptor(owner.Name, valueType ?? typeof(object), defaultValue, attributes);
            TakeAttributes(attributes);
        }

        public CultureInfo CultureInfo
        {
            get { return cultureInfo; }
            set { cultureInfo = value ?? CultureInfo.CurrentCulture; }
        }

        /// <summary>Checks the values set by <see cref="SetValue"/>; null accepts everything.</summary>
        public PropertyValidatorBase Validator { get; set; }

        /// <summary>Whether the value may be edited in the grid (it can still be set from code).</summary>
        public bool ReadOnly
        {
            get { return readOnly ?? (descriptor != null && descriptor.IsReadOnly); }
            set
            {
                readOnly = value;
                Grid.OnRowReadOnlyChanged(owner);
            }
        }

        /// <summary>The value before the last accepted <see cref="SetValue"/>.</summary>
        public object PreviousValue { get; set; }

        public TypeConverter TypeConverter
        {
            get { return descriptor != null ? descriptor.Converter : TypeDescriptor.GetConverter(typeof(string)); }
        }

        /// <summary>Several selected objects with different values; the grid holds one object per row.</summary>
        public bool HasMultipleValues
        {
            get { return false; }
        }

        /// <summary>True keeps a row with children independent of them (no linked group).</summary>
        public bool NoLinkWithChildren { get; set; }

        /// <summary>The separator of a linked group's text; '\0' for none.</summary>
        public char GroupedValueSeparator
        {
            get { return groupedValueSeparator; }
            set
            {
                groupedValueSeparator = value;
                Grid.OnRowAppearanceChanged(owner);
            }
        }

        /// <summary>The value font; the grid's font when none is set.</summary>
        public Font Font
        {
            get { return font ?? Grid.Font; }
            set
            {
                font = value;
                Grid.OnRowAppearanceChanged(owner);
            }
        }

        public Color BackColor
        {
            get { return backColor.IsEmpty ? Grid.GridBackColor : backColor; }
            set
            {
                backColor = value;
                Grid.OnRowAppearanceChanged(owner);
            }
        }

        public Color ForeColor
        {
            get { return foreColor.IsEmpty ? Grid.GridForeColor : foreColor; }
            set
            {
                foreColor = value;
                Grid.OnRowAppearanceChanged(owner);
            }
        }

        public ImageList ImageList { get; set; }

        /// <summary>Index of the image drawn before the text; -1 for none.</summary>
        public int ImageIndex { get; set; }

        /// <summary>The size images are drawn at; the ImageList's size when not set.</summary>
        public Size ImageSize
        {
            get
            {
                if (imageSize.IsEmpty && ImageList != null)
                {
                    return ImageList.ImageSize;
                }
                return imageSize;
            }
            set { imageSize = value; }
        }

        /// <summary>Left margin of the edit box in pixels; -1 means <see cref="PropertyGrid.GlobalTextMargin"/>.</summary>
        public int EditboxLeftMargin { get; internal set; }

        /// <summary>The text shown for the value (after displayed-as mapping and the look's formatting).</summary>
        public string DisplayString
        {
            get
            {
                string text;
                int index = IndexOfValueInStandardValues();
                text = index >= 0 ? displayedValues[index] : GetStringValue();
                PropertyLook look = Look;
                return look != null ? look.FormatDisplayString(this, text) : text;
            }
        }

        /// <summary>The key of an additional value; null for a row's main value.</summary>
        internal object Key { get; private set; }

        internal Property OwnerProperty
        {
            get { return owner; }
        }

        /// <summary>The look that applies to this value (the row's look applies to its main value).</summary>
        internal PropertyLook Look
        {
            get { return owner.Value == this ? owner.Look : null; }
        }

        /// <summary>False for the empty value of category and hyperlink rows.</summary>
        internal bool HasValue
        {
            get { return descriptor != null; }
        }

        internal Type ValueType
        {
            get
            {
                if (descriptor == null)
                {
                    return typeof(object);
                }
                try
                {
                    return descriptor.PropertyType;
                }
                catch (NullReferenceException)
                {
                    // Some descriptors take the type from the current value, which may be null.
                    return typeof(object);
                }
            }
        }

        internal bool IsLinkedGroup
        {
            get
            {
                return groupedValueSeparator != '\0' && !NoLinkWithChildren && owner.Value == this
                    && owner.Children.Count > 0;
            }
        }

        private PropertyGrid Grid
        {
            get { return owner.ParentGrid; }
        }

        public object GetValue()
        {
            if (IsLinkedGroup)
            {
                return ComposeGroupText();
            }
            return descriptor != null ? descriptor.GetValue(component) : null;
        }

        /// <summary>
        /// Converts (a string through the TypeConverter), checks with the Validator and stores the
        /// value. Returns false, leaving the value unchanged, when the conversion fails or the
        /// validator refuses. On success the old value becomes <see cref="PreviousValue"/>.
        /// </summary>
        public bool SetValue(object value)
        {
            object converted;
            if (descriptor == null || !TryPrepare(value, out converted))
            {
                return false;
            }
            Apply(converted);
            return true;
        }

        /// <summary>The value as text, through the TypeConverter in <see cref="CultureInfo"/>.</summary>
        public string GetStringValue()
        {
            object value = GetValue();
            if (value == null)
            {
                return string.Empty;
            }
            try
            {
                return TypeConverter.ConvertToString(GetTypeDescriptorContext(OwnEnumerator()), cultureInfo, value) ?? string.Empty;
            }
            catch (Exception)
            {
                // Converters report failures with many exception types (even plain Exception).
                return Convert.ToString(value, cultureInfo);
            }
        }

        /// <summary>The strings shown for the possible values (displayed-as strings or standard values).</summary>
        public string[] GetDisplayedValues()
        {
            if (displayedValues != null)
            {
                return (string[])displayedValues.Clone();
            }
            object[] standardValues = GetStandardValues();
            if (standardValues == null)
            {
                return new string[0];
            }
            PropertyTypeDescriptorContext context = GetTypeDescriptorContext(OwnEnumerator());
            return standardValues.Select(v => TypeConverter.ConvertToString(context, cultureInfo, v) ?? string.Empty).ToArray();
        }

        /// <summary>Replaces the displayed-as strings.</summary>
        public void ResetDisplayedValues(string[] values)
        {
            displayedValues = values == null ? null : (string[])values.Clone();
            Grid.OnRowAppearanceChanged(owner);
        }

        public PropertyTypeDescriptorContext GetTypeDescriptorContext(PropertyEnumerator propEnum)
        {
            return new PropertyTypeDescriptorContext(descriptor, component, propEnum, Grid);
        }

        /// <summary>The text part of the value rectangle (after the margin, the image and the look's decoration).</summary>
        public Rectangle GetStringValueRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            int x = valueRect.X + PropertyGrid.GlobalTextMargin;
            if (ImageList != null)
            {
                x += ImageSize.Width + PropertyGrid.GlobalTextMargin;
            }
            PropertyLook look = Look;
            if (look != null)
            {
                x += look.GetTextOffset(this, graphics, valueRect);
            }
            return new Rectangle(x, valueRect.Y, Math.Max(0, valueRect.Right - x), valueRect.Height);
        }

        /// <summary>Paints the value (or <paramref name="text"/> instead of its text) into the value rectangle.</summary>
        public void DrawValue(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string text)
        {
            PropertyLook look = Look ?? PropertyLook.Plain;
            look.DrawValue(this, graphics, valueRect, textColor, propEnum, text);
        }

        /// <summary>Turns <paramref name="value"/> into the member's type; false when it cannot.</summary>
        internal bool TryConvert(object value, out object converted)
        {
            converted = value;
            if (value == null)
            {
                return true;
            }

            Type type = ValueType;
            string text = value as string;
            if (text != null)
            {
                object standardValue;
                if (TryGetStandardValueOfDisplayed(text, out standardValue))
                {
                    converted = standardValue;
                    return true;
                }
                if (type == typeof(string) || type == typeof(object))
                {
                    return true;
                }
            }
            else if (type.IsInstanceOfType(value))
            {
                return true;
            }

            try
            {
                TypeConverter converter = TypeConverter;
                PropertyTypeDescriptorContext context = GetTypeDescriptorContext(OwnEnumerator());
                if (converter.CanConvertFrom(context, value.GetType()))
                {
                    converted = converter.ConvertFrom(context, cultureInfo, value);
                }
                else
                {
                    converted = Convert.ChangeType(value, type, cultureInfo);
                }
                return converted != null || !type.IsValueType;
            }
            catch (Exception)
            {
                // Converters report failures with many exception types (even plain Exception).
                return false;
            }
        }

        private bool TryPrepare(object value, out object converted)
        {
            if (!TryConvert(value, out converted))
            {
                return false;
            }
            if (Validator != null && !Validator.Check(converted, false))
            {
                return false;
            }
            if (IsLinkedGroup)
            {
                string[] parts = SplitGroupText(converted as string);
                if (parts == null)
                {
                    return false;
                }
                for (int i = 0; i < parts.Length; i++)
                {
                    object part;
                    if (!owner.Children[i].Value.TryPrepare(parts[i], out part))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Stores a value that <see cref="TryPrepare"/> accepted.</summary>
        private void Apply(object converted)
        {
            object oldValue = GetValue();
            if (IsLinkedGroup)
            {
                string[] parts = SplitGroupText((string)converted);
                for (int i = 0; i < parts.Length; i++)
                {
                    PropertyValue child = owner.Children[i].Value;
                    object part;
                    child.TryConvert(parts[i], out part);
                    child.Apply(part);
                }
            }
            descriptor.SetValue(component, converted);
            PreviousValue = oldValue;
            Grid.OnRowValueChanged(owner);
        }

        private string ComposeGroupText()
        {
            return string.Join(groupedValueSeparator.ToString(),
                owner.Children.Select(child => child.Value.GetStringValue()));
        }

        /// <summary>The text split into one trimmed part per child, or null when the count differs.</summary>
        private string[] SplitGroupText(string text)
        {
            string[] parts = (text ?? string.Empty).Split(groupedValueSeparator);
            if (parts.Length != owner.Children.Count)
            {
                return null;
            }
            return parts.Select(part => part.Trim()).ToArray();
        }

        private object[] GetStandardValues()
        {
            if (descriptor == null)
            {
                return null;
            }
            try
            {
                TypeConverter converter = TypeConverter;
                PropertyTypeDescriptorContext context = GetTypeDescriptorContext(OwnEnumerator());
                if (!converter.GetStandardValuesSupported(context))
                {
                    return null;
                }
                TypeConverter.StandardValuesCollection values = converter.GetStandardValues(context);
                return values == null ? null : values.Cast<object>().ToArray();
            }
            catch (Exception)
            {
                // A converter that fails to list its values is treated as having none.
                return null;
            }
        }

        /// <summary>The position of the value among the standard values, when the displayed-as strings map them.</summary>
        private int IndexOfValueInStandardValues()
        {
            object[] standardValues = GetMappedStandardValues();
            if (standardValues == null)
            {
                return -1;
            }
            object value = GetValue();
            return Array.FindIndex(standardValues, v => Equals(v, value));
        }

        private bool TryGetStandardValueOfDisplayed(string text, out object standardValue)
        {
            standardValue = null;
            object[] standardValues = GetMappedStandardValues();
            if (standardValues == null)
            {
                return false;
            }
            int index = Array.IndexOf(displayedValues, text);
            if (index < 0)
            {
                return false;
            }
            standardValue = standardValues[index];
            return true;
        }

        /// <summary>The standard values when the displayed-as strings stand for them one to one, else null.</summary>
        private object[] GetMappedStandardValues()
        {
            if (displayedValues == null)
            {
                return null;
            }
            object[] standardValues = GetStandardValues();
            return standardValues != null && standardValues.Length == displayedValues.Length ? standardValues : null;
        }

        private PropertyEnumerator OwnEnumerator()
        {
            return new PropertyEnumerator(Grid, owner);
        }

        private void TakeAttributes(IEnumerable<Attribute> attributes)
        {
            if (attributes == null)
            {
                return;
            }
            PropertyValueDisplayedAsAttribute displayedAs = attributes.OfType<PropertyValueDisplayedAsAttribute>().FirstOrDefault();
            if (displayedAs != null)
            {
                displayedValues = displayedAs.DisplayedValues.ToArray();
            }
        }

        /// <summary>
        /// The member's descriptor; members that are only reachable through an interface of the
        /// container (explicit implementations) are looked up on the interfaces.
        /// </summary>
        private static PropertyDescriptor FindDescriptor(object container, string memberName)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            PropertyDescriptor found = TypeDescriptor.GetProperties(container)[memberName];
            if (found == null)
            {
                foreach (Type interfaceType in container.GetType().GetInterfaces())
                {
                    found = TypeDescriptor.GetProperties(interfaceType)[memberName];
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            if (found == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "'{0}' has no property '{1}'.", container.GetType().Name, memberName), "memberName");
            }
            return found;
        }

        /// <summary>Holds the value of a managed row.</summary>
        private sealed class ManagedPropertyDescriptor : PropertyDescriptor
        {
            private readonly Type valueType;
            private object value;

            public ManagedPropertyDescriptor(string name, Type valueType, object value, Attribute[] attributes)
                : base(string.IsNullOrEmpty(name) ? "Value" : name, attributes)
            {
                this.valueType = valueType;
                this.value = value;
            }

            public override Type ComponentType
            {
                get { return typeof(PropertyValue); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return valueType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return value;
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                this.value = value;
                OnValueChanged(component, EventArgs.Empty);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
