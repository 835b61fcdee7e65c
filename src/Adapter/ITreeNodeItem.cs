using System;
using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Change kinds reported through TreeNodeItemChanged; the tree updates only the affected part.
    /// </summary>
    public enum TreeNodeItemChangeState
    {
        None,

        Deleted,

        ChildAdded,

        ChildDeleted,

        Visible,

        DisplayName,

        Variant,

        Modified
    }

    /// <summary>
    /// this interface is used to create a tree of nodes used by the PropertyConfiguration
    /// </summary>
    public interface ITreeNodeItem : IDataItem
    {
        /// <summary>
        /// the event gets raised whenever a treenode is selected or unselected
        /// </summary>
        event EventHandler<TreeNodeItemChangedEventArgs> TreeNodeItemChanged;

        /// <summary>
        /// Child tree nodes; each child's Parent refers back to this node.
        /// </summary>
        ICollection<ITreeNodeItem> TreeNodeItems { get; set; }

        /// <summary>
        /// gets sets the collection of property nodes
        /// </summary>
        ICollection<IPropertyNode> PropertyNodes { get; set; }

        /// <summary>
        /// Entries of the node's context menu; a click is reported through
        /// TreeNodeContextMenuClicked.
        /// </summary>
        IList<string> ContextMenuItems { get; set; }

        /// <summary>
        /// gets/sets the parent tree node of this item
        /// </summary>
        ITreeNodeItem Parent { get; set; }
    }
}
