// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// How a row's value is shown. A look holds its settings and may format the shown text
    /// (<see cref="FormatDisplayString"/>), draw a decoration before the text (a check box, a
    /// colour box, a bar: <see cref="GetDecorationWidth"/> and <see cref="DrawDecoration"/>) or
    /// paint the whole value cell (<see cref="DrawValue"/>); the base paints the image, the
    /// decoration and the text.
    /// </summary>
    public abstract class PropertyLook
    {
        /// <summary>The look of rows without one.</summary>
        internal static readonly PropertyLook Plain = new PlainLook();

        private const TextFormatFlags SingleLineFlags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter
            | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;

        internal virtual string FormatDisplayString(PropertyValue value, string text)
        {
            return text;
        }

        /// <summary>Pixels taken by the look before the text (the decoration and a gap).</summary>
        internal virtual int GetTextOffset(PropertyValue value, Graphics graphics, Rectangle valueRect)
        {
            int width = GetDecorationWidth(value);
            return width > 0 ? width + 2 * PropertyGrid.GlobalTextMargin : 0;
        }

        /// <summary>The text drawn after the value text, e.g. a unit.</summary>
        internal virtual string GetTextSuffix(PropertyValue value)
        {
            return null;
        }

        /// <summary>Paints the value cell: image, decoration, then the text (<paramref name="text"/> when given).</summary>
        internal virtual void DrawValue(PropertyValue value, Graphics graphics, Rectangle valueRect, Color textColor,
            PropertyEnumerator propEnum, string text)
        {
            DrawImage(value, graphics, valueRect);
            Rectangle textRect = value.GetStringValueRect(graphics, valueRect, Point.Empty);
            int decorationWidth = GetDecorationWidth(value);
            if (decorationWidth > 0)
            {
                int left = textRect.X - GetTextOffset(value, graphics, valueRect);
                DrawDecoration(value, graphics, new Rectangle(left, valueRect.Y, decorationWidth, valueRect.Height));
            }
            DrawText(value, graphics, textRect, textColor, GetShownText(value, text));
        }

        /// <summary>Width of the decoration drawn before the text; 0 for none.</summary>
        protected virtual int GetDecorationWidth(PropertyValue value)
        {
            return 0;
        }

        /// <summary>Draws the decoration in <paramref name="rect"/> (the full cell height; centre it).</summary>
        protected virtual void DrawDecoration(PropertyValue value, Graphics graphics, Rectangle rect)
        {
        }

        /// <summary>The text to show: <paramref name="text"/> as given, else the value's text with the suffix.</summary>
        protected virtual string GetShownText(PropertyValue value, string text)
        {
            if (text != null)
            {
                return text;
            }
            string suffix = GetTextSuffix(value);
            return string.IsNullOrEmpty(suffix) ? value.DisplayString : value.DisplayString + " " + suffix;
        }

        /// <summary>Draws the text on one line (line breaks become spaces), cut with an ellipsis.</summary>
        protected virtual void DrawText(PropertyValue value, Graphics graphics, Rectangle textRect, Color textColor, string text)
        {
            string oneLine = (text ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            TextRenderer.DrawText(graphics, oneLine, value.Font, textRect, textColor, SingleLineFlags);
        }

        /// <summary>The height of one basic row line.</summary>
        internal static int LineHeight(PropertyValue value)
        {
            return value.OwnerProperty.ParentGrid.BasicPropertyHeight;
        }

        /// <summary>True when the value is shown greyed (disabled row or read-only value).</summary>
        internal static bool IsInactive(PropertyValue value)
        {
            return !value.OwnerProperty.Enabled || value.ReadOnly;
        }

        /// <summary>A rectangle of the given size centred vertically at the left of <paramref name="rect"/>.</summary>
        internal static Rectangle CenterLeft(Rectangle rect, int width, int height)
        {
            return new Rectangle(rect.X, rect.Y + (rect.Height - height) / 2, width, height);
        }

        private static void DrawImage(PropertyValue value, Graphics graphics, Rectangle valueRect)
        {
            if (value.ImageList == null || value.ImageIndex < 0 || value.ImageIndex >= value.ImageList.Images.Count)
            {
                return;
            }
            Size imageSize = value.ImageSize;
            Rectangle imageRect = CenterLeft(new Rectangle(valueRect.X + PropertyGrid.GlobalTextMargin, valueRect.Y,
                imageSize.Width, valueRect.Height), imageSize.Width, imageSize.Height);
            graphics.DrawImage(value.ImageList.Images[value.ImageIndex], imageRect);
        }

        private sealed class PlainLook : PropertyLook
        {
        }
    }

    /// <summary>A colour with its alpha channel: the colour box shows a checkerboard through it.</summary>
    public class PropertyAlphaColorLook : PropertyColorLook
    {
        protected override void FillColorBox(Graphics graphics, Rectangle box, Color color)
        {
            using (HatchBrush checker = new HatchBrush(HatchStyle.SmallCheckerBoard, Color.LightGray, Color.White))
            {
                graphics.FillRectangle(checker, box);
            }
            base.FillColorBox(graphics, box, color);
        }
    }

    /// <summary>A check box before the value's text (bool values).</summary>
    public class PropertyCheckboxLook : PropertyLook
    {
        protected override int GetDecorationWidth(PropertyValue value)
        {
            return Math.Max(7, Math.Min(13, LineHeight(value) - 4));
        }

        protected override void DrawDecoration(PropertyValue value, Graphics graphics, Rectangle rect)
        {
            int side = rect.Width;
            Rectangle box = CenterLeft(rect, side, side);
            bool inactive = IsInactive(value);
            graphics.FillRectangle(inactive ? SystemBrushes.Control : SystemBrushes.Window, box);
            graphics.DrawRectangle(SystemPens.ControlDark, box.X, box.Y, box.Width - 1, box.Height - 1);
            if (IsChecked(value))
            {
                using (Pen check = new Pen(inactive ? SystemColors.GrayText : SystemColors.ControlText, 2))
                {
                    graphics.DrawLines(check, new[]
                    {
                        new Point(box.X + 2, box.Y + side / 2),
                        new Point(box.X + side / 2 - 1, box.Bottom - 4),
                        new Point(box.Right - 3, box.Y + 2)
                    });
                }
            }
        }

        private static bool IsChecked(PropertyValue value)
        {
            object current = value.GetValue();
            if (current is bool)
            {
                return (bool)current;
            }
            bool parsed;
            return current != null && bool.TryParse(current.ToString(), out parsed) && parsed;
        }
    }

    /// <summary>A colour box before the colour's name.</summary>
    public class PropertyColorLook : PropertyLook
    {
        protected override int GetDecorationWidth(PropertyValue value)
        {
            return 2 * Math.Max(4, LineHeight(value) - 6);
        }

        protected override void DrawDecoration(PropertyValue value, Graphics graphics, Rectangle rect)
        {
            Color color;
            if (!TryGetColor(value, out color))
            {
                return;
            }
            Rectangle box = CenterLeft(rect, rect.Width, Math.Max(4, LineHeight(value) - 6));
            FillColorBox(graphics, box, color);
            graphics.DrawRectangle(Pens.Black, box.X, box.Y, box.Width - 1, box.Height - 1);
        }

        protected virtual void FillColorBox(Graphics graphics, Rectangle box, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, box);
            }
        }

        private static bool TryGetColor(PropertyValue value, out Color color)
        {
            object current = value.GetValue();
            if (current is Color)
            {
                color = (Color)current;
                return true;
            }
            color = Color.Empty;
            string text = current as string;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                color = (Color)new ColorConverter().ConvertFromString(null, value.CultureInfo, text);
                return true;
            }
            catch (Exception)
            {
                // ColorConverter reports unknown names with several exception types.
                return false;
            }
        }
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
        protected override void DrawText(PropertyValue value, Graphics graphics, Rectangle textRect, Color textColor, string text)
        {
            object current = value.GetValue();
            Font valueFont = current as Font;
            string family = valueFont != null ? valueFont.Name : (Convert.ToString(current, value.CultureInfo) ?? string.Empty).Split(',')[0].Trim();
            if (family.Length == 0)
            {
                base.DrawText(value, graphics, textRect, textColor, text);
                return;
            }
            try
            {
                using (Font font = new Font(family, value.Font.Size, value.Font.Style, value.Font.Unit))
                {
                    TextRenderer.DrawText(graphics, text, font, textRect, textColor, TextFormatFlags.Left
                        | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix
                        | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
                }
            }
            catch (ArgumentException)
            {
                // Not an installed font family.
                base.DrawText(value, graphics, textRect, textColor, text);
            }
        }
    }

    /// <summary>A text edited through a mask, shown with the mask's literals.</summary>
    public class PropertyMaskedEditLook : PropertyLook
    {
        public PropertyMaskedEditLook(string mask)
        {
            Mask = mask ?? string.Empty;
        }

        internal string Mask { get; private set; }

        internal override string FormatDisplayString(PropertyValue value, string text)
        {
            if (Mask.Length == 0 || string.IsNullOrEmpty(text))
            {
                return text;
            }
            MaskedTextProvider provider = new MaskedTextProvider(Mask, value.CultureInfo);
            return provider.Set(text) ? provider.ToDisplayString() : text;
        }
    }

    /// <summary>A text over several lines: word-wrapped over the row's lines.</summary>
    public class PropertyMultilineEditLook : PropertyLook
    {
        protected override void DrawText(PropertyValue value, Graphics graphics, Rectangle textRect, Color textColor, string text)
        {
            int lineHeight = LineHeight(value);
            if (textRect.Height < 2 * lineHeight)
            {
                base.DrawText(value, graphics, textRect, textColor, text);
                return;
            }
            // The first line sits where a one-line text would; the others follow it.
            int top = (lineHeight - value.Font.Height) / 2;
            Rectangle wrapRect = new Rectangle(textRect.X, textRect.Y + top, textRect.Width, textRect.Height - top);
            TextRenderer.DrawText(graphics, text, value.Font, wrapRect, textColor, TextFormatFlags.Left | TextFormatFlags.Top
                | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }
    }

    /// <summary>A text hidden behind password characters.</summary>
    public class PropertyPasswordLook : PropertyLook
    {
        internal override string FormatDisplayString(PropertyValue value, string text)
        {
            char passwordChar = value.OwnerProperty.ParentGrid.DrawManager.PasswordChar;
            return new string(passwordChar, (text ?? string.Empty).Length);
        }

        protected override string GetShownText(PropertyValue value, string text)
        {
            return text == null ? value.DisplayString : FormatDisplayString(value, text);
        }
    }

    /// <summary>One radio button per displayed value, one row line each, the current value (or the given text) checked.</summary>
    public class PropertyRadioButtonLook : PropertyLook
    {
        internal override void DrawValue(PropertyValue value, Graphics graphics, Rectangle valueRect, Color textColor,
            PropertyEnumerator propEnum, string text)
        {
            string[] options = value.GetDisplayedValues();
            int lineHeight = LineHeight(value);
            if (options.Length == 0 || valueRect.Height < 2 * lineHeight)
            {
                // A one-line cell (e.g. a list item) shows the text only.
                base.DrawValue(value, graphics, valueRect, textColor, propEnum, text);
                return;
            }

            int side = Math.Max(7, Math.Min(12, lineHeight - 4));
            int current = Array.IndexOf(options, text ?? value.DisplayString);
            bool inactive = IsInactive(value);
            SmoothingMode smoothing = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < options.Length; i++)
            {
                Rectangle line = new Rectangle(valueRect.X + PropertyGrid.GlobalTextMargin, valueRect.Y + i * lineHeight,
                    Math.Max(0, valueRect.Width - PropertyGrid.GlobalTextMargin), lineHeight);
                if (line.Top >= valueRect.Bottom)
                {
                    break;
                }
                Rectangle circle = CenterLeft(line, side, side);
                graphics.FillEllipse(inactive ? SystemBrushes.Control : SystemBrushes.Window, circle);
                graphics.DrawEllipse(SystemPens.ControlDark, circle.X, circle.Y, circle.Width - 1, circle.Height - 1);
                if (i == current)
                {
                    Rectangle dot = circle;
                    dot.Inflate(-side / 4 - 1, -side / 4 - 1);
                    graphics.FillEllipse(inactive ? SystemBrushes.GrayText : SystemBrushes.ControlText, dot);
                }
                int textLeft = circle.Right + 2 * PropertyGrid.GlobalTextMargin;
                DrawText(value, graphics, new Rectangle(textLeft, line.Y, Math.Max(0, line.Right - textLeft), line.Height),
                    textColor, options[i]);
            }
            graphics.SmoothingMode = smoothing;
        }
    }

    /// <summary>A number shown as a progress bar (between the validator's bounds, else 0 and 100), then its text.</summary>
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

        protected override int GetDecorationWidth(PropertyValue value)
        {
            return 80;
        }

        protected override void DrawDecoration(PropertyValue value, Graphics graphics, Rectangle rect)
        {
            Rectangle bar = CenterLeft(rect, rect.Width, Math.Max(4, LineHeight(value) - 8));
            graphics.FillRectangle(SystemBrushes.Window, bar);
            int filled = (int)Math.Round((bar.Width - 2) * GetFraction(value));
            if (filled > 0)
            {
                graphics.FillRectangle(IsInactive(value) ? SystemBrushes.GrayText : SystemBrushes.Highlight,
                    bar.X + 1, bar.Y + 1, filled, bar.Height - 2);
            }
            graphics.DrawRectangle(SystemPens.ControlDark, bar.X, bar.Y, bar.Width - 1, bar.Height - 1);
        }

        private static double GetFraction(PropertyValue value)
        {
            double min = 0;
            double max = 100;
            PropertyValidatorMinMax<int> bounds = value.Validator as PropertyValidatorMinMax<int>;
            if (bounds != null)
            {
                min = bounds.Min;
                max = bounds.Max;
            }
            double current;
            try
            {
                current = Convert.ToDouble(value.GetValue(), value.CultureInfo);
            }
            catch (Exception)
            {
                // Not a number (FormatException, InvalidCastException, ...): an empty bar.
                return 0;
            }
            return max > min ? Math.Max(0, Math.Min(1, (current - min) / (max - min))) : 0;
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
