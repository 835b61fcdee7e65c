// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>The check box editor: a click or Space toggles a bool (other values step through their displayed values).</summary>
    public class PropInPlaceCheckbox : InPlaceControlBase
    {
        public override bool ScrollValueOnDoubleClick(bool forward, bool force)
        {
            Toggle();
            return true;
        }

        internal void Toggle()
        {
            if (ValueReadOnly)
            {
                return;
            }
            object current = OwnerValue.GetValue();
            if (current is bool)
            {
                CommitValue(!(bool)current);
                return;
            }
            string[] values = OwnerValue.GetDisplayedValues();
            if (values.Length > 0)
            {
                CommitValue(values[InPlaceEditing.Cycle(Array.IndexOf(values, OwnerValue.DisplayString), values.Length, true)]);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintValue(e.Graphics, ClientRectangle, null);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && ClientRectangle.Contains(e.Location))
            {
                Toggle();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space)
            {
                Toggle();
                e.Handled = true;
            }
        }
    }

    /// <summary>The radio buttons editor: one line per displayed value; a click or Up/Down picks one, at once.</summary>
    public class PropInPlaceRadioButton : InPlaceControlBase
    {
        public override bool ScrollValueOnDoubleClick(bool forward, bool force)
        {
            string[] values = ValueReadOnly ? new string[0] : OwnerValue.GetDisplayedValues();
            return values.Length > 0 && Pick(InPlaceEditing.Cycle(Array.IndexOf(values, OwnerValue.DisplayString), values.Length, forward));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintValue(e.Graphics, ClientRectangle, null);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int count = ValueReadOnly ? 0 : OwnerValue.GetDisplayedValues().Length;
            if (e.Button == MouseButtons.Left && count > 0)
            {
                Pick(Math.Min(count - 1, e.Y * count / Math.Max(1, Height)));
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && !ValueReadOnly)
            {
                int index = Array.IndexOf(OwnerValue.GetDisplayedValues(), OwnerValue.DisplayString);
                Pick(index + (e.KeyCode == Keys.Down ? 1 : -1));
                e.Handled = true;
            }
        }

        private bool Pick(int index)
        {
            string[] values = ValueReadOnly ? new string[0] : OwnerValue.GetDisplayedValues();
            return index >= 0 && index < values.Length && CommitValue(values[index]);
        }
    }

    /// <summary>The date/time editor: a DateTimePicker in the format of the row's PropertyDateTimeLook.</summary>
    public class PropInPlaceDateTime : InPlaceControlBase
    {
        private readonly DateTimePicker picker = new DateTimePicker();
        private bool filling;

        public PropInPlaceDateTime()
        {
            picker.ValueChanged += (sender, e) =>
            {
                if (RealtimeChange)
                {
                    CommitPicker();
                }
            };
            picker.Leave += (sender, e) => CommitPicker();
            Controls.Add(picker);
        }

        internal override void FillFromValue()
        {
            PropertyDateTimeLook look = OwnerValue.Look as PropertyDateTimeLook;
            filling = true;
            try
            {
                picker.Format = look == null ? DateTimePickerFormat.Long : look.Format;
                picker.CustomFormat = look == null ? null : look.CustomFormat;
                picker.ShowUpDown = look != null && look.ShowUpDown;
                object value = OwnerValue.GetValue();
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
                    picker.Value = date < picker.MinDate ? picker.MinDate : (date > picker.MaxDate ? picker.MaxDate : date);
                }
                picker.Enabled = !ValueReadOnly;
            }
            finally
            {
                filling = false;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            picker.Bounds = ClientRectangle;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            picker.Focus();
        }

        private void CommitPicker()
        {
            if (!filling && OwnerValue != null && picker.Value != (OwnerValue.GetValue() as DateTime?))
            {
                CommitValue(picker.Value);
            }
        }
    }

    /// <summary>
    /// The up/down editor: a text box and two buttons. A button (or Up/Down) raises the grid's
    /// OnPropertyUpDown with the shown text, which shows (RealtimeChange false) or sets the text
    /// that comes back; the text is committed when the editor is left (Enter leaves it).
    /// </summary>
    public class PropInPlaceUpDown : InPlaceControlBase
    {
        private readonly TextBox edit = new TextBox { BorderStyle = BorderStyle.None };
        private int pressed;

        public PropInPlaceUpDown()
        {
            // A click on the buttons leaves the focus (and the pending text) in the text box.
            SetStyle(ControlStyles.Selectable, false);
            edit.KeyDown += OnEditKeyDown;
            edit.Leave += (sender, e) => CommitText();
            Controls.Add(edit);
        }

        /// <summary>The shown text.</summary>
        public override string Text
        {
            get { return edit == null ? base.Text : edit.Text; }
            set
            {
                if (edit == null)
                {
                    base.Text = value;
                }
                else
                {
                    edit.Text = value;
                }
            }
        }

        private Rectangle ButtonsRect
        {
            get
            {
                int width = ValueReadOnly ? 0 : Math.Min(SystemInformation.VerticalScrollBarWidth, Width);
                return new Rectangle(Width - width, 0, width, Height);
            }
        }

        public override bool OnForbidClickThrough(Point point)
        {
            return ButtonsRect.Contains(point);
        }

        public override void OnF4()
        {
            edit.Focus();
            edit.SelectAll();
        }

        internal override void FillFromValue()
        {
            edit.Text = OwnerValue.DisplayString;
            edit.ReadOnly = ValueReadOnly;
            PerformLayout();
        }

        /// <summary>Commits the shown text; a refused text is replaced by the value's.</summary>
        internal void CommitText()
        {
            if (!ValueReadOnly)
            {
                CommitValue(edit.Text);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (OwnerValue == null)
            {
                return;
            }
            Rectangle textRect;
            using (Graphics graphics = CreateGraphics())
            {
                textRect = OwnerValue.GetStringValueRect(graphics, new Rectangle(0, 0, Width - ButtonsRect.Width, Height), Point.Empty);
            }
            int height = Math.Min(edit.PreferredHeight, Height);
            edit.Bounds = new Rectangle(textRect.X, (Height - height) / 2, Math.Max(0, textRect.Width), height);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            edit.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintValue(e.Graphics, new Rectangle(0, 0, Width - ButtonsRect.Width, Height), string.Empty);
            Rectangle buttons = ButtonsRect;
            if (buttons.Width > 0)
            {
                int half = buttons.Height / 2;
                ControlPaint.DrawScrollButton(e.Graphics, new Rectangle(buttons.X, 0, buttons.Width, half), ScrollButton.Up,
                    pressed > 0 ? ButtonState.Pushed : ButtonState.Normal);
                ControlPaint.DrawScrollButton(e.Graphics, new Rectangle(buttons.X, half, buttons.Width, buttons.Height - half), ScrollButton.Down,
                    pressed < 0 ? ButtonState.Pushed : ButtonState.Normal);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            edit.Focus();
            if (e.Button == MouseButtons.Left && ButtonsRect.Contains(e.Location))
            {
                pressed = e.Y < Height / 2 ? 1 : -1;
                Invalidate();
                Press(pressed > 0);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            pressed = 0;
            Invalidate();
        }

        private void OnEditKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                Press(e.KeyCode == Keys.Up);
                e.Handled = true;
            }
        }

        /// <summary>Raises the grid's up/down event; a shown text the value cannot take is first replaced by the value's.</summary>
        private void Press(bool up)
        {
            if (!ValueReadOnly)
            {
                if (!InPlaceEditing.Accepts(OwnerValue, edit.Text))
                {
                    edit.Text = OwnerValue.DisplayString;
                }
                OwnerValue.OwnerProperty.ParentGrid.RaisePropertyUpDown(OwnerPropertyEnumerator, edit.Text,
                    up ? PropertyUpDownEventArgs.UpDownButtons.UbUp : PropertyUpDownEventArgs.UpDownButtons.UbDown);
            }
        }
    }

    /// <summary>
    /// The track bar editor: the value text and a TrackBar between the bounds of the row's
    /// PropertyValidatorMinMax&lt;int&gt; (0 to 100 without one). The value is committed when the
    /// mouse or a key is released and when the editor is left.
    /// </summary>
    internal sealed class PropInPlaceTrackbar : InPlaceControlBase
    {
        private readonly TrackBar trackBar = new TrackBar { AutoSize = false, TickStyle = TickStyle.None };
        private bool filling;

        public PropInPlaceTrackbar()
        {
            trackBar.ValueChanged += (sender, e) => Invalidate();
            trackBar.MouseUp += (sender, e) => CommitTrackBar();
            trackBar.KeyUp += (sender, e) => CommitTrackBar();
            trackBar.Leave += (sender, e) => CommitTrackBar();
            Controls.Add(trackBar);
        }

        private Rectangle TextRect
        {
            get { return new Rectangle(0, 0, Math.Min(Width / 3, 60), Height); }
        }

        internal override void FillFromValue()
        {
            PropertyValidatorMinMax<int> range = OwnerValue.Validator as PropertyValidatorMinMax<int>;
            filling = true;
            try
            {
                trackBar.Minimum = range == null ? 0 : range.Min;
                trackBar.Maximum = range == null ? 100 : range.Max;
                trackBar.LargeChange = Math.Max(1, (trackBar.Maximum - trackBar.Minimum) / 10);
                int value;
                try
                {
                    value = Convert.ToInt32(OwnerValue.GetValue(), CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    value = trackBar.Minimum;
                }
                trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, value));
                trackBar.Enabled = !ValueReadOnly;
            }
            finally
            {
                filling = false;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            trackBar.Bounds = new Rectangle(TextRect.Right, 0, Math.Max(0, Width - TextRect.Right), Height);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            trackBar.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PropertyValue value = OwnerValue;
            if (value != null)
            {
                PropertyProgressBarLook look = value.Look as PropertyProgressBarLook;
                string text = trackBar.Value.ToString(value.CultureInfo);
                if (look != null && !string.IsNullOrEmpty(look.Format))
                {
                    text = string.Format(value.CultureInfo, look.Format, trackBar.Value);
                }
                value.OwnerProperty.ParentGrid.DrawManager.DrawPropertyValueBackground(e.Graphics, ClientRectangle, OwnerPropertyEnumerator);
                Rectangle textRect = TextRect;
                textRect.X += PropertyGrid.GlobalTextMargin;
                TextRenderer.DrawText(e.Graphics, text, Font, textRect, value.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            }
            base.OnPaint(e);
        }

        private void CommitTrackBar()
        {
            if (!filling && OwnerValue != null && !ValueReadOnly)
            {
                CommitValue(trackBar.Value);
            }
        }
    }

    /// <summary>The masked text editor: a MaskedTextBox with the mask of the row's PropertyMaskedEditLook.</summary>
    internal sealed class PropInPlaceMaskedTextbox : MaskedTextBox, IInPlaceControl
    {
        private PropertyEnumerator ownerPropertyEnum;

        public PropInPlaceMaskedTextbox()
        {
            BorderStyle = BorderStyle.None;
            TextMaskFormat = MaskFormat.IncludeLiterals;
            InsertKeyMode = InsertKeyMode.Overwrite;
        }

        public PropertyEnumerator OwnerPropertyEnumerator
        {
            get { return ownerPropertyEnum; }
            set
            {
                ownerPropertyEnum = value == null ? null : (PropertyEnumerator)value.Clone();
                PropertyValue propValue = InPlaceEditing.ValueOf(ownerPropertyEnum);
                if (propValue != null && !Focused)
                {
                    PropertyMaskedEditLook look = propValue.Look as PropertyMaskedEditLook;
                    Mask = look == null ? string.Empty : look.Mask;
                    Text = propValue.GetStringValue();
                }
            }
        }

        public bool RealtimeChange { get; set; }

        public bool OnForbidClickThrough(Point point)
        {
            return false;
        }

        public void OnF4()
        {
            Focus();
        }

        public bool OnParentKeyDown(KeyEventArgs e)
        {
            return false;
        }

        public bool GoToNextPropertyOnTab(bool forward)
        {
            return true;
        }

        public bool ScrollValueOnDoubleClick(bool forward, bool force)
        {
            return false;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return InPlaceEditing.ProcessEditorKey(ownerPropertyEnum, keyData, () => Text = ownerPropertyEnum.Property.Value.GetStringValue())
                || base.ProcessDialogKey(keyData);
        }

        protected override void OnLeave(EventArgs e)
        {
            Commit();
            base.OnLeave(e);
        }

        private void Commit()
        {
            PropertyValue value = InPlaceEditing.ValueOf(ownerPropertyEnum);
            if (value != null && !ReadOnly)
            {
                // A text that leaves required positions of the mask empty is refused.
                if (MaskCompleted)
                {
                    InPlaceEditing.CommitValue(ownerPropertyEnum, Text);
                }
                Text = value.GetStringValue();
            }
        }
    }

    /// <summary>
    /// The button editor: the value and a button (<see cref="ButtonText"/>). A click on the
    /// button, Enter or Space raises the grid's PropertyButtonClickedEvent (PreviousValue is the
    /// value before the click).
    /// </summary>
    public class PropInPlaceButton : InPlaceControlBase
    {
        private string buttonText = "...";
        private bool pressed;

        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                buttonText = value ?? string.Empty;
                Invalidate();
            }
        }

        private Rectangle ButtonRect
        {
            get
            {
                int width = Math.Min(Width, TextRenderer.MeasureText(buttonText, Font).Width + 8);
                return new Rectangle(Width - width, 0, width, Height);
            }
        }

        public override bool OnForbidClickThrough(Point point)
        {
            return ButtonRect.Contains(point);
        }

        /// <summary>What the button does.</summary>
        internal virtual void RunButton()
        {
            PropertyEnumerator propEnum = OwnerPropertyEnumerator;
            if (OwnerValue == null)
            {
                return;
            }
            OwnerValue.PreviousValue = OwnerValue.GetValue();
            OwnerValue.OwnerProperty.ParentGrid.RaisePropertyButtonClicked(propEnum);
            if (OwnerValue != null)
            {
                FillFromValue();
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle button = ButtonRect;
            PaintValue(e.Graphics, new Rectangle(0, 0, button.X, Height), null);
            ControlPaint.DrawButton(e.Graphics, button, pressed ? ButtonState.Pushed : ButtonState.Normal);
            TextRenderer.DrawText(e.Graphics, buttonText, Font, button, SystemColors.ControlText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button == MouseButtons.Left && ButtonRect.Contains(e.Location))
            {
                pressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (pressed)
            {
                pressed = false;
                Invalidate();
                if (ButtonRect.Contains(e.Location))
                {
                    RunButton();
                }
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
            {
                RunButton();
                e.Handled = true;
            }
        }
    }

    /// <summary>The font button editor: the button opens a FontDialog on the value's font.</summary>
    internal sealed class PropInPlaceFontButton : PropInPlaceButton
    {
        internal override void RunButton()
        {
            PropertyValue value = OwnerValue;
            if (value == null || value.ReadOnly)
            {
                return;
            }
            using (FontDialog dialog = new FontDialog())
            {
                object current = value.GetValue();
                if (current is Font)
                {
                    dialog.Font = (Font)current;
                }
                else if (current is string)
                {
                    dialog.Font = new Font((string)current, Font.Size);
                }
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    CommitValue(current is string ? (object)dialog.Font.Name : dialog.Font);
                }
            }
        }
    }
}
