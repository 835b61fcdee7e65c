/*
 * Builds the configurator's tree and property values from an IExampleModel and writes edits back
 * on Commit. BuildDataStructure creates three top-level nodes under a virtual root. For each
 * editable value it records a writer in bindings, and Commit replays every writer with that
 * value's current Value. Initialize attaches the adapter to the configurator's callback for
 * context-menu and button events; the handlers change nodes or values and fire change
 * notifications. The model field set in BuildDataStructure is shared by the writers and the
 * calibration handler, so a build must come before any Commit or button click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using torneTec.ConfigurationDesk.PropertyConfiguration;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;

namespace ExampleAdapter
{
    /// <summary>
    /// Turns an <see cref="IExampleModel"/> into the configurator's tree: three visible nodes under
    /// a virtual root (one of them with a hidden child and a context menu), and one property value
    /// for each kind of editor. The attribute lets the plug-in search find it for any data source
    /// implementing IExampleModel.
    /// </summary>
    [DataSourceAdapterPlugin(typeof(IExampleModel))]
    public class ExampleDataSourceAdapter : IDataSourceAdapter
    {
        private const string MenuRename = "Rename";
        private const string MenuShowHidden = "Show hidden node";

        /// <summary>
        /// Writers that copy each edited value back into the model on Commit.
        /// </summary>
        private readonly List<KeyValuePair<IPropertyValue, Action<object>>> bindings =
            new List<KeyValuePair<IPropertyValue, Action<object>>>();

        /// <summary>
        /// The callback that the adapter's handlers are attached to. Initialize replaces it and
        /// Dispose clears it.
        /// </summary>
        private IPropertyConfiguratorCallback callback;
        /// <summary>
        /// Data source of the last BuildDataStructure. The writer lambdas read this field when they
        /// run, so they write into whichever model was built last.
        /// </summary>
        private IExampleModel model;
        /// <summary>
        /// Kept so the context-menu handler can make the Diagnostics node visible without searching
        /// the tree.
        /// </summary>
        private TreeNodeItem hiddenNode;
        /// <summary>
        /// Kept so OnPropertyButtonClicked can tell the calibration button from other buttons by
        /// reference.
        /// </summary>
        private PropertyValue calibration;

        /// <summary>
        /// Raised by Initialize of every instance, with the adapter as sender, so that a host
        /// whose adapter was created by the plug-in search can still reach the callback.
        /// </summary>
        public static event EventHandler Initialized;

        public IPropertyConfiguratorCallback Callback
        {
            get { return callback; }
        }

        public ITreeNodeItem RootNode { get; set; }

        public ITreeNodeItem SelectedNode { get; set; }

        public ImageList Images { get; set; }

        /// <summary>
        /// A second call with the same callback subscribes nothing again. A new callback first has
        /// the handlers removed from the old one, so each event reaches the adapter once.
        /// Initialized is raised on every call, repeated ones included.
        /// </summary>
        public void Initialize(IPropertyConfiguratorCallback propertyConfigurator)
        {
            Console.WriteLine("adapter: Initialize");
            // Show and Update of the non-modal configurator both initialize, with the same callback.
            if (callback != propertyConfigurator)
            {
                if (callback != null)
                {
                    callback.TreeNodeContextMenuClicked -= OnTreeNodeContextMenuClicked;
                    callback.PropertyButtonClicked -= OnPropertyButtonClicked;
                }
                callback = propertyConfigurator;
                callback.TreeNodeContextMenuClicked += OnTreeNodeContextMenuClicked;
                callback.PropertyButtonClicked += OnPropertyButtonClicked;
                callback.HelpFile = "example.chm";
            }
            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs for each show or update. The cast throws InvalidCastException if the data source
        /// does not implement IExampleModel. Every build creates new nodes from the model's current
        /// values.
        /// </summary>
        public void BuildDataStructure(object dataSource, object selectedItem)
        {
            Console.WriteLine("adapter: BuildDataStructure({0}, {1})", dataSource, selectedItem ?? "null");
            model = (IExampleModel)dataSource;
            // Without this clear, Commit would also replay the writers bound to the previous
            // build's value objects, and their values could overwrite the new ones.
            bindings.Clear();
            // The image list is created once and kept across rebuilds. Index 0 is the blue circle
            // used by Device, and index 1 is the orange circle used by Signal; Appearance sets no
            // image index.
            if (Images == null)
            {
                Images = new ImageList();
                Images.Images.Add(CreateImage(Color.SteelBlue));
                Images.Images.Add(CreateImage(Color.Orange));
            }

            TreeNodeItem device = new TreeNodeItem("Device") { HelpId = 100, ImageIndex = 0 };
            // The order of these entries is what MenuIndex refers to in
            // OnTreeNodeContextMenuClicked: entry 0 renames the node and entry 1 shows the hidden
            // node.
            device.ContextMenuItems = new List<string> { MenuRename, MenuShowHidden };
            PropertyNode general = AddNode(device, "General");
            Bind(general, new PropertyValue("Device name", model.DeviceName), v => model.DeviceName = (string)v);
            // Range is an int range of 1 to 20 with step 1, which the description presents to the
            // user as a count of characters.
            Bind(general, new PropertyValue("Comment", model.Comment)
            {
                PropertyControl = new PropertyTextboxCtrl(false),
                Range = new PropertyValueRange<int>(1, 20, 1),
                Description = "Text box, 1 to 20 characters",
                HelpId = 101
            }, v => model.Comment = (string)v);
            Bind(general, new PropertyValue("Notes", model.Notes) { PropertyControl = new PropertyMultilineTextboxCtrl() },
                v => model.Notes = (string)v);
            Bind(general, new PropertyValue("Password", model.Password) { PropertyControl = new PropertyTextboxCtrl(true) },
                v => model.Password = (string)v);
            Bind(general, new PropertyValue("Serial number", model.SerialNumber) { PropertyControl = new PropertyMaskedTextboxCtrl("000-000") },
                v => model.SerialNumber = (string)v);
            PropertyNode options = AddNode(device, "Options");
            Bind(options, new PropertyValue("Mode", model.Mode) { PropertyControl = new PropertyComboboxCtrl(new[] { "Off", "Slow", "Fast" }) },
                v => model.Mode = (string)v);
            // The byte array has one entry per item. The third entry, for C, is 0, which matches
            // the description of C as disabled.
            Bind(options, new PropertyValue("Channel", model.Channel)
            {
                PropertyControl = new PropertyListboxCtrl(new[] { "A", "B", "C", "D" }, new byte[] { 1, 1, 0, 1 }),
                Description = "List box; channel C is disabled"
            }, v => model.Channel = (string)v);
            // Convert.ToBoolean accepts a bool or a convertible value such as the text "True",
            // where a cast would accept only a boxed bool.
            Bind(options, new PropertyValue("Active", model.Active) { PropertyControl = new PropertyCheckboxCtrl(new[] { "Yes", "No" }) },
                v => model.Active = Convert.ToBoolean(v, CultureInfo.InvariantCulture));
            Bind(options, new PropertyValue("Direction", model.Direction)
            {
                PropertyControl = new PropertyRadioButtonCtrl(new[] { "North", "East", "South", "West" })
            }, v => model.Direction = (string)v);
            // Diagnostics starts hidden. Its parent is set by hand because it is added straight to
            // device's children below, not through AddNode.
            hiddenNode = new TreeNodeItem("Diagnostics") { Visible = false, Parent = device };
            // Resets is read-only and added with no writer, so Commit never touches it; the model
            // has no property for it.
            AddNode(hiddenNode, "Counters").PropertyItems.Add(new PropertyValue("Resets", 0) { ReadOnly = true });
            device.TreeNodeItems.Add(hiddenNode);

            TreeNodeItem signal = new TreeNodeItem("Signal") { HelpId = 200, ImageIndex = 1 };
            PropertyNode levels = AddNode(signal, "Levels");
            // Convert.ToInt32 with the invariant culture accepts an int, another numeric type or
            // digit text, where a cast would need a boxed int.
            Bind(levels, new PropertyValue("Retries", model.Retries)
            {
                PropertyControl = new PropertyUpDownCtrl(),
                Range = new PropertyValueRange<int>(0, 10, 1),
                Description = "Up/down, 0 to 10"
            }, v => model.Retries = Convert.ToInt32(v, CultureInfo.InvariantCulture));
            // The range runs from 0 to 100 with step 10; the sample Volume of 40 lies on a step.
            Bind(levels, new PropertyValue("Volume", model.Volume)
            {
                PropertyControl = new PropertyTrackBarCtrl(true, "{0} %"),
                Range = new PropertyValueRange<int>(0, 100, 10),
                HelpId = 201
            }, v => model.Volume = Convert.ToInt32(v, CultureInfo.InvariantCulture));
            Bind(levels, new PropertyValue("Timeout", model.Timeout)
            {
                PropertyControl = new PropertyTextboxCtrl(false),
                Unit = "s",
                Range = new PropertyValueRange<double>(0.1, 60.0, 0.1),
                Description = "Seconds, 0.1 to 60"
            }, v => model.Timeout = Convert.ToDouble(v, CultureInfo.InvariantCulture));
            // The "X4" format shows the sample Address 0x1F40, which is 8000, as 1F40. The writer
            // still stores an int.
            Bind(levels, new PropertyValue("Address", model.Address)
            {
                PropertyControl = new PropertyTextboxCtrl(false),
                DisplayValueFormat = new DisplayValueFormatter("X4"),
                Description = "Shown in hex; type e.g. 0x1F40"
            }, v => model.Address = Convert.ToInt32(v, CultureInfo.InvariantCulture));
            // The group's own value is an empty string. Width and Height are added to it as
            // children, each with a writer.
            PropertyValueGrouped resolution = new PropertyValueGrouped("Resolution", string.Empty, true)
            {
                Description = "Width;Height, edited as one text"
            };
            Bind(resolution, new PropertyValue("Width", model.Width), v => model.Width = Convert.ToInt32(v, CultureInfo.InvariantCulture));
            Bind(resolution, new PropertyValue("Height", model.Height), v => model.Height = Convert.ToInt32(v, CultureInfo.InvariantCulture));
            // The null writer places the group under Levels without recording it, so Commit writes
            // only the group's two children.
            Bind(levels, resolution, null);
            PropertyNode schedule = AddNode(signal, "Schedule");
            Bind(schedule, new PropertyValue("Start", model.Start) { PropertyControl = new PropertyDateTimeCtrl(false, "yyyy-MM-dd HH:mm") },
                v => model.Start = (DateTime)v);

            TreeNodeItem appearance = new TreeNodeItem("Appearance");
            PropertyNode look = AddNode(appearance, "Look");
            Bind(look, new PropertyValue("Label font", model.LabelFont) { PropertyControl = new PropertyFontCtrl() },
                v => model.LabelFont = (Font)v);
            Bind(look, new PropertyValue("Background", model.Background) { PropertyControl = new PropertyColorCtrl(false) },
                v => model.Background = (Color)v);
            PropertyNode actions = AddNode(appearance, "Actions");
            Bind(actions, new PropertyValue("Script", model.ScriptPath) { PropertyControl = new PropertyButtonCtrl(true, "...") },
                v => model.ScriptPath = (string)v);
            // Kept in a field as well as bound, so the button handler can update this same object
            // and Commit later writes the same text back.
            calibration = new PropertyValue("Calibration", model.Calibration)
            {
                PropertyControl = new PropertyCustomCtrl(false, "Calibrate", "calibration wizard")
            };
            Bind(actions, calibration, v => model.Calibration = (string)v);
            // No writer is given: the link is only displayed and nothing is committed for it.
            Bind(actions, new PropertyValue("Manual", "https://example.com/manual")
            {
                PropertyControl = new PropertyHyperlinkCtrl(),
                DisplayName = "Open the manual"
            }, null);

            // The virtual root holds the three visible nodes. Each node gets the root as its
            // Parent before it is added.
            VirtualTreeNodeItem root = new VirtualTreeNodeItem("Root");
            foreach (TreeNodeItem item in new[] { device, signal, appearance })
            {
                item.Parent = root;
                root.TreeNodeItems.Add(item);
            }
            RootNode = root;
            // Device is selected unless selectedItem is a string equal, ignoring case, to the Name
            // of a top-level node. For example, "Signal" from Program selects the Signal node. A
            // selectedItem that is not a string becomes null through "as" and matches no node.
            SelectedNode = device;
            foreach (ITreeNodeItem item in root.TreeNodeItems)
            {
                if (item.Name.Equals(selectedItem as string, StringComparison.OrdinalIgnoreCase))
                {
                    SelectedNode = item;
                }
            }
        }

        /// <summary>
        /// Replays the writers in the order they were bound, each with its value's current Value,
        /// and always reports success. Values the user never edited are written back unchanged.
        /// </summary>
        public bool Commit()
        {
            Console.WriteLine("adapter: Commit");
            foreach (KeyValuePair<IPropertyValue, Action<object>> binding in bindings)
            {
                binding.Value(binding.Key.Value);
            }
            return true;
        }

        /// <summary>
        /// Detaches the handlers from the callback and frees the images. A later BuildDataStructure
        /// would create a new image list.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine("adapter: Dispose");
            if (callback != null)
            {
                callback.TreeNodeContextMenuClicked -= OnTreeNodeContextMenuClicked;
                callback.PropertyButtonClicked -= OnPropertyButtonClicked;
                callback = null;
            }
            if (Images != null)
            {
                Images.Dispose();
                Images = null;
            }
        }

        /// <summary>
        /// Links the property node in both directions: Parent points up, and the node joins the
        /// tree node's PropertyNodes.
        /// </summary>
        private static PropertyNode AddNode(TreeNodeItem treeNode, string name)
        {
            PropertyNode node = new PropertyNode(name);
            node.Parent = treeNode;
            treeNode.PropertyNodes.Add(node);
            return node;
        }

        /// <summary>
        /// A null writer still places the value in the tree but keeps it out of bindings. This is
        /// how display-only values stay out of Commit.
        /// </summary>
        private void Bind(PropertyNode node, PropertyValue value, Action<object> write)
        {
            value.Parent = node;
            node.PropertyItems.Add(value);
            if (write != null)
            {
                bindings.Add(new KeyValuePair<IPropertyValue, Action<object>>(value, write));
            }
        }

        /// <summary>
        /// Does the same linking for a group member, which goes into the group's PropertyValues.
        /// The writer is always recorded here.
        /// </summary>
        private void Bind(PropertyValueGrouped group, PropertyValue value, Action<object> write)
        {
            value.Parent = group;
            group.PropertyValues.Add(value);
            bindings.Add(new KeyValuePair<IPropertyValue, Action<object>>(value, write));
        }

        /// <summary>
        /// Draws a filled 12 by 12 circle, inset 2 pixels, in a 16 by 16 bitmap. The Graphics and
        /// brush are disposed here; the bitmap itself goes to the image list.
        /// </summary>
        private static Bitmap CreateImage(Color color)
        {
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(color))
            {
                graphics.FillEllipse(brush, 2, 2, 12, 12);
            }
            return bitmap;
        }

        /// <summary>
        /// Rename changes the node's display name; the other entry makes the hidden node visible.
        /// Both are reported to the configurator, which updates the tree.
        /// </summary>
        private void OnTreeNodeContextMenuClicked(object sender, TreeNodeContextMenuClickedEventArgs e)
        {
            TreeNodeItem node = e.Node as TreeNodeItem;
            // A node of another type, or a negative menu index, is ignored.
            if (node == null || e.MenuIndex < 0)
            {
                return;
            }
            // Entries are matched by their text, so each check finds its entry wherever it sits in
            // ContextMenuItems.
            if (node.ContextMenuItems[e.MenuIndex] == MenuRename)
            {
                // Each rename appends again: "Device" becomes "Device (renamed)", then "Device
                // (renamed) (renamed)".
                node.DisplayName += " (renamed)";
                node.FireTreeNodeItemChanged(TreeNodeItemChangeState.DisplayName);
            }
            else if (node.ContextMenuItems[e.MenuIndex] == MenuShowHidden)
            {
                // hiddenNode is the node from the latest build. Firing the change lets the
                // configurator show it in the tree.
                hiddenNode.Visible = true;
                hiddenNode.FireTreeNodeItemChanged(TreeNodeItemChangeState.Visible);
            }
        }

        /// <summary>
        /// The custom control stands for a calibration run, the adapter's own action: its result is
        /// written into the model at once and into the value, which the configurator shows as a
        /// triggered change.
        /// </summary>
        private void OnPropertyButtonClicked(object sender, PropertyButtonClickedEventArgs e)
        {
            // The comparison is by reference, so clicks on other buttons, such as the Script
            // button, are ignored here.
            if (e.Property == calibration)
            {
                // The model is written at once rather than at Commit. Commit later writes the same
                // text again from calibration.Value.
                model.Calibration = "calibrated " + DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                calibration.Value = model.Calibration;
                // Marks the change as triggered by the adapter rather than entered by the user,
                // then reports that the value changed.
                calibration.Modified = ModificationType.Triggered;
                calibration.FirePropertyItemChanged(PropertyItemChangeStates.Value);
            }
        }
    }
}
