using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// The user control contains the navigator tree control, the editor control
    /// and optional buttons for accepting or cancelling the changes. The user 
    /// control is embedded in a dialog form.
    /// The navigator tree control is shown on the left and the editor control 
    /// in the right area depending on the width and formatting of the dialog
    /// form.
    /// </summary>
    internal class PropertyConfiguratorUserControl : UserControl, IActiveControl
    {
        private System.ComponentModel.IContainer components;
        private bool showTree;
        private bool useVisualStyles;
        private bool readOnlyStatus;
        private int dialoghelpID;
        private Control currentactiveControl;
        private PropertyConfiguratorDialogButtons dialogButtonsMode;
        private PropertyConfiguratorSplitterOrientation splitterOrientation;
        private PropertyNavigator propertyNavigator;
        private PropertyEditor propertyEditor;
        private PropertyConfiguratorSplitContainer configuratorSplitter;
        private PropertyConfiguratorButtonPanel configuratorButtonPanel;
        private IPropertyConfiguratorContext configuratorContext;
        private Color propertyLabelForeColor;
        private bool useLabelColor;
        internal DisplayHelpCallBack displayHelpCB;

        /// <summary>
        /// Event raised when the read only status of the dialog changes.
        /// </summary>
        public event EventHandler<DialogReadOnlyStatusChangedEventArgs> DialogReadOnlyStatusChanged;

        /// <summary>
        /// Creates the components container and sets the scaling mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Constructor of the user control
        /// </summary>
        /// <param name="configuratorContext">
        /// The context of the property configurator.
        /// </param>
        public PropertyConfiguratorUserControl(IPropertyConfiguratorContext configuratorContext)
        {
            InitializeComponent();
            this.configuratorContext = configuratorContext;
            InitializeUserControl();
        }

        /// <summary>
        /// Initialize the internal members, user control and all child parts (panels)
        /// </summary>
        private void InitializeUserControl()
        {
            // Initialize all members with default values
            this.dialoghelpID = -1;
            this.useVisualStyles = true;

            // The order of the constructors matters: the ShowTree, ShowToolbar and ShowDescription
            // setters below touch these child controls and would throw on null.
            this.configuratorButtonPanel = new PropertyConfiguratorButtonPanel(this.configuratorContext, 6);
            this.configuratorSplitter = new PropertyConfiguratorSplitContainer();
            this.propertyNavigator = new PropertyNavigator(this.configuratorContext);
            this.propertyEditor = new PropertyEditor(this.configuratorContext);

            // Suspend the layout of all the Notes and Controls inside the user control base class before we declare the bounds we want to appear
            this.configuratorButtonPanel.SuspendLayout();
            this.propertyNavigator.SuspendLayout();
            this.propertyEditor.SuspendLayout();
            this.configuratorSplitter.Panel1.SuspendLayout();
            this.configuratorSplitter.Panel2.SuspendLayout();
            // Every suspended layout is resumed in the same order at the end of this method, so
            // the docking settings below are applied in one pass.
            this.configuratorSplitter.SuspendLayout();
            // Suspend the layout for the UserControl
            this.SuspendLayout();
            #region Settings UserControl
            // *** Settings dialog
            this.Name = "UserControlForPropertyDialog";
            this.Size = new System.Drawing.Size(700, 500);
            this.BorderStyle = BorderStyle.None;
            this.DoubleBuffered = true;
            // Painting everything in WM_PAINT into an offscreen buffer avoids flicker when the
            // grid and tree repaint during resizing.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            this.ShowTree = true;
            this.ShowToolbar = true;
            this.ShowDescription = true;
            // The control starts hidden; the owning dialog has to set ControlVisible once content
            // is loaded.
            this.ControlVisible = false;
            // The field is assigned directly instead of through the property, so no visibility
            // change runs here; the panel's visibility is set further down.
            this.dialogButtonsMode = PropertyConfiguratorDialogButtons.ShowAllButtons;
            this.splitterOrientation = PropertyConfiguratorSplitterOrientation.Vertical;
            #endregion
            #region Settings PropertyConfiguratorSplitContainer
            // *** Settings "Splitter"
            this.configuratorSplitter.Name = "Splitter";
            this.configuratorSplitter.Parent = this;
            // The splitter is parented and docked before the button panel, so the bottom-docked
            // panel takes its strip and the filled splitter gets the remaining area.
            this.configuratorSplitter.Dock = DockStyle.Fill;
            #endregion
            #region Settings PropertyConfiguratorButtonPanel
            // *** Settings "ButtonPanel"
            this.configuratorButtonPanel.Name = "ButtonPanel";
            this.configuratorButtonPanel.Parent = this;
            this.configuratorButtonPanel.Dock = DockStyle.Bottom;
            this.configuratorButtonPanel.WrapContents = false;
            this.configuratorButtonPanel.FlowDirection = FlowDirection.RightToLeft;
            this.configuratorButtonPanel.BorderStyle = BorderStyle.FixedSingle;
            // Calculate initial height from default Button size (OK) and "Wiggle Room" (around Controls, slight insetting and line hit points)
            Button dummyOkButton = new Button();
            dummyOkButton.Text = "OK";
            // The panel height is 2.2 times the preferred OK button height, falling back to 40
            // pixels; for a 23 pixel button that gives 50, with 12 pixels of top and bottom
            // padding.
            int height = (dummyOkButton.PreferredSize.Height > 0) ? (int)(dummyOkButton.PreferredSize.Height * PropertyConfiguratorConstants.BUTTONPANEL_HEIGHT_FACTOR) : PropertyConfiguratorConstants.BUTTONPANEL_FIXED_HEIGHT;
            this.configuratorButtonPanel.Size = new System.Drawing.Size(this.configuratorButtonPanel.Size.Width, height);
            this.configuratorButtonPanel.Padding = new Padding(0, height / 4, 0, height / 4);
            // The help button may not exist, so the click handler is attached only when it does.
            if (null != this.configuratorButtonPanel.HelpButton)
                this.configuratorButtonPanel.HelpButton.Click += new EventHandler(this.btHelp_Click);
            dummyOkButton.Dispose();
            #endregion
            #region Settings PropertyNavigator
            // *** Settings "Navigator"
            this.propertyNavigator.Name = "Navigator";
            this.propertyNavigator.BorderStyle = BorderStyle.None;
            this.propertyNavigator.Parent = this.configuratorSplitter.Panel1;
            this.propertyNavigator.Dock = DockStyle.Fill;
            this.propertyNavigator.BorderStyle = BorderStyle.None;
            this.propertyNavigator.HideSelection = false;
            #endregion
            #region Settings PropertyEditor
            // *** Settings "Editor"
            this.propertyEditor.Name = "Editor";
            this.propertyEditor.Parent = this.configuratorSplitter.Panel2;
            this.propertyEditor.Dock = DockStyle.Fill;
            this.propertyEditor.BorderStyle = BorderStyle.None;
            this.propertyEditor.CommentsHeight = PropertyConfiguratorConstants.EDITOR_DEFAULT_COMMENTS_HEIGHT;
            // The Smart PropertyGrid settings below fix the editor's look; changing the font unit
            // or margins changes the row height used by the grid.
            this.propertyEditor.DisplayMode = VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.Advanced;
            this.propertyEditor.EllipsisMode = VisualHint.SmartPropertyGrid.PropertyGrid.EllipsisModes.Multiline;
            this.propertyEditor.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.propertyEditor.LabelColumnWidth = PropertyConfiguratorConstants.EDITOR_DEFAULT_LABELCOLUMN_WIDTH;
            this.propertyEditor.LeftColumnWidth = PropertyConfiguratorConstants.EDITOR_DEFAULT_LEFTCOLUMN_WIDTH;
            this.propertyEditor.MultiSelectMode = VisualHint.SmartPropertyGrid.PropertyGrid.MultiSelectModes.None;
            this.propertyEditor.PropertyVerticalMargin = PropertyConfiguratorConstants.EDITOR_VERTICAL_MARGIN_WIDTH;
            this.propertyEditor.Text = "Editor";
            this.propertyEditor.ToolTipMode = VisualHint.SmartPropertyGrid.PropertyGrid.ToolTipModes.Multiline;
            this.propertyEditor.NavigationKeyMode = PropertyConfiguratorSettings.editorTabbedBrowsing ? PropertyEditor.TabbedBrowsingMode : PropertyEditor.DefaultBrowsingMode;
            this.propertyEditor.ReadOnlyVisual = VisualHint.SmartPropertyGrid.PropertyGrid.ReadOnlyVisuals.ColorImageBlock;
            this.propertyEditor.SelectedBackColor = SystemColors.Highlight;
            this.propertyEditor.SelectedNotFocusedBackColor = SystemColors.ActiveBorder;
            this.propertyEditor.CommentsBackColor = SystemColors.Control;
            this.propertyEditor.CommentsForeColor = SystemColors.ControlText;
            this.propertyEditor.GridBackColor = SystemColors.Window;
            this.propertyEditor.GridForeColor = SystemColors.ControlText;
            this.propertyEditor.HighlightedTextColor = SystemColors.HighlightText;

            this.UseLabelColor = PropertyConfiguratorSettings.gridUseOwnPropertyLabelColor;
            this.propertyEditor.DisabledForeColor = PropertyConfiguratorSettings.gridDisabledForeColor;
            this.propertyEditor.ReadOnlyForeColor = PropertyConfiguratorSettings.gridReadOnlyForeColor;
            this.PropertyLabelForeColor = PropertyConfiguratorSettings.gridPropertyLabelColor;

            // The tooltips are localized only when the toolbar has exactly three items, so the
            // indices 0 and 1 are known to be the categorized and alphabetical buttons.
            if (this.propertyEditor.Toolbar != null && this.propertyEditor.Toolbar.Items != null && this.propertyEditor.Toolbar.Items.Count == 3)
            {
                // Cat/Alpha changes or is used to set the toolbar button's tooltip
                this.propertyEditor.Toolbar.Items[0].ToolTipText = Properties.Resources.ResourceManager.GetString("EditorToolbarToolTipCategorized", this.configuratorContext.Language);
                this.propertyEditor.Toolbar.Items[1].ToolTipText = Properties.Resources.ResourceManager.GetString("EditorToolbarToolTipAlphabetical", this.configuratorContext.Language);
            }
            #endregion
            #region Settings TabIndex
            // *** Settings TabIndex
            this.TabStop = true;
            this.TabIndex = 1;
            this.configuratorSplitter.TabStop = true;
            this.configuratorSplitter.TabIndex = 3;
            this.propertyNavigator.TabStop = true;
            this.propertyNavigator.TabIndex = 2;
            this.propertyEditor.TabStop = true;
            this.propertyEditor.TabIndex = 4;
            this.configuratorButtonPanel.TabStop = true;
            this.configuratorButtonPanel.TabIndex = 5;
            #endregion
            #region Settings HighDPI
            //HighDPI support
            this.useVisualStyles = VisualStyleRenderer.IsSupported && Application.RenderWithVisualStyles;
            #endregion
            // Resume the layout of all the Notes and Controls inside the UserControl, which we suspended and
            // Resume the Layout for the UserControl, which we suspended
            this.configuratorButtonPanel.ResumeLayout(false);
            this.propertyNavigator.ResumeLayout(false);
            this.propertyEditor.ResumeLayout(false);
            this.configuratorSplitter.Panel1.ResumeLayout(false);
            this.configuratorSplitter.Panel2.ResumeLayout(false);
            this.configuratorSplitter.ResumeLayout(false);
            this.ResumeLayout(false);

            // perform action depending upon the settings of the properties 
            // buttonpanel has default visible property value to true, if 
            // dialog button property is hide all buttons, hide buttonpanel
            // so that other controls will render in that area
            if (this.DialogButtonsMode == PropertyConfiguratorDialogButtons.HideAllButtons)
                this.configuratorButtonPanel.Visible = false;

            RegisterEventHandler();
        }

        /// <summary>
        /// Register all controls for events
        /// </summary>
        private void RegisterEventHandler()
        {
            // Child controls follow read-only changes through this event instead of being set one
            // by one.
            this.DialogReadOnlyStatusChanged += this.propertyNavigator.DialogReadOnlyStatusChanged;
            this.DialogReadOnlyStatusChanged += this.propertyEditor.DialogReadOnlyStatusChanged;
            this.DialogReadOnlyStatusChanged += this.configuratorButtonPanel.DialogReadOnlyStatusChanged;
            // SystemEvents is static and keeps this control alive through the handler, so the
            // matching removal in Dispose is needed to release it.
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(SystemEventsUserPreferenceChanged);
            this.HelpRequested += new HelpEventHandler(this.PropertyConfiguratorUserControl_HelpRequested);
        }

        /// <summary>
        /// Unregister all controls from events
        /// </summary>
        private void UnregisterEventHandler()
        {
            this.DialogReadOnlyStatusChanged -= this.propertyNavigator.DialogReadOnlyStatusChanged;
            this.DialogReadOnlyStatusChanged -= this.propertyEditor.DialogReadOnlyStatusChanged;
            this.DialogReadOnlyStatusChanged -= this.configuratorButtonPanel.DialogReadOnlyStatusChanged;
            // Removing a newly created delegate works because delegate equality compares target
            // and method.
            SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(SystemEventsUserPreferenceChanged);
            this.HelpRequested -= new HelpEventHandler(this.PropertyConfiguratorUserControl_HelpRequested);
        }

        /// <summary>
        /// Will handle the user preference changed event when visual styles have been changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEventsUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            //HighDPI support
            if (e.Category == UserPreferenceCategory.VisualStyle)
            {
                // Painting is reinitialized only when the effective visual-style state differs
                // from the cached one, so unrelated preference changes do nothing.
                if ((VisualStyleRenderer.IsSupported && Application.RenderWithVisualStyles) != this.useVisualStyles)
                {
                    this.useVisualStyles = VisualStyleRenderer.IsSupported && Application.RenderWithVisualStyles;
                    if (null != this.propertyNavigator)
                        this.propertyNavigator.InitializePainting();
                }
            }
        }


        #region Public members
        /// <summary>
        /// Property, that defines if the the font color for property
        /// grid view labels should be assigned.
        /// </summary>
        public bool UseLabelColor
        {
            set
            {
                this.useLabelColor = value;
            }
            get
            {
                return this.useLabelColor;
            }
        }

        /// <summary>
        /// Property, that defines which font color 
        /// should be assign for property grid
        /// view for labels, if UseLabelColor is true.
        /// The value is not dependent on the its state.
        /// </summary>
        public Color PropertyLabelForeColor
        {
            set
            {
                this.propertyLabelForeColor = value;
            }
            get
            {
                return this.propertyLabelForeColor;
            }
        }

        /// <summary>
        /// Property to specify whether dialog is in readonly mode or not.
        /// Raises DialogReadOnlyStatusChanged event.
        /// Default value for dialog is false
        /// </summary>
        public bool ReadOnlyStatus
        {
            set
            {
                // The event is raised only on an actual change, so setting the same value twice
                // does not notify the children again.
                if (this.readOnlyStatus != value)
                {
                    this.readOnlyStatus = value;
                    // raise event
                    if (null != this.DialogReadOnlyStatusChanged)
                        this.DialogReadOnlyStatusChanged(this, new DialogReadOnlyStatusChangedEventArgs(this.readOnlyStatus));
                }
            }
            get
            {
                return this.readOnlyStatus;
            }
        }

        /// <summary>
        /// Property will define the help id for the dialog, which would be someway 
        /// associate with GUI.
        /// Default value is -1 (NO_HELP_ID), so Graphical unit doesn't support context sensitive help.
        /// </summary>
        public int HelpID
        {
            set
            {
                dialoghelpID = value;
            }
            get
            {
                return dialoghelpID;
            }
        }
        #endregion


        #region Property accessors
        /// <summary>
        /// Private property to retrieve propertyNavigator, used by custom action class
        /// </summary>
        internal PropertyNavigator PropertyNavigatorCtrl
        {
            get
            {
                return propertyNavigator;
            }
        }

        /// <summary>
        /// Private property to retrieve propertyEditor, used by custom action class
        /// </summary>
        internal PropertyEditor PropertyEditorCtrl
        {
            get
            {
                return propertyEditor;
            }
        }

        /// <summary>
        /// Private property to retrieve buttonpanel, used by some controls to display help contents
        /// </summary>
        internal PropertyConfiguratorButtonPanel ButtonPanel
        {
            get
            {
                return this.configuratorButtonPanel;
            }
        }

        /// <summary>
        /// Property to set or retrieve the orientation of the panels. 
        /// Treenavigator and property grid are two panels in the splitter. This property
        /// will define the direction of the splitter between the panels.
        /// Default value for this property is Vertical
        /// </summary>
        public PropertyConfiguratorSplitterOrientation SplitterOrientation
        {
            set
            {
                if (this.splitterOrientation != value)
                {
                    this.splitterOrientation = value;
                    // The enumerations differ, so the value is mapped explicitly onto the
                    // splitter's Orientation.
                    if (this.splitterOrientation == PropertyConfiguratorSplitterOrientation.Horizontal)
                        this.configuratorSplitter.Orientation = Orientation.Horizontal;
                    else
                        this.configuratorSplitter.Orientation = Orientation.Vertical;
                }
            }
            get
            {
                return this.splitterOrientation;
            }
        }

        /// <summary>
        /// Property to set or retrieve whether dialog buttons will be displayed or not.
        /// Default value for this property is showall
        /// </summary>
        public PropertyConfiguratorDialogButtons DialogButtonsMode
        {
            set
            {
                if (this.dialogButtonsMode != value)
                {
                    this.dialogButtonsMode = value;
                    if (this.dialogButtonsMode == PropertyConfiguratorDialogButtons.HideAllButtons)
                        this.configuratorButtonPanel.Visible = false;
                    else
                        this.configuratorButtonPanel.Visible = true;
                }
            }
            get
            {
                return this.dialogButtonsMode;
            }
        }

        /// <summary>
        /// Property to set or retrieve whether treecontrol will be displayed or not.
        /// Default value is true
        /// </summary>
        public bool ShowTree
        {
            set
            {
                this.showTree = value;
                if (this.showTree)
                {
                    this.propertyNavigator.Visible = true;
                    this.configuratorSplitter.Panel1Collapsed = false;
                    // The tab order with the tree is navigator 2, splitter 3, editor 4; without
                    // the tree the editor moves up to 2 and the collapsed parts leave the tab
                    // chain.
                    this.configuratorSplitter.Panel1MinSize = 5;
                    this.configuratorSplitter.IsSplitterFixed = false;
                    this.configuratorSplitter.TabStop = true;
                    this.configuratorSplitter.TabIndex = 3;
                    this.propertyNavigator.TabStop = true;
                    this.propertyNavigator.TabIndex = 2;
                    this.propertyEditor.TabIndex = 4;
                }
                else
                {
                    this.propertyNavigator.Visible = false;
                    // Collapsing Panel1 gives the editor the full width, and fixing the splitter
                    // stops the hidden pane from being dragged open.
                    this.configuratorSplitter.Panel1Collapsed = true;
                    this.configuratorSplitter.IsSplitterFixed = true;
                    this.configuratorSplitter.TabStop = false;
                    this.propertyNavigator.TabStop = false;
                    this.propertyEditor.TabIndex = 2;
                }
            }
            get
            {
                return this.showTree;
            }
        }

        /// <summary>
        /// Property to set or retrieve whether toolbar in editor control will be displayed or not.
        /// Default value is true
        /// </summary>
        public bool ShowToolbar
        {
            set
            {
                if (this.propertyEditor.ToolbarVisibility != value)
                    this.propertyEditor.ToolbarVisibility = value;
            }
            get
            {
                return this.propertyEditor.ToolbarVisibility;
            }
        }

        /// <summary>
        /// Property to set or retrieve whether description panel will be displayed or not.
        /// Default value is true
        /// </summary>
        public bool ShowDescription
        {
            set
            {
                if (this.propertyEditor.CommentsVisibility != value)
                    this.propertyEditor.CommentsVisibility = value;
            }
            get
            {
                return this.propertyEditor.CommentsVisibility;
            }
        }

        /// <summary>
        /// Property will be used to show or hide the control. Default value is false: the owning
        /// dialog shows the control once its content is loaded.
        /// </summary>
        public bool ControlVisible
        {
            set
            {
                if (this.Visible != value)
                {
                    this.Visible = value;
                }
            }
            get
            {
                return this.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Preprocesses keyboard or input messages within the message loop before they are dispatched.
        /// </summary>
        /// <param name="msg">A Message, passed by reference, that represents the message to process. 
        /// The possible values are WM_KEYDOWN, WM_SYSKEYDOWN, WM_CHAR, and WM_SYSCHAR.</param>
        /// <returns>true if the message was processed by the control; otherwise, false.</returns>
        protected override bool ProcessKeyPreview(ref System.Windows.Forms.Message msg)
        {
            if (msg.Msg == NativeMethods.WM_KEYDOWN || msg.Msg == NativeMethods.WM_SYSKEYDOWN)
            {
                // The key code and current modifiers are combined so that KeyCode reflects the
                // pressed key as Keys sees it.
                KeyEventArgs evt = new KeyEventArgs((Keys)(msg.WParam.ToInt32() | (int)ModifierKeys));
                switch (evt.KeyCode)
                {
                    // added code to enable and move the active control to menu strip, visual studio behavior
                    case Keys.Menu:
                        {
                            // Alt is passed on as a dialog key and consumed, so it activates the
                            // menu strip instead of reaching the grid or tree.
                            this.ProcessDialogKey(Keys.Alt);
                            return true;
                        }
                    // F1 asks for help here too, since Mono does not pass HelpRequested on to
                    // the parents of the focused control.
                    case Keys.F1:
                        {
                            this.PerformHelpRequested();
                            return true;
                        }
                }
            }
            // call framework to process key message
            return base.ProcessKeyPreview(ref msg);
        }

        /// <summary>
        /// Delegate called to display the help associated with a help ID.
        /// </summary>
        /// <param name="helpID">The helpID that was associated with the activated property.</param>
        internal delegate void DisplayHelpCallBack(int helpID);


        /// <summary>
        /// The method determines the current active control  and calls gui unit to display the relevant 
        /// help
        /// Note: if none of the nodes or property points to a valid help id, and if user input
        /// has set a default help id for the dialog, then same will be getting displayed.
        /// </summary>
        internal void PerformHelpRequested()
        {
            int helpID = -1;
            IDataItem dataItem = null;

            // Help follows the last control recorded as active: the selected grid property,
            // otherwise the selected tree node or the first root node.
            if (null != currentactiveControl && currentactiveControl == this.propertyEditor)
            {
                if (null != propertyEditor.SelectedPropertyEnumerator.Property)
                    dataItem = propertyEditor.SelectedPropertyEnumerator.Property.Tag as IDataItem;
            }
            else
            {
                if (null != propertyNavigator.SelectedNode)
                    dataItem = propertyNavigator.SelectedNode.Tag as IDataItem;
                else if (propertyNavigator.Nodes.Count > 0)
                    dataItem = propertyNavigator.Nodes[0].Tag as IDataItem;
            }

            helpID = GetHelpIDFromDataItem(dataItem);

            // A dialog-level help ID is used only when no item or ancestor has one; with both at
            // -1 no help is shown.
            if (helpID < 0)
                helpID = this.dialoghelpID;

            if (displayHelpCB != null && helpID >= 0)
                displayHelpCB(helpID);
        }

        /// <summary>
        /// Retrieves the INT help ID from associated data item.
        /// If the INT help ID is -1 and if data item is of type ITreeNodeItem
        /// and if the NavigatorTreeNode has a valid parent, then attempts to GetHelpID() 
        /// will be made from the parent.
        /// </summary>
        /// <param name="dataItem">
        /// That is a IDataItem.
        /// </param>
        /// <returns>
        /// That is an integer.
        /// </returns>
        private static int GetHelpIDFromDataItem(IDataItem dataItem)
        {
            int helpId = -1;
            IDataItem parentDataItem = null;
            // The loop walks up parents until an ID of zero or more is found; it stops at a
            // virtual tree node, which is never asked for its ID.
            do
            {
                parentDataItem = null;
                if (null != dataItem)
                {
                    helpId = dataItem.HelpId;
                    if (helpId < 0)
                    {
                        ITreeNodeItem currentNode = dataItem as ITreeNodeItem;
                        if (currentNode != null)
                        {
                            // Virtual tree nodes are excluded as parents, so the search ends below
                            // them.
                            if ((currentNode.Parent != null) && !(currentNode.Parent is VirtualTreeNodeItem))
                            {
                                parentDataItem = currentNode.Parent;
                            }
                        }
                        else
                        {
                            IPropertyItem currentProperty = dataItem as IPropertyItem;
                            if (null != currentProperty && null != currentProperty.Parent)
                                parentDataItem = currentProperty.Parent;
                        }
                        dataItem = parentDataItem;
                    }
                }
            } while ((null != parentDataItem) && (helpId < 0));
            return helpId;
        }

        /// <summary>
        /// Method that will be called once help button click has occured is called in customaction class
        /// method to display active node/property help
        /// </summary>
        /// <param name="sender">
        /// That is an object.
        /// </param>
        /// <param name="e">
        /// That is an EventArgs.
        /// </param>
        private void btHelp_Click(object sender, EventArgs e)
        {
            this.PerformHelpRequested();
            // Focus is returned to the help button after the callback, since showing help may move
            // it elsewhere.
            this.configuratorButtonPanel.HelpButton.Focus();
        }

        /// <summary>
        /// Method thatis called when help event is raised to display active node help.
        /// </summary>
        /// <param name="sender">
        /// That is an object.
        /// </param>
        /// <param name="hlpevent">
        /// That is a HelpEventArgs.
        /// </param>
        private void PropertyConfiguratorUserControl_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            PerformHelpRequested();
        }

        /// <summary>
        /// Method to set active control, called by property grid events.
        /// </summary>
        /// <param name="activeControl">
        /// The object that fired the event is the nsender parameter.
        /// </param>
        public void SetActiveControl(Control activeControl)
        {
            // Clicks on the help button must not replace the recorded control, otherwise help
            // would always be looked up for the button instead of the last edited item.
            if (this.configuratorButtonPanel.HelpButton != activeControl)
                currentactiveControl = activeControl;
        }

        /// <summary>
        /// Override framework method once the user control has become child of any container control is called to
        /// register default cancel button and ok button to the parent
        /// </summary>
        /// <param name="e">
        /// That is an EventArgs.
        /// </param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            Form parentWnd = this.Parent as Form;
            if (parentWnd != null)
            {
                // Enter and Escape on the hosting form are bound to OK and Cancel only when the
                // parent is a Form.
                parentWnd.AcceptButton = this.configuratorButtonPanel.OKButton;
                parentWnd.CancelButton = this.configuratorButtonPanel.CancelButton;
            }
        }

        /// <summary>
        /// Override framework method once the containier control has become visible. 
        /// If the containier control is dialog, focus is been given to the 
        /// treecontrol or property grid appropriately.
        /// </summary>
        /// <param name="e">
        /// That is an EventArgs.
        /// </param>
        protected override void OnParentVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                PropertyConfiguratorDialogForm form = this.Parent as PropertyConfiguratorDialogForm;
                if (form != null)
                {
                    // Initial focus is set only for modal dialogs, going to the tree when shown,
                    // otherwise to the grid.
                    if (form.Modal)
                    {
                        if (this.ShowTree)
                            this.ActiveControl = propertyNavigator;
                        else
                            this.ActiveControl = propertyEditor;
                    }
                }
            }
            base.OnParentVisibleChanged(e);
        }

        /// <summary>
        /// Override framework method to perform necessary saving and clearing data before being disposed.
        /// </summary>
        /// <param name="disposing">
        /// If set to true, causes release of all the managed memory associated with the current instance. setting to false
        /// will cause dispose to call the finalize().
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // This guard makes a second Dispose call a no-op, so the event handlers are not
            // removed twice.
            if (this.IsDisposed)
                return;

            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                UnregisterEventHandler();
            }
            base.Dispose(disposing);
        }
    }
}
