// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// The in-place editor: the selected row's feel shows its control over the row's value cell
    /// (<see cref="ShowSelectedInPlaceControl"/>), which follows the row when the rows move
    /// (<see cref="RepositionInPlaceControl"/>) and is hidden when the selection changes
    /// (<see cref="HideInPlaceControl"/>).
    /// </summary>
    public partial class PropertyGrid
    {
        private Control inPlaceControl;
        private PropertyFeel inPlaceFeel;
        private Property inPlaceRow;
        private bool showingInPlaceControl;

        /// <summary>An editor is about to be shown.</summary>
        protected virtual void OnInPlaceCtrlVisible(InPlaceCtrlVisibleEventArgs e)
        {
        }

        /// <summary>An editor was hidden.</summary>
        protected virtual void OnInPlaceCtrlHidden(InPlaceCtrlVisibleEventArgs e)
        {
        }

        /// <summary>
        /// An up/down button was pressed. The base applies <c>e.Value</c>; when no handler replaced
        /// the shown text, it first steps it itself (to the next or previous displayed value, or by
        /// one for numbers). A text the value would refuse is not applied. A non-realtime up/down
        /// editor only shows the new text (it commits it when left); otherwise the value is set
        /// and a change is reported.
        /// </summary>
        protected virtual void OnPropertyUpDown(PropertyUpDownEventArgs e)
        {
            Property row = e.PropertyEnum == null ? null : e.PropertyEnum.Property;
            if (row == null)
            {
                return;
            }

            string text = e.Value;
            if (text == e.OriginalValue)
            {
                text = StepText(row.Value, text, e.ButtonPressed == PropertyUpDownEventArgs.UpDownButtons.UbUp);
            }
            if (text == null || !InPlaceEditing.Accepts(row.Value, text))
            {
                return;
            }

            PropInPlaceUpDown upDown = inPlaceRow == row ? inPlaceControl as PropInPlaceUpDown : null;
            if (upDown != null && !upDown.RealtimeChange)
            {
                upDown.Text = text;
                return;
            }
            InPlaceEditing.CommitText(e.PropertyEnum, text);
            if (upDown != null)
            {
                upDown.Text = row.Value.DisplayString;
            }
        }

        /// <summary>Called by an up/down editor when one of its buttons is pressed.</summary>
        internal void RaisePropertyUpDown(PropertyEnumerator propEnum, string shownText, PropertyUpDownEventArgs.UpDownButtons button)
        {
            OnPropertyUpDown(new PropertyUpDownEventArgs((PropertyEnumerator)propEnum.Clone(), shownText, button));
        }

        /// <summary>Called by a button editor when its button is clicked.</summary>
        internal void RaisePropertyButtonClicked(PropertyEnumerator propEnum)
        {
            OnPropertyButtonClicked(new PropertyButtonClickedEventArgs((PropertyEnumerator)propEnum.Clone()));
        }

        /// <summary>Called by the feels just before their control is made visible.</summary>
        internal void OnInPlaceControlShowing(Control control, PropertyEnumerator propEnum)
        {
            OnInPlaceCtrlVisible(new InPlaceCtrlVisibleEventArgs((PropertyEnumerator)propEnum.Clone(), control));
        }

        /// <summary>
        /// Shows the selected row's editor: the row's feel shows its control over the value cell.
        /// No editor is shown for categories, hyperlinks, disabled rows, rows without a feel and
        /// rows not on screen.
        /// </summary>
        internal void ShowSelectedInPlaceControl()
        {
            if (showingInPlaceControl)
            {
                return;
            }

            Property row = selectedRow;
            PropertyFeel feel = row == null ? null : row.Feel;
            Rectangle itemRect = row == null ? Rectangle.Empty : GetItemRect(row);
            if (feel == null || row.IsCategory || row.Kind == RowKind.HyperLink || !row.Enabled
                || itemRect.Width <= 0 || !internalGrid.IsHandleCreated)
            {
                HideInPlaceControl();
                return;
            }

            if (inPlaceRow != row || inPlaceFeel != feel)
            {
                HideInPlaceControl();
            }

            showingInPlaceControl = true;
            try
            {
                PropertyEnumerator propEnum = new PropertyEnumerator(this, row);
                Control control = feel.ShowControl(row.GetValueRect(itemRect), propEnum);
                if (control != inPlaceControl)
                {
                    HideInPlaceControl();
                }
                inPlaceControl = control;
                inPlaceFeel = control == null ? null : feel;
                inPlaceRow = control == null ? null : row;
            }
            finally
            {
                showingInPlaceControl = false;
            }
        }

        /// <summary>Moves the shown editor with its row, or hides it when the row left the screen.</summary>
        internal void RepositionInPlaceControl()
        {
            if (inPlaceControl == null)
            {
                return;
            }
            Rectangle itemRect = GetItemRect(inPlaceRow);
            if (itemRect.Width <= 0)
            {
                HideInPlaceControl();
                return;
            }
            inPlaceFeel.MoveControl(inPlaceRow.GetValueRect(itemRect), new PropertyEnumerator(this, inPlaceRow), false);
        }

        /// <summary>Hides the shown editor and raises OnInPlaceCtrlHidden.</summary>
        internal void HideInPlaceControl()
        {
            Control control = inPlaceControl;
            if (control == null)
            {
                return;
            }
            PropertyEnumerator propEnum = new PropertyEnumerator(this, inPlaceRow);
            inPlaceControl = null;
            inPlaceFeel = null;
            inPlaceRow = null;
            // The focus leaves the editor before it is hidden, so that it commits its text.
            if (control.ContainsFocus)
            {
                internalGrid.Focus();
            }
            control.Visible = false;
            OnInPlaceCtrlHidden(new InPlaceCtrlVisibleEventArgs(propEnum, control));
        }

        /// <summary>
        /// A change of the row was reported: the text boxes editing it (an editor or a part of
        /// one) show the value the row holds now, also while focused, since a handler may have
        /// refused the change and restored the old value. Leaving them then commits nothing.
        /// </summary>
        private static void ShowValueInTextBoxes(Control parent, Property row)
        {
            foreach (Control control in parent.Controls)
            {
                PropInPlaceTextbox textBox = control as PropInPlaceTextbox;
                if (textBox != null && textBox.OwnerPropertyEnumerator != null && textBox.OwnerPropertyEnumerator.Property == row)
                {
                    textBox.RevertText();
                }
                ShowValueInTextBoxes(control, row);
            }
        }

        /// <summary>The shown text stepped up or down: through the displayed values, or by one for numbers.</summary>
        private static string StepText(PropertyValue value, string text, bool up)
        {
            string[] displayed = value.GetDisplayedValues();
            if (displayed.Length > 0)
            {
                int index = Array.IndexOf(displayed, text);
                index = index < 0 ? 0 : Math.Max(0, Math.Min(displayed.Length - 1, index + (up ? 1 : -1)));
                return displayed[index];
            }

            object current;
            if (!value.TryConvert(text, out current) || current == null || !IsNumber(current))
            {
                return text;
            }
            try
            {
                decimal stepped = Convert.ToDecimal(current, value.CultureInfo) + (up ? 1 : -1);
                object result = Convert.ChangeType(stepped, current.GetType(), value.CultureInfo);
                ITypeDescriptorContext context = value.GetTypeDescriptorContext(new PropertyEnumerator(value.OwnerProperty.ParentGrid, value.OwnerProperty));
                return value.TypeConverter.ConvertToString(context, value.CultureInfo, result);
            }
            catch (OverflowException)
            {
                return text;
            }
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
