// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// How a row's value is shown. A look holds its settings and may format the shown text
    /// (<see cref="FormatDisplayString"/>), reserve room before the text
    /// (<see cref="GetTextOffset"/>) and paint the value cell (<see cref="DrawValue"/>); the base
    /// paints the image and the text.
    /// </summary>
    public abstract class PropertyLook
    {
        /// <summary>The look of rows without one.</summary>
        internal static readonly PropertyLook Plain = new PlainLook();

        internal virtual string FormatDisplayString(PropertyValue value, string text)
        {
            return text;
        }

        /// <summary>Pixels drawn by the look before the text (e.g. a colour box).</summary>
        internal virtual int GetTextOffset(PropertyValue value, Graphics graphics, Rectangle valueRect)
        {
            return 0;
        }

        /// <summary>The text drawn after the value text, e.g. a unit.</summary>
        internal virtual string GetTextSuffix(PropertyValue value)
        {
            return null;
        }

        internal virtual void DrawValue(PropertyValue value, Graphics graphics, Rectangle valueRect, Color textColor,
            PropertyEnumerator propEnum, string text)
        {
            Rectangle textRect = value.GetStringValueRect(graphics, valueRect, Point.Empty);

            if (value.ImageList != null && value.ImageIndex >= 0 && value.ImageIndex < value.ImageList.Images.Count)
            {
                Size imageSize = value.ImageSize;
                int x = valueRect.X + PropertyGrid.GlobalTextMargin;
                int y = valueRect.Y + (valueRect.Height - imageSize.Height) / 2;
                graphics.DrawImage(value.ImageList.Images[value.ImageIndex], new Rectangle(new Point(x, y), imageSize));
            }

            string shown = text ?? value.DisplayString;
            string suffix = GetTextSuffix(value);
            if (!string.IsNullOrEmpty(suffix))
            {
                shown = shown + " " + suffix;
            }
            TextRenderer.DrawText(graphics, shown, value.Font, textRect, textColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
        }

        private sealed class PlainLook : PropertyLook
        {
        }
    }

    /// <summary>A colour with its alpha channel.</summary>
    public class PropertyAlphaColorLook : PropertyLook
    {
    }

    /// <summary>A check box (bool values).</summary>
    public class PropertyCheckboxLook : PropertyLook
    {
    }

    /// <summary>A colour box before the colour's name.</summary>
    public class PropertyColorLook : PropertyLook
    {
    }

    /// <summary>A date and/or time shown in a DateTimePicker format.</summary>
    public class PropertyDateTimeLook : PropertyLook
    {
        public PropertyDateTimeLook(DateTimePickerFormat format, string customFormat, bool showUpDown)
        {
            Format = format;
            CustomFormat = customFormat;
            ShowUpDown = showUpDown;
        }

        internal DateTimePickerFormat Format { get; private set; }

        internal string CustomFormat { get; private set; }

        internal bool ShowUpDown { get; private set; }

        internal override string FormatDisplayString(PropertyValue value, string text)
        {
            object current = value.GetValue();
            if (!(current is DateTime))
            {
                return text;
            }
            DateTime date = (DateTime)current;
            switch (Format)
            {
                case DateTimePickerFormat.Long:
                    return date.ToString("D", value.CultureInfo);
                case DateTimePickerFormat.Short:
                    return date.ToString("d", value.CultureInfo);
                case DateTimePickerFormat.Time:
                    return date.ToString("T", value.CultureInfo);
                default:
                    return string.IsNullOrEmpty(CustomFormat) ? text : date.ToString(CustomFormat, value.CultureInfo);
            }
        }
    }

    /// <summary>A font name, drawn in that font.</summary>
    public class PropertyFontNameLook : PropertyLook
    {
    }

    /// <summary>A text edited through a mask.</summary>
    public class PropertyMaskedEditLook : PropertyLook
    {
        public PropertyMaskedEditLook(string mask)
        {
            Mask = mask ?? string.Empty;
        }

        internal string Mask { get; private set; }
    }

    /// <summary>A text over several lines.</summary>
    public class PropertyMultilineEditLook : PropertyLook
    {
    }

    /// <summary>A text hidden behind password characters.</summary>
    public class PropertyPasswordLook : PropertyLook
    {
        internal override string FormatDisplayString(PropertyValue value, string text)
        {
            char passwordChar = value.OwnerProperty.ParentGrid.DrawManager.PasswordChar;
            return new string(passwordChar, (text ?? string.Empty).Length);
        }
    }

    /// <summary>One radio button per displayed value, one row line each.</summary>
    public class PropertyRadioButtonLook : PropertyLook
    {
    }

    /// <summary>A number shown as a progress bar, optionally with a formatted text.</summary>
    public class PropertyProgressBarLook : PropertyLook
    {
        public PropertyProgressBarLook(bool editable)
            : this(editable, null)
        {
        }

        public PropertyProgressBarLook(bool editable, string format)
        {
            Editable = editable;
            Format = format;
        }

        internal bool Editable { get; private set; }

        /// <summary>A composite format string ("{0} %"), or null for the plain value text.</summary>
        internal string Format { get; private set; }

        internal override string FormatDisplayString(PropertyValue value, string text)
        {
            if (string.IsNullOrEmpty(Format))
            {
                return text;
            }
            try
            {
                return string.Format(value.CultureInfo, Format, value.GetValue());
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }

    /// <summary>The value followed by its unit, the row's first additional value.</summary>
    public class PropertyUnitLook : PropertyLook
    {
        internal override string GetTextSuffix(PropertyValue value)
        {
            PropertyValue unit = value.OwnerProperty.AdditionalValues.FirstOrDefault();
            return unit == null ? null : unit.GetStringValue();
        }
    }
}
