using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// The COM-visible enums carry fixed GUIDs so type library identities stay stable across
    /// builds; changing a GUID breaks registered COM clients.
    /// </summary>
    [Guid("126D9304-752D-4dd3-86C9-D2318553429B")]
    [ComVisible(true)]
    public enum PropertyConfiguratorDialogButtons
    {
        /// <summary>
        /// Member order sets the COM integer value (ShowAllButtons = 0, HideAllButtons = 1);
        /// reordering changes what existing COM clients send.
        /// </summary>
        ShowAllButtons,
        HideAllButtons
    }

    /// <summary>
    /// defines the orientation of the splitting bar which splits the tree
    /// from the data panel
    /// </summary>
    [Guid("93CCD9A9-BB14-41e0-A646-C7A08BC4399E")]
    [ComVisible(true)]
    public enum PropertyConfiguratorSplitterOrientation
    {
        /// <summary>
        /// Horizontal = 0 and Vertical = 1 reach COM clients as integers, so the order must stay
        /// fixed.
        /// </summary>
        Horizontal,
        Vertical
    }

    /// <summary>
    /// dual interface (provides both early and late binding).
    /// interface for the delivered PropertyConfigurator control.
    /// </summary>
    [Guid("567C9A21-6798-4ff9-B37B-3CDA9FE104FE"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IPropertyConfigurator
    {
        /// <summary>
        /// shows the property configurator dialog window
        /// </summary>
        [DispId(1)]
        DialogResult ShowDialog([In, MarshalAs(UnmanagedType.IUnknown)] object dataSource, [In, MarshalAs(UnmanagedType.IUnknown)] object selectedItem, string dialogName);

        /// <summary>
        /// shows or hides the tree, default is show
        /// </summary>
        [DispId(2)]
        bool ShowTree { get; set; }

        /// <summary>
        /// shows or hides the tool bar, default is hide
        /// </summary>
        [DispId(3)]
        bool ShowToolbar { get; set; }

        /// <summary>
        /// shows or hides the description text box, default is show
        /// </summary>
        [DispId(4)]
        bool ShowDescription { get; set; }

        /// <summary>
        /// switch orientation of the splitting bar between horizontal and
        /// vertical
        /// </summary>
        [DispId(5)]
        PropertyConfiguratorSplitterOrientation SplitterOrientation { get; set; }
                
        /// <summary>
        /// get/set which buttons are shown or hidden
        /// </summary>
        [DispId(6)]
        PropertyConfiguratorDialogButtons DialogButtonsMode { get; set; }

        /// <summary>
        /// get/set whether the property dialog is read-only or not
        /// </summary>
        [DispId(7)]
        bool PropertyConfiguratorDialogReadOnly { get; set; }
    }
}
