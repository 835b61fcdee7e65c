using System.Drawing;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Records how an item was changed; None = 0 is the default for items that were never touched.
    /// </summary>
    public enum ModificationType
    {
        /// <summary>
        /// The item has not been modified.
        /// </summary>
        None,
        Requested,
        Dependend,
        Triggered
    }
}

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// base interface for data items
    /// </summary>
    public interface IDataItem
    {
        /// <summary>
        /// gets/sets the name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// gets/sets the display name
        /// </summary>
        string DisplayName { get;  set; }

        /// <summary>
        /// gets/sets the description
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// gets/sets the id of the corresponding help topic associated
        /// with this object
        /// </summary>
        int HelpId {get; set; }

        /// <summary>
        /// gets/sets the visible flag, controls whether this item shoult be visible or not
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// defines the index of the associated image
        /// </summary>
        int ImageIndex { get; set; }

        /// <summary>
        /// gets/sets the BackColor property
        /// </summary>
        Color BackColor { set; get; }
        
        /// <summary>
        /// gets/sets the ForeColor property
        /// </summary>
        Color ForeColor { get; set; }

        /// <summary>
        /// Free-form XML payload carried with the item; the configurator does not interpret it in
        /// these interfaces.
        /// </summary>
        string XmlData { get; set; }

        /// <summary>
        /// Font used to draw the item.
        /// </summary>
        Font Font { get; set; }
 
        /// <summary>
        /// Set from ModificationType, so the UI can tell a direct edit from a change that followed
        /// from another item.
        /// </summary>
        ModificationType Modified { get; set; }

        /// <summary>
        /// Whether the item is shown expanded in the tree.
        /// </summary>
        bool Expanded { get; set; }
    }
}
