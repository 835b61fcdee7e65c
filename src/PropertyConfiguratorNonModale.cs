namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using VisualHint.SmartPropertyGrid;
    using System.Drawing;
    using torneTec.Common;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;

    /// <summary>
    /// Property Configurator Control which supports the non-modal use within a host window.
    /// </summary>
    [ComVisible(true)]
    [Guid("CB66C9FF-AEE7-4e55-828C-4CFD80CC753C")]
    [ComDefaultInterface(typeof(IPropertyConfiguratorUserControl))]
    [ComSourceInterfaces(typeof(IPropertyConfiguratorEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    public class PropertyConfiguratorNonModale : PropertyConfigurator, IPropertyConfiguratorUserControl
    {
        /// <summary>
        /// Owns the borderless top-level form that hosts the user control inside a foreign window.
        /// </summary>
        private PropertyConfiguratorDialogForm configuratorDialogForm;
        private bool parentWindowSet = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyConfiguratorNonModale"/> class.
        /// </summary>
        public PropertyConfiguratorNonModale()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyConfiguratorNonModale"/> class.
        /// </summary>
        /// <param name="helpProvider">The help provider.</param>
        public PropertyConfiguratorNonModale(IHelpProvider helpProvider)
            : this(helpProvider, null)
        {   
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyConfiguratorNonModale"/> class.
        /// </summary>
        /// <param name="helpProvider">The help provider, which shall be used to connect to online help.</param>
        /// <param name="adapter">The data source adapter that shall be used to handle the
        /// data source (usually a plugin).</param>
        public PropertyConfiguratorNonModale(IHelpProvider helpProvider, IDataSourceAdapter adapter)
            : base(helpProvider, adapter)
        {
            InitializePropertyConfiguratorNonModal();
        }

        /// <summary>
        /// The user control is moved into the form; the shown defaults are then overridden by
        /// config settings.
        /// </summary>
        private void InitializePropertyConfiguratorNonModal() 
        {
            InitializeControls();
            this.configuratorDialogForm = new PropertyConfiguratorDialogForm(false);
            this.configuratorDialogForm.FormBorderStyle = FormBorderStyle.None;
            this.configuratorDialogForm.Text = "PropertyConfiguratorForm";
            this.configuratorDialogForm.StartPosition = FormStartPosition.Manual;
            this.configuratorDialogForm.Location = new Point(0, 0);
            this.configuratorDialogForm.TabStop = false;
            this.configuratorDialogForm.Dock = DockStyle.Fill;
            // Stays top-level so that SetParent in Show can put it into a native host window.
            this.configuratorDialogForm.TopLevel = true;

            this.ConfiguratorUserControl.TabStop = true;
            this.ConfiguratorUserControl.TabIndex = 0;
            this.ConfiguratorUserControl.Parent = this.configuratorDialogForm;
            this.configuratorDialogForm.ConfiguratorUserControl = this.ConfiguratorUserControl;
            this.ConfiguratorUserControl.Dock = DockStyle.Fill;
            this.ConfiguratorUserControl.DialogButtonsMode = PropertyConfiguratorDialogButtons.HideAllButtons;
            this.ConfiguratorUserControl.ShowToolbar = false;
            this.ConfiguratorUserControl.SplitterOrientation = PropertyConfiguratorSplitterOrientation.Vertical;

            // Must run after the defaults above, since it overwrites the same settings.
            GetDefaultsFromConfigFile();
        }

        /// <summary>
        /// Search for definition of non-modal configurator instances in config file.
        /// </summary>
        private void GetDefaultsFromConfigFile() 
        {
            this.ConfiguratorUserControl.ShowTree = PropertyConfiguratorSettings.displayNavigatorNonModal;
            this.ConfiguratorUserControl.ShowToolbar = PropertyConfiguratorSettings.displayPPGToolbarNonModal;
            this.ConfiguratorUserControl.ShowDescription = PropertyConfiguratorSettings.displayPPGDescriptionNonModal;
            if (PropertyConfiguratorSettings.displayButtonsNonModal) 
            {
                this.ConfiguratorUserControl.DialogButtonsMode = PropertyConfiguratorDialogButtons.ShowAllButtons;
            } 
            else 
            {
                this.ConfiguratorUserControl.DialogButtonsMode = PropertyConfiguratorDialogButtons.HideAllButtons;
            }
            if (PropertyConfiguratorSettings.splitterVerticalNonModal) 
            {
                this.ConfiguratorUserControl.SplitterOrientation = PropertyConfiguratorSplitterOrientation.Vertical;
            } 
            else 
            {
                this.ConfiguratorUserControl.SplitterOrientation = PropertyConfiguratorSplitterOrientation.Horizontal;
            }

            // The settings still take effect when reading the config fails; only a message is
            // submitted.
            if (!PropertyConfiguratorSettings.AppSettingSucceeded)
            {
                ConfiguratorContext.MessageWrapper.Submit(new ConfigFileNotFound());
            }
        }

        /// <summary>
        /// Sets or gets the read-only status of the property configurator.
        /// </summary>
        public bool PropertyConfiguratorUserControlReadOnly 
        {
            get { return this.ReadOnlyStatus; }
            set { this.ReadOnlyStatus = value; }
        }

        /// <summary>
        /// Make configurator visible, set dataSource to show and set any property as active.
        /// </summary>
        /// <param name="parentWindow">The handle of the parent window.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="selectedItem">The selected item.</param>
        public void Show(int parentWindow, object dataSource, object selectedItem) 
        {
            // The data is built before the form is parented and shown, so the first paint already
            // shows it.
            PrepareUpdate(dataSource, selectedItem);
            // The int handle from the COM caller is widened to an IntPtr.
            NativeMethods.SetParent(configuratorDialogForm.Handle, (IntPtr) parentWindow);
            this.parentWindowSet = true;
            this.configuratorDialogForm.Visible = true;
            configuratorDialogForm.Show();
        }

        /// <summary>
        /// Show or hide navigation tree.
        /// </summary>
        public bool ShowTree 
        {
            get { return this.ConfiguratorUserControl.ShowTree; }
            set { this.ConfiguratorUserControl.ShowTree = value; }
        }

        /// <summary>
        /// Show or hide property configurator toolbar.
        /// </summary>
        public bool ShowToolbar 
        {
            get { return this.ConfiguratorUserControl.ShowToolbar; }
            set { this.ConfiguratorUserControl.ShowToolbar = value; }
        }

        /// <summary>
        /// Show or hide the property description.
        /// </summary>
        public bool ShowDescription 
        {
            get{ return this.ConfiguratorUserControl.ShowDescription; }
            set { this.ConfiguratorUserControl.ShowDescription = value; }
        }

        /// <summary>
        /// Set the orientation of the splitter.
        /// </summary>
        public PropertyConfiguratorSplitterOrientation SplitterOrientation 
        {
            get { return this.ConfiguratorUserControl.SplitterOrientation; }
            set { this.ConfiguratorUserControl.SplitterOrientation = value; }
        }

        /// <summary>
        /// Set Buttons mode on Property Configurator dialog.
        /// </summary>
        public PropertyConfiguratorDialogButtons DialogButtonsMode 
        {
            get { return this.ConfiguratorUserControl.DialogButtonsMode; }
            set { this.ConfiguratorUserControl.DialogButtonsMode = value; }
        }

        /// <summary>
        /// Update the contents of the Property Configurator by the
        /// given data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="selectedItem">The selected item.</param>
        public void Update(object dataSource, object selectedItem)
        {
            // Unlike Show, this does not reparent or show the form.
            PrepareUpdate(dataSource, selectedItem);
            this.ConfiguratorUserControl.Update();
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether whole dialog is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get
            {
                return this.ConfiguratorUserControl.Visible;
            }
            set
            {
                this.ConfiguratorUserControl.Visible = value;
            }
        }

        /// <summary>
        /// Set Content size.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void SetContentSize(int width, int height)
        {
            // Sizes the hosting form; the docked control follows it. The form stays at the host's
            // top-left corner: a size change places it at its Location, which Mono reports in
            // screen coordinates for the reparented form.
            this.configuratorDialogForm.Location = Point.Empty;
            this.configuratorDialogForm.ClientSize = new Size(width, height);
            this.configuratorDialogForm.Refresh();
        }

        /// <summary>
        /// Prepares the update.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="selectedItem">The selected item.</param>
        private void PrepareUpdate(object dataSource, object selectedItem)
        {
            // Every failure hides the control and is reported as a message instead of reaching the
            // host.
            try
            {
                using (MessageWrapper.CreateContext())
                {
                    // When no adapter is found, the data source stays unchanged and the control is
                    // hidden.
                    if (this.PrepareAdapter(dataSource))
                    {
                        this.CurrentDataSource = dataSource;
                        this.DataSourceAdapter.BuildDataStructure(dataSource, selectedItem);
                        this.ConfiguratorUserControl.PropertyEditorCtrl.ImageList = this.DataSourceAdapter.Images;
                        this.SetNavigatorImageList(this.DataSourceAdapter.Images);
                        // Images are assigned before the tree is filled, so nodes can use image
                        // indices.
                        this.PopulateNavigator(this.DataSourceAdapter.RootNode, this.DataSourceAdapter.SelectedNode, false);
                        this.ConfiguratorUserControl.Visible = true;
                    }
                    else
                    {
                        this.ConfiguratorUserControl.Visible = false;
                        ConfiguratorContext.MessageWrapper.Submit(new NoAdapterPluginAvailable());
                    }
                }
            }
            catch (Exception)
            {
                this.ConfiguratorUserControl.Visible = false;
                MessageWrapper.Submit(new UnexpectedConfigurationError());
            }
        }

        /// <summary>
        /// A second call returns early; base disposal still runs because it is in finally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (this.IsDisposed)
                {
                    return;
                }

                if (disposing && this.configuratorDialogForm != null)
                {
                    // The form is closed before the event handlers are removed.
                    this.configuratorDialogForm.Close();
                    UnregisterEventHandler();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
