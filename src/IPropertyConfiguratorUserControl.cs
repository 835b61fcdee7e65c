using System.Runtime.InteropServices;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// dual interface (provides both early and late binding).
    /// interface for the delivered non-modal PropertyConfigurator control
    /// that is shown within a host window.
    /// </summary>
    [Guid("3F0B5A61-7C2E-4B8D-9A41-6E2D58C0B7F3"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IPropertyConfiguratorUserControl
    {
        /// <summary>
        /// shows the property configurator within the given parent window
        /// </summary>
        [DispId(1)]
        void Show(int parentWindow, [In, MarshalAs(UnmanagedType.IUnknown)] object dataSource, [In, MarshalAs(UnmanagedType.IUnknown)] object selectedItem);

        /// <summary>
        /// shows or hides the tree
        /// </summary>
        [DispId(2)]
        bool ShowTree { get; set; }

        /// <summary>
        /// shows or hides the tool bar
        /// </summary>
        [DispId(3)]
        bool ShowToolbar { get; set; }

        /// <summary>
        /// shows or hides the description text box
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
        /// get/set whether the property configurator is read-only or not
        /// </summary>
        [DispId(7)]
        bool PropertyConfiguratorUserControlReadOnly { get; set; }

        /// <summary>
        /// updates the shown contents by the given data source
        /// </summary>
        [DispId(8)]
        void Update([In, MarshalAs(UnmanagedType.IUnknown)] object dataSource, [In, MarshalAs(UnmanagedType.IUnknown)] object selectedItem);

        /// <summary>
        /// shows or hides the whole configurator
        /// </summary>
        [DispId(9)]
        bool Visible { get; set; }

        /// <summary>
        /// sets the size of the configurator's contents
        /// </summary>
        [DispId(10)]
        void SetContentSize(int width, int height);
    }
}
