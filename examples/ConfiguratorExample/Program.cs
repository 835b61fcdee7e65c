/*
 * Runs the property configurator against one sample model in one of three ways, chosen by the
 * first argument, then prints every model property so the result of the edits can be seen. Both
 * modal paths share RunModal. The non-modal path hosts the configurator in its own form and drives
 * Update from a button. Event logging rests on the adapter's static Initialized event: each
 * Initialize hands over a callback, and Subscribe attaches console handlers to it. The model
 * changes only through the adapter's Commit, so PrintModel after the run shows what was written
 * back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ExampleAdapter;
using torneTec.ConfigurationDesk.PropertyConfiguration;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

namespace ConfiguratorExample
{
    /// <summary>
    /// The shortest host of the property configurator. Its first argument picks the mode:
    /// modal (default, with the host's adapter), plugin (modal, the adapter is found by the
    /// plug-in search) or nonmodal (the configurator inside a host window). Every event of the
    /// configurator is printed on standard output.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Holds the last callback that was given handlers. Subscribe compares against it so that a
        /// repeated Initialize with the same callback does not print every event line twice.
        /// </summary>
        private static IPropertyConfiguratorCallback subscribedCallback;

        /// <summary>
        /// Windows Forms dialogs and controls need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Lower-casing with the invariant culture lets "Modal" or "NONMODAL" match the cases
            // below. With no argument the mode is modal.
            string mode = args.Length > 0 ? args[0].ToLowerInvariant() : "modal";
            Application.EnableVisualStyles();
            // The adapter receives the callback in Initialize; the host subscribes to its events
            // there, which also works when the plug-in search created the adapter.
            ExampleDataSourceAdapter.Initialized += (sender, e) => Subscribe(((ExampleDataSourceAdapter)sender).Callback);

            // One model instance serves the whole run: the adapter writes into it on Commit, and
            // PrintModel reads it afterwards.
            ExampleModel model = new ExampleModel();
            IHelpProvider help = new ConsoleHelpProvider();
            switch (mode)
            {
                case "modal":
                    using (PropertyConfiguratorModal configurator = new PropertyConfiguratorModal(help, new ExampleDataSourceAdapter()))
                    {
                        RunModal(configurator, model);
                    }
                    break;
                case "plugin":
                    // Only the help provider is passed here, so the adapter comes from the plug-in
                    // search. The Initialized subscription above still reaches that adapter's
                    // callback.
                    using (PropertyConfiguratorModal configurator = new PropertyConfiguratorModal(help))
                    {
                        RunModal(configurator, model);
                    }
                    break;
                case "nonmodal":
                    RunNonModal(help, model);
                    break;
                // An unknown mode prints the usage line and exits with code 2 without printing the
                // model. The modes that run return 0.
                default:
                    Console.WriteLine("usage: ConfiguratorExample [modal|plugin|nonmodal]");
                    return 2;
            }
            PrintModel(model);
            return 0;
        }

        /// <summary>
        /// ConfigurationDirty is subscribed before ShowDialog, which blocks until the dialog
        /// closes. "Signal" is passed as the selected item, so the adapter preselects the Signal
        /// node.
        /// </summary>
        private static void RunModal(PropertyConfiguratorModal configurator, IExampleModel model)
        {
            configurator.ConfigurationDirty += OnConfigurationDirty;
            DialogResult result = configurator.ShowDialog(model, "Signal", "Example configuration");
            Console.WriteLine("ShowDialog returned {0}", result);
        }

        private static void RunNonModal(IHelpProvider help, IExampleModel model)
        {
            using (Form form = new Form())
            {
                form.Text = "Example host";
                form.ClientSize = new Size(800, 560);
                Button updateButton = new Button { Text = "Update", Dock = DockStyle.Bottom };
                form.Controls.Add(updateButton);

                PropertyConfiguratorNonModale configurator = new PropertyConfiguratorNonModale(help, new ExampleDataSourceAdapter());
                configurator.ConfigurationDirty += OnConfigurationDirty;
                // Show waits for Shown because it needs the form's window handle as its parent.
                // The content height leaves out the Update button docked at the bottom, for
                // example 560 minus the button's height.
                form.Shown += (sender, e) =>
                {
                    configurator.Show(form.Handle.ToInt32(), model, "Device");
                    configurator.SetContentSize(form.ClientSize.Width, form.ClientSize.Height - updateButton.Height);
                };
                // Update rebuilds the tree from the same model with "Signal" selected. The adapter
                // clears and refills its bindings on each build, so edits are not written twice.
                updateButton.Click += (sender, e) =>
                {
                    Console.WriteLine("host: Update");
                    configurator.Update(model, "Signal");
                };
                // The configurator is disposed when the form closes, which happens before
                // Application.Run returns and before the using block disposes the form.
                form.FormClosed += (sender, e) => configurator.Dispose();
                Application.Run(form);
            }
        }

        /// <summary>
        /// The reference comparison skips only the callback seen last; handlers added to an earlier
        /// callback stay attached.
        /// </summary>
        private static void Subscribe(IPropertyConfiguratorCallback callback)
        {
            if (callback == subscribedCallback)
            {
                return;
            }
            subscribedCallback = callback;
            callback.Showing += (sender, e) => Console.WriteLine("Showing (title \"{0}\")", callback.DialogTitle);
            callback.Closing += (sender, e) => Console.WriteLine("Closing: result {0}, reason {1}", e.Result, e.CloseReason);
            callback.TreeNodeSelectionChanged += (sender, e) =>
                Console.WriteLine("TreeNodeSelectionChanged: {0} -> {1}", Name(e.Previous), Name(e.Selected));
            callback.TreeNodeContextMenuClicked += (sender, e) =>
                Console.WriteLine("TreeNodeContextMenuClicked: {0}, item {1}", Name(e.Node), e.MenuIndex);
            // Values are printed through Text, so numbers and dates appear in invariant format
            // whatever the machine's culture.
            callback.PropertyValueChanged += (sender, e) =>
                Console.WriteLine("PropertyValueChanged: {0} = {1} (Modified {2})", e.Property.Name, Text(e.Property.Value), e.Property.Modified);
            callback.PropertyButtonClicked += (sender, e) =>
                Console.WriteLine("PropertyButtonClicked: {0}", e.Property == null ? "null" : e.Property.Name);
        }

        private static void OnConfigurationDirty(object sender, ConfigurationDirtyEventArgs e)
        {
            Console.WriteLine("ConfigurationDirty: data source {0}", e.DataSource);
        }

        private static string Name(ITreeNodeItem item)
        {
            return item == null ? "null" : item.DisplayName;
        }

        /// <summary>
        /// Formats a value through its type's TypeDescriptor converter with the invariant culture.
        /// For example, a Timeout of 2.5 prints as "2.5" even where the decimal separator is a
        /// comma. Null prints as "null".
        /// </summary>
        private static string Text(object value)
        {
            return value == null ? "null" : TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
        }

        private static void PrintModel(IExampleModel model)
        {
            // Reads the properties of the interface rather than of the class, so the twenty model
            // properties print, through the same formatter as the event lines.
            foreach (System.Reflection.PropertyInfo property in typeof(IExampleModel).GetProperties())
            {
                Console.WriteLine("  {0} = {1}", property.Name, Text(property.GetValue(model, null)));
            }
        }

        /// <summary>
        /// Stands for the host's online help: prints what it is asked to show.
        /// </summary>
        private sealed class ConsoleHelpProvider : IHelpProvider
        {
            /// <summary>
            /// The window handle is printed in hexadecimal through ToInt64, which holds the handle
            /// in both 32-bit and 64-bit processes.
            /// </summary>
            public void DisplayHelp(int helpContextId, string helpFile, IntPtr parentWindow)
            {
                Console.WriteLine("DisplayHelp: id {0}, file {1}, window 0x{2:X}", helpContextId, helpFile, parentWindow.ToInt64());
            }
        }
    }
}
