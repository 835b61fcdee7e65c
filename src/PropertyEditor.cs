/*
 * Extends the SmartPropertyGrid PropertyGrid by registering the configurator's custom feels and
 * drop-down contents at construction, then adjusting behaviour through overridden event hooks.
 * Up/down spinning goes through the row's IPropertyValue range, using the descriptor's
 * TypeConverter and the context language. In-place controls get their realtime flag or button
 * caption when they appear. Focus, click and selection report the grid to a top-level
 * IActiveControl. An owned ToolTip repeats the selected property's comment when it would not fit
 * the comments area; the fit is re-measured on selection, layout and font changes, and checked
 * against the cursor on mouse events.
 */
using System;
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using PropertyChangedEventArgs = VisualHint.SmartPropertyGrid.PropertyChangedEventArgs;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Extends PropertyGrid to customize property look and feel behavior
    /// </summary>
    internal class PropertyEditor : PropertyGrid, IHelpProviderInternal
    {
        /// <summary>
        /// The tabbed mode adds Return, Tab and Left-arrow movement to the arrow keys of the
        /// default mode.
        /// </summary>
        public static readonly NavigationKeyModes TabbedBrowsingMode = NavigationKeyModes.KmArrowKeyMovesUpDown | NavigationKeyModes.KmReturnKeyMovesDownOne | NavigationKeyModes.KmTabKeyMovesNext | NavigationKeyModes.KmLeftArrowKeyMovesFirstLevelUp;
        public static readonly NavigationKeyModes DefaultBrowsingMode = NavigationKeyModes.KmArrowKeyMovesUpDown;

        /// <summary>
        /// Supplied at construction. It provides the Language culture used for value conversion and
        /// is read by the custom feels through ConfiguratorContext.
        /// </summary>
        private IPropertyConfiguratorContext configuratorContext;

        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Written by CheckForToolTipDisplaying when the selected comment overflows the comments
        /// area, and read by ShowCommentToolTip.
        /// </summary>
        private bool showToolTip;

        internal IPropertyConfiguratorContext ConfiguratorContext
        {
            get
            {
                return configuratorContext;
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="configuratorContext">Configurator context</param>
        public PropertyEditor(IPropertyConfiguratorContext configuratorContext)
        {
            this.configuratorContext = configuratorContext;

            toolTip = new System.Windows.Forms.ToolTip();
            // ShowAlways lets the tip appear even when the form is not active. All three delays
            // come from shared constants.
            toolTip.ShowAlways = true;
            toolTip.ReshowDelay = PropertyConfiguratorConstants.COMMENTS_TOOLTIP_RESHOWDELAY;
            toolTip.InitialDelay = PropertyConfiguratorConstants.COMMENTS_TOOLTIP_INITIALDELAY;
            toolTip.AutoPopDelay = PropertyConfiguratorConstants.COMMENTS_TOOLTIP_AUTOPOPDELAY;

            // The feels keep a reference to this grid and read ConfiguratorContext when they build
            // their boxes; the context is already set at this point.
            RegisterCustomLookFeel();
        }

        /// <summary>
        /// Is called if the user changed a property value.
        /// </summary>
        /// <param name="e">Provides event arguments for the event PropertyChanged.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Implements increasing and decreasing of an value.
        /// If the value has an range defined it uses the range object
        /// to increment/declrement the value via the displayed property grid
        /// string value.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyUpDown(PropertyUpDownEventArgs e)
        {
            // Only rows tagged with an IPropertyValue that has a Range are stepped here. Other
            // rows reach the base handling unchanged.
            IPropertyValue propValue = e.PropertyEnum.Property.Tag as IPropertyValue;
            if (propValue != null && propValue.Range!=null)
            {
                PropertyTypeDescriptorContext tcx = e.PropertyEnum.Property.Value.GetTypeDescriptorContext(e.PropertyEnum);
                TypeConverter typeConverter = tcx.PropertyDescriptor.Converter;
                // e.Value is the displayed string. It is parsed in the context language, stepped
                // by the range and formatted back, so the range works on typed values while the
                // grid keeps handling strings.
                object currentValue = typeConverter.ConvertFrom(tcx, configuratorContext.Language, e.Value);
                object newValue;
                if (e.ButtonPressed == PropertyUpDownEventArgs.UpDownButtons.UbUp)
                {
                    //increase value
                    newValue = propValue.Range.Increase(currentValue);
                }
                else
                {
                    //decrease value
                    newValue = propValue.Range.Decrease(currentValue);
                }
                // The base call that follows sees the replaced string.
                e.Value = (string)typeConverter.ConvertTo(tcx, configuratorContext.Language, newValue, typeof(string));

            }
            base.OnPropertyUpDown(e);
        }

        protected override void OnInPlaceCtrlVisible(InPlaceCtrlVisibleEventArgs e)
        {
            // Spinner, date-time and radio controls get realtime change turned off, and the
            // checkbox gets it turned on. Both button kinds take their caption from the row's
            // PropertyButtonCtrl when there is one.
            if (e.InPlaceCtrl is PropInPlaceUpDown)
            {
                (e.InPlaceCtrl as PropInPlaceUpDown).RealtimeChange = false;
            }
            else if (e.InPlaceCtrl is PropInPlaceButton)
            {
                PropInPlaceButton btn = e.InPlaceCtrl as PropInPlaceButton;
                // The tag is dereferenced without a check, so rows that show a button must be
                // tagged with an IPropertyValue.
                IPropertyValue value = e.PropertyEnum.Property.Tag as IPropertyValue;
                PropertyButtonCtrl buttonCtrl = value.PropertyControl as PropertyButtonCtrl;
                if (buttonCtrl != null)
                {
                    btn.ButtonText = buttonCtrl.ButtonText;
                }
            }
            else if (e.InPlaceCtrl is CheckedInPlaceEditButton)
            {
                CheckedInPlaceEditButton btn = e.InPlaceCtrl as CheckedInPlaceEditButton;
                IPropertyValue value = e.PropertyEnum.Property.Tag as IPropertyValue;
                PropertyButtonCtrl buttonCtrl = value.PropertyControl as PropertyButtonCtrl;
                if (buttonCtrl != null)
                {
                    btn.ButtonText = buttonCtrl.ButtonText;
                }
            }
            else if (e.InPlaceCtrl is PropInPlaceCheckbox)
            {
                (e.InPlaceCtrl as PropInPlaceCheckbox).RealtimeChange = true;
            }
            else if (e.InPlaceCtrl is PropInPlaceDateTime)
            {
                (e.InPlaceCtrl as PropInPlaceDateTime).RealtimeChange = false;
            }
            else if (e.InPlaceCtrl is PropInPlaceRadioButton)
            {
                (e.InPlaceCtrl as PropInPlaceRadioButton).RealtimeChange = false;
            }
            base.OnInPlaceCtrlVisible(e);
        }

        protected override void OnInPlaceCtrlHidden(InPlaceCtrlVisibleEventArgs e)
        {
            // For drop-down lists only, the mouse state is captured before the base hides the
            // control. A pressed button while the grid lacks focus counts as lost focus; otherwise
            // a press with the cursor outside the client area counts as a click outside the grid.
            bool gridLostFocus = false;
            bool clickedOutsideGrid = false;
            if (e.InPlaceCtrl is PropInPlaceList)
            {
                if (!this.ContainsFocus && MouseButtons != MouseButtons.None)
                {
                    gridLostFocus = true;
                }
                else if (!ClientRectangle.Contains(PointToClient(Cursor.Position)) && MouseButtons != MouseButtons.None)
                {
                    clickedOutsideGrid = true;
                }
            }
            base.OnInPlaceCtrlHidden(e);
            // Handled after the base call: a list closed by lost focus is forced invisible, and a
            // list closed by an outside click selects the enumerator that
            // RightBound.GetVisibleDeepEnumerator() returns.
            if (gridLostFocus)
            {
                e.InPlaceCtrl.Visible = false;
            }
            else if (clickedOutsideGrid)
            {
                SelectProperty((PropertyEnumerator)RightBound.GetVisibleDeepEnumerator());
            }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            // Focus, click, mouse-down and selection all report this grid to the top-level
            // IActiveControl.
            SetActiveControlinUserControl();
            base.OnGotFocus(e);
        }

        protected override void OnClick(System.EventArgs e)
        {
            SetActiveControlinUserControl();
            base.OnClick(e);
        }

        protected override void OnPropertySelected(PropertySelectedEventArgs e)
        {
            base.OnPropertySelected(e);
            // A selection reports the grid only while GridContainsFocus is true.
            if (GridContainsFocus)
            {
                SetActiveControlinUserControl();
            }
            PropertyEnumerator currentEnumerator = SelectedPropertyEnumerator;
            if (currentEnumerator != null && currentEnumerator.Property != null)
            {
                // The tip text follows the selection. Whether the tip is shown is decided by
                // CheckForToolTipDisplaying and ShowCommentToolTip.
                toolTip.SetToolTip(this, currentEnumerator.Property.Comment);
            }
            CheckForToolTipDisplaying();
        }

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Layout can resize the comments area, so the fit is measured again.
            CheckForToolTipDisplaying();
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            // Mouse events re-check activation because the tip depends on the cursor position.
            ShowCommentToolTip();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseHover(System.EventArgs e)
        {
            ShowCommentToolTip();
            base.OnMouseHover(e);
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            ShowCommentToolTip();
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            SetActiveControlinUserControl();
            base.OnMouseDown(e);
        }

        private void ShowCommentToolTip()
        {
            // The tip is active only while overflow was found and the cursor is inside
            // CommentsRect. In every other case it is switched off.
            if (showToolTip)
            {
                if (this.CommentsRect.Contains(PointToClient(Control.MousePosition)))
                {
                    // Active is assigned only when it is off, so repeated mouse moves do not set
                    // it again.
                    if (!toolTip.Active)
                    {
                        toolTip.Active = true;
                    }
                }
                else
                {
                    toolTip.Active = false;
                }
            }
            else
            {
                toolTip.Active = false;
            }
        }

        private void CheckForToolTipDisplaying()
        {
            // This local hides the field of the same name. The field is written once at the end,
            // so every path that finds no overflow clears it.
            bool showToolTip = false;
            if (this.CommentsVisibility == true)
            {    // Comments are displayed
                PropertyEnumerator enumerator = this.SelectedPropertyEnumerator;
                // RightBound is the end marker and carries no row, so it is excluded like a null
                // enumerator.
                if (enumerator != null && enumerator != enumerator.RightBound && enumerator.Property != null)
                {   // The selected enumerator is valid
                    string comment = enumerator.Property.Comment;
                    if (comment.Length > 0)
                    {    // The selected enumerator has comments
                        // Figure out if the comment displayed can fit in the comment area
                        // or scrolling will be needed
                        Rectangle commentsRect = this.CommentsRect;
                        // Works out the room left for the comment text: the height loses 6, each
                        // side is inset by GlobalTextMargin plus 1, and the bold display-name line
                        // plus 3 is taken off.
                        commentsRect.Height -= 6;
                        commentsRect.Inflate(-PropertyGrid.GlobalTextMargin - 1, -PropertyGrid.GlobalTextMargin - 1);

                        Graphics graphics = this.CreateGraphics();
                        if (graphics != null)
                        {
                            Font font = this.Font;
                            Font boldFont = new Font(font, FontStyle.Bold);
                            Size textSize = VisualHint.SmartPropertyGrid.Win32Calls.GetTextExtent(graphics, enumerator.Property.DisplayName, boldFont);
                            boldFont.Dispose();
                            commentsRect.Height -= textSize.Height + 3;
                            int hTest = textSize.Height + 3;
                            // With DT_CALCRECT, DrawText only measures: commentsRect is set to the
                            // size of the word-wrapped text and nothing is drawn.
                            VisualHint.SmartPropertyGrid.Win32Calls.DrawText(graphics, comment, ref commentsRect, font, this.CommentsForeColor,
                                VisualHint.SmartPropertyGrid.Win32Calls.DT_LEFT | VisualHint.SmartPropertyGrid.Win32Calls.DT_NOPREFIX |
                                VisualHint.SmartPropertyGrid.Win32Calls.DT_CALCRECT | VisualHint.SmartPropertyGrid.Win32Calls.DT_WORDBREAK);
                            // hTest adds the title line plus 3, the wrapped comment height and
                            // twice the margin. For example, title 13, comment 40 and margin 3
                            // give 16+40+6 = 62. A 60-high area leaves 54 after the 6 is taken
                            // off, which is less than 62, so the tooltip is used.
                            hTest += commentsRect.Height;
                            hTest += PropertyGrid.GlobalTextMargin * 2;
                            if (this.CommentsRect.Height - 6 < hTest)
                            {
                                showToolTip = true;
                            }
                            graphics.Dispose();
                        }
                    }
                }
            }
            this.showToolTip = showToolTip;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // A new font changes the text extents, so the fit is measured again.
            CheckForToolTipDisplaying();
        }

        private void SetActiveControlinUserControl()
        {
            // The grid is reported only when its top-level control implements IActiveControl;
            // otherwise nothing happens.
            Control parent = base.TopLevelControl;
            if (parent != null)
            {
                IActiveControl activeControl = parent as IActiveControl;
                if (activeControl != null)
                {
                    activeControl.SetActiveControl(this);
                }
            }
        }

        #region IHelpProviderInternal Members

        /// <summary>
        /// Returns -1 when no property is selected or the selected property's Tag is not an
        /// IPropertyValue.
        /// </summary>
        public int GetHelpIndex()
        {
            int idx = -1;
            PropertyEnumerator selected = SelectedPropertyEnumerator;
            IPropertyValue value = selected != null && selected.Property != null ? selected.Property.Tag as IPropertyValue : null;
            if (value != null)
            {
                idx = value.HelpId;
            }

            return idx;
        }

        #endregion

        internal void DialogReadOnlyStatusChanged(object sender, DialogReadOnlyStatusChangedEventArgs e)
        {
            // A read-only dialog disables the whole grid instead of individual rows.
            this.Enabled = !e.ReadOnly;
        }

        /// <summary>
        /// These let other classes raise the grid's protected change and button-click handling,
        /// including the overrides in this class.
        /// </summary>
        internal void OnPropertyValueChanged(PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e);
        }
        internal void OnPropertyValueButtonClicked(VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs e)
        {
            this.OnPropertyButtonClicked(e);
        }

        private void RegisterCustomLookFeel()
        {
            // Each custom feel identifier maps to one feel instance bound to this grid. The
            // password edit is CheckedFeelEdit with masking on; the button edit gets true and its
            // Readonly variant gets false.
            RegisterFeel(PropertyFeelMapper.CustomFeelCheckedValueEdit, new CheckedFeelEdit(this, false));
            RegisterFeel(PropertyFeelMapper.CustomFeelCheckedValueButtonEdit, new CheckedFeelEditButton(this, true));
            RegisterFeel(PropertyFeelMapper.CustomFeelCheckedValuePasswordEdit, new CheckedFeelEdit(this, true));
            RegisterFeel(PropertyFeelMapper.CustomFeelCheckedValueMultilineEdit, new CheckedFeelMultilineEdit(this, false));
            RegisterFeel(PropertyFeelMapper.CustomFeelCheckedEnableStateList, new CheckedEnableStateFeelList(this, false));
            RegisterFeel(PropertyFeelMapper.CustomFeelCheckedValueButtonEditReadonly, new CheckedFeelEditButton(this, false));
            
            // bool properties are drawn with the checkbox look and edited with the feel registered
            // as "checkbox".
            RegisterLookAttachment(typeof(bool), typeof(PropertyCheckboxLook));
            RegisterFeelAttachment(typeof(bool), "checkbox");
            // Rows without a specific feel fall back to the checked single-line edit, which is
            // looked up from the registrations above, so this line must follow them.
            DefaultFeel = GetRegisteredFeel(PropertyFeelMapper.CustomFeelCheckedValueEdit);
            // Registers to use an extended list box instead of a plain ListBox
            // as drop down control
            RegisterDropDownContent(typeof(string), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(char), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(byte), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(short), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(int), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(long), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(double), typeof(DropDownContentListBoxEx));
            RegisterDropDownContent(typeof(float), typeof(DropDownContentListBoxEx));
        }

        /// <summary>
        /// Draws the value of the given property with the given value
        /// </summary>
        /// <param name="propEnum">The property to draw the value for</param>
        /// <param name="strValue">The value to draw</param>
        internal void DrawPropertyValue(PropertyEnumerator propEnum, string strValue)
        {
            // Paints a value string straight onto the grid in DisabledForeColor, over the value's
            // back colour inset by one pixel.
            if (propEnum != null && propEnum.Property.Value != null)
            {
                using (Graphics g = this.InternalGrid.CreateGraphics())
                {
                    Color color = this.DisabledForeColor;
                    // GetItemRect returns (-1,-1,-1,-1) for a row that is not on screen, and that
                    // rectangle is used as it is.
                    Rectangle rect = propEnum.Property.GetValueRect(GetItemRect(propEnum));
                    Rectangle rtBackground = rect;
                    rtBackground.Inflate(-1, -1);
                    using (SolidBrush sb = new SolidBrush(propEnum.Property.Value.BackColor))
                    {
                        g.FillRectangle(sb, rtBackground);
                        propEnum.Property.Value.DrawValue(g, rect, color, propEnum, strValue);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the visible rows from FirstDisplayedProperty, stacking each row's height
        /// (BasicPropertyHeight times HeightMultiplier). It returns the matching row's rectangle,
        /// or (-1,-1,-1,-1) once the walk passes the client bottom.
        /// </summary>
        private Rectangle GetItemRect(PropertyEnumerator propEnum)
        {
            //if this is the lastone it can never be returned, look first 
            if (propEnum == propEnum.RightBound)
            {
                //never found
                return new Rectangle(-1, -1, -1, -1);
            }

            Property prop = propEnum.Property;
            int nFirstHeightMultiplier = this.FirstDisplayedProperty.Property.HeightMultiplier;
            int propHeight = this.BasicPropertyHeight;
            Rectangle clRect = this.ClientRectangle;

            Rectangle r = clRect;
            // The walk starts (multiplier - 1) basic heights above the client top. For example, a
            // first row with multiplier 3 and height 16 starts at Y -32.
            r.Y -= (nFirstHeightMultiplier - 1) * propHeight;
            r.Height += (nFirstHeightMultiplier - 1) * propHeight;

            PropertyEnumerator enumerator = this.FirstDisplayedProperty;

            while (enumerator.Property != null)
            {
                int nRowHeight = propHeight * enumerator.Property.HeightMultiplier;
                r.Height = nRowHeight;

                if (prop == enumerator.Property && r.Top < clRect.Bottom)
                {      // Found it!
                    break;
                }
                else if (r.Top >= clRect.Bottom)
                {   // Not found and already beyond the client area
                    r = new Rectangle(-1, -1, -1, -1);
                    break;
                }

                // The next row begins where this one ends.
                r.Offset(0, nRowHeight);

                enumerator.MoveNext();
            }
            // Reaching the end of the rows without a match also gives the not-found rectangle.
            if (enumerator.Property == null)
            {
                r = new Rectangle(-1, -1, -1, -1);
            }
            return r;
        }

        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose returns at once. The tooltip is released only on an explicit
            // dispose, before the grid's own cleanup.
            if (IsDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (toolTip != null)
                {
                    toolTip.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
