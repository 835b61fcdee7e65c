using System;

using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Provides event data for the TreeNodeContextMenuClicked events on the PropertyConfigurator %interface.
    /// </summary>
    public class TreeNodeContextMenuClickedEventArgs : EventArgs
    {
        #region class members
        /// <summary>
        /// Initializes a new instance of the TreeNodeContextMenuClickedEventArgs class.
        /// </summary>
        /// <param name="node">Clicked node ITreeNodeItem.</param>
        /// <param name="menuIndex">Index of the clicked menu item.</param>
        public TreeNodeContextMenuClickedEventArgs(ITreeNodeItem node, int menuIndex)
        {
            // Neither value is checked, so the node may be null and the index is not validated
            // against the menu.
            this.node = node;
            this.menuIndex = menuIndex;
        }


        /// <summary>
        /// ITreeNodeItem object representing the (parent) node that was right-clicked.
        /// </summary>
        /// <value>
        /// Parent ITreeNodeItem of this event.
        /// </value>
        public ITreeNodeItem Node
        {
            get
            {
                return this.node;
            }
        }


        /// <summary>
        /// The index of the clicked menu item.
        /// </summary>
        /// <value>
        /// Index of the clicked menu item.
        /// </value>
        public int MenuIndex
        {
            get
            {
                return this.menuIndex;
            }
        }
        #endregion


        #region private members
        private ITreeNodeItem node;
        private int menuIndex;
        #endregion

    }
}
