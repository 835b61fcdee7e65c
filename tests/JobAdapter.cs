/*
 * Serves as a fixed, in-memory data source for the dialog tests. The constructor links a small
 * tree of items and property nodes under a virtual root and selects Sensor. The public fields
 * expose those items for assertions and record what the configurator did with the adapter.
 * Initialize keeps the callback and then runs OnInitialize, so a test can subscribe to host events
 * before the dialog shows. BuildDataStructure only stores its two arguments, and Commit counts
 * each call and returns CommitResult.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    /// <summary>
    /// The host's adapter in JobTests: a virtual root over "Motor" (with a hidden child, below
    /// which are visible ones, a visible child and a context menu) and "Sensor", and a record
    /// of what the configurator asked of it.
    /// </summary>
    public class JobAdapter : IDataSourceAdapter
    {
        /// <summary>
        /// The nodes carry HelpId 100 and 200 and Speed carries 7, so the help tests can tell a
        /// property's id from a node's.
        /// </summary>
        public readonly TreeNodeItem Motor = new TreeNodeItem("Motor") { HelpId = 100 };
        public readonly TreeNodeItem Hidden = new TreeNodeItem("Hidden") { Visible = false };
        public readonly TreeNodeItem Probe = new TreeNodeItem("Probe");
        public readonly TreeNodeItem Sensor = new TreeNodeItem("Sensor") { HelpId = 200 };
        /// <summary>
        /// Speed is the only value with a unit, a 1 to 10 range and its own control, so range
        /// checks and the unit column are exercised on it.
        /// </summary>
        public readonly PropertyValue Speed = new PropertyValue("Speed", 5)
        {
            Unit = "rpm", HelpId = 7, Range = new PropertyValueRange<int>(1, 10, 1), PropertyControl = new PropertyTextboxCtrl(false)
        };
        public readonly PropertyValue Rate = new PropertyValue("Rate", 2.5);
        public readonly PropertyValue Mode = new PropertyValue("Mode", "fast");

        public IPropertyConfiguratorCallback Callback;
        public object BuiltFrom;
        public object BuiltSelected;
        /// <summary>
        /// Commit returns this field, so setting it false makes a commit fail while Commits still
        /// counts the call.
        /// </summary>
        public bool CommitResult = true;
        public int Commits;
        public bool FailInitialize;
        /// <summary>
        /// Defaults to a no-op so Initialize can call it unconditionally; tests replace it to
        /// attach handlers to the callback.
        /// </summary>
        public Action<IPropertyConfiguratorCallback> OnInitialize = c => { };

        public JobAdapter()
        {
            VirtualTreeNodeItem root = new VirtualTreeNodeItem("root");
            Add(root, Motor);
            Add(root, Sensor);
            // Probe and its child Tip sit below the invisible Hidden, while Gauge stays Motor's
            // one visible child.
            Add(Motor, Hidden);
            Add(Hidden, Probe);
            Add(Probe, new TreeNodeItem("Tip"));
            Add(Motor, new TreeNodeItem("Gauge"));
            Motor.ContextMenuItems = new List<string> { "Reset", "Copy" };
            Motor.PropertyNodes.Add(Node("General", Mode));
            Sensor.PropertyNodes.Add(Node("Setup", Speed, Rate));
            // RootNode and SelectedNode are set only after the whole tree is linked.
            RootNode = root;
            SelectedNode = Sensor;
        }

        public ITreeNodeItem RootNode { get; set; }

        public ITreeNodeItem SelectedNode { get; set; }

        public ImageList Images { get; set; }

        public void Initialize(IPropertyConfiguratorCallback propertyConfigurator)
        {
            // Throws before storing the callback, so a failed Initialize leaves Callback null and
            // OnInitialize unrun.
            if (FailInitialize)
            {
                throw new InvalidOperationException("no connection");
            }
            Callback = propertyConfigurator;
            OnInitialize(propertyConfigurator);
        }

        public void BuildDataStructure(object dataSource, object selectedItem)
        {
            BuiltFrom = dataSource;
            BuiltSelected = selectedItem;
        }

        public bool Commit()
        {
            Commits++;
            return CommitResult;
        }

        public void Dispose()
        {
        }

        private static void Add(ITreeNodeItem parent, ITreeNodeItem child)
        {
            // Links both directions: the child goes into the parent's list and points back at it
            // through Parent.
            parent.TreeNodeItems.Add(child);
            child.Parent = parent;
        }

        private static PropertyNode Node(string name, params PropertyValue[] values)
        {
            PropertyNode node = new PropertyNode(name);
            foreach (PropertyValue value in values)
            {
                node.PropertyItems.Add(value);
                // Each value points back at its node, just as tree items do with their parent.
                value.Parent = node;
            }
            return node;
        }
    }
}
