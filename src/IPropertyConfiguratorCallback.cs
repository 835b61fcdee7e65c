using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using System.Globalization;

    /// <summary>
    /// interface that defines callback event routines.
    /// </summary>
    public interface IPropertyConfiguratorCallback
    {
        /// <summary>
        /// provides notification of TreeNodeContextMenuClicked events
        /// </summary>
        event EventHandler<TreeNodeContextMenuClickedEventArgs> TreeNodeContextMenuClicked;

        /// <summary>
        /// provides notification of PropertyValueChanged events
        /// </summary>
        event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged;

        /// <summary>
        /// provides notification of PropertyButtonClickedEvent events
        /// </summary>
        event EventHandler<PropertyButtonClickedEventArgs> PropertyButtonClicked;

        /// <summary>
        /// provides notification of dialogShowing events
        /// </summary>
        event EventHandler<CancelShowDialogEventArgs> Showing;

        /// <summary>
        /// provides notification of dialogClosing events
        /// </summary>
        event EventHandler<PropertyConfiguratorDialogClosingEventArgs> Closing;

        /// <summary>
        /// provides notification of TreeNodeSelectionChanged events
        /// </summary>
        event EventHandler<TreeNodeSelectionChangedEventArgs> TreeNodeSelectionChanged;

        /// <summary>
        /// reinitializes the PropertyConfigurator with the original passed source
        /// </summary>
        void Refresh();

        /// <summary>
        /// sets/gets the dialog title property
        /// </summary>
        string DialogTitle { get; set; }

        /// <summary>
        /// sets/gets the help file
        /// </summary>
        string HelpFile { get; set; }

        /// <summary>
        /// Gets the UI culture.
        /// </summary>
        CultureInfo Language { get; }
    }
}
