using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Represents an item within the navigator tree.
    /// </summary>
    [DebuggerDisplay("Name={Name}; DisplayName={DisplayName}")]
    public class TreeNodeItem : DataItemBase, ITreeNodeItem
    {
        #region events
        /// <summary>
        /// This event is raised if the tree node, its image or text are changed.
        /// </summary>
        public event EventHandler<TreeNodeItemChangedEventArgs> TreeNodeItemChanged;
        #endregion


        #region presentation members
        /// <summary>
        /// An ICollection of type ITreeNodeItem. This represents the child nodes of this tree node.
        /// </summary>
        /// <value>
        /// ICollection of node ITreeNodeItems.
        /// </value>
        public ICollection<ITreeNodeItem> TreeNodeItems
        {
            get
            {
                // The child collection is created lazily, so it is never null on read, even after
                // null has been assigned.
                if (this.treeItems == null)
                {
                    return (this.treeItems = new List<ITreeNodeItem>());
                }
                return this.treeItems;
            }
            set
            {
                this.treeItems = value;
            }
        }


        /// <summary>
        /// An ICollection of type IPropertyNode. This represents property grids
        /// the user can configure for this tree node.
        /// </summary>
        /// <value>
        /// ICollection of propertynode IPropertyNode.
        /// </value>
        public ICollection<IPropertyNode> PropertyNodes
        {
            get
            {
                if (this.propertyNodes == null)
                {
                    return (this.propertyNodes = new List<IPropertyNode>());
                }
                return this.propertyNodes;
            }
            set
            {
                this.propertyNodes = value;
            }
        }



        /// <summary>
        /// An IList object with the strings in this list representing context menu text items.
        /// </summary>
        /// <value>
        /// IList of placeholder strings {A}...{Z}.
        /// </value>
        public IList<string> ContextMenuItems
        {
            get
            {
                // Unlike the collections above, this one is not created lazily and may return
                // null.
                return contextMenuItems;
            }
            set
            {
                this.contextMenuItems = value;
            }
        }


        /// <summary>
        /// If set, the Parent member of this instance identifies the parent ITreeNodeItem
        /// of this tree node.
        /// </summary>
        public ITreeNodeItem Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                // Only this node's reference is set; the parent's TreeNodeItems is not updated to
                // match.
                this.parent = value;
            }
        }
        #endregion


        #region public members
        /// <summary>
        /// Called when the tree node item has changed. Call this if necessary (e.g. an image is changed).
        /// </summary>
        /// <param name="changeState">This flag tells the Property Configurator, what changed at the tree node.</param>
        public virtual void FireTreeNodeItemChanged(TreeNodeItemChangeState changeState)
        {
            // Nothing happens when there are no subscribers; handlers run on the caller's thread.
            if (TreeNodeItemChanged != null)
            {
                TreeNodeItemChanged(this, new TreeNodeItemChangedEventArgs(this, changeState));
            }
        }
        #endregion


        #region private members
        /// <summary>
        /// Initializes a new instance of the TreeNodeItem class with a value.
        /// </summary>
        /// <param name="name">Name of the tree node item.</param>
        public TreeNodeItem(string name)
            : base(name)
        {
        }
        #endregion


        #region fields
        private ITreeNodeItem parent;

        private IList<string> contextMenuItems;

        private ICollection<IPropertyNode> propertyNodes;

        private ICollection<ITreeNodeItem> treeItems;
        #endregion

    }
}
