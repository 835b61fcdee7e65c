using System;
using System.Runtime.InteropServices;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// this interface is provided by torneTec.ConfigurationDesk.PropertyConfiguration.PropertyConfigurator
    /// client controls can provide their own implementation to support context sensitive help,
    /// to provide contect sensitive help the control must query the PropertyConfigurator for an IHelpProvider.
    /// 
    /// <code>
    /// C# example:
    /// 
    /// // handler for context sensitive help 
    /// //
    /// private void showHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
    ///        {    // Get the Control where the Help button was clicked.
    ///            Control Parent = (Control) sender;
    ///            IHelpProvider helpProvider;
    ///            try 
    ///            {
    ///                helpProvider = (IHelpProvider) parent.GetType().GetProperty ("torneTecHelpProvider").GetValue(parent,null);
    ///                // Show the file and topic associated with the Help button.
    ///                helpProvider.DisplayHelp(21, @"d:\temp\Configuration_desk.chm", parent.Handle); // first param help topic id, 2nd param windows help file, 3rd param our parent control
    ///            }
    ///            catch(Exception ex)
    ///            {
    ///                MessageBox.Show("Control:" + Parent.Name + " does not support context sensitive help.");
    ///            }
    ///        }
    /// </code>
    /// 
    /// </summary>
    [Guid("025C68B6-E359-4593-B1EA-06A33C5DBEAE"),
        InterfaceType(ComInterfaceType.InterfaceIsDual),
        ComVisible(true)
    ]
    public interface IHelpProvider
    {
        /// <summary>
        /// shows the help topic.
        /// </summary>
        /// <param name="helpContextId">unique identifier of the topic within the help file.</param>
        /// <param name="helpFile">helpfile name, e.g. md_cockpit.chm.</param>
        /// <param name="parentWindow">handle of parent window.</param>
        [DispId(1)]
        void DisplayHelp(int helpContextId, string helpFile, System.IntPtr parentWindow);
    }

    /// <summary>
    /// Internal counterpart to IHelpProvider, kept internal so it is not exposed through COM; it
    /// returns the help index the configurator uses rather than showing a topic itself.
    /// </summary>
    internal interface IHelpProviderInternal
    {
        /// <summary>
        /// Returns the help index as an int, the same type as the helpContextId passed to
        /// DisplayHelp and as IDataItem.HelpId.
        /// </summary>
        int GetHelpIndex();
    }
}
