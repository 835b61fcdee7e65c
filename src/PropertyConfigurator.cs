using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using torneTec.Common.MessageHandler.MessageService;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
using System.Runtime.InteropServices;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Class that implements the basic control behavior for the Property Control
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("CD3B4194-DD44-451f-8D88-E68E37F7D35E")]
    public abstract class PropertyConfigurator : IDisposable
    {
        /// <summary>
        /// The name of the module; will be included in messages provided over the bus to identify the location that 
        /// the message originated from
        /// </summary>
        public const string ModuleName = "Property Configuration";

        /// <summary>
        /// The main module identifier associated with this class; used in bus logging
        /// </summary>
        public const int MainModuleNumber = 201;

        /// <summary>
        /// The sub module identifier associated with this class; used in bus logging
        /// </summary>
        public const int SubModuleNumber = 11;

        /// <summary>
        /// the delegate called in async end process for ConfigurationDirty event
        /// </summary>
        /// <param name="result"></param>
        private delegate void EndInvokeDelegate(IAsyncResult result);

        /// <summary>
        /// the delegate that is used to update navigation tree with invoke
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private delegate void TreeNodeItemUpdate(object sender, TreeNodeItemChangedEventArgs e);

        /// <summary>
        /// declares the supported language
        /// </summary>
        private readonly CultureInfo language = new CultureInfo("en-US");

        /// <summary>
        /// The IHelpProvider that gets called to redirect to help documentation
        /// </summary>
        private IHelpProvider helpProvider;

        /// <summary>
        /// contains the user control UI and the logic of the Property Control
        /// </summary>
        private PropertyConfiguratorUserControl configuratorUserControl;

        /// <summary>
        /// contains the data for the Property Control/Navigator
        /// </summary>
        private IDataSourceAdapter adapter;

        /// <summary>
        /// manager for ParameterGrid Content Behavior
        /// </summary>
        private ParameterManager paramManager;

        /// <summary>
        /// Equals configuratorUserControl.PropertyNavigatorCtrl but typed so.
        /// </summary>
        private PropertyNavigator navigator;

        /// <summary>
        /// Context menu that is displayed for tree node context menu
        /// </summary>
        private ContextMenuStrip menuTreeNodeContextMenu;

        /// <summary>
        /// True indicates that Configurator is disposed
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// True indicates that the OK/Apply button is enabled
        /// </summary>
        private bool enableApply;

        /// <summary>
        /// True indicates that the Control has unsaved changes (the Adapter is dirty)
        /// </summary>
        private bool dirty;

        /// <summary>
        /// currently selected node in navigator
        /// </summary>
        private TreeNode selectedNode;

        private IPropertyConfiguratorContext configuratorContext;

        private IMessageWrapper messageWrapper;

        /// <summary>
        /// indicates whether the user already provided an adapter.
        /// </summary>
        private bool hasUserProvidedAdapter;

        /// <summary>
        /// contains all hidden TreeNodeItems. The TreeNodeItems are added to and removed from
        /// the Navigator tree on demand, but they never leave the data model.
        /// This means, there's no way to cleanup and unregister from TreeNodeItemChanged for those.
        /// We register for TreeNodeItemChanged when we come across a hidden TreeNode.
        /// We remember the hidden node to be able to unregister when we refresh the Navigator tree.
        /// </summary>
        private List<ITreeNodeItem> hiddenTreeNodeItems = new List<ITreeNodeItem>();

        /// <summary>
        /// called method pointer for the Internal callback
        /// </summary>
        private PropertyConfiguratorCallback configuratorCallback;

        /// <summary>
        /// currentl passed datasource
        /// </summary>
        private object currentDataSource;

        private AdapterPluginManager pluginManager;

        private bool readonlyStatus = false;

        /// <summary>
        /// contains the flag whether cleanup routine is running at the moment
        /// </summary>
        private bool cleanupInProgress;

        #region Constructors

        /// <summary>
        /// Constructor that creates the configuration user control without help provider.
        /// </summary>
        protected PropertyConfigurator() : this(null, null)
        {
        }

        /// <summary>
        /// Constructor that creates the configuration user control with given IHelpProvider object.
        /// </summary>
        /// <param name="helpProvider">IHelpProvider object to be called in order to execute help</param>
        protected PropertyConfigurator(IHelpProvider helpProvider) : this(helpProvider, null)
        {
        }

        /// <summary>
        /// Constructor that creates the configuration user control with given IHelpProvider object and the data source 
        /// adapter to be used to connect data to the navigator/property control.
        /// </summary>
        /// <param name="helpProvider">IHelpProvider object to be called in order to execute help. Set to null 
        /// in order to display no help.</param>
        /// <param name="adapter">The configuration data source adapter instance</param>
        protected PropertyConfigurator(IHelpProvider helpProvider, IDataSourceAdapter adapter)
        {
            this.messageWrapper = new torneTec.Common.MessageHandler.MessageWrapper.MessageWrapper(MainModuleNumber, SubModuleNumber, ModuleName);
            this.configuratorContext = new PropertyConfiguratorContext(language, messageWrapper);
            this.configuratorCallback = new PropertyConfiguratorCallback(this);

            this.helpProvider = helpProvider;
            // The flag is taken from the constructor argument only; a later PrepareAdapter that
            // finds a plugin never sets it.
            hasUserProvidedAdapter = (adapter != null);
            this.DataSourceAdapter = adapter;
            this.pluginManager = new AdapterPluginManager(configuratorContext);
        }
        #endregion

        #region Control Initializiation

        /// <summary>
        /// Initializes all the controls located on the config user control and the eventhandler.
        /// </summary>
        protected void InitializeControls()
        {
            configuratorUserControl = new PropertyConfiguratorUserControl(configuratorContext);

            navigator = configuratorUserControl.PropertyNavigatorCtrl;

            this.menuTreeNodeContextMenu = navigator.MenuTreeNode;

            paramManager = new ParameterManager(this);

            RegisterEventHandler();

            configuratorUserControl.displayHelpCB = DisplayHelp;

            // VisibleChanged is not raised on setting parent; use it for one-time event handler registration
            configuratorUserControl.VisibleChanged += ConfiguratorUserControlVisibleChanged;
        }

        private void ConfiguratorUserControlVisibleChanged(object sender, EventArgs e)
        {
            // only set back color if control is visible to improve user experience
            if (configuratorUserControl.Visible)
            {
                // The read-only look is applied when the control first becomes visible, because
                // ReadOnlyStatus set before InitializeControls could not reach the control.
                configuratorUserControl.ReadOnlyStatus = this.ReadOnlyStatus;
            }
        }
        #endregion

        #region Control Cleanup

        /// <summary>
        /// cleans up all controls located on the config user control.
        /// </summary>
        protected void CleanUpControls()
        {
            // The flag is raised before the tree is torn down, because clearing the nodes fires
            // BeforeSelect, and NavigatorBeforeSelect must not raise selection events for nodes
            // that are being removed.
            this.CleanupInProgress = true;
            // clean up navigator tree first --> this triggers a BeforeSelectEventHandler that requires parameterManager !
            CleanUpNavigatorTree();

            // set to null to prevent BeforeSelect change event handler to access navigator nodes that don't exist anymore
            this.SelectedNode = null;

            UnregisterEventHandler();

            menuTreeNodeContextMenu = null;

            // The parameter manager is disposed only after the tree cleanup, since the
            // BeforeSelect raised by that cleanup still needs it.
            paramManager.Dispose();
            paramManager = null;
            configuratorUserControl = null;
            navigator = null;
            currentDataSource = null;
        }
        #endregion

        /// <summary>
        /// Gets/Sets a value indicating whether cleanup is in progress
        /// </summary>
        [Browsable(false)]
        internal bool CleanupInProgress
        {
            get { return cleanupInProgress; }
            private set { cleanupInProgress = value; }
        }

        /// <summary>
        /// Gets/Sets a value if navigator is in readonly mode
        /// </summary>
        public bool ReadOnlyStatus
        {
            get { return readonlyStatus; }
            set
            {
                if (readonlyStatus != value)
                {
                    readonlyStatus = value;

                    // check that control is created before accessing property
                    // colors are only set when control is first displayed !
                    if (configuratorUserControl != null)
                    {
                        configuratorUserControl.ReadOnlyStatus = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the data source adapter
        /// </summary>
        internal IDataSourceAdapter DataSourceAdapter
        {
            get
            {
                return this.adapter;
            }
            set
            {
                this.adapter = value;
            }
        }

        /// <summary>
        /// gets/sets the associated helpProvider object
        /// </summary>
        public IHelpProvider HelpProvider
        {
            get { return this.helpProvider; }
            set { this.helpProvider = value; }
        }

        #region Properties

        /// <summary>
        /// Gets a value that indicates whether the object has been disposed.
        /// </summary>
        protected bool IsDisposed
        {
            get { return this.isDisposed; }
            private set { this.isDisposed = value; }
        }

        /// <summary>
        /// Gets the PropertyConfiguratorUserControl.
        /// </summary>
        internal PropertyConfiguratorUserControl ConfiguratorUserControl
        {
            get { return this.configuratorUserControl; }
        }

        /// <summary>
        /// Gets the IParameterManager
        /// </summary>
        internal IParameterManager ParameterManager
        {
            get { return this.paramManager; }
        }

        /// <summary>
        /// Gets/Sets a value indicating whether configuration if dirty.
        /// </summary>
        internal bool Dirty
        {
            get { return dirty; }
            set { dirty = value; }
        }

        /// <summary>
        /// Gets/Sets the seleccted TreeNode
        /// </summary>
        internal TreeNode SelectedNode
        {
            get
            {
                return this.selectedNode;
            }
            set
            {
                this.selectedNode = value;
            }
        }

        /// <summary>
        /// Gets/Sets the apply button's state.
        /// </summary>
        internal bool EnableApply
        {
            get
            {
                return this.enableApply;
            }
            set
            {
                this.enableApply = value;
                // The setter requires InitializeControls to have run, since it uses the button
                // panel directly.
                this.configuratorUserControl.ButtonPanel.ApplyButton.Enabled = value;
            }
        }

        /// <summary>
        /// Gets the IPropertyConfiguratorContext
        /// </summary>
        internal IPropertyConfiguratorContext ConfiguratorContext
        {
            get { return this.configuratorContext; }
        }

        /// <summary>
        /// gets the IMessageWrapper that was initialized by the constructor.
        /// </summary>
        internal IMessageWrapper MessageWrapper
        {
            get { return this.messageWrapper; }
        }

        /// <summary>
        /// Indicates whether the user provided an adapter.
        /// </summary>
        protected bool HasUserProvidedAdapter
        {
            get { return this.hasUserProvidedAdapter; }
        }
        #endregion


        #region OtherPublicFunctions

        /// <summary>
        /// Call the help provider to show help content corresponding to context id argument
        /// </summary>
        /// <param name="helpContextId"></param>
        protected void DisplayHelp(int helpContextId)
        {
            if (helpProvider != null)
            {
                // Help opens with no owner window if the user control has no parent yet.
                IntPtr parentHandle = IntPtr.Zero;
                if (ConfiguratorUserControl.Parent != null)
                {
                    parentHandle = ConfiguratorUserControl.Parent.Handle;
                }
                this.helpProvider.DisplayHelp(helpContextId, configuratorCallback.HelpFile, parentHandle);
            }
        }
        #endregion


        #region Functions called by below layer

        protected internal IPropertyConfiguratorCallback ConfiguratorCallback
        {
            get { return this.configuratorCallback; }
        }

        protected object CurrentDataSource
        {
            get { return this.currentDataSource; }
            set { this.currentDataSource = value; }
        }

        /// <summary>
        /// Refreshes the control configuration. Called on adapter change. Also called by the adapter.
        /// </summary>
        protected void Refresh()
        {
            if (navigator.InvokeRequired)
            {
                // Refresh can be reached from the adapter on a worker thread, so the call is
                // re-posted to the navigator's UI thread and this invocation returns without
                // touching the tree.
                navigator.BeginInvoke(new ConfiguratorRefresh(this.Refresh));
                return;
            }

            // A full refresh passes true so every property node loses its Modified state, except
            // nodes marked Triggered, and the Apply button is disabled afterwards.
            this.PopulateNavigator(this.DataSourceAdapter.RootNode, this.DataSourceAdapter.SelectedNode, true);
            this.SetConfigurationDirty(false);
        }

        /// <summary>
        /// Sets the image list for TreeNodeItems.
        /// </summary>
        /// <param name="navigatorImages"></param>
        protected void SetNavigatorImageList(ImageList navigatorImages)
        {
            if (navigatorImages != null)
            {
                this.navigator.ImageList = navigatorImages;
            }
            this.navigator.InitializePainting();
        }

        private delegate void ConfiguratorRefresh();

        /// <summary>
        /// Populates the navigator content dynamically.
        /// </summary>
        /// <param name="rootNodeItem">The root node of the tree node to display</param>
        /// <param name="selectedNodeItem">The selected tree node</param>
        /// <param name="refreshTree">True indicates that a full tree refresh is necessary. Used to reset modified states.</param>
        protected internal void PopulateNavigator(ITreeNodeItem rootNodeItem, ITreeNodeItem selectedNodeItem,
                                                    bool refreshTree)
        {
            // The stored selection is cleared before the rebuild; CreateTree sets it again only if
            // selectedNodeItem is found among the new nodes.
            this.SelectedNode = null;
            // Cleanup is over once the tree is rebuilt, so selection events raised from here on
            // must reach subscribers again.
            this.CleanupInProgress = false;
            this.navigator.BeginUpdate();
            // reset selected node with null ref to avoid delayed BeforeSelect event with invalid values 
            // - should force call to BeforeSelect even without handle/treeview visible ...
            this.navigator.SelectedNode = null;
            // Handlers on the old items are removed before the rebuild, because InitializeNode
            // subscribes to every item again; skipping this would attach ItemTreeNodeItemChanged
            // twice per item on each rebuild.
            CleanUpNavigatorTree();
            System.Windows.Forms.TreeViewDrawMode originalDrawMode = navigator.DrawMode;
            // Nodes are added in Normal draw mode, and the original mode is restored after
            // EndUpdate so any owner-draw painting starts only on the finished tree.
            navigator.DrawMode = System.Windows.Forms.TreeViewDrawMode.Normal;

            if (rootNodeItem != null)
            {
                BuildTree(rootNodeItem, selectedNodeItem, refreshTree, rootNodeItem.Visible);

                // Select previously selected node (if any)
                if (this.SelectedNode != null)
                {
                    navigator.SelectedNode = this.SelectedNode;
                }
                else if (navigator.SelectedNode == null && navigator.Nodes.Count > 0)
                {
                    // If no node is selected, select first Node
                    navigator.SelectedNode = navigator.Nodes[0];
                }

                navigator.ExpandAll();

                // Make selected node visible.
                if (navigator.SelectedNode != null)
                {
                    navigator.SelectedNode.EnsureVisible();
                }

                // Was default expand nodes requested?
                if (!configuratorUserControl.ShowTree && navigator.SelectedNode != null)
                {
                    ITreeNodeItem item = navigator.SelectedNode.Tag as ITreeNodeItem;
                    if (item != null)
                    {
                        paramManager.Populate(item.PropertyNodes);
                    }
                }
            }
            else
            {
                // A null root is reported on the bus and leaves the navigator empty.
                messageWrapper.Submit(new ConfigurationDataNotSet());
            }
            this.navigator.DrawMode = originalDrawMode;
            this.navigator.EndUpdate();
        }

        /// <summary>
        /// Builds the navigator tree.
        /// </summary>
        /// <param name="item">The root node of the tree node to display</param>
        /// <param name="selectedNodeItem">The selected tree node</param>
        /// <param name="refreshTree">True indicates that a full tree refresh is necessary. Used to reset modified states.</param>
        /// <param name="parentVisible">True indicates that the parent of the current node is visible.</param>
        private void BuildTree(ITreeNodeItem item, ITreeNodeItem selectedNodeItem, bool refreshTree, bool parentVisible)
        {
            try
            {
                
                if (item != null)
                {
                    // A virtual item has no tree node of its own; its children become root-level
                    // nodes and inherit its visibility as their parent visibility.
                    if (item is VirtualTreeNodeItem)
                    {
                        foreach (ITreeNodeItem childItem in item.TreeNodeItems)
                        {
                            BuildTree(childItem, selectedNodeItem, refreshTree, item.Visible);
                        }
                        // Adding of virtual nodes has been handled
                        return;
                    }
                    if (refreshTree)
                    {
                        RefreshModifiedState(item.PropertyNodes, refreshTree);
                    }
                    TreeNode rootNode;
                    lock (((System.Collections.ICollection)navigator.Nodes).SyncRoot)
                    {
                        rootNode = InitializeNode(item, parentVisible);
                        if (rootNode != null)
                        {
                            navigator.Nodes.Add(rootNode);
                        }

                        foreach (ITreeNodeItem childItem in item.TreeNodeItems)
                        {
                            CreateTree(rootNode, childItem, selectedNodeItem, refreshTree, item.Visible && parentVisible);
                        }
                    }
                
                    // A match at root level selects the node directly, while matches deeper in the
                    // tree go through SelectedNode and are applied by PopulateNavigator after
                    // BuildTree.
                    if (item == selectedNodeItem)
                    {
                        navigator.SelectedNode = rootNode;
                    }
                }
            }
            catch (Exception)
            {
                messageWrapper.Submit(new UnexpectedConfigurationError());
            }
        }

        /// <summary>
        /// Creates the specified tree node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="item">The item.</param>
        /// <param name="selectedNodeItem">The selected node item.</param>
        /// <param name="resetModified">if set to <c>true</c> [reset modified].</param>
        /// <param name="parentVisible">if set to <c>true</c> [parent visible].</param>
        private void CreateTree(TreeNode parentNode, ITreeNodeItem item, ITreeNodeItem selectedNodeItem, bool resetModified, bool parentVisible)
        {
            TreeNode newNode = InitializeNode(item, parentVisible);
            if (newNode != null)
            {
                parentNode.Nodes.Add(newNode);
            }

            if (item == selectedNodeItem)
            {
                this.SelectedNode = newNode;
            }

            foreach (ITreeNodeItem childItem in item.TreeNodeItems)
            {
                // Children are visited even when newNode is null, that is for a hidden item or one
                // below a hidden item. They keep their event subscription and hidden tracking, but
                // they get no node of their own, because the whole subtree counts as hidden.
                CreateTree(newNode, childItem, selectedNodeItem, resetModified, item.Visible && parentVisible);
            }

            if (resetModified)
            {
                RefreshModifiedState(item.PropertyNodes, resetModified);
            }
        }

        private TreeNode InitializeNode(ITreeNodeItem item, bool parentVisible)
        {
            TreeNode newNode = null;

            if (item != null)
            {
                // A node is created only when both the item and all of its ancestors are visible.
                // A visible child of a hidden parent therefore returns null.
                if (item.Visible && parentVisible)
                {
                    newNode = new TreeNode(item.DisplayName);
                    newNode.Tag = item;
                    newNode.BackColor = item.BackColor;
                    newNode.NodeFont = item.Font;
                    newNode.ForeColor = item.ForeColor;
                    newNode.ImageIndex = item.ImageIndex;
                    newNode.ToolTipText = item.Description;
                    newNode.SelectedImageIndex = item.ImageIndex;
                    newNode.Name = item.Name;

                    if (item.ContextMenuItems != null && item.ContextMenuItems.Count > 0)
                    {
                        newNode.ContextMenuStrip = menuTreeNodeContextMenu;
                    }
                }

                // Every item is subscribed whether or not it got a node, so a hidden item that
                // becomes visible can still trigger a rebuild.
                item.TreeNodeItemChanged += ItemTreeNodeItemChanged;

                if (newNode == null)
                {
                    // Hidden items, and items below a hidden item, are not added to the tree at the moment, but they might become visible afterwards.
                    // To avoid a memory leak, we must remember these items
                    // so that we can unregister from TreeNodeItemChanged during CleanupNavigatorTree.
                    hiddenTreeNodeItems.Add(item);
                }
            }
            return newNode;
        }

        /// <summary>
        /// Resets the modified state on all property nodes.
        /// </summary>
        /// <param name="propertyNodes"></param>
        /// <param name="bReset"></param>
        private void RefreshModifiedState(ICollection<IPropertyNode> propertyNodes, bool bReset)
        {
            foreach (IPropertyNode propNode in propertyNodes)
            {
                ResetModifiedState(propNode, bReset);
            }
        }

        /// <summary>
        /// Resets the modified state on a specific node.
        /// </summary>
        /// <param name="propNode"></param>
        /// <param name="bReset"></param>
        private void ResetModifiedState(IPropertyNode propNode, bool bReset)
        {
            if (bReset)
            {
                PropertyItemBase propItem = propNode as PropertyItemBase;
                if (propItem != null)
                {
                    // Triggered modifications survive a reset; only other states go back to None.
                    if (bReset && propItem.Modified != ModificationType.Triggered)
                    {
                        propItem.Modified = ModificationType.None;
                    }
                }

                foreach (IPropertyItem item in propNode.PropertyItems)
                {
                    propItem = item as PropertyItemBase;
                    if (propItem != null && propItem.Modified != ModificationType.Triggered)
                    {
                        propItem.Modified = ModificationType.None;
                        IPropertyValueGrouped groupedPropValue = propItem as IPropertyValueGrouped;

                        if (groupedPropValue != null && groupedPropValue.PropertyValues != null)
                        {
                            ResetModifiedStateGroupedItems(groupedPropValue);
                        }
                    }
                    // Nested property nodes are reset recursively whether or not the item itself
                    // was Triggered.
                    IPropertyNode subPropNode = item as IPropertyNode;
                    if (subPropNode != null)
                    {
                        ResetModifiedState(subPropNode, bReset);
                    }
                }                
            }
        }

        /// <summary>
        /// Resets the state on grouped items, i.e. reset the property group ObjectsChangedState and Modified state on all
        /// compound PropertyItems
        /// </summary>
        /// <param name="propGrouped"></param>
        private void ResetModifiedStateGroupedItems(IPropertyValueGrouped propGrouped)
        {
            foreach (IPropertyValue propValue in propGrouped.PropertyValues)
            {
                // Only values derived from PropertyItemBase are reset and recursed into; other
                // IPropertyValue implementations are skipped together with their sub-groups.
                if (propValue is PropertyItemBase)
                {
                    propValue.Modified = ModificationType.None;
                    IPropertyValueGrouped subPropGrouped = propValue as IPropertyValueGrouped;
                    if (subPropGrouped != null)
                    {
                        ResetModifiedStateGroupedItems(subPropGrouped);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the configuration to dirty.
        /// </summary>
        /// <param name="dirty"></param>
        internal void SetConfigurationDirty(bool dirty)
        {
            this.EnableApply = dirty;
            this.Dirty = dirty;
        }
        #endregion

        #region PrivateFunctions

        /// <summary>
        /// Registers the relevant event handler for the control.
        /// </summary>
        protected void RegisterEventHandler()
        {
            navigator.BeforeSelect += NavigatorBeforeSelect;
            navigator.AfterSelect += NavigatorAfterSelect;
            navigator.ContextMenuClickHandler = NavigatorContextMenuItemClickedHandler;
            menuTreeNodeContextMenu.Opening += configuratorUserControl.PropertyNavigatorCtrl.ContextMenuStrip_Opening;
            menuTreeNodeContextMenu.Closing += configuratorUserControl.PropertyNavigatorCtrl.ContextMenuStrip_Closing;
            configuratorUserControl.ButtonPanel.OKButton.Click += OKButton_Click;
            configuratorUserControl.ButtonPanel.ApplyButton.Click += ApplyButton_Click;
        }

        /// <summary>
        /// Unregisters all the required event handler on cleanup.
        /// </summary>
        protected void UnregisterEventHandler()
        {
            navigator.BeforeSelect -= NavigatorBeforeSelect;
            navigator.AfterSelect -= NavigatorAfterSelect;
            navigator.ContextMenuClickHandler -= NavigatorContextMenuItemClickedHandler;
            menuTreeNodeContextMenu.Opening -= configuratorUserControl.PropertyNavigatorCtrl.ContextMenuStrip_Opening;
            menuTreeNodeContextMenu.Closing -= configuratorUserControl.PropertyNavigatorCtrl.ContextMenuStrip_Closing;
            configuratorUserControl.ButtonPanel.OKButton.Click -= OKButton_Click;
            configuratorUserControl.ButtonPanel.ApplyButton.Click -= ApplyButton_Click;
        }

        /// <summary>
        /// Cleanup the navigator tree.
        /// </summary>
        protected void CleanUpNavigatorTree()
        {
            // Cleanup walks the nodes still in the tree; hidden items are reached through
            // hiddenTreeNodeItems below.
            foreach (TreeNode node in navigator.Nodes)
            {
                ITreeNodeItem item = node.Tag as ITreeNodeItem;
                if (item != null)
                {
                    item.TreeNodeItemChanged -= ItemTreeNodeItemChanged;
                }
                CleanUpNavigatorNodes(node);
            }
            if (navigator.Nodes != null)
            {
                navigator.Nodes.Clear();
            }

            // don't forget to unregister from hidden TreeNodeItems
            foreach (ITreeNodeItem item in hiddenTreeNodeItems)
            {
                item.TreeNodeItemChanged -= ItemTreeNodeItemChanged;
            }
            hiddenTreeNodeItems.Clear();
            
        }
        private void CleanUpNavigatorNodes(TreeNode node)
        {
            if (node != null)
            {
                foreach (TreeNode subnode in node.Nodes)
                {
                    ITreeNodeItem item = subnode.Tag as ITreeNodeItem;
                    if (item != null)
                    {
                        item.TreeNodeItemChanged -= ItemTreeNodeItemChanged;
                        // Recursion stops at a node without an ITreeNodeItem tag, so its
                        // descendants stay subscribed.
                        CleanUpNavigatorNodes(subnode);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the adapter to be used for navigator tree and propertygrid population.
        /// </summary>
        /// <param name="dataSource">contains the TreeNodeItems to be displayed</param>
        protected internal bool PrepareAdapter(object dataSource)
        {
            bool bSuccess = false;
            // adapter has been provided by user; no adapter search required
            try
            {
                // A user-supplied adapter is only initialized; the plugin search is skipped and
                // dataSource is ignored.
                if (hasUserProvidedAdapter)
                {
                    this.DataSourceAdapter.Initialize(configuratorCallback);
                    return true;
                }

                // search adapter for corresponding input object
                IDataSourceAdapter adapter;
                // Returns false when no plugin matches the data source, leaving the previous
                // adapter in place.
                if (pluginManager.TryGetAdapter(dataSource, out adapter))
                {
                    this.DataSourceAdapter = adapter;
                    this.DataSourceAdapter.Initialize(configuratorCallback);
                    return true;
                }
            }
            catch (Exception)
            {
                // Without an adapter the plug-in lookup itself failed, and there is no type to name.
                configuratorContext.MessageWrapper.Submit(new FailInitializeAdapterPlugin(this.DataSourceAdapter == null ? null : this.DataSourceAdapter.GetType().FullName));
            }
            return bSuccess;
        }
        #endregion

        private EventHandler<TreeNodeContextMenuClickedEventArgs> treeNodeContextMenuClicked;
        private event EventHandler<TreeNodeContextMenuClickedEventArgs> TreeNodeContextMenuClicked
        {
            add { this.treeNodeContextMenuClicked += value; }
            remove { this.treeNodeContextMenuClicked -= value; }
        }

        private EventHandler<PropertyValueChangedEventArgs> propertyValueChanged;
        private event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged
        {
            add { this.propertyValueChanged += value; }
            remove { this.propertyValueChanged -= value; }
        }

        private EventHandler<PropertyButtonClickedEventArgs> propertyButtonClicked;
        private event EventHandler<PropertyButtonClickedEventArgs> PropertyButtonClicked
        {
            add { this.propertyButtonClicked += value; }
            remove { this.propertyButtonClicked -= value; }
        }

        private EventHandler<CancelShowDialogEventArgs> showing;
        private event EventHandler<CancelShowDialogEventArgs> Showing
        {
            add { this.showing += value; }
            remove { this.showing -= value; }
        }

        private EventHandler<PropertyConfiguratorDialogClosingEventArgs> closing;
        private event EventHandler<PropertyConfiguratorDialogClosingEventArgs> Closing
        {
            add { this.closing += value; }
            remove { this.closing -= value; }
        }

        private EventHandler<TreeNodeSelectionChangedEventArgs> treeNodeSelectionChanged;
        private event EventHandler<TreeNodeSelectionChangedEventArgs> TreeNodeSelectionChanged
        {
            add { this.treeNodeSelectionChanged += value; }
            remove { this.treeNodeSelectionChanged -= value; }
        }

        #region Events

        /// <summary>
        /// Event invoked after the configuration has been committed successfully.
        /// </summary>
        public event ConfigurationDirtyEventHandler ConfigurationDirty;

        #endregion

        #region Navigator eventhandler
        /// <summary>
        /// called on TreeNodeItemChanged
        /// </summary>
        /// <param name="sender">contains TreeNodeItem that has been changed</param>
        /// <param name="e"><see cref="TreeNodeItemChangedEventArgs"/></param>
        protected void ItemTreeNodeItemChanged(object sender, TreeNodeItemChangedEventArgs e)
        {
            if (navigator.InvokeRequired)
            {
                // TreeNodeItemChanged can be raised off the UI thread; the same handler is
                // re-posted with its original sender and args and runs again on the UI thread.
                navigator.BeginInvoke(new TreeNodeItemUpdate(ItemTreeNodeItemChanged), sender, e);
                return;
            }
            // Any item change, including Variant and Modified which leave the tree as it is, marks
            // the configuration dirty and enables Apply.
            SetConfigurationDirty(true);

            // Update Navigator tree if necessary
            switch (e.ChangeState)
            {
                case TreeNodeItemChangeState.Variant:
                    break;
                case TreeNodeItemChangeState.Modified:
                    break;
                case TreeNodeItemChangeState.Deleted:
                case TreeNodeItemChangeState.ChildAdded:
                case TreeNodeItemChangeState.ChildDeleted:
                case TreeNodeItemChangeState.Visible:
                    // re-populate the whole navigator tree
                    PopulateNavigator(this.DataSourceAdapter.RootNode, this.DataSourceAdapter.SelectedNode, false);
                    break;
                case TreeNodeItemChangeState.DisplayName:
                    UpdateTreeNodeDisplayName(e.Item);
                    break;
            }
        }

        /// <summary>
        /// Updates an existing tree node with a new display name
        /// </summary>
        /// <param name="iTreeNodeItem"></param>
        private void UpdateTreeNodeDisplayName(ITreeNodeItem iTreeNodeItem)
        {
            TreeNode node = FindTreeNode(iTreeNodeItem, navigator.Nodes);
            if (node != null)
            {
                node.Text = iTreeNodeItem.DisplayName;
            }
        }

        /// <summary>
        /// Searches for a tree node in the display tree based on the associated object
        /// </summary>
        /// <param name="iTreeNodeItem"></param>
        /// <param name="currentNodes"></param>
        /// <returns></returns>
        private TreeNode FindTreeNode(ITreeNodeItem iTreeNodeItem, TreeNodeCollection currentNodes)
        {
            TreeNode foundNode = null;
            foreach (TreeNode treeNode in currentNodes)
            {
                // Matching is by reference to the tag, and the search returns the first node found
                // in depth-first order.
                if (treeNode.Tag == iTreeNodeItem)
                {
                    foundNode = treeNode;
                    break;
                }
                else if (treeNode.Nodes != null)
                {
                    foundNode = FindTreeNode(iTreeNodeItem, treeNode.Nodes);

                    if (foundNode != null)
                    {
                        break;
                    }
                }
            }
            return foundNode;
        }

        /// <summary>
        /// called on BeforeSelect event of Navigator control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"><see cref="TreeViewCancelEventArgs"/></param>
        protected void NavigatorBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // ignore if cleanup is in progress (user clicked "Ok" or ParameterManager.Populate has already been called)
            if (!CleanupInProgress)
            {
                ITreeNodeItem oldItem = null;
                if (navigator.SelectedNode != null)
                {
                    oldItem = navigator.SelectedNode.Tag as ITreeNodeItem;
                }
                ITreeNodeItem newItem = e.Node.Tag as ITreeNodeItem;

                TreeNodeSelectionChangedEventArgs selectionChangedEventArgs = new TreeNodeSelectionChangedEventArgs(newItem, oldItem);

                if (treeNodeSelectionChanged != null)
                {
                    treeNodeSelectionChanged(this.configuratorCallback, selectionChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// called on after select event of Navigator control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"><see cref="TreeViewEventArgs"/></param>
        protected void NavigatorAfterSelect(object sender, TreeViewEventArgs e)
        {
            ITreeNodeItem item = e.Node.Tag as ITreeNodeItem;
            paramManager.Populate(item.PropertyNodes);
        }

        /// <summary>
        /// called on ContextMenuItemClick event of Navigator control
        /// </summary>
        /// <param name="item"></param>
        /// <param name="menuIndex"></param>
        protected void NavigatorContextMenuItemClickedHandler(ITreeNodeItem item, int menuIndex)
        {
            TreeNodeContextMenuClickedEventArgs contextMenuClickedEventArgs = new TreeNodeContextMenuClickedEventArgs(item, menuIndex);
            OnTreeNodeContextMenuClicked(contextMenuClickedEventArgs);
        }
        #endregion

        #region Eventhandler
        /// <summary>
        /// called on Apply Button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void ApplyButton_Click(object sender, EventArgs e)
        {
            // Apply and OK commit only when there are unsaved changes; otherwise the click does
            // nothing here.
            if (Dirty)
            {
                PerformCommit(true);
            }
        }

        /// <summary>
        /// called on OK Button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void OKButton_Click(object sender, EventArgs e)
        {
            if (Dirty)
            {
                PerformCommit(false);
            }
        }

        private bool PerformCommit(bool bApply)
        {
            bool bRet = false;

            // initialize adapter for event handling
            if (DataSourceAdapter != null)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Save current navigator tree state (Expanded state for nodes).
                SetInitialExpandedStateForRootNodes(navigator.Nodes);

                bRet = DataSourceAdapter.Commit();
                if (bRet)
                {
                    // invoke ConfigDirty anyway (no matter what bApply is)
                    OnConfigurationDirty(new ConfigurationDirtyEventArgs(currentDataSource));
                    SetConfigurationDirty(false);
                }

                // The tree is rebuilt after Apply, and after any failed commit. Only a successful
                // Apply resets the Modified markers; after a failed commit the markers stay so the
                // pending edits remain visible.
                if (bApply || !bRet)
                {
                    // Re-populate navigator tree.
                    // get tag here because selected node is removed by this line
                    ITreeNodeItem item = navigator.SelectedNode.Tag as ITreeNodeItem;
                    PopulateNavigator(DataSourceAdapter.RootNode, item, bApply && bRet);
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            return bRet;
        }

        private void SetInitialExpandedStateForRootNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                SetInitialExpandedStateForNodes(node);
            }
        }

        private void SetInitialExpandedStateForNodes(TreeNode node)
        {
            if (node != null)
            {
                ITreeNodeItem item = node.Tag as ITreeNodeItem;
                if (item != null)
                {
                    // Only tagged nodes record their state, and recursion stops at an untagged
                    // node.
                    item.Expanded = node.IsExpanded;
                    if (node.Nodes != null)
                    {
                        foreach (TreeNode subNode in node.Nodes)
                        {
                            SetInitialExpandedStateForNodes(subNode);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// called from navigator event handler to notify TreeNodeContextMenu Clicked event.
        /// </summary>
        /// <param name="e">A TreeNodeContextMenuClickedEventArgs object that contains all the required information about the event.</param>
        protected void OnTreeNodeContextMenuClicked(TreeNodeContextMenuClickedEventArgs e)
        {
            if (treeNodeContextMenuClicked != null)
            {
                treeNodeContextMenuClicked(this.configuratorCallback, e);
            }
        }

        /// <summary>
        /// called from ParameterManager to notify PropertyValueChanged event.
        /// </summary>
        /// <param name="e">A PropertyValueChangedEventArgs object that contains all the required information about the event.</param>
        internal void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            if (propertyValueChanged != null)
            {
                propertyValueChanged(this.configuratorCallback, e);
            }
        }

        /// <summary>
        /// called from ParameterManager to notify PropertyButtonClicked event.
        /// </summary>
        /// <param name="e">A PropertyButtonClickedEventArgs object that contains all the required information about the event.</param>
        internal void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
            if (propertyButtonClicked != null)
            {
                propertyButtonClicked(this.configuratorCallback, e);
            }
        }

        /// <summary>
        /// The method called to notify the application, it is able to cancel the Show operation by setting the parameter from the event CancelDialogEventArgs
        /// </summary>
        /// <param name="e">A CancelShowDialogEventArgs object that contains all the required information about the event.</param>
        protected virtual void OnShowing(CancelShowDialogEventArgs e)
        {
            if (showing != null)
            {
                showing(this.configuratorCallback, e);
            }
        }

        /// <summary>
        /// The method called to notify the application, it is able to cancel the close operation by setting the parameter from the event CancelDialogEventArgs
        /// </summary>
        /// <param name="e">A PropertyConfiguratorDialogClosingEventArgs object that contains all the required information about the event.</param>
        protected virtual void OnClosing(PropertyConfiguratorDialogClosingEventArgs e)
        {
            if (closing != null)
            {
                closing(this.configuratorCallback, e);
            }
        }

        /// <summary>
        /// Called to notify that a ConfigurationDirty event has occured.
        /// </summary>
        /// <param name="e">A ConfigurationDirtyEventArgs object that contains all the required information about the event.</param>
        protected void OnConfigurationDirty(ConfigurationDirtyEventArgs e)
        {
            // The event field is copied to a local first so that a handler removed on another
            // thread between the null check and the call cannot cause a null invocation.
            ConfigurationDirtyEventHandler configurationDirtyEventHandler = (ConfigurationDirty);

            if (configurationDirtyEventHandler != null)
            {
                object item = null;
                // The sender is this instance, seen as IPropertyConfigurator when it implements
                // that interface and otherwise as IPropertyConfiguratorUserControl. It is null
                // when neither applies.
                IPropertyConfigurator configurator = this as IPropertyConfigurator;
                if (configurator != null)
                {
                    item = configurator;
                }
                else
                {
                    item = this as IPropertyConfiguratorUserControl;
                }

                Delegate[] subscribers = configurationDirtyEventHandler.GetInvocationList();
                foreach (Delegate subscriber in subscribers)
                {
                    ConfigurationDirtyEventHandler handler = subscriber as ConfigurationDirtyEventHandler;
                    if (handler != null)
                    {
                        // Each subscriber is invoked asynchronously on its own, so one slow or
                        // failing handler neither blocks the UI thread nor stops the others. The
                        // EndInvoke delegate travels as the async state so that AsyncCallCompleted
                        // can finish the call.
                        handler.BeginInvoke(item, e, AsyncCallCompleted,
                            new EndInvokeDelegate(handler.EndInvoke));
                    }
                }
            }
        }

        private static void AsyncCallCompleted(IAsyncResult asyncResult)
        {
            // EndInvoke is called so that resources held by the asynchronous call are released.
            // Any exception a subscriber threw comes back here and is discarded.
            EndInvokeDelegate endInvokedelegate = asyncResult.AsyncState as EndInvokeDelegate;

            if (endInvokedelegate != null)
            {
                try
                {
                    endInvokedelegate(asyncResult);
                }
                catch (Exception)
                {
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the PropertyConfigurator
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the PropertyConfigurator and optionally releases the managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed cleanup runs only once and only from Dispose(); the finalizer just marks the
            // instance disposed.
            if (!IsDisposed && disposing)
            {
                try
                {
                    if (this.DataSourceAdapter != null)
                    {
                        this.DataSourceAdapter.Dispose();
                        this.DataSourceAdapter = null;
                    }

                    ((IDisposable)messageWrapper).Dispose();
                    messageWrapper = null;
                }
                catch (Exception) { }
                finally
                {
                    // The fields are cleared even when disposing throws, so a later Dispose does
                    // not touch half-released objects.
                    this.DataSourceAdapter = null;
                    messageWrapper = null;
                }
            }
            IsDisposed = true;
        }

        /// <summary>
        /// Delegate for disposing GUI elements on their own thread.
        /// </summary>
        /// <param name="disposing"></param>
        protected delegate void ThreadSafeDispose(bool disposing);

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~PropertyConfigurator()
        {
            Dispose(false);
        }
        #endregion

        #region internalCallbackHider

        /// <summary>
        /// internal callback class to hide the callbackmethods specified in IPropertyConfiguratorCallback
        /// </summary>
        private sealed class PropertyConfiguratorCallback : IPropertyConfiguratorCallback
        {
            /// <summary>
            /// refernce to its parent Configurator instance
            /// </summary>
            private PropertyConfigurator configurator;

            /// <summary>
            /// The path to the Help file used by the HelpProvider.
            /// </summary>
            private string helpFile;

            /// <summary>
            /// PropertyConfiguratorCallback constructor.
            /// </summary>
            /// <param name="configurator">Configurator that owns this instance.</param>
            public PropertyConfiguratorCallback(PropertyConfigurator configurator)
            {
                this.configurator = configurator;
            }

            #region IPropertyConfiguratorCallback implementation

            /// <summary>
            /// Event raised when a context menu item of a tree node is clicked.
            /// </summary>
            public event EventHandler<TreeNodeContextMenuClickedEventArgs> TreeNodeContextMenuClicked
            {
                add { configurator.treeNodeContextMenuClicked += value; }
                remove { configurator.treeNodeContextMenuClicked -= value; }
            }

            /// <summary>
            /// Event raised when a property value has changed.
            /// </summary>
            public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged
            {
                add { configurator.propertyValueChanged += value; }
                remove { configurator.propertyValueChanged -= value; }
            }

            /// <summary>
            /// Event raised when a property button is clicked.
            /// </summary>
            public event EventHandler<PropertyButtonClickedEventArgs> PropertyButtonClicked
            {
                add { configurator.propertyButtonClicked += value; }
                remove { configurator.propertyButtonClicked -= value; }
            }

            /// <summary>
            /// Event raised before the dialog is shown.
            /// </summary>
            public event EventHandler<CancelShowDialogEventArgs> Showing
            {
                add { configurator.showing += value; }
                remove { configurator.showing -= value; }
            }

            /// <summary>
            /// Event raised before the dialog is closed.
            /// </summary>
            public event EventHandler<PropertyConfiguratorDialogClosingEventArgs> Closing
            {
                add { configurator.closing += value; }
                remove { configurator.closing -= value; }
            }

            /// <summary>
            /// Event raised when the tree node selection changes.
            /// </summary>
            public event EventHandler<TreeNodeSelectionChangedEventArgs> TreeNodeSelectionChanged
            {
                add { configurator.treeNodeSelectionChanged += value; }
                remove { configurator.treeNodeSelectionChanged -= value; }
            }

            /// <summary>
            /// Refresh the Configurators content
            /// </summary>
            public void Refresh()
            {
                // Refresh already clears the dirty state on the UI thread. When it was re-posted
                // from another thread, the posted call clears it after the rebuild.
                configurator.Refresh();
                if (!configurator.navigator.InvokeRequired)
                {
                    configurator.SetConfigurationDirty(false);
                }
            }

            /// <summary>
            /// gets the language for which the Configurator is designed
            /// </summary>
            public CultureInfo Language
            {
                get { return configurator.ConfiguratorContext.Language; }
            }

            /// <summary>
            /// Gets/Sets the title of the parent dialog
            /// </summary>
            public string DialogTitle
            {
                get
                {
                    // Returns an empty title until the user control sits directly on a Form.
                    string title = "";
                    if (configurator.configuratorUserControl != null && 
                        configurator.configuratorUserControl.Parent != null)
                    {
                        Form parentForm = (configurator.configuratorUserControl.Parent as Form);
                        if (parentForm != null)
                        {
                            title = parentForm.Text;
                        }
                    }
                    return title;
                }
                set
                {
                    if (configurator.configuratorUserControl != null &&
                        configurator.configuratorUserControl.Parent != null)
                    {
                        Form parentForm = (configurator.configuratorUserControl.Parent as Form);
                        if (parentForm != null)
                        {
                            parentForm.Text = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Gets/sets the name and path to the Help file.
            /// </summary>
            /// <remarks>
            /// The help file path is used by the HelpProvider when the HelpButton is hit.
            /// </remarks>
            public string HelpFile
            {
                get { return helpFile; }
                set { helpFile = value; }
            }

            #endregion

        }
        #endregion
    }
}
