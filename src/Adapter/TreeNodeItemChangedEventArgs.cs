/*
 * Passes a tree node item and the kind of change it went through to event handlers. Both values
 * are fixed in the constructor and exposed only through getters, so a handler cannot replace them.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System;

    /// <summary>
    /// Provides <see cref="ITreeNodeItem" /> for EventHandling.
    /// </summary>
    public class TreeNodeItemChangedEventArgs : EventArgs
    {
        private ITreeNodeItem item;
        private TreeNodeItemChangeState itemState;

        /// <summary>
        /// Both arguments are stored as given; null is not checked.
        /// </summary>
        public TreeNodeItemChangedEventArgs(ITreeNodeItem item, TreeNodeItemChangeState itemState)
        {
            this.item = item;
            this.itemState = itemState;            
        }

        public ITreeNodeItem Item
        {
            get
            {
                return this.item;
            }
        }

        public TreeNodeItemChangeState ChangeState
        {
            get
            {
                return this.itemState;
            }
        }
    }
}
