using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Invokes and manages a modal PropertyConfigurator.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IPropertyConfigurator))]
    [ComSourceInterfaces(typeof(IPropertyConfiguratorEvents))]
    [Guid("D0AD73DD-6D84-4269-8DFF-898B435F5077")]
    public class PropertyConfiguratorModal : PropertyConfigurator, IPropertyConfigurator
    {
        #region private members
        private PropertyConfiguratorDialogForm configuratorDialogForm;
        /// <summary>
        /// Dialog settings live here between openings, so each newly created form is given the
        /// layout of the previous one.
        /// </summary>
        private ShowDialogByInvokeRequired threadSafeShowDialog;

        private Size dialogSize;
        private Point dialogLocation;

        private PropertyConfiguratorDialogButtons buttonsMode;
        private PropertyConfiguratorSplitterOrientation splitterOrientation;

        private bool gripperHidden;
        private bool showDescription;
        private bool showToolbar;
        private bool showTree;

        /// <summary>
        /// The signature matches ShowDialog so that it can be bound to this delegate.
        /// </summary>
        private delegate DialogResult ShowDialogByInvokeRequired(object dataSource, object selectedItem, string dialogName);
        #endregion


        #region constructors
        /// <summary>
        /// Initializes a new instance of the PropertyConfiguratorModal class.
        /// </summary>
        public PropertyConfiguratorModal()
            : this(null, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the PropertyConfiguratorModal class.
        /// </summary>
        /// <param name="helpProvider">an object which implements the IHelpProvider interface.</param>
        public PropertyConfiguratorModal(IHelpProvider helpProvider)
            : this(helpProvider, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the PropertyConfiguratorModal class.
        /// </summary>
        /// <param name="helpProvider">an object which implements the IHelpProvider interface.</param>
        /// <param name="adapter">Adapter object.</param>
        public PropertyConfiguratorModal(IHelpProvider helpProvider, IDataSourceAdapter adapter)
            : base(helpProvider, adapter)
        {
            // Defaults are set and read from the config file once, in the constructor, and not
            // again for each dialog.
            InitializePropertyConfiguratorModal();
        }


        private void InitializePropertyConfiguratorModal()
        {
            this.threadSafeShowDialog = new ShowDialogByInvokeRequired(ShowDialog);

            this.buttonsMode = PropertyConfiguratorDialogButtons.ShowAllButtons;
            this.splitterOrientation = PropertyConfiguratorSplitterOrientation.Vertical;
            this.gripperHidden = false;
            this.showDescription = true;
            this.showToolbar = true;
            this.showTree = true;

            // This runs last so that config file values override the defaults set just above.
            GetDefaultsFromConfigFile();
        }


        internal void InitializePropertyConfiguratorDialog()
        {
            // A form left over from an earlier call is torn down before a new one is built; errors
            // during teardown are swallowed, and finally always clears the field.
            if (configuratorDialogForm != null)
            {
                try
                {
                    CleanUpNavigatorTree();

                    configuratorDialogForm.Dispose();
                    configuratorDialogForm = null;
                }
                catch (Exception)
                {
                }
                finally
                {
                    configuratorDialogForm = null;
                }
            }

            InitializeControls();

            // The gripper flag is passed both here and through GripperHidden below, with opposite
            // sense: the constructor takes "shown".
            configuratorDialogForm = new PropertyConfiguratorDialogForm(!gripperHidden);

            // The shared user control is moved onto the new form; that is why the old form has to
            // be disposed first.
            ConfiguratorUserControl.Parent = configuratorDialogForm;
            
            configuratorDialogForm.ConfiguratorUserControl = ConfiguratorUserControl;

            // On the first opening dialogSize and dialogLocation may still be default (empty)
            // values if the config file gave no usable size; the form then keeps its own size
            // (Mono does not raise an empty size to the MinimumSize).
            if (!dialogSize.IsEmpty)
            {
                configuratorDialogForm.Size = dialogSize;
            }
            configuratorDialogForm.Location = dialogLocation;
            if (!dialogLocation.IsEmpty)
            {
                configuratorDialogForm.StartPosition = FormStartPosition.Manual;
            }
            configuratorDialogForm.GripperHidden = gripperHidden;
            configuratorDialogForm.ShowInTaskbar = true;

            ConfiguratorUserControl.Dock = DockStyle.Fill;
            ConfiguratorUserControl.DialogButtonsMode = buttonsMode;
            ConfiguratorUserControl.SplitterOrientation = splitterOrientation;

            ConfiguratorUserControl.ShowTree = showTree;
            ConfiguratorUserControl.ShowToolbar = showToolbar;
            ConfiguratorUserControl.ShowDescription = showDescription;
            ConfiguratorUserControl.ControlVisible = true;

            // The handler is attached for each new form and removed again in CleanUpDialogForm, so
            // each form is subscribed once.
            configuratorDialogForm.FormClosing += configuratorDialogForm_FormClosing;
        }


        private void CleanUpDialogForm()
        {
            try
            {
                // Errors during cleanup are swallowed, and the outer finally always clears the
                // form reference so the next opening starts fresh.
                try
                {
                    CleanUpControls();

                    configuratorDialogForm.FormClosing -= configuratorDialogForm_FormClosing;
                    configuratorDialogForm.Dispose();
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                configuratorDialogForm = null;
            }
        }


        private void GetDefaultsFromConfigFile()
        {
            // The configured size is used only when both sides exceed the minimum, e.g. 400x250 is
            // taken while 330x250 is ignored.
            if (PropertyConfiguratorSettings.dialogWidth > PropertyConfiguratorConstants.DIALOG_MINIMUM_WIDTH && PropertyConfiguratorSettings.dialogHeight > PropertyConfiguratorConstants.DIALOG_MINIMUM_HEIGHT)
            {
                dialogSize = new Size(PropertyConfiguratorSettings.dialogWidth, PropertyConfiguratorSettings.dialogHeight);
            }

            this.gripperHidden = PropertyConfiguratorSettings.gripperHiddenModal;

            if (!PropertyConfiguratorSettings.AppSettingSucceeded)
            {
                // A missing or unreadable config file is reported to the host but does not stop
                // construction.
                ConfiguratorContext.MessageWrapper.Submit(new ConfigFileNotFound());
            }
        }


        private void configuratorDialogForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Size, position and layout are captured before the form is disposed, so the next
            // opening restores them.
            dialogSize = configuratorDialogForm.Size;
            dialogLocation = configuratorDialogForm.Location;
            gripperHidden = configuratorDialogForm.GripperHidden;
            buttonsMode = this.ConfiguratorUserControl.DialogButtonsMode;
            splitterOrientation = this.ConfiguratorUserControl.SplitterOrientation;
            showTree = this.ConfiguratorUserControl.ShowTree;
            showDescription = this.ConfiguratorUserControl.ShowDescription;
            showToolbar = this.ConfiguratorUserControl.ShowToolbar;

            PropertyConfiguratorDialogClosingEventArgs closingArgs = new PropertyConfiguratorDialogClosingEventArgs(this.configuratorDialogForm.DialogResult, e);
            // Host handlers are raised only after the state above has been saved.
            this.OnClosing(closingArgs);
        }
        #endregion


        #region properties
        /// <summary>
        /// The read only status of the PropertyConfigurator Dialog. It can be either ReadWrite or ReadOnly. Transition from
        /// ReadOnly state to ReadWrite state is not allowed, transition from ReadWrite state to ReadOnly state is possible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [configurator dialog read only]; otherwise, <c>false</c>.
        /// </value>
        public bool PropertyConfiguratorDialogReadOnly
        {
            get
            {
                return ReadOnlyStatus;
            }
            set
            {
                ReadOnlyStatus = value;
            }
        }
        #endregion


        #region public members
        /// <summary>
        /// Opens the PropertyConfigurator modal and shows the data source on the property grid.
        /// </summary>
        /// <param name="dataSource">Object which contains all relevant properties. This can be
        ///      a database object or file path.</param>
        /// <param name="selectedItem">Object instance or name of the item which is selected.</param>
        /// <param name="dialogName">Name of the PropertyConfigurator dialog.</param>
        /// <returns>
        /// The DialogResult of the PropertyConfigurator dialog.
        /// </returns>
        /// <since>3.5</since>
        public DialogResult ShowDialog(object dataSource, object selectedItem, string dialogName)
        {
            // A new form is built for every call, and it is always disposed in finally below.
            InitializePropertyConfiguratorDialog();
            DialogResult dlgResult = DialogResult.Cancel;
            configuratorDialogForm.Text = dialogName;
            try
            {
                using (MessageWrapper.CreateContext())
                {
                    // The data structure is built before OnShowing, so handlers can already
                    // inspect CurrentDataSource.
                    if (PrepareAdapter(dataSource))
                    {
                        CurrentDataSource = dataSource;
                        DataSourceAdapter.BuildDataStructure(dataSource, selectedItem);

                        CancelShowDialogEventArgs cancelArgs = new CancelShowDialogEventArgs();
                        this.OnShowing(cancelArgs);
                        if (!cancelArgs.Cancel)
                        {
                            this.ConfiguratorUserControl.PropertyEditorCtrl.ImageList = DataSourceAdapter.Images;
                            SetNavigatorImageList(DataSourceAdapter.Images);
                            PopulateNavigator(DataSourceAdapter.RootNode, DataSourceAdapter.SelectedNode, false);
                            dlgResult = configuratorDialogForm.ShowDialog();
                        }
                        else
                        {
                            // When a handler cancels, the dialog is never shown; the result and
                            // the dirty flag come from the handler instead.
                            dlgResult = cancelArgs.DialogResult;
                            SetConfigurationDirty(cancelArgs.Dirty);
                            if (Dirty)
                            {
                                OnConfigurationDirty(new ConfigurationDirtyEventArgs(CurrentDataSource));
                            }
                        }
                    }
                    else
                    {
                        ConfiguratorContext.MessageWrapper.Submit(new NoAdapterPluginAvailable());
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is turned into a host message, and the method then returns Cancel.
                this.MessageWrapper.Submit(new UnexpectedConfigurationError());
            }
            finally
            {
                CleanUpDialogForm();

                // Only an adapter created internally is disposed; an adapter supplied by the user
                // is left to its owner.
                if (!HasUserProvidedAdapter && DataSourceAdapter != null)
                {
                    DataSourceAdapter.Dispose();
                    DataSourceAdapter = null;
                }
            }

            return dlgResult;
        }


        /// <summary>
        /// Gets or sets a value indicating whether the navigator tree view should be shown.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the tree view should be shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowTree
        {
            get { return this.showTree; }
            set
            {
                this.showTree = value;
                // Each of these layout setters always stores its value and pushes it to the
                // control only while a form exists; otherwise the value takes effect at the next
                // opening.
                if (configuratorDialogForm != null)
                {
                    this.ConfiguratorUserControl.ShowTree = (value);
                }
            }
        }


        /// <summary>
        /// Controls the visibility of the toolbar within the property pane.
        /// </summary>
        /// <value>
        /// true = toolbar visible, false = toolbar not visible.
        /// </value>
        /// <since>3.4</since>
        public bool ShowToolbar
        {
            get { return this.showToolbar; }
            set
            {
                this.showToolbar = value;
                if (configuratorDialogForm != null)
                {
                    this.ConfiguratorUserControl.ShowToolbar = (value);
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the description panel below property tree should be shown.
        /// </summary>
        /// <value>
        /// true = description panel is visible, false = description panel is not visible.
        /// </value>
        /// <since>3.4</since>
        public bool ShowDescription
        {
            get { return this.showDescription; }
            set
            {
                this.showDescription = value;
                if (configuratorDialogForm != null)
                {
                    this.ConfiguratorUserControl.ShowDescription = (value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the splitter orientation.
        /// </summary>
        public PropertyConfiguratorSplitterOrientation SplitterOrientation
        {
            get { return this.splitterOrientation; }
            set
            {
                this.splitterOrientation = value;
                if (configuratorDialogForm != null)
                {
                    this.ConfiguratorUserControl.SplitterOrientation = (value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the dialog buttons.
        /// </summary>
        /// <value>
        /// The dialog buttons mode.
        /// </value>
        public PropertyConfiguratorDialogButtons DialogButtonsMode
        {
            get { return this.buttonsMode; }
            set
            {
                this.buttonsMode = value;
                if (configuratorDialogForm != null)
                {
                    this.ConfiguratorUserControl.DialogButtonsMode = (value);
                }
            }
        }
        #endregion


        #region public overridden
        /// <summary>
        /// Release all unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A call from another thread is re-posted to the form's thread and returns right away,
            // so disposal finishes asynchronously.
            if (configuratorDialogForm != null && configuratorDialogForm.InvokeRequired)
            {
                configuratorDialogForm.BeginInvoke(new ThreadSafeDispose(Dispose), disposing);
                return;
            }
            if (this.IsDisposed)
            {
                return;
            }

            try
            {
                // Closing the form raises FormClosing, which stores the layout before the
                // reference is dropped.
                if (disposing && configuratorDialogForm != null)
                {
                    if (!configuratorDialogForm.IsDisposed)
                    {
                        configuratorDialogForm.Close();
                        configuratorDialogForm = null;
                    }
                }
            }
            finally
            {
                // Base disposal runs even if closing the form throws.
                base.Dispose(disposing);
            }
        }
        #endregion

    }
}
