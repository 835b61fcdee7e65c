using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using VisualHint.SmartPropertyGrid;
using PropertyValue = VisualHint.SmartPropertyGrid.PropertyValue;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// In-place editor that pairs a text box (mEdit) with a push button drawn at the right edge.
    /// Focus that arrives at the control itself is passed on to the text box, except where
    /// _dontTransferFocus is set.
    /// </summary>
    internal class CheckedInPlaceEditButton : ContainerControl, IInPlaceControl
    {
        /// <summary>
        /// Defaults to a non-editable text box and a button captioned "...".
        /// </summary>
        public CheckedInPlaceEditButton(IPropertyConfiguratorContext context, IPropertyValue propertyValue) : this(context, propertyValue, false, "...")
        {
        }

        public CheckedInPlaceEditButton(IPropertyConfiguratorContext context, IPropertyValue propertyValue, bool editable, string buttonText)
        {
            // mEdit is created before ButtonText is assigned, because the ButtonText setter calls
            // RepositionChildren, which lays out mEdit.
            mEdit = new CheckedInPlacePropertyValueTextBox(context, false, false);
            mEdit.Parent = this;
            mEdit.Text = Text;
            mEdit.TabStop = false;

            mEdit.PropertyValue = propertyValue;

            mEdit.LostFocus += new EventHandler(OnChildLostFocus);

            // A non-editable box is both read-only and disabled, so it cannot take keyboard input.
            mEdit.ReadOnly = !editable;
            mEdit.Enabled = editable;

            // The control paints its whole client area in OnPaint. Opaque and AllPaintingInWmPaint
            // skip the background erase, and double buffering avoids flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Arrow;

            ButtonText = buttonText;
        }

        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                RepositionChildren();
            }
        }
        public PropertyEnumerator OwnerPropertyEnumerator
        {
            get
            {
                return mOwnerPropertyEnum;
            }
            set
            {
                // This control keeps its own clone of the enumerator, while the text box is given
                // the caller's instance.
                mOwnerPropertyEnum = (PropertyEnumerator)(value.Clone());

                if (mEdit != null)
                {
                    mEdit.OwnerPropertyEnumerator = value;

                    // The text is refreshed from the property only when the box is not focused and
                    // its text is validated, so text being typed is not overwritten.
                    if (mEdit.TextValidated && !mEdit.Focused)
                    {
                        if (mEdit.Text != mOwnerPropertyEnum.Property.Value.DisplayString)
                        {
                            mEdit.Text = mOwnerPropertyEnum.Property.Value.DisplayString;
                        }
                    }
                    else
                    {
                        // In every other case the box is reset to this control's Text.
                        mEdit.Text = Text;
                    }
                }
            }
        }

        public bool ReadOnly
        {
            get
            {
                // Reads through mOwnerPropertyEnum, so OwnerPropertyEnumerator must be set before
                // layout, painting or key handling use ReadOnly.
                return mOwnerPropertyEnum.Property.Value.ReadOnly;
            }
        }
        /// <summary>
        /// Returns 0 when read-only, so the text area takes the full width. Otherwise the width is
        /// the caption width plus 6 px; for example, a caption measured at 12 px gives a button 18
        /// px wide. A Graphics is created and disposed here only when none is passed in.
        /// </summary>
        protected int GetButtonWidth(Graphics graphics)
        {
            if (ReadOnly)
            {
                return 0;
            }

            Graphics gr;

            if (graphics == null)
            {
                gr = CreateGraphics();
            }
            else
            {
                gr = graphics;
            }

            int width = Size.Round(gr.MeasureString(_buttonText, Font)).Width + 6;

            if (graphics == null)
            {
                gr.Dispose();
            }

            return width;
        }

        /// <summary>
        /// The button spans the full height at the right edge and is zero-wide when read-only.
        /// </summary>
        protected Rectangle GetButtonRect(Graphics graphics)
        {
            int buttonWidth = GetButtonWidth(graphics);

            // Button sits at the right edge
            return new Rectangle(Width - buttonWidth, 0, buttonWidth, Height);
        }
        /// <summary>
        /// Places the text box to the left of the button. Once the client area has width, this
        /// dereferences mOwnerPropertyEnum.
        /// </summary>
        public void RepositionChildren()
        {
            forceButtonFocusRect = false;

            if (mEdit != null)
            {
                Rectangle clientRect = ClientRectangle;

                if (clientRect.Width > 0)
                {
                    // EM_GETMARGINS packs the left margin in the low word and the right margin in
                    // the high word. Their sum is the narrowest width that can show any text.
                    int margins = Win32Calls.SendMessage(mEdit.Handle, Win32Calls.EM_GETMARGINS, 0, 0);
                    int textMargin = Win32Calls.LoWord(margins) + Win32Calls.HiWord(margins);

                    // An EditboxLeftMargin of -1 leaves the box at x 0. Otherwise the box shifts
                    // by the difference; for example, a global margin of 4 and a left margin of 1
                    // start it at x 3.
                    int margin = (mOwnerPropertyEnum.Property.Value.EditboxLeftMargin == -1) ? 0 : (VisualHint.SmartPropertyGrid.PropertyGrid.GlobalTextMargin - mOwnerPropertyEnum.Property.Value.EditboxLeftMargin);

                    int buttonWidth = GetButtonWidth(null);

                    Rectangle editRect = new Rectangle(margin, 0, clientRect.Width - buttonWidth - margin, clientRect.Height);

                    editRect.Y += 1;
                    editRect.Height -= 1;

                    // If the box is too narrow to show text it is hidden, and nothing is centered.
                    if (editRect.Width <= textMargin)
                    {
                        mEdit.Visible = false;
                    }
                    else
                    {
                        mEdit.Visible = true;
            
                        // Vertically center embedded edit control
                        Win32Calls.TEXTMETRIC tm = new Win32Calls.TEXTMETRIC();
                        Graphics gr = CreateGraphics();
                        Win32Calls.GetTextMetrics(gr, Font, ref tm);
                        gr.Dispose();

                        // Example: a box height of 19 and a font height of 15 leave 4 px, so the
                        // box moves down 2 px and loses 2 px of height.
                        int space = editRect.Height - tm.tmHeight;
                        editRect.Y += space / 2;
                        editRect.Height -= space / 2;

                        mEdit.Invalidate();
                        mEdit.Bounds = editRect;
                    }
                }
            }

            // false repaints this control only, not the text box.
            Invalidate(false);
        }
        /// <summary>
        /// Records the window that lost focus for the later OnLostFocus call. Focus arriving from
        /// elsewhere goes to the text box. Focus coming back from the text box itself is handed to
        /// the parent instead.
        /// </summary>
        protected virtual void OnWmSetFocus(FocusEventArgs e)
        {
            _wmFocusMissingArg = e.FocusControl;
            forceButtonFocusRect = false;

            if (mEdit != null)
            {
                if (!_dontTransferFocus)
                {
                    if (e.FocusControl != mEdit)
                    {
                        mEdit.Focus();
                    }
                    else if (e.FocusControl == mEdit)
                    {
                        Parent.Focus();
                    }
                }
            }
            else
            {
                // Without a text box, the control keeps focus itself and repaints to show the
                // focus cue.
                Invalidate();// Requested to draw focus box
            }
        }
        /// <summary>
        /// The value is committed here only when there is no text box. PropertyChanged is raised
        /// only if the value's string form actually changed.
        /// </summary>
        protected virtual void OnWmKillFocus(FocusEventArgs e)
        {
            _wmFocusMissingArg = e.FocusControl;
            forceButtonFocusRect = false;

            if (mEdit == null)
            {
                Invalidate(); // Remove focus box

                PropertyValue value = mOwnerPropertyEnum.Property.Value;

                if (value != null)
                {
                    string prevValue = value.GetStringValue();
                    mOwnerPropertyEnum.Property.Value.PreviousValue = mOwnerPropertyEnum.Property.Value.GetValue();

                    value.SetValue(Text);

                    if (value.GetStringValue() != prevValue)
                    {
                        ((PropertyEditor)mOwnerPropertyEnum.Property.ParentGrid).NotifyPropertyChanged(new VisualHint.SmartPropertyGrid.PropertyChangedEventArgs(mOwnerPropertyEnum));
                    }

                    Parent.Invalidate();
                }
            }
        }
        /// <summary>
        /// Focus moves to the parent before the grid's button handler runs. PreviousValue holds the
        /// value from before the click. The text box then shows whatever the handler left in the
        /// property.
        /// </summary>
        protected virtual void RunButton()
        {
            Parent.Focus();

            VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs bea = new VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs(mOwnerPropertyEnum);
            mOwnerPropertyEnum.Property.Value.PreviousValue = mOwnerPropertyEnum.Property.Value.GetValue();

            ((PropertyEditor)mOwnerPropertyEnum.Property.ParentGrid).OnPropertyValueButtonClicked(bea);

            if (mEdit != null)
            {
                mEdit.Text = mOwnerPropertyEnum.Property.Value.DisplayString;
            }
        }
        /// <summary>
        /// Font, BackColor and ForeColor are copied to the text box so both parts look alike.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;

                if (mEdit != null)
                {
                    mEdit.Font = value;
                }
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {

            // Because of the Opaque style, this background must cover the whole client area before
            // anything else is drawn.
            mOwnerPropertyEnum.Property.ParentGrid.DrawManager.DrawPropertyValueBackground(e.Graphics, ClientRectangle, mOwnerPropertyEnum);
            Rectangle buttonRect = GetButtonRect(e.Graphics);

            // Button

            if (!ReadOnly)
            {
                if (Application.RenderWithVisualStyles)
                {
                    VisualStyleElement buttonElement;

                    // A pushed button whose cursor has left it is drawn Hot rather than Pressed.
                    // The classic path likewise shows Pushed only while pushed and hovered.
                    if (_pushed)
                    {
                        buttonElement = _mouseOver ? VisualStyleElement.Button.PushButton.Pressed : VisualStyleElement.Button.PushButton.Hot;
                    }
                    else
                    {
                        buttonElement = _mouseOver ? VisualStyleElement.Button.PushButton.Hot : VisualStyleElement.Button.PushButton.Normal;
                    }

                    VisualStyleRenderer buttonRenderer = new VisualStyleRenderer(buttonElement);
                    buttonRenderer.DrawBackground(e.Graphics, buttonRect);
                    Win32Calls.DrawText(e.Graphics, _buttonText, ref buttonRect, Font, OwnerPropertyEnumerator.Property.Value.ForeColor,
                        Win32Calls.DT_CENTER | Win32Calls.DT_VCENTER | Win32Calls.DT_SINGLELINE);
                }
                else
                {
                    ControlPaint.DrawButton(e.Graphics, buttonRect, _pushed && _mouseOver ? ButtonState.Pushed : ButtonState.Normal);

                    StringFormat format = (StringFormat)StringFormat.GenericDefault.Clone();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;

                    Brush brush = new SolidBrush(Color.Black);
                    e.Graphics.DrawString(_buttonText, Font, brush, buttonRect, format);
                    brush.Dispose();
                }

                // forceButtonFocusRect is set only by Tab navigation in ProcessDialogKey, and
                // mouse, focus and key handlers clear it again.
                if (Focused || forceButtonFocusRect)
                {
                    // Draw mini focus rect inside the button
                    Rectangle focusRect = buttonRect;
                    // Inset 3 px so the cue sits inside the button border.
                    focusRect.Inflate(-3, -3);

                    ControlPaint.DrawFocusRectangle(e.Graphics, focusRect);
                }
            }

            // Text

            if (mEdit == null)
            {
                Rectangle textRect = ClientRectangle;
                // The text stops 1 px short of the button.
                textRect.Width -= (buttonRect.Width + 1);

                Color col;

                if (!mOwnerPropertyEnum.Property.Enabled)
                {
                    col = SystemColors.GrayText;
                }
                else
                {
                    col = mOwnerPropertyEnum.Property.Value.ForeColor;
                }

                // TextBox isn't there yet, so PropertyValue has to draw the text for us..
                mOwnerPropertyEnum.Property.Value.DrawValue(e.Graphics, textRect, col, mOwnerPropertyEnum, null);
            }

            base.OnPaint(e);
        }


        /// <summary>
        /// Any move or resize redoes the layout of the text box.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            RepositionChildren();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RepositionChildren();
        }

        /// <summary>
        /// Lost focus is reported only once the text box holds validated text. It passes on the
        /// recorded focus target and whether a key caused the leave, then clears that key flag.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            forceButtonFocusRect = false;

            if (mEdit.TextValidated)
            {
                _pushed = false;
                Invalidate();
                base.OnLostFocus(new VisualHint.SmartPropertyGrid.FocusEventArgs(_wmFocusMissingArg, _leaveKey));
                _leaveKey = false;
            }
        }
        /// <summary>
        /// Expects the text box to raise LostFocus with a FocusEventArgs. A keyboard leave moves
        /// focus to the parent, so this control's own lost-focus path reports it.
        /// </summary>
        private void OnChildLostFocus(object source, EventArgs e)
        {
            forceButtonFocusRect = false;
            _leaveKey = (e as VisualHint.SmartPropertyGrid.FocusEventArgs).LeaveKey;
            if (_leaveKey)
            {
                Parent.Focus();
            }
            else
            {
                base.OnLostFocus(e);
            }
        }

        /// <summary>Callback for notifying messages focus control</summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // WParam is the other window in the focus change. FromHandle returns null when that
            // window is not a managed control.
            if (m.Msg == Win32Calls.WM_SETFOCUS)
            { // focus control must be passed to OnGotFocus(), be it an owner of a handle or not
                OnWmSetFocus(new FocusEventArgs(Control.FromHandle(m.WParam), false));
            }
            else if (m.Msg == Win32Calls.WM_KILLFOCUS)
            { // focus control must be passed to OnLostFocus(), be it an owner of a handle or not
                OnWmKillFocus(new FocusEventArgs(Control.FromHandle(m.WParam), false));
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// Posts the typed character to the text box as WM_CHAR when this control is not the one
        /// holding focus.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (mEdit != null && !this.Focused)
            {
                Win32Calls.PostMessage(mEdit.Handle, Win32Calls.WM_CHAR, (int)e.KeyChar, 0);
            }
        }

        /// <summary>
        /// A press inside the button captures the mouse, so the release still arrives if it happens
        /// outside. _dontTransferFocus keeps focus on this control rather than passing it to the
        /// text box.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            forceButtonFocusRect = false;

            if (e.Button == MouseButtons.Left)
            {
                Graphics gr = CreateGraphics();

                if (GetButtonRect(gr).Contains(e.Location))
                {
                    _pushed = true;
                    this.Capture = true;
                    Invalidate(false);
                }

                gr.Dispose();

                _dontTransferFocus = true;
                Focus();
                _dontTransferFocus = false;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _mouseOver = false;
            Invalidate(false);

            base.OnMouseLeave(e);
        }


        /// <summary>
        /// Repaints only when the hover state changes.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool prevMouseOver = _mouseOver;
            Graphics gr = CreateGraphics();
            _mouseOver = GetButtonRect(gr).Contains(e.Location);
            gr.Dispose();

            if (prevMouseOver != _mouseOver)
            {
                Invalidate(false);
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// The button runs only if the left button is released inside it. A release outside just
        /// clears the pressed state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            forceButtonFocusRect = false;

            if (_pushed && (e.Button == MouseButtons.Left))
            {
                this.Capture = false;
                _pushed = false;
                _mouseOver = false;
                Invalidate(false);

                Graphics gr = CreateGraphics();

                if (GetButtonRect(gr).Contains(e.Location))
                {
                    RunButton();
                }

                gr.Dispose();
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Enter and Space act like a click: they show the pressed look on key down and run the
        /// button on key up.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter || e.KeyData == Keys.Space)
            {
                _mouseOver = true;
                _pushed = true;
                Invalidate(false);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter || e.KeyData == Keys.Space)
            {
                _mouseOver = false;
                _pushed = false;
                Invalidate(false);
                RunButton();
            }
        }

        /// <summary>
        /// Enter must count as an input key, or it never reaches OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// Escape leaves to the parent and marks the leave as keyboard-driven. Tab moves between
        /// the text box and the button when the grid's NavigationKeyMode allows it; any other Tab
        /// goes to the base handling.
        /// </summary>
        [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = (keyData & Keys.KeyCode);
            forceButtonFocusRect = false;

            if (key == Keys.Escape)
            {
                _pushed = false;
                _leaveKey = true;
                Parent.Focus();
                return true;
            }
            else if (key == Keys.Tab && mEdit != null && !ReadOnly)
            {
                // No Shift modifier means forward.
                bool forward = (keyData & Keys.Shift) == 0;

                if (forward && mEdit.Focused)
                {
                    // Forward Tab from the text box reaches the button only if Tab navigation is
                    // on, or both Enter and Space navigation are on.
                    if (((mOwnerPropertyEnum.Property.ParentGrid.NavigationKeyMode & NavigationKeyMode.Tab) != 0) ||
                        (((mOwnerPropertyEnum.Property.ParentGrid.NavigationKeyMode & NavigationKeyMode.Enter) != 0) &&
                        ((mOwnerPropertyEnum.Property.ParentGrid.NavigationKeyMode & NavigationKeyMode.Space) != 0)))
                    {
                        // Move focus from textbox to button

                        _dontTransferFocus = true;
                        Focus();
                        Invalidate(false);
                        _dontTransferFocus = false;

                        forceButtonFocusRect = true;

                        return true;
                    }
                }
                else if (!forward && mEdit.Focused)
                {
                    forceButtonFocusRect = false;

                    if ((mOwnerPropertyEnum.Property.ParentGrid.NavigationKeyMode & NavigationKeyMode.Tab) != 0)
                    {
                        Parent.Focus();
                        return true;
                    }
                }
                else if (!forward && Focused)
                {
                    // Move focus from button to textbox

                    forceButtonFocusRect = true;

                    // The whole text is selected so typing replaces it.
                    mEdit.Focus();
                    mEdit.SelectAll();

                    Invalidate(false);

                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;

                if (mEdit != null)
                {
                    mEdit.BackColor = value;
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;

                if (mEdit != null)
                {
                    mEdit.ForeColor = value;
                }
            }
        }
        /// <summary>
        /// True when pt lies on the button.
        /// </summary>
        public bool OnForbidClickThrough(Point pt)
        {
            Graphics gr = CreateGraphics();
            bool ret = GetButtonRect(gr).Contains(pt);
            gr.Dispose();
            return ret;
        }

        /// <summary>
        /// Focus() goes through WM_SETFOCUS, which passes focus on to the text box.
        /// </summary>
        public void OnF4()
        {
            Focus();
        }

        public bool OnParentKeyDown(KeyEventArgs e)
        {
            if (mEdit != null)
            {
                if (mEdit.OnParentKeyDown(e))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public bool RealtimeChange
        {
            get
            {
                return true;
            }
            set
            {
                // read-only property
            }
        }

        /// <summary>
        /// Tells the grid when Tab should leave this property. Forward Tab leaves when there is no
        /// editable box or the button already has focus. Backward Tab leaves when there is no box
        /// or the text box has focus. Otherwise Tab stays inside the control.
        /// </summary>
        public bool GoToNextPropertyOnTab(bool forward)
        {
            forceButtonFocusRect = false;

            if (forward)
            {
                if (mEdit == null || ReadOnly)
                {
                    return true;
                }
                else if (Focused)
                {
                    return true;
                }
            }
            else
            {
                if (mEdit == null)
                {
                    return true;
                }
                else if (mEdit.Focused)
                {
                    return true;
                }
            }
            return false;
        }
        public virtual bool ScrollValueOnDoubleClick(bool forward, bool force)
        {
            return false;
        }

        protected CheckedInPlacePropertyValueTextBox mEdit;

        /// <summary>
        /// Set only around Focus() calls that must leave focus on this control rather than on the
        /// text box.
        /// </summary>
        private bool _dontTransferFocus;
        private string _buttonText;

        protected PropertyEnumerator mOwnerPropertyEnum;

        private bool _pushed;
        private bool _mouseOver;

        private bool _leaveKey;

        bool forceButtonFocusRect;

        /// <summary>
        /// The other window from the last focus message, or null when it has no managed control.
        /// </summary>
        private Control _wmFocusMissingArg = null;
    }
}
