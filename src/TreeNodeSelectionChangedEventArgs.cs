using System;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// event data for TreeNodeSelectionChanged events
    /// it provides the new selected property and the last selected one
    /// </summary>
    public class TreeNodeSelectionChangedEventArgs : EventArgs
    {
        private ITreeNodeItem selected;
        private ITreeNodeItem previous;

        /// <summary>
        /// Either argument may be null; both are stored as given.
        /// </summary>
        public TreeNodeSelectionChangedEventArgs(ITreeNodeItem selected, ITreeNodeItem previous)
        {
            this.selected = selected;
            this.previous = previous;
        }

        public ITreeNodeItem Selected
        {
            get { return selected; }
        }

        public ITreeNodeItem Previous
        {
            get { return previous; }
        }
    }
}
