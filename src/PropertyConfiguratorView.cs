/*
 * Supplies the WinForms pieces of the property configurator: a double-buffered split container, a
 * dialog button bar, a keyboard-driven resize gripper, in-place editors for the property grid that
 * check typed text before it is stored, and a few adapters. The button bar and the gripper both
 * size themselves in response to size changes. The in-place text box is driven by focus and
 * validation events and keeps its state in a few flags that decide whether text is checked again.
 * In the adapter namespace, arithmetic over a generic type is built at run time and cached per
 * closed type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;
using VisualHint.SmartPropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    internal class PropertyConfiguratorSplitContainer : SplitContainer
    {
        public PropertyConfiguratorSplitContainer()
        {
            // Double buffering plus painting everything in WM_PAINT avoids flicker when the
            // splitter is dragged; UpdateStyles applies the style bits at once.
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Returns early if already disposed, so a second Dispose call does not reach the base
            // class.
            if (IsDisposed) return;
            base.Dispose(disposing);
        }
    }

    [Localizable(true)]
    internal class PropertyConfiguratorButtonPanel : FlowLayoutPanel
    {
        /// <summary>
        /// Used with BeginInvoke so that a status change raised on another thread is replayed on
        /// the thread that owns this panel.
        /// </summary>
        protected delegate void ThreadSafeDialogReadOnlyStatusChanged(object sender, DialogReadOnlyStatusChangedEventArgs e);
        private PropertyConfiguratorDialogButton buttonOk;
        private PropertyConfiguratorDialogButton buttonCancel;
        private PropertyConfiguratorDialogButton buttonApply;
        private PropertyConfiguratorDialogButton buttonHelp;
        /// <summary>
        /// Taken from a freshly created default Button, so every dialog button is at least as large
        /// as a standard WinForms button.
        /// </summary>
        private Size buttonMinSize;
        private IPropertyConfiguratorContext configuratorContext;

        /// <summary>
        /// Tab indices are given in sequence from tabStartIndex: OK gets n, Cancel n+1, Apply n+2
        /// and Help n+3. Apply starts disabled.
        /// </summary>
        public PropertyConfiguratorButtonPanel(IPropertyConfiguratorContext configuratorContext, int tabStartIndex)
        {
            this.configuratorContext = configuratorContext;
            DoubleBuffered = true;
            buttonOk = new PropertyConfiguratorDialogButton();
            buttonCancel = new PropertyConfiguratorDialogButton();
            buttonApply = new PropertyConfiguratorDialogButton();
            buttonHelp = new PropertyConfiguratorDialogButton();
            // Layout is suspended while the four buttons are set up and parented, and resumed once
            // at the end without forcing a layout pass.
            this.SuspendLayout();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();

            Button button = new Button();
            this.buttonMinSize = button.Size;
            //
            // OKButton
            //
            this.buttonOk.Name = "OkButton";
            this.buttonOk.TabStop = true;
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.MinimumSize = this.buttonMinSize;
            this.buttonOk.TabIndex = tabStartIndex;
            this.buttonOk.DialogResult = DialogResult.OK;
            tabStartIndex++;
            //
            // CancelButton
            //
            this.buttonCancel.Name = "CancelButton";
            this.buttonCancel.TabStop = true;
            this.buttonCancel.TabIndex = tabStartIndex;
            this.buttonCancel.MinimumSize = this.buttonMinSize;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            tabStartIndex++;
            //
            // ApplyButton
            //
            this.buttonApply.Name = "ApplyButton";
            this.buttonApply.TabStop = true;
            this.buttonApply.TabIndex = tabStartIndex;
            this.buttonApply.MinimumSize = this.buttonMinSize;
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.TabIndex = tabStartIndex;
            this.buttonApply.Enabled = false;
            tabStartIndex++;
            //
            // HelpButton
            //
            this.buttonHelp.Name = "HelpButton";
            this.buttonHelp.TabStop = true;
            this.buttonHelp.TabIndex = tabStartIndex;
            this.buttonHelp.MinimumSize = this.buttonMinSize;
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.TabIndex = tabStartIndex;

            // Captions come from the resource table in the culture held by the configurator
            // context, so the buttons follow the configurator's language, not the thread's UI
            // culture.
            this.buttonOk.Text = torneTec.ConfigurationDesk.PropertyConfiguration.Properties.Resources.ResourceManager.GetString("ButtonTextOK", configuratorContext.Language);
            this.buttonCancel.Text = torneTec.ConfigurationDesk.PropertyConfiguration.Properties.Resources.ResourceManager.GetString("ButtonTextCancel", configuratorContext.Language);
            this.buttonApply.Text = torneTec.ConfigurationDesk.PropertyConfiguration.Properties.Resources.ResourceManager.GetString("ButtonTextApply", configuratorContext.Language);
            this.buttonHelp.Text = torneTec.ConfigurationDesk.PropertyConfiguration.Properties.Resources.ResourceManager.GetString("ButtonTextHelp", configuratorContext.Language);

            // A FlowLayoutPanel lays out children in the order they join Controls, so this order
            // of Parent assignments (Help, Apply, Cancel, OK) sets the order of the buttons on
            // screen.
            this.buttonHelp.Parent = this;
            this.buttonApply.Parent = this;
            this.buttonCancel.Parent = this;
            this.buttonOk.Parent = this;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it posts itself with BeginInvoke and
        /// returns before the buttons change. A read-only dialog hides OK and Apply and relabels
        /// Cancel with the localized close text; otherwise both are shown again and Cancel gets its
        /// cancel text back.
        /// </summary>
        internal void DialogReadOnlyStatusChanged(object sender, DialogReadOnlyStatusChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ThreadSafeDialogReadOnlyStatusChanged(DialogReadOnlyStatusChanged), new object[] { sender, e });
            }
            else
            {
                if(e.ReadOnly)
                {
                    this.buttonOk.Visible = false;
                    this.buttonApply.Visible = false;
                    this.buttonCancel.Text = torneTec.ConfigurationDesk.PropertyConfiguration.Properties.Resources.ResourceManager.GetString("ButtonTextClose", configuratorContext.Language);
                }
                else
                {
                    this.buttonOk.Visible = true;
                    this.buttonApply.Visible = true;
                    this.buttonCancel.Text = torneTec.ConfigurationDesk.PropertyConfiguration.Properties.Resources.ResourceManager.GetString("ButtonTextCancel", configuratorContext.Language);
                }
            }
        }

        /// <summary>
        /// Splits the client width evenly over all children, hidden ones included, less two frame
        /// borders each. Example: width 400, four buttons, frame border 4 gives 400 / 4 - 8 = 92.
        /// Widths change only if that share is above the minimum button width and at least one
        /// button is off its preferred width or wider than the share. Then every button gets the
        /// same width: the largest preferred width, capped at the share. With preferred widths 75,
        /// 75, 80 and 110 and a share of 92, all four become 92.
        /// </summary>
        private void CalculateAndSetButtonWidth()
        {
            if (this.Controls.Count > 0)
            {
                // Integer division, so any remainder in pixels is left unused.
                int buttonsWidth = this.ClientSize.Width / this.Controls.Count - (2 * SystemInformation.FrameBorderSize.Width);
                if (this.buttonMinSize.Width < buttonsWidth)
                {
                    Size maxButtonSize = new Size(buttonsWidth, this.buttonMinSize.Height);
                    int longestControlWidth = 0;
                    bool isLongerThanButtons = false;
                    foreach (Control control in this.Controls)
                    {
                        // A control counts as fitting only if it already sits at its preferred
                        // width and that width is within the share; any other control triggers the
                        // equal-width pass below.
                        if (control.Size.Width == control.GetPreferredSize(maxButtonSize).Width && control.Size.Width <= maxButtonSize.Width)
                        {
                        }
                        else
                        {
                            isLongerThanButtons = true;
                        }

                        if (control.GetPreferredSize(maxButtonSize).Width > longestControlWidth)
                        {
                            longestControlWidth = control.GetPreferredSize(maxButtonSize).Width;
                        }
                    }

                    if (isLongerThanButtons)
                    {
                        for (int i = 0; i < this.Controls.Count; i++)
                        {
                            this.Controls[i].Width = longestControlWidth < maxButtonSize.Width ? longestControlWidth : maxButtonSize.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widths are computed before the base call raises SizeChanged, so handlers of that event
        /// already see the new button widths.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            CalculateAndSetButtonWidth();
            base.OnSizeChanged(e);
        }

        internal Button OKButton
        {
            get
            {
                return buttonOk;
            }
        }

        internal Button ApplyButton
        {
            get
            {
                return buttonApply;
            }
        }

        internal Button CancelButton
        {
            get
            {
                return buttonCancel;
            }
        }
        internal Button HelpButton
        {
            get
            {
                return buttonHelp;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Small size-grip control for a Form. It stays in the bottom-right corner and lets the
    /// keyboard move the form with the arrow keys or resize it with Shift plus an arrow. Ctrl
    /// selects the larger step. When hidden it shrinks to zero size but stays a tab stop.
    /// </summary>
    internal class GripperControl : Control
    {
        private bool hidden;
        private Size gripSize;
        private Color focusColor;
        private int minStep;
        private int maxStep;

        /// <summary>
        /// A null parent throws ArgumentNullException; all setup happens only with a parent. The
        /// control subscribes to the parent's SizeChanged to reposition itself. Its location is set
        /// only when that event fires, and the bottom-right anchor holds it in the corner after
        /// that.
        /// </summary>
        public GripperControl(bool hidden, Form parent)
        {
            if (parent != null)
            {
                Name = "Gripper";
                Parent = parent;
                Dock = DockStyle.None;

                parent.SizeChanged += new EventHandler(Parent_SizeChanged);
                SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();

                TabStop = true;
                TabIndex = 0;
                minStep = PropertyConfiguratorConstants.GRIPPER_DEFAULT_MINIMUM_STEPSIZE;
                maxStep = PropertyConfiguratorConstants.GRIPPER_DEFAULT_MAXIMUM_STEPSIZE;

                ResizeRedraw = true;
                // The focus grip colour comes from the back colour and is recomputed in
                // OnBackColorChanged, so the two stay matched.
                focusColor = ControlPaint.LightLight(BackColor);
                Visible = true;
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                gripSize = new Size(PropertyConfiguratorConstants.GRIPPER_DEFAULT_WIDTH, PropertyConfiguratorConstants.GRIPPER_DEFAULT_HEIGHT);
                if (!hidden)
                {
                    Size = gripSize;
                    BringToFront();
                }
                else
                {
                    Size = new Size(0, 0);
                    SendToBack();
                }
                this.hidden = hidden;
            }
            else
            {
                throw new ArgumentNullException("parent");
            }
        }

        /// <summary>
        /// Places the grip one pixel in from the parent's bottom-right client corner. Example: a
        /// 300x200 client area with a 16x16 grip gives a location of (283, 183).
        /// </summary>
        public void Parent_SizeChanged(object sender, EventArgs e)
        {
            Location = new Point(Parent.ClientRectangle.Right - this.Size.Width - 1, Parent.ClientRectangle.Bottom - this.Size.Height - 1);
        }

        /// <summary>
        /// Paints nothing of its own when hidden. Otherwise it fills the back colour and draws the
        /// size grip. When focused it uses the lighter colour and outlines the client area with a
        /// red triangle: the bottom edge, the right edge, and the diagonal from the top-right
        /// corner to the bottom-left.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Hidden)
            {
                SolidBrush tmpBrush = new SolidBrush(BackColor);
                Pen pen = null;
                try
                {
                    e.Graphics.FillRectangle(tmpBrush, ClientRectangle);

                    if (ContainsFocus)
                    {
                        pen = new Pen(System.Drawing.Color.Red);
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        pen.Width = 1.0f;
                        ControlPaint.DrawSizeGrip(e.Graphics, focusColor, ClientRectangle);
                        e.Graphics.DrawLine(pen, new Point(ClientRectangle.Left, ClientRectangle.Bottom - 1), new Point(ClientRectangle.Right - 1, ClientRectangle.Bottom - 1));
                        e.Graphics.DrawLine(pen, new Point(ClientRectangle.Right - 1, ClientRectangle.Bottom - 1), new Point(ClientRectangle.Right - 1, ClientRectangle.Top));
                        e.Graphics.DrawLine(pen, new Point(ClientRectangle.Right - 1, ClientRectangle.Top), new Point(ClientRectangle.Left, ClientRectangle.Bottom - 1));
                    }
                    else
                    {
                        ControlPaint.DrawSizeGrip(e.Graphics, BackColor, ClientRectangle);
                    }
                }
                catch (NullReferenceException)
                {
                    // Ignore
                }
                finally
                {
                    if (tmpBrush != null)
                    {
                        tmpBrush.Dispose();
                    }
                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                }
            }
            base.OnPaint(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            focusColor = ControlPaint.LightLight(BackColor);
            base.OnBackColorChanged(e);
        }

        /// <summary>
        /// Focus changes only redraw when visible, so the focus triangle appears and disappears
        /// with focus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (!Hidden)
            {
                Invalidate();
            }
            base.OnGotFocus(e);
        }


        protected override void OnLostFocus(EventArgs e)
        {
            if (!Hidden)
            {
                Invalidate();
            }
            base.OnLostFocus(e);
        }

        /// <inheritdoc />
        protected override bool IsInputKey(Keys keyData)
        {
            // Marks the four arrow keys as input keys, so they reach OnKeyDown instead of moving
            // focus to the next control.
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        /// <inheritdoc />
        public override bool PreProcessMessage(ref Message msg)
        {
            // Shift+arrow is handled here, before normal key preprocessing, and returning true
            // stops the message from being processed further. WParam holds only the key code, so
            // the current modifier keys are ORed in to rebuild the full key combination.
            if (msg.Msg == NativeMethods.WM_KEYDOWN)
            {
                KeyEventArgs k = new KeyEventArgs((Keys)(int)msg.WParam | Control.ModifierKeys);

                if (k.KeyData == (Keys.Left | Keys.Shift) ||
                    k.KeyData == (Keys.Right | Keys.Shift) ||
                    k.KeyData == (Keys.Down | Keys.Shift) ||
                    k.KeyData == (Keys.Up | Keys.Shift)
                    )
                {
                    this.OnKeyDown(k);
                    return true;
                }
            }
            return base.PreProcessMessage(ref msg);
        }

        /// <summary>
        /// The step is MaxStep with Ctrl and MinStep without; Right and Down are positive, Left and
        /// Up negative. Shift resizes the parent by the step, and otherwise the parent moves by it.
        /// Example with MaxStep 10: Ctrl+Shift+Left gives (-10, 0), so the form becomes 10 pixels
        /// narrower.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down ||
                e.KeyCode == Keys.Left || e.KeyCode == Keys.Up
                )
            {
                int stepSize = e.Control ? maxStep : minStep;
                int direction = (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down) ? 1 : -1;
                stepSize = stepSize * direction;
                Size dimension;
                if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Left)
                {
                    dimension = new Size(stepSize, 0);
                }
                else
                {
                    dimension = new Size(0, stepSize);
                }

                if (Parent != null)
                {
                    // The second operand is already implied by e.Shift, so Shift alone decides
                    // whether this is a resize or a move.
                    if (e.Shift || (e.Shift && e.Control))
                    {
                        Parent.Size += dimension;
                    }
                    else
                    {
                        // Moves are allowed only when CheckLocationChangePermission accepts the
                        // new position; resizes are not checked.
                        if (CheckLocationChangePermission(dimension))
                        {
                            Parent.Location += dimension;
                        }
                    }

                }

            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// method verify if parents location can be changed
        /// </summary>
        private bool CheckLocationChangePermission(Size shiftSize)
        {
            bool permission = false;
            Point curPoint = Parent.Location + shiftSize;
            curPoint.X = curPoint.X + SystemInformation.CaptionHeight;
            curPoint.Y = curPoint.Y + SystemInformation.CaptionHeight;
            if (SystemInformation.WorkingArea.Contains(curPoint))
            {
                permission = true;
            }
            return permission;

        }

        public int MaxStep
        {
            get { return maxStep; }
            set { maxStep = value; }
        }

        public int MinStep
        {
            get { return minStep; }
            set { minStep = value; }
        }

        /// <summary>
        /// Changing the value swaps between the stored grip size brought to the front and a zero
        /// size sent to the back; setting the same value does nothing.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return hidden;
            }
            set
            {
                if (hidden != value)
                {
                    hidden = value;
                    if (!hidden)
                    {
                        Size = gripSize;
                        BringToFront();
                    }
                    else
                    {
                        Size = new Size(0, 0);
                        SendToBack();
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns the current Size, which is (0, 0) while hidden. The setter always
        /// stores the new grip size but applies it only when the grip is visible.
        /// </summary>
        public Size GripSize
        {
            get { return Size; }
            set
            {
                if (gripSize != value)
                {
                    gripSize = value;
                    if (!Hidden)
                        Size = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
                return;
            base.Dispose(disposing);
        }

    }

    /// <summary>
    /// Delegate for handlers that are told the configuration has become dirty, with the details in
    /// ConfigurationDirtyEventArgs.
    /// </summary>
    public delegate void ConfigurationDirtyEventHandler(object sender, ConfigurationDirtyEventArgs e);

    /// <summary>
    /// Implemented by types that can be told which control is the active one.
    /// </summary>
    interface IActiveControl
    {
        void SetActiveControl(Control activeControl);
    }

    /// <summary>
    /// Grid feel that edits a value in a checked in-place list. The editable flag allows editing
    /// even when the property value is read-only.
    /// </summary>
    internal class CheckedEnableStateFeelList : PropertyFeel
    {
        private bool _editable;
        public CheckedEnableStateFeelList(VisualHint.SmartPropertyGrid.PropertyGrid grid, bool editable)
            : base(grid)
        {
            _editable = editable;
        }

        /// <summary>
        /// Returns null, so no in-place control is shown, when the value is read-only and not
        /// marked editable. The list is created once, hidden until the base call shows it, and
        /// reused. Each call refreshes font, display text and owning property, then places it over
        /// the value rectangle.
        /// </summary>
        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (propEnum.Property.Value.ReadOnly && !_editable) return null;

            CheckedInPlaceList c;
            if (mInPlaceCtrl == null)
            {
                c = new CheckedInPlaceList(_editable);
                c.Visible = false;
                c.Parent = mParentWnd;
                mInPlaceCtrl = c;
            }
            else
                c = (CheckedInPlaceList)mInPlaceCtrl;
            c.Font = propEnum.Property.Value.Font;
            c.ActualText = propEnum.Property.Value.DisplayString;
            c.OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum, false);
            return base.ShowControl(valueRect, propEnum);
        }
    }

    /// <summary>
    /// Grid feel that shows a checked text box with an edit button. The button caption defaults to
    /// three dots.
    /// </summary>
    internal class CheckedFeelEditButton : PropertyFeel
    {
        private bool _editable;
        private string buttonText;

        public CheckedFeelEditButton(VisualHint.SmartPropertyGrid.PropertyGrid grid, bool editable)
            : this(grid, editable, "...")
        {
        }

        public CheckedFeelEditButton(VisualHint.SmartPropertyGrid.PropertyGrid grid, bool editable, string buttonText)
            : base(grid)
        {
            this._editable = editable;
            this.buttonText = buttonText;
        }
        /// <summary>
        /// The in-place control is built once, from the owning PropertyEditor's configurator
        /// context and the property's Tag read as an IPropertyValue; a Tag of another type gives
        /// null. Unlike the list feel, the control is refreshed and moved before the read-only
        /// check. A read-only, non-editable value therefore still updates the control but returns
        /// null instead of showing it.
        /// </summary>
        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            CheckedInPlaceEditButton c;

            if (mInPlaceCtrl == null)
            {
                // Casting mPropCtrl to PropertyEditor throws InvalidCastException if this feel is
                // attached to any other grid type.
                c = new CheckedInPlaceEditButton(((PropertyEditor)mPropCtrl).ConfiguratorContext, propEnum.Property.Tag as IPropertyValue, _editable, buttonText);
                c.Visible = false;
                c.Parent = mParentWnd;
                mInPlaceCtrl = c;
            }
            else
                c = (CheckedInPlaceEditButton)mInPlaceCtrl;

            c.Font = propEnum.Property.Value.Font;
            c.Text = propEnum.Property.Value.DisplayString;
            c.ButtonText = buttonText;
            c.OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum, false);

            if (propEnum.Property.Value.ReadOnly && !_editable) return null;
            else
                return base.ShowControl(valueRect, propEnum);
        }
    }

    /// <summary>
    /// In-place text box that converts, validates and stores the typed text when focus leaves, on
    /// validation, or on Tab. On failure it restores the text and takes focus back. The flags work
    /// together: refocus marks that ReEnterText has just pulled focus back, so the next Leave or
    /// Validating does not check again. TextValidated records that the current text has been
    /// checked. checkedValueValid holds the last result, and OnLostFocus reads it.
    /// </summary>
    [ToolboxItem(false)]
    internal class CheckedInPlacePropertyValueTextBox : PropInPlaceTextbox
    {
        private bool checkedValueValid;
        /// <summary>
        /// Set by ReEnterText and cleared on every focus gain or loss and after a Tab that
        /// validated.
        /// </summary>
        private bool refocus;
        /// <summary>
        /// Text that ReEnterText puts back after a failed check; OnLeave and OnLostFocus set it
        /// from the current text.
        /// </summary>
        private string textToValidate;
        private IPropertyValue propValue;
        private IPropertyConfiguratorContext configuratorContext;

        public CheckedInPlacePropertyValueTextBox(IPropertyConfiguratorContext context)
            : this(context, false, false)
        {
        }
        bool textValidated = true;
        public CheckedInPlacePropertyValueTextBox(IPropertyConfiguratorContext context, bool password, bool multiline)
            : base(password)
        {
            this.configuratorContext = context;
            Multiline = multiline;
        }

        /// <summary>
        /// The value object whose Value type picks the string or converter path in
        /// ValidateTextValue, and which goes into the validation error message. It must be set
        /// before validation runs.
        /// </summary>
        public IPropertyValue PropertyValue
        {
            get { return propValue; }
            set { propValue = value; }
        }

        public bool TextValidated
        {
            get { return textValidated; }
            set { textValidated = value; }
        }

        public string TextToValidate
        {
            get { return this.textToValidate; }
            set { this.textToValidate = value; }
        }

        /// <summary>
        /// For a read-only value, leaving just restores the grid's stored text, without calling the
        /// base handler. Otherwise, edited text not yet checked is validated; a failure re-enters
        /// the text and returns, so the base Leave handling is skipped. Unchanged or already
        /// checked text goes to the base handler, and TextValidated is cleared for the next edit.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            if (!this.OwnerPropertyEnumerator.Property.Value.ReadOnly)
            {
                if (!refocus && !CheckIfSameValue() && !TextValidated)
                {
                    this.TextToValidate = this.Text;
                    TextValidated = true;
                    checkedValueValid = ValidateTextValue();

                    if (!checkedValueValid)
                    {
                        ReEnterText();
                        return;
                    }
                }
                else
                {
                    base.OnLeave(e);
                    TextValidated = false;
                }
            }
            else
            {
                this.Text = this.OwnerPropertyEnumerator.Property.Value.GetStringValue();
            }
        }

        /// <summary>
        /// Runs the same check as OnLeave. Whichever of the two runs first sets TextValidated, so
        /// the other does not check the same text twice. On failure the base handler still runs
        /// before the text is re-entered.
        /// </summary>
        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            if (!CheckIfSameValue() && !TextValidated && !refocus)
            {
                TextValidated = true;
                checkedValueValid = ValidateTextValue();
                if (!checkedValueValid)
                {
                    base.OnValidating(e);
                    ReEnterText();
                    return;
                }
            }
            else
            {
                base.OnValidating(e);
                this.TextValidated = true;
            }
        }

        /// <summary>
        /// Gaining focus starts a fresh edit: all three flags are cleared, so the next Leave or
        /// Validating checks the text again.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            this.refocus = false;
            TextValidated = false;
            checkedValueValid = false;
            base.OnGotFocus(e);
        }

        /// <summary>
        /// The current text is kept for re-entry. The base LostFocus is raised only if the last
        /// check succeeded; otherwise TextValidated is cleared.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            this.refocus = false;
            this.TextToValidate = this.Text;
            if (checkedValueValid)
            {
                TextValidated = true;
                base.OnLostFocus(e);
            }
            else
                TextValidated = false;
        }

        /// <summary>
        /// refocus is set again after Focus() because Focus raises OnGotFocus, which clears the
        /// flag. Without the second assignment the restored text would be validated again on the
        /// next Leave. All the text is then selected so the user can retype it, and it is marked as
        /// checked.
        /// </summary>
        public void ReEnterText()
        {
            refocus = true;
            if (!this.Focused)
            {
                this.Focus();
                refocus = true;
            }
            this.Text = TextToValidate;
            this.SelectAll();
            TextValidated = true;
        }

        /// <summary>
        /// Returns true when there is no grid value. Otherwise the text goes through the string or
        /// converter path to the property's validator. Converter parsing uses the configurator's
        /// language culture. A rejected value is reported through the context's message wrapper and
        /// not stored. An accepted value is passed to SetValue, and only a successful set raises
        /// the grid's property-changed notification. Any exception thrown while converting,
        /// checking or setting gives false.
        /// </summary>
        public bool ValidateTextValue()
        {

            var selectedPropValue = OwnerPropertyEnumerator.Property.Value;
            bool result = true;
            if (selectedPropValue != null)
            {
                try
                {
                    object value = null;

                    // String properties skip conversion and are validated on the raw text; a value
                    // that is null goes through the converter chosen for the property.
                    if (!(propValue.Value is string))
                    {

                        ITypeDescriptorContext context = selectedPropValue.GetTypeDescriptorContext(OwnerPropertyEnumerator);
                        value = selectedPropValue.TypeConverter.ConvertFrom(context, configuratorContext.Language, this.Text);
                        if (selectedPropValue.Validator != null && !selectedPropValue.Validator.Check(value, false))
                        {
                            this.configuratorContext.MessageWrapper.Submit(ParameterManager.CreateValidationErrorMessage(this.propValue, selectedPropValue.Validator, this.Text));
                            result = false;
                        }
                    }
                    else
                    {
                        value = this.Text;
                        if (selectedPropValue.Validator != null && !selectedPropValue.Validator.Check(value, false))
                        {
                            this.configuratorContext.MessageWrapper.Submit(ParameterManager.CreateValidationErrorMessage(this.propValue, selectedPropValue.Validator, this.Text));
                            result = false;
                        }
                    }

                    if (result)
                    {
                        // A false from SetValue counts as a failure even though the validator
                        // accepted the value, so the caller re-enters the text.
                        if (!selectedPropValue.SetValue(value)) result = false;
                        else ((PropertyEditor)OwnerPropertyEnumerator.Property.ParentGrid).OnPropertyValueChanged(new VisualHint.SmartPropertyGrid.PropertyChangedEventArgs(OwnerPropertyEnumerator, null));
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// An ordinal, case-sensitive comparison with the grid's string form of the value, so
        /// "0x1F" against "0x1f" counts as changed and is validated.
        /// </summary>
        private bool CheckIfSameValue()
        {
            return this.Text.Equals(this.OwnerPropertyEnumerator.Property.Value.GetStringValue());
        }

        /// <summary>
        /// Masking with KeyCode drops the modifier bits, so Shift+Tab is handled like Tab. Changed
        /// text in an editable box is validated first. Returning true on failure consumes the key
        /// and keeps focus in the box; on success, refocus is cleared before normal Tab handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            if (key == Keys.Tab)
            {

                if (!this.ReadOnly && !CheckIfSameValue())
                {

                    if (!ValidateTextValue())
                    {
                        return true;
                    }
                    else
                    {
                        refocus = false;
                    }
                }
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Builds addition and subtraction delegates at run time for the given operand types and caches
    /// them. Static fields of a generic class exist once per closed type, so each combination of
    /// type arguments gets its own cache, filled on first access. TOwner becomes the owner of the
    /// dynamic method, which controls what the generated code may access.
    /// </summary>
    public static class GenericOperatorFactory<TLeft, TRight, TResult, TOwner>
    {
        private static BinaryOperator<TLeft, TRight, TResult> add;
        private static BinaryOperator<TLeft, TRight, TResult> subtract;

        /// <summary> Gets a binary operator for addition. </summary>
        /// <returns> The <see cref="BinaryOperator"/> which represents the add operator. </returns>
        public static BinaryOperator<TLeft, TRight, TResult> Add
        {
            get
            {
                // The dynamic method name has the form "op_Addition:" followed by the four type
                // names separated by colons, for example
                // "op_Addition:System.Int32:System.Int32:System.Int32:Owner".
                if (add == null)
                {
                    StringBuilder builder = new StringBuilder();
                    string delimiter = ":";
                    builder.Append("op_Addition:");
                    builder.Append(typeof(TLeft).ToString());
                    builder.Append(delimiter);
                    builder.Append(typeof(TRight).ToString());
                    builder.Append(delimiter);
                    builder.Append(typeof(TResult).ToString());
                    builder.Append(delimiter);
                    builder.Append(typeof(TOwner).ToString());
                    System.Reflection.Emit.DynamicMethod method = new System.Reflection.Emit.DynamicMethod(builder.ToString(), typeof(TLeft), new Type[] { typeof(TLeft), typeof(TRight) }, typeof(TOwner));
                    System.Reflection.Emit.ILGenerator gen = method.GetILGenerator();
                    gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                    gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                    // Primitive types use the IL add instruction, which does not check for
                    // overflow: for int, int.MaxValue + 1 wraps to int.MinValue. Other types,
                    // decimal among them, call the static op_Addition(TLeft, TRight) found on
                    // TLeft by reflection.
                    if (typeof(TLeft).IsPrimitive)
                    {
                        gen.Emit(System.Reflection.Emit.OpCodes.Add);
                    }
                    else
                    {
                        System.Reflection.MethodInfo op_Addition = typeof(TLeft).GetMethod("op_Addition", new Type[] { typeof(TLeft), typeof(TRight) });
                        gen.EmitCall(System.Reflection.Emit.OpCodes.Call, op_Addition, null);
                    }
                    gen.Emit(System.Reflection.Emit.OpCodes.Ret);
                    add = (BinaryOperator<TLeft, TRight, TResult>)method.CreateDelegate(typeof(BinaryOperator<TLeft, TRight, TResult>));
                }
                return add;
            }
        }

        /// <summary> Gets a binary operator for subtraction. </summary>
        /// <returns> The <see cref="BinaryOperator"/> which represents the subtract operator. </returns>
        public static BinaryOperator<TLeft, TRight, TResult> Subtract
        {
            get
            {
                // Built the same way as Add, using the IL sub instruction for primitive types and
                // TLeft's op_Subtraction otherwise.
                if (subtract == null)
                {
                    StringBuilder builder = new StringBuilder();
                    string delimiter = ":";
                    builder.Append("op_Subtraction:");
                    builder.Append(typeof(TLeft).ToString());
                    builder.Append(delimiter);
                    builder.Append(typeof(TRight).ToString());
                    builder.Append(delimiter);
                    builder.Append(typeof(TResult).ToString());
                    builder.Append(delimiter);
                    builder.Append(typeof(TOwner).ToString());
                    System.Reflection.Emit.DynamicMethod method = new System.Reflection.Emit.DynamicMethod(builder.ToString(), typeof(TLeft), new Type[] { typeof(TLeft), typeof(TRight) }, typeof(TOwner));
                    System.Reflection.Emit.ILGenerator gen = method.GetILGenerator();
                    gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                    gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                    if (typeof(TLeft).IsPrimitive)
                    {
                        gen.Emit(System.Reflection.Emit.OpCodes.Sub);
                    }
                    else
                    {
                        System.Reflection.MethodInfo op_Subtraction = typeof(TLeft).GetMethod("op_Subtraction", new Type[] { typeof(TLeft), typeof(TRight) });
                        gen.EmitCall(System.Reflection.Emit.OpCodes.Call, op_Subtraction, null);
                    }
                    gen.Emit(System.Reflection.Emit.OpCodes.Ret);
                    subtract = (BinaryOperator<TLeft, TRight, TResult>)method.CreateDelegate(typeof(BinaryOperator<TLeft, TRight, TResult>));
                }
                return subtract;
            }
        }
    }

    /// <summary>
    /// Wraps a value so that + and - can be used on any T that is primitive or defines the matching
    /// operator, through GenericOperatorFactory. Example: GenericType&lt;int&gt;(3) +
    /// GenericType&lt;int&gt;(4) holds 7.
    /// </summary>
    internal class GenericType<T>
    {
        public T Value;
        /// <summary>
        /// Per-T copies of the factory delegates, fetched on the first use of each operator.
        /// </summary>
        static BinaryOperator<T, T, T> addTT;
        static BinaryOperator<T, T, T> subTT;

        /// <summary> Initializes a new instance of the <see cref="GenericType"/> class. </summary>
        /// <remarks> The <see cref="Value"/> is initalized with <code>default(T)</code>. </remarks>
        public GenericType()
            : this(default(T))
        {
        }

        /// <summary> Initializes a new instance of the <see cref="GenericType"/> class.The <see cref="Value"/> is initialized with <code>newValue</code>. </summary>
        /// <param name="newValue"><code>Value</code> is initialized with <code>newValue</code>.</param>
        public GenericType(T newValue)
        {
            Value = newValue;
        }

        /// <summary>
        /// Returns a new instance holding the sum of two instances of <see cref="GenericType"/>.
        /// </summary>
        public static GenericType<T> operator +(GenericType<T> p1, GenericType<T> p2)
        {
            // Both operands must be non-null; reading p1.Value or p2.Value from null throws
            // NullReferenceException. The result is always a new instance.
            if (addTT == null) addTT = GenericOperatorFactory<T, T, T, GenericType<T>>.Add;
            return new GenericType<T>(addTT(p1.Value, p2.Value));
        }

        /// <summary>
        /// Returns a new instance holding the difference of two instances of <see cref="GenericType"/>.
        /// </summary>
        public static GenericType<T> operator -(GenericType<T> p1, GenericType<T> p2)
        {
            if (subTT == null) subTT = GenericOperatorFactory<T, T, T, GenericType<T>>.Subtract;
            return new GenericType<T>(subTT(p1.Value, p2.Value));
        }
    }

    /// <summary>
    /// Min/max validator for an integer trackbar. The bounds come from range.Min and range.Max cast
    /// to int when the validator is built.
    /// </summary>
    internal class IntTrackbarValidator : PropertyValidatorMinMax<int>
    {
        IPropertyValueRange range;

        public IntTrackbarValidator(PropertyEnumerator propEnum, IPropertyValueRange range)
            : base(propEnum, (int)range.Min, (int)range.Max)
        {
            this.range = range;
        }
    }
}

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary> List of constants for representing the prefix of the hex number </summary>
    enum HexPrefix
    {
        /// <summary> No prefix. </summary>
        None,

        /// <summary> Prefix starts with an 0 (Zero). </summary>
        LeadingZero,

        /// <summary> Prefix starts with an "x/X". </summary>
        LeadingX
    }
}

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Tells the grid to show and edit the value with the masked edit look and feel. The mask is
    /// kept as given and exposed through the internal Mask property.
    /// </summary>
    public class PropertyMaskedTextboxCtrl : IPropertyCtrl
    {
        private string mask;

        public PropertyMaskedTextboxCtrl(string mask)
        {
            this.mask = mask;
        }

        internal string Mask
        {
            get { return mask; }
        }

        public PropertyValueLook Look
        {
            get { return PropertyValueLook.LookMaskedEdit; }
        }

        public PropertyValueFeel Feel
        {
            get { return PropertyValueFeel.FeelMaskedEdit; }
        }
    }

    /// <summary>
    /// Chooses the colour presentation. Without alpha: colour look with the colour chooser feel.
    /// With alpha: alpha colour look with a list feel.
    /// </summary>
    public class PropertyColorCtrl : IPropertyCtrl
    {
        private bool alphaColor;

        public PropertyColorCtrl(bool alphaColor)
        {
            this.alphaColor = alphaColor;
        }

        public PropertyValueLook Look
        {
            get
            {
                if (!alphaColor)
                {
                    return PropertyValueLook.LookColor;
                }
                return PropertyValueLook.LookAlphaColor;
            }
        }

        public PropertyValueFeel Feel
        {
            get
            {
                if (!alphaColor)
                {
                    return PropertyValueFeel.FeelColorChooser;
                }

                return PropertyValueFeel.FeelList;

            }
        }
    }
}
