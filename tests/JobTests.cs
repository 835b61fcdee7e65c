/*
 * Exercises the modal and non-modal property configurators end to end on real Windows Forms, each
 * test building a JobAdapter, opening a dialog and asserting on the controls found inside it. Show
 * drives a modal dialog: a timer started before the blocking ShowDialog call finds the visible
 * dialog form and runs one step per tick, so each step sees the effects of the previous one after
 * the message loop has run. Helpers find controls by type or button text, walk the grid's
 * displayed rows, type into the in-place editor and deliver window messages directly. A MessageLog
 * count taken before a call isolates the messages logged after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageService;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
using VisualHint.SmartPropertyGrid;
using Xunit;
using Grid = VisualHint.SmartPropertyGrid.PropertyGrid;
using Timer = System.Windows.Forms.Timer;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    /// <summary>
    /// One test per job of /work/shared/JOBS.md, driven through the public classes as a host uses
    /// them. A dialog is driven by steps run on the open form from a timer; see <see cref="Show"/>.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void J1_ModalDialog_ShowsTheAdaptersTreeAndTheSelectedNodesProperties()
        {
            var adapter = new JobAdapter();
            object data = new object(), selected = new object();
            bool showing = false;
            // The handler is attached when the configurator passes its callback to Initialize, so
            // the step can check that Showing was raised before the form appeared.
            adapter.OnInitialize = callback => callback.Showing += (s, e) => showing = true;

            DialogResult result = Show(new PropertyConfiguratorModal(null, adapter), data, selected, "Title", form =>
            {
                Assert.True(showing);
                Assert.Equal("Title", form.Text);
                TreeView tree = Find<TreeView>(form);
                Assert.Equal(new[] { "Motor", "Sensor" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Hidden is invisible, so Motor shows only Gauge; neither Hidden nor the Probe and
                // Tip below it get a tree node.
                Assert.Equal("Gauge", tree.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                // Tag holds the item itself, and the adapter's SelectedNode, Sensor, sets the
                // initial selection.
                Assert.Same(adapter.Sensor, tree.SelectedNode.Tag);
                // The first displayed row is Sensor's property node Setup, followed by its values
                // in the order they were added.
                Assert.Equal(new[] { "Setup", "Speed", "Rate" }, Rows(form).Select(r => r.DisplayName));
                Property speed = Row(form, "Speed");
                Assert.Equal("5", speed.Value.DisplayString);
                Assert.Equal("rpm", speed.GetValue("unit").GetStringValue());
                Button(form, "OK").PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.NotNull(adapter.Callback);
            // BuildDataStructure must have received exactly the two objects passed to ShowDialog.
            Assert.Same(data, adapter.BuiltFrom);
            Assert.Same(selected, adapter.BuiltSelected);
            // The closed dialog no longer listens to any item, the ones without a node included.
            FieldInfo changed = typeof(TreeNodeItem).GetField("TreeNodeItemChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.All(new[] { adapter.Motor, adapter.Hidden, adapter.Probe, adapter.Sensor }, item => Assert.Null(changed.GetValue(item)));
        }

        [Fact]
        public void J2_AdapterPlugin_IsCreatedForAMatchingDataSourceElseNoAdapterPluginAvailable()
        {
            // The parameterless constructor gets no adapter, so one must be found for the data
            // source; a TestSource is expected to have one and a plain object not.
            DialogResult found = Show(new PropertyConfiguratorModal(), new TestSource(), null, "T",
                form => Button(form, "OK").PerformClick());
            // The count is taken between the two dialogs, so only the messages of the second are
            // searched.
            int before = MessageLog.Messages.Count;
            // No steps are given, so if a dialog appeared, the first tick would close it with a
            // TimeoutException; the test expects none to appear and Cancel to be returned.
            DialogResult none = Show(new PropertyConfiguratorModal(), new object(), null, "T");

            Assert.Equal(DialogResult.OK, found);
            Assert.Equal(DialogResult.Cancel, none);
            Assert.Contains(MessagesSince(before), m => m is NoAdapterPluginAvailable);
        }

        [Fact]
        public void J3_EditInTheGrid_SetsTheValueMarksItAndTellsTheHostWhichCanRefuseIt()
        {
            var adapter = new JobAdapter();
            var changes = new List<IPropertyValue>();
            // The host records each edited property and sets Changed false when the new value is
            // 9, which the configurator is expected to treat as a refusal.
            adapter.OnInitialize = callback => callback.PropertyValueChanged += (s, e) =>
            {
                changes.Add(e.Property);
                e.Changed = !Equals(e.Property.Value, 9);
            };

            Show(new PropertyConfiguratorModal(null, adapter), null, null, "T",
                form => Edit(form, "Speed", "7"),
                form =>
                {
                    Assert.Equal(7, adapter.Speed.Value);
                    // The typed text ends up as the int 7, marked Requested and shown in bold, and
                    // the host saw exactly one change.
                    Assert.Equal(ModificationType.Requested, adapter.Speed.Modified);
                    Assert.True(Row(form, "Speed").Value.Font.Bold);
                    Assert.Equal(new IPropertyValue[] { adapter.Speed }, changes);
                    Edit(form, "Speed", "9");
                },
                form =>
                {
                    // The refused 9 leaves both the adapter's value and the displayed text at 7.
                    Assert.Equal(7, adapter.Speed.Value);
                    Assert.Equal("7", Row(form, "Speed").Value.DisplayString);
                    Button(form, "Cancel").PerformClick();
                });
        }

        [Fact]
        public void J4_ValueOutsideTheRange_IsRefusedAndReported()
        {
            var adapter = new JobAdapter();
            int before = MessageLog.Messages.Count;

            Show(new PropertyConfiguratorModal(null, adapter), null, null, "T",
                form => Edit(form, "Speed", "42"),
                form =>
                {
                    // The refused value is neither stored nor displayed: Speed stays at its
                    // initial 5.
                    Assert.Equal(5, adapter.Speed.Value);
                    Assert.Equal("5", Row(form, "Speed").Value.DisplayString);
                    Button(form, "Cancel").PerformClick();
                });

            var message = MessagesSince(before).OfType<ValidationErrorMinMax>().Single();
            // The message carries the typed text as a string, the property name and the range
            // bounds as ints.
            Assert.Equal(new object[] { "42", "Speed", 1, 10 }, message.Parameters.ToArray());
        }

        [Fact]
        public void J5_Commit_ApplyCommitsAndClearsTheMarkersAFailedCommitKeepsThemOkCommitsAndCloses()
        {
            var adapter = new JobAdapter();
            object data = new object();
            var configurator = new PropertyConfiguratorModal(null, adapter);
            // The event is awaited with a three-second limit, so the test does not depend on
            // ConfigurationDirty being raised inside the PerformClick call.
            var dirty = new ManualResetEventSlim();
            object dirtySource = null;
            configurator.ConfigurationDirty += (s, e) => { dirtySource = e.DataSource; dirty.Set(); };

            DialogResult result = Show(configurator, data, null, "T",
                form => Edit(form, "Speed", "7"),
                form =>
                {
                    TreeView tree = Find<TreeView>(form);
                    TreeNode sensorNode = tree.SelectedNode;
                    Assert.True(Button(form, "Apply").Enabled);
                    Button(form, "Apply").PerformClick();
                    // Commits counts up to 1 after this Apply, 2 after the failing Apply and 3
                    // after OK.
                    Assert.Equal(1, adapter.Commits);
                    Assert.True(dirty.Wait(3000));
                    Assert.Same(data, dirtySource);
                    Assert.False(Button(form, "Apply").Enabled);
                    Assert.False(Row(form, "Speed").Value.Font.Bold);
                    // After a successful Apply the selected TreeNode is a new object, yet it is
                    // still the second top node, where Sensor sits.
                    Assert.NotSame(sensorNode, tree.SelectedNode);
                    Assert.Same(tree.Nodes[1], tree.SelectedNode);
                    Edit(form, "Speed", "8");
                },
                form =>
                {
                    // A failing commit keeps the bold marker and leaves Apply enabled, so the edit
                    // to 8 stays pending and OK commits it again.
                    adapter.CommitResult = false;
                    Button(form, "Apply").PerformClick();
                    Assert.Equal(2, adapter.Commits);
                    Assert.True(Row(form, "Speed").Value.Font.Bold);
                    Assert.True(Button(form, "Apply").Enabled);
                    adapter.CommitResult = true;
                    Button(form, "OK").PerformClick();
                });

            Assert.Equal(DialogResult.OK, result);
            // Three commits: the successful Apply, the failing Apply and OK.
            Assert.Equal(3, adapter.Commits);
        }

        [Fact]
        public void J6_NavigatorEvents_SelectionAndContextMenuReachTheHost()
        {
            var adapter = new JobAdapter();
            var selections = new List<TreeNodeSelectionChangedEventArgs>();
            var clicks = new List<TreeNodeContextMenuClickedEventArgs>();
            adapter.OnInitialize = callback =>
            {
                callback.TreeNodeSelectionChanged += (s, e) => selections.Add(e);
                callback.TreeNodeContextMenuClicked += (s, e) => clicks.Add(e);
            };

            Show(new PropertyConfiguratorModal(null, adapter), null, null, "T", form =>
            {
                TreeView tree = Find<TreeView>(form);
                Find<Grid>(form).InternalGrid.Focus();
                Rectangle motor = tree.Nodes[0].Bounds;
                // The point is two pixels inside Motor's bounds, with y in the high 16 bits and x
                // in the low 16. Bounds with left 19 and top 0 give (2 << 16) | 21.
                int at = ((motor.Top + 2) << 16) | (motor.Left + 2);
                foreach (int msg in new[] { 0x0204, 0x0205 })
                {
                    // Both messages are handed straight to the tree's window target, not posted,
                    // so they are handled before the loop goes on; the first carries wParam 2 and
                    // the second 0.
                    Message press = Message.Create(tree.Handle, msg, new IntPtr(msg == 0x0204 ? 2 : 0), new IntPtr(at));
                    tree.WindowTarget.OnMessage(ref press);
                }
                // The menu items are expected to come from Motor's ContextMenuItems; clicking the
                // second must report Motor and index 1.
                ContextMenuStrip menu = tree.Nodes[0].ContextMenuStrip;
                menu.Show(tree, motor.Location);
                Assert.Equal(new[] { "Reset", "Copy" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                menu.Items[1].PerformClick();
                Assert.Same(adapter.Motor, clicks.Single().Node);
                Assert.Equal(1, clicks.Single().MenuIndex);

                // Selections recorded while clicking are dropped, so only the one made by setting
                // SelectedNode in code is checked, with Sensor as the previous node.
                selections.Clear();
                tree.SelectedNode = tree.Nodes[0];
                Assert.Same(adapter.Motor, selections.Single().Selected);
                Assert.Same(adapter.Sensor, selections.Single().Previous);
                // Motor's property node General and its value Mode replace Sensor's rows.
                Assert.Equal(new[] { "General", "Mode" }, Rows(form).Select(r => r.DisplayName));
                Button(form, "Cancel").PerformClick();
            });
        }

        [Fact]
        public void J7_ChangesFromTheAdapter_UpdateTreeRowsAndTitle()
        {
            var adapter = new JobAdapter();

            Show(new PropertyConfiguratorModal(null, adapter), null, null, "Title", form =>
            {
                TreeView tree = Find<TreeView>(form);
                // Each change is made on the adapter's item and then announced with the matching
                // change state, and the form is checked right after the call.
                adapter.Motor.DisplayName = "Engine";
                adapter.Motor.FireTreeNodeItemChanged(TreeNodeItemChangeState.DisplayName);
                Assert.Equal("Engine", tree.Nodes[0].Text);

                adapter.Hidden.Visible = true;
                adapter.Hidden.FireTreeNodeItemChanged(TreeNodeItemChangeState.Visible);
                // Once visible, Hidden appears before Gauge, in the order the items were added to
                // Motor.
                Assert.Equal(new[] { "Hidden", "Gauge" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

                adapter.Speed.Value = 9;
                // A value changed by the adapter and marked Dependend leaves Apply enabled, as the
                // later assertion shows.
                adapter.Speed.Modified = ModificationType.Dependend;
                adapter.Speed.FirePropertyItemChanged(PropertyItemChangeStates.Value);
                Assert.Equal("9", Row(form, "Speed").Value.DisplayString);
                adapter.Rate.Enabled = false;
                adapter.Rate.FirePropertyItemChanged(PropertyItemChangeStates.Enable);
                Assert.False(Row(form, "Rate").Enabled);

                Assert.True(Button(form, "Apply").Enabled);
                // Refresh through the callback clears the pending state, so Apply turns off again.
                adapter.Callback.Refresh();
                Assert.False(Button(form, "Apply").Enabled);

                // DialogTitle reads back the title passed to ShowDialog, and writing it retitles
                // the open form.
                Assert.Equal("Title", adapter.Callback.DialogTitle);
                adapter.Callback.DialogTitle = "Renamed";
                Assert.Equal("Renamed", form.Text);
                Button(form, "Cancel").PerformClick();
            });
        }

        [Fact]
        public void J8_ShowingCanCancelAndClosingCanKeepTheDialogOpen()
        {
            var cancelling = new JobAdapter();
            // Cancelling in Showing means no visible form appears for Show's timer to act on, so
            // ShowDialog returns the DialogResult set here, Yes.
            cancelling.OnInitialize = callback => callback.Showing += (s, e) =>
            {
                e.Cancel = true;
                e.DialogResult = DialogResult.Yes;
                // Dirty set in Showing is expected to raise ConfigurationDirty with the data
                // passed to ShowDialog, even though the dialog never opened.
                e.Dirty = true;
            };
            object data = new object();
            var configurator = new PropertyConfiguratorModal(null, cancelling);
            var dirty = new ManualResetEventSlim();
            object dirtySource = null;
            configurator.ConfigurationDirty += (s, e) => { dirtySource = e.DataSource; dirty.Set(); };

            Assert.Equal(DialogResult.Yes, Show(configurator, data, null, "T"));
            Assert.True(dirty.Wait(3000));
            Assert.Same(data, dirtySource);

            var closing = new JobAdapter();
            var results = new List<DialogResult>();
            closing.OnInitialize = callback => callback.Closing += (s, e) =>
            {
                results.Add(e.Result);
                // Only the first close is cancelled: OK is refused and the dialog stays open for
                // the second step, whose Cancel goes through.
                e.Cancel = results.Count == 1;
            };
            DialogResult result = Show(new PropertyConfiguratorModal(null, closing), null, null, "T",
                form => Button(form, "OK").PerformClick(),
                form => Button(form, "Cancel").PerformClick());

            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("OK,Cancel", string.Join(",", results));
        }

        [Fact]
        public void J9_LayoutSettings_TakeEffectAndAreKeptForTheNextDialog()
        {
            var configurator = new PropertyConfiguratorModal(null, new JobAdapter())
            {
                ShowTree = false,
                ShowToolbar = false,
                ShowDescription = false,
                SplitterOrientation = PropertyConfiguratorSplitterOrientation.Horizontal,
                DialogButtonsMode = PropertyConfiguratorDialogButtons.HideAllButtons,
            };
            // The same check runs on both dialogs, showing that the layout settings survive reuse
            // of one configurator.
            Action<Form> hasLayout = form =>
            {
                Assert.False(Find<TreeView>(form).Visible);
                Assert.False(Find<Grid>(form).ToolbarVisibility);
                Assert.False(Find<Grid>(form).CommentsVisibility);
                Assert.Equal(Orientation.Horizontal, Find<SplitContainer>(form).Orientation);
                Assert.False(Button(form, "OK").Visible);
            };

            Show(configurator, null, null, "T", form =>
            {
                // 700 by 500 is the size expected before anything was stored.
                Assert.Equal(new Size(700, 500), form.Size);
                hasLayout(form);
                // The dialog is resized and moved before closing, so the second dialog can show
                // whether size and location were kept.
                form.Size = new Size(640, 420);
                form.Location = new Point(30, 40);
                form.Close();
            });
            Show(configurator, null, null, "T", form =>
            {
                Assert.Equal(new Size(640, 420), form.Size);
                Assert.Equal(new Point(30, 40), form.Location);
                hasLayout(form);
                form.Close();
            });

            // A configured size below the minimum is ignored: the dialog still opens usable.
            int configuredWidth = PropertyConfiguratorSettings.dialogWidth;
            // The static width is restored in finally, so later dialogs see the original value
            // even if this one fails.
            PropertyConfiguratorSettings.dialogWidth = 300;
            try
            {
                Show(new PropertyConfiguratorModal(null, new JobAdapter()), null, null, "T", form =>
                {
                    // The actual size is passed as the assertion message, so a failure shows it.
                    Assert.True(form.Width >= form.MinimumSize.Width && form.Height >= form.MinimumSize.Height, form.Size.ToString());
                    form.Close();
                });
            }
            finally
            {
                PropertyConfiguratorSettings.dialogWidth = configuredWidth;
            }
        }

        [Fact]
        public void J10_ReadOnlyDialog_DisablesTheGridHidesOkAndApplyAndOpensNoContextMenu()
        {
            // The read-only dialog is expected to offer Close instead of OK and Apply, and to keep
            // Motor's menu shut and empty even while Motor is selected.
            var configurator = new PropertyConfiguratorModal(null, new JobAdapter()) { PropertyConfiguratorDialogReadOnly = true };

            DialogResult result = Show(configurator, null, null, "T", form =>
            {
                Assert.False(Find<Grid>(form).Enabled);
                Assert.False(Button(form, "OK").Visible);
                Assert.False(Button(form, "Apply").Visible);
                TreeView tree = Find<TreeView>(form);
                tree.SelectedNode = tree.Nodes[0];
                ContextMenuStrip menu = tree.Nodes[0].ContextMenuStrip;
                menu.Show(tree, Point.Empty);
                Assert.False(menu.Visible);
                Assert.Empty(menu.Items);
                Button(form, "Close").PerformClick();
            });

            // Closing with Close yields Cancel.
            Assert.Equal(DialogResult.Cancel, result);
        }

        [Fact]
        public void J11_HelpButtonAndF1_ShowTheSelectedPropertysElseTheSelectedNodesHelpId()
        {
            var adapter = new JobAdapter();
            var help = new HelpRecorder();
            // HelpFile is set through the callback during Initialize, before the dialog shows.
            adapter.OnInitialize = callback => callback.HelpFile = "motor.chm";

            Show(new PropertyConfiguratorModal(help, adapter), null, null, "T", form =>
            {
                Button(form, "Help").PerformClick();
                // With no property selected, Help uses the selected node's HelpId, 200 for Sensor,
                // together with the help file and the form's handle.
                Assert.Equal(Tuple.Create(200, "motor.chm", form.Handle), help.Calls.Single());

                Grid grid = Find<Grid>(form);
                grid.InternalGrid.Focus();
                // With the inner grid focused and Speed selected, F1 must resolve to Speed's
                // HelpId 7 instead of Sensor's 200.
                grid.SelectProperty(Enumerator(form, "Speed"));
                PressF1(grid);
                Assert.Equal(7, help.Calls.Last().Item1);
                Button(form, "Cancel").PerformClick();
            });
        }

        [Fact]
        public void J12_NonModalConfigurator_ShowsInTheHostWindowAndUpdates()
        {
            var adapter = new JobAdapter();
            var help = new HelpRecorder();
            object data = new object(), other = new object();
            // The host sits at a fixed screen position, so the configurator's placement inside its
            // client area can be checked in screen coordinates.
            using (Form host = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(200, 200), Size = new Size(500, 400) })
            using (var configurator = new PropertyConfiguratorNonModale(help, adapter))
            {
                host.Show();
                // The host handle is passed as an int, and DoEvents lets the form show before it
                // is looked up.
                configurator.Show(host.Handle.ToInt32(), data, null);
                Application.DoEvents();
                // The Visible filter with Single requires exactly one visible configurator form.
                Form form = Application.OpenForms.OfType<PropertyConfiguratorDialogForm>().Single(f => f.Visible);
                TreeView tree = Find<TreeView>(form);

                Assert.True(form.Visible);
                Assert.True(host.RectangleToScreen(host.ClientRectangle).Contains(form.PointToScreen(Point.Empty)));
                Assert.Equal(new[] { "Motor", "Sensor" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.False(Button(form, "OK").Visible);

                Grid grid = Find<Grid>(form);
                grid.InternalGrid.Focus();
                grid.SelectProperty(Enumerator(form, "Speed"));
                PressF1(grid);
                // Single proves that F1 produced exactly one help call.
                Assert.Equal(7, help.Calls.Single().Item1);

                adapter.Motor.DisplayName = "Engine";
                // Update builds from the new data source, and the renamed Motor shows without any
                // change event being fired.
                configurator.Update(other, null);
                Assert.Same(other, adapter.BuiltFrom);
                Assert.Equal("Engine", tree.Nodes[0].Text);

                // The size is set twice with DoEvents after each; the form must end with a 420 by
                // 320 client area whose origin matches the host's client origin.
                configurator.SetContentSize(400, 300);
                Application.DoEvents();
                configurator.SetContentSize(420, 320);
                Application.DoEvents();
                Assert.Equal(new Size(420, 320), form.ClientSize);
                Assert.Equal(host.PointToScreen(Point.Empty), form.PointToScreen(Point.Empty));
                // Switching to read-only on the open configurator must disable the grid at once.
                configurator.PropertyConfiguratorUserControlReadOnly = true;
                Assert.False(Find<Grid>(form).Enabled);
                // Hiding the configurator is expected to hide the tree with it.
                configurator.Visible = false;
                Assert.False(tree.Visible);
            }
        }

        [Fact]
        public void J13_MessageBus_ReceivesAndPrintsTheLibrarysMessagesWithModuleCodeAndParameters()
        {
            // FailInitialize makes Initialize throw; the dialog is then expected to report the
            // failure, report that no adapter is available and return Cancel.
            var adapter = new JobAdapter { FailInitialize = true };
            int before = MessageLog.Messages.Count;
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            DialogResult result;
            // Console output is captured and restored in finally, so the check can see what was
            // printed without leaving the console redirected.
            Console.SetOut(printed);
            try
            {
                result = Show(new PropertyConfiguratorModal(null, adapter), null, null, "T");
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal(DialogResult.Cancel, result);
            BaseMessage[] messages = MessagesSince(before);
            // Every message since the count must print its module name and numbers as Property
            // Configuration 201/11.
            Assert.All(messages, m => Assert.Equal("Property Configuration 201/11", m.ModuleName + " " + m.MainModuleNumber + "/" + m.SubModuleNumber));
            var failed = messages.OfType<FailInitializeAdapterPlugin>().Single();
            Assert.Equal(9, failed.MessageCode);
            // The failure's one parameter is the full name of the adapter's type.
            Assert.Equal(typeof(JobAdapter).FullName, failed.Parameters.Single());
            Assert.Equal(11, messages.OfType<NoAdapterPluginAvailable>().Single().MessageCode);
            // The printed text must contain the message's ToString, so the message was written to
            // the console as well as logged.
            Assert.Contains(failed.ToString(), printed.ToString());
        }

        private sealed class HelpRecorder : IHelpProvider
        {
            /// <summary>
            /// Each DisplayHelp call is kept as context id, help file and parent window, in call
            /// order.
            /// </summary>
            public readonly List<Tuple<int, string, IntPtr>> Calls = new List<Tuple<int, string, IntPtr>>();

            public void DisplayHelp(int helpContextId, string helpFile, IntPtr parentWindow)
            {
                Calls.Add(Tuple.Create(helpContextId, helpFile, parentWindow));
            }
        }

        /// <summary>
        /// Shows the dialog and runs each step on the open form, one per timer tick. A failing step
        /// closes the dialog and is rethrown here; a dialog still open after the steps, or after
        /// five seconds, is closed and fails the test.
        /// </summary>
        private static DialogResult Show(PropertyConfiguratorModal configurator, object data, object selected, string title,
            params Action<Form>[] steps)
        {
            // failure and next are shared with the tick handler. A Windows Forms timer ticks on
            // the UI thread inside ShowDialog's message loop, so they need no locking.
            Exception failure = null;
            int next = 0;
            Stopwatch clock = Stopwatch.StartNew();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // A tick does nothing until a visible configurator form exists, so ticks
                    // before the dialog opens, or for a dialog that never shows, have no effect.
                    Form form = Application.OpenForms.OfType<PropertyConfiguratorDialogForm>().FirstOrDefault(f => f.Visible);
                    if (form == null)
                    {
                        return;
                    }
                    try
                    {
                        // A stored failure, no steps left or more than five seconds all close the
                        // form, and the first reason is kept. With two steps, ticks run steps 0
                        // and 1; if the dialog is still open, the third tick closes it with a
                        // TimeoutException.
                        if (failure != null || next == steps.Length || clock.Elapsed.TotalSeconds > 5)
                        {
                            failure = failure ?? new TimeoutException("The dialog stayed open.");
                            form.Close();
                            return;
                        }
                        // next is advanced before the step runs, so a throwing step is not
                        // retried.
                        steps[next++](form);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        form.Close();
                    }
                };
                // The timer starts before ShowDialog, which blocks in its own message loop where
                // the ticks are delivered.
                timer.Start();
                DialogResult result = configurator.ShowDialog(data, selected, title);
                if (failure != null)
                {
                    // Rethrowing through ExceptionDispatchInfo keeps the step's original stack
                    // trace.
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
                return result;
            }
        }

        /// <summary>Types the text into the row's in-place editor and leaves it for the tree.</summary>
        private static void Edit(Form form, string row, string text)
        {
            Grid grid = Find<Grid>(form);
            // The row must be selected for InPlaceControl to be that row's editor.
            Assert.True(grid.SelectProperty(Enumerator(form, row)));
            Control editor = grid.InPlaceControl;
            editor.Focus();
            editor.Text = text;
            // Moving focus to the tree takes it from the editor, which is when the typed text is
            // expected to be taken in and validated.
            Find<TreeView>(form).Focus();
        }

        private static void PressF1(Grid grid)
        {
            // The message is handed directly to the inner grid's window target with the F1 key
            // code, so it is handled at once, without the input queue.
            Message f1 = Message.Create(grid.InternalGrid.Handle, 0x0100, new IntPtr((int)Keys.F1), IntPtr.Zero);
            grid.InternalGrid.WindowTarget.OnMessage(ref f1);
        }

        private static BaseMessage[] MessagesSince(int count)
        {
            // Skips the earlier count, leaving only the messages logged since.
            return MessageLog.Messages.Skip(count).ToArray();
        }

        private static T Find<T>(Control parent) where T : Control
        {
            // Returns the first match in All's order, or null when none exists.
            return All<T>(parent).FirstOrDefault();
        }

        private static Button Button(Control parent, string text)
        {
            // Single throws if no button, or more than one, has exactly this text, hidden buttons
            // included.
            return All<Button>(parent).Single(b => b.Text == text);
        }

        private static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            // Pre-order walk: a control is yielded before its descendants, so the first match lies
            // in the earliest branch and is not necessarily the shallowest.
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T found in All<T>(child))
                {
                    yield return found;
                }
            }
        }

        /// <summary>The grid's displayed rows, top to bottom.</summary>
        private static List<Property> Rows(Form form)
        {
            var rows = new List<Property>();
            // Walks from the first displayed row until the enumerator's Property is null, which
            // ends the list.
            for (PropertyEnumerator row = Find<Grid>(form).FirstDisplayedProperty; row.Property != null; row.MoveNext())
            {
                rows.Add(row.Property);
            }
            return rows;
        }

        private static Property Row(Form form, string name)
        {
            // Single throws when the name is missing or shown twice.
            return Rows(form).Single(r => r.DisplayName == name);
        }

        private static PropertyEnumerator Enumerator(Form form, string name)
        {
            PropertyEnumerator row = Find<Grid>(form).FirstDisplayedProperty;
            // The name must be among the displayed rows; the loop stops only on a match.
            while (row.Property.DisplayName != name)
            {
                row.MoveNext();
            }
            return row;
        }
    }
}
