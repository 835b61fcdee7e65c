using System;
using System.Collections.Generic;
using System.Drawing;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Represents a TreeNodeItem with property nodes.
    /// </summary>
    public sealed class VirtualTreeNodeItem : ITreeNodeItem
    {
        #region Private members
        private string name;
        private ITreeNodeItem parent;
        private string xmlData;
        private ModificationType modified;
        private bool expanded;
        #endregion

        /// <summary>
        /// Constructs a new instance of a TreeNodeItem.
        /// </summary>
        public VirtualTreeNodeItem() : this(String.Empty) { }

        /// <summary>
        /// Starts empty and can be replaced or set to null through the setter.
        /// </summary>
        private ICollection<ITreeNodeItem> treeItems = new List<ITreeNodeItem>();

        /// <summary>
        /// Constructs a new instance of a TreeNodeItem with the given name.
        /// </summary>
        /// <param name="name">Name of the tree node item.</param>
        public VirtualTreeNodeItem(string name)
        {
            this.name = name;
        }

        private EventHandler<TreeNodeItemChangedEventArgs> treeNodeItemChanged;

        #region ITreeNodeItem Members

        /// <summary>
        /// Sent if the data of a TreeNodeItem have changed.
        /// </summary>
        /// <remarks>
		/// For example sub nodes or a context menu property(s) have changed.
		/// Name, ImageIndex, Tooltip and ModificationType are one exception, 
        /// because they are mainly display items.
        /// </remarks>
        /// <example>
        /// A device tree module calls a command, for example "add". The module 
		/// has to trigger this event to force 
		/// the data manager to recreate the list of the sub nodes.
        /// </example>
        public event EventHandler<TreeNodeItemChangedEventArgs> TreeNodeItemChanged
        {
            // Synchronized add and remove lock on the instance so concurrent subscriptions are not
            // lost.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                treeNodeItemChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                treeNodeItemChanged -= value;
            }
        }

        public ICollection<ITreeNodeItem> TreeNodeItems
        {
            get
            {
                return treeItems;
            }
            set
            {
                treeItems = value;
            }
        }

        public ICollection<IPropertyNode> PropertyNodes
        {
            get
            {
                // Always null, so callers must not expect property pages for this node.
                return null;
            }
            set
            {
            }
        }

        public IList<string> ContextMenuItems
        {
            get
            {
                // Always null; no context menu is offered for this node.
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Optional. The parent item.
        /// </summary>
        public ITreeNodeItem Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Unique name with regard to the parent.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Optional. This item may be used as display name etc.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Always empty, so display text has to come from Name.
                return String.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// A user friendly description. Perhaps you want to use this to display some item information.
        /// </summary>
        public string Description
        {
            get
            {
                return String.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Unique help ID used on context help functionality, which assigns the help page to this item.
        /// </summary>
        public int HelpId
        {
            get
            {
                // -1 means no help page is assigned.
                return -1;
            }
            set
            {
            }
        }

        /// <summary>
        /// Indicates, that the property page is visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Identifies an icon from a system image list provided by the PropertyConfigurator component.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                // -1 means no icon.
                return -1;
            }
            set
            {
            }
        }

        /// <summary>
        /// The node's text's background color.
        /// </summary>
        /// <value>BackColor.</value>
        public Color BackColor
        {
            get
            {
                // Empty colors let the tree use its default colors.
                return Color.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// The node's text's foreground color.
        /// </summary>
        /// <value>ForeColor.</value>
        public Color ForeColor
        {
            get
            {
                return Color.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Manages a set of resource data.
        /// </summary>
        /// <remarks>
        /// E.g. ConfiguratorData can be used to store serialized xml data into a resource file.
        /// This member may be null.
        /// </remarks>
        public string XmlData
        {
            get
            {
                return xmlData;
            }
            set
            {
                xmlData = value;
            }
        }

		/// <summary>
		/// Specifies the font of the node's text.
		/// </summary>
		public Font Font
		{
			get
			{
				// Null keeps the tree's default font.
				return null;
			}
			set
			{
			}
		}
        #endregion

        #region IDataItem Members

        /// <summary>
        /// Indicates, that the property page is modified.
        /// </summary>
        public ModificationType Modified
        {
            get
            {
                // Stored but never raises TreeNodeItemChanged.
                return modified;
            }
            set 
            { 
                modified = value;
            }
        }

        /// <summary>
        /// Indicates, that the node is expanded.
        /// </summary>
        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }
        #endregion
    }
}
