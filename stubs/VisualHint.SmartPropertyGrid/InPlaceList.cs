// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// The list editor: the value text (in a text box when editable) and a drop-down button.
    /// The button, F4 and Alt+Down open a drop-down of the displayed values, made of the
    /// IDropDownContent registered for the value's type (a plain list otherwise); a click or
    /// Enter on an entry picks it, unless the content refuses it (GetValue returns null).
    /// Up/Down and the wheel step through the values, a double click cycles them. Without
    /// RealtimeChange the shown value is committed when the editor is left (Enter leaves it).
    /// </summary>
    public class PropInPlaceList : InPlaceControlBase
    {
        private const int WM_MOUSEWHEEL = 0x020A;

        private readonly bool editable;
        private readonly TextBox editBox;
        private string actualText = string.Empty;
        private ToolStripDropDown dropDown;
        private int dropDownClosedAt;

        public PropInPlaceList(bool editable)
        {
            this.editable = editable;
            if (editable)
            {
                editBox = new TextBox { BorderStyle = BorderStyle.None };
                editBox.TextChanged += (sender, e) => actualText = editBox.Text;
                editBox.KeyDown += (sender, e) => OnKeyDown(e);
                editBox.Leave += (sender, e) => ValidateTextInternal();
                Controls.Add(editBox);
            }
        }

        /// <summary>The text shown (and committed by <see cref="ValidateTextInternal"/>).</summary>
        public string ActualText
        {
            get { return actualText; }
            set
            {
                actualText = value ?? string.Empty;
                if (editBox != null && editBox.Text != actualText)
                {
                    editBox.Text = actualText;
                }
                Invalidate();
            }
        }

        /// <summary>True when the row's value is read-only.</summary>
        public bool ReadOnly
        {
            get { return ValueReadOnly; }
        }

        internal bool DroppedDown
        {
            get { return dropDown != null && dropDown.Visible; }
        }

        private Rectangle ButtonRect
        {
            get
            {
                int width = ValueReadOnly ? 0 : Math.Min(SystemInformation.VerticalScrollBarWidth, Width);
                return new Rectangle(Width - width, 0, width, Height);
            }
        }

        private Rectangle TextRect
        {
            get { return new Rectangle(0, 0, Width - ButtonRect.Width, Height); }
        }

        /// <summary>Places the edit box over the value text.</summary>
        public void RepositionChildren()
        {
            if (editBox != null && OwnerValue != null && IsHandleCreated)
            {
                Rectangle textRect;
                using (Graphics graphics = CreateGraphics())
                {
                    textRect = OwnerValue.GetStringValueRect(graphics, TextRect, Point.Empty);
                }
                int height = Math.Min(editBox.PreferredHeight, Height);
                editBox.Bounds = new Rectangle(textRect.X, (Height - height) / 2, Math.Max(0, textRect.Width), height);
                editBox.ReadOnly = ValueReadOnly;
            }
            Invalidate();
        }

        /// <summary>Opens the drop-down, or closes it when open.</summary>
        public override void OnF4()
        {
            if (DroppedDown)
            {
                dropDown.Close(ToolStripDropDownCloseReason.Keyboard);
            }
            else
            {
                ShowDropDown();
            }
        }

        /// <summary>Steps to the next (or previous) displayed value, wrapping round, and commits it.</summary>
        public override bool ScrollValueOnDoubleClick(bool forward, bool force)
        {
            string[] values = ValueReadOnly ? new string[0] : OwnerValue.GetDisplayedValues();
            if (values.Length == 0)
            {
                return false;
            }
            ActualText = values[InPlaceEditing.Cycle(Array.IndexOf(values, ActualText), values.Length, forward)];
            ValidateTextInternal();
            return true;
        }

        internal override void FillFromValue()
        {
            ActualText = OwnerValue.DisplayString;
            RepositionChildren();
        }

        /// <summary>Commits <see cref="ActualText"/> into the row, then shows the value's text (the old one when refused).</summary>
        protected void ValidateTextInternal()
        {
            if (OwnerValue == null)
            {
                return;
            }
            InPlaceEditing.CommitText(OwnerPropertyEnumerator, ActualText);
            ActualText = OwnerValue.DisplayString;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            if (e.KeyCode == Keys.F4 || (e.KeyCode == Keys.Down && e.Alt))
            {
                OnF4();
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                Step(e.KeyCode == Keys.Down);
            }
            else
            {
                return;
            }
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            Focus();
            // A click on the button that has just closed the drop-down must not reopen it.
            if (ButtonRect.Contains(e.Location) && e.Clicks == 1 && unchecked(Environment.TickCount - dropDownClosedAt) > 250)
            {
                ShowDropDown();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left && TextRect.Contains(e.Location))
            {
                ScrollValueOnDoubleClick(true, false);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            for (int i = 0; i < Math.Abs(e.Delta / 120); i++)
            {
                Step(e.Delta < 0);
            }
            HandledMouseEventArgs handled = e as HandledMouseEventArgs;
            if (handled != null)
            {
                handled.Handled = true;
            }
        }

        /// <summary>The wheel is reported with HandledMouseEventArgs, as the callers expect.</summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_MOUSEWHEEL)
            {
                base.WndProc(ref m);
                return;
            }
            long wParam = m.WParam.ToInt64();
            long lParam = m.LParam.ToInt64();
            Point point = PointToClient(new Point((short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF)));
            OnMouseWheel(new HandledMouseEventArgs(MouseButtons.None, 0, point.X, point.Y, (short)((wParam >> 16) & 0xFFFF)));
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (editBox != null && editBox.Visible)
            {
                editBox.Focus();
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (!RealtimeChange && !ContainsFocus)
            {
                ValidateTextInternal();
            }
            base.OnLostFocus(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible && DroppedDown)
            {
                dropDown.Close();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            RepositionChildren();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintValue(e.Graphics, TextRect, ActualText);
            if (ButtonRect.Width > 0)
            {
                ControlPaint.DrawComboButton(e.Graphics, ButtonRect, DroppedDown ? ButtonState.Pushed : ButtonState.Normal);
            }
            base.OnPaint(e);
        }

        /// <summary>Steps to the next (or previous) displayed value without wrapping; commits it when RealtimeChange.</summary>
        private void Step(bool forward)
        {
            string[] values = ValueReadOnly ? new string[0] : OwnerValue.GetDisplayedValues();
            int index = Array.IndexOf(values, ActualText) + (forward ? 1 : -1);
            if (index < 0 || index >= values.Length)
            {
                return;
            }
            ActualText = values[index];
            if (RealtimeChange)
            {
                ValidateTextInternal();
            }
        }

        private void ShowDropDown()
        {
            PropertyValue value = OwnerValue;
            if (ValueReadOnly || DroppedDown || !IsHandleCreated)
            {
                return;
            }

            IDropDownContent content = value.OwnerProperty.ParentGrid.CreateDropDownContent(value.ValueType) ?? new DropDownListContent();
            Control control = (Control)content;
            control.Font = value.Font;
            content.InitializeContent((PropertyEnumerator)OwnerPropertyEnumerator.Clone(), null);
            control.Width = Math.Max(control.Width, Width);

            ToolStripControlHost host = new ToolStripControlHost(control)
            {
                AutoSize = false,
                Size = control.Size,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            dropDown = new EditorDropDown { Padding = Padding.Empty, DropShadowEnabled = false };
            dropDown.Items.Add(host);
            control.MouseUp += (sender, e) =>
            {
                ListBox listBox = control as ListBox;
                bool onSelection = listBox == null || listBox.IndexFromPoint(e.Location) == content.GetSelectedIndex();
                if (e.Button == MouseButtons.Left && content.HasToBeClosedOnClick() && onSelection)
                {
                    Pick(content);
                }
            };
            control.PreviewKeyDown += (sender, e) => e.IsInputKey |= e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape;
            control.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    Pick(content);
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    dropDown.Close(ToolStripDropDownCloseReason.Keyboard);
                }
            };
            ToolStripDropDown shown = dropDown;
            shown.Closed += (sender, e) =>
            {
                dropDownClosedAt = Environment.TickCount;
                dropDown = null;
                // The focus was in the drop-down: back to the editor, unless a click elsewhere took it.
                if (e.CloseReason != ToolStripDropDownCloseReason.AppClicked && Visible)
                {
                    Focus();
                }
                Invalidate();
                shown.BeginInvoke(new Action(shown.Dispose));
            };
            shown.Show(this, new Point(0, Height));
            control.Focus();
            Invalidate();
        }

        /// <summary>Takes the content's value (null: the entry cannot be picked), closes the drop-down and commits it.</summary>
        private void Pick(IDropDownContent content)
        {
            object picked = content.GetValue();
            if (picked == null || dropDown == null)
            {
                return;
            }
            dropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
            string text = picked as string;
            if (text == null)
            {
                CommitValue(picked);
                return;
            }
            ActualText = text;
            if (RealtimeChange)
            {
                ValidateTextInternal();
            }
        }

        /// <summary>
        /// The drop-down. Mono gives it the keys typed while it is shown, and its item navigation
        /// would take the arrows, Enter and Escape: they are left to the hosted content. Mono
        /// also keeps a drop-down shown without an owner item as that keyboard capture when
        /// code closes it (only a click elsewhere releases it): keys go to it, and once it is
        /// disposed the next click fails in Application.RunLoop. A click on an item releases
        /// the capture, so each close is reported as a click on the hosted content.
        /// </summary>
        private sealed class EditorDropDown : ToolStripDropDown
        {
            protected override bool ProcessDialogKey(Keys keyData)
            {
                return false;
            }

            protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
            {
                if (Items.Count > 0)
                {
                    OnItemClicked(new ToolStripItemClickedEventArgs(Items[0]));
                }
                base.OnClosed(e);
            }
        }
    }

    /// <summary>The drop-down content used when none is registered for the value's type: the displayed values.</summary>
    internal sealed class DropDownListContent : ListBox, IDropDownContent
    {
        public DropDownListContent()
        {
            IntegralHeight = false;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public void InitializeContent(PropertyEnumerator propEnum, object valueKey)
        {
            PropertyValue value = valueKey == null ? propEnum.Property.Value : propEnum.Property.GetValue(valueKey);
            string[] values = value.GetDisplayedValues();
            Items.AddRange(values);
            int width = 0;
            foreach (string text in values)
            {
                width = Math.Max(width, TextRenderer.MeasureText(text, Font).Width);
            }
            Width = width + 2 * PropertyGrid.GlobalTextMargin + SystemInformation.VerticalScrollBarWidth;
            Height = Math.Max(ItemHeight, Math.Min(200, ItemHeight * values.Length)) + 2;
            SelectedIndex = Array.IndexOf(values, value.DisplayString);
        }

        public int GetSelectedIndex()
        {
            return SelectedIndex;
        }

        public object GetValue()
        {
            return SelectedItem == null ? null : Convert.ToString(SelectedItem, CultureInfo.CurrentCulture);
        }

        public bool HasToBeClosedOnClick()
        {
            return true;
        }
    }
}
