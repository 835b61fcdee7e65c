/*
 * Fills the configurator's property grid from a fixed tree of items and checks what the rows show,
 * then drives the rows' in-place editors with raw window messages and checks the items and
 * PropertyValueChanged events that result. xUnit builds a new instance per test, so every test
 * starts from a freshly shown form, fresh items and an empty list of changes, and Dispose closes
 * them again. Edit selects a row and hands back its editor; Key, Type and Click feed that editor
 * keyboard and mouse messages synchronously, in the order the message loop would deliver them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;
using VisualHint.SmartPropertyGrid;
using Xunit;
using ItemValue = torneTec.ConfigurationDesk.PropertyConfiguration.Adapter.PropertyValue;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    /// <summary>
    /// The grid as the configurator fills it (ParameterManager.Populate) and edits made in the
    /// rows' in-place editors, driven by window messages as the keyboard and mouse send them.
    /// </summary>
    public sealed class GridEditingTests : IDisposable
    {
        /// <summary>
        /// These are the standard Win32 numbers of the key and left-button messages that the
        /// helpers below send.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101, WM_CHAR = 0x0102, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202;

        private readonly TestConfigurator configurator = new TestConfigurator();
        private readonly Form form = new Form { ClientSize = new Size(500, 400) };
        /// <summary>
        /// Every PropertyValueChanged the callback raises is recorded here, so tests can assert on
        /// how many events there were and which item each one was for.
        /// </summary>
        private readonly List<PropertyValueChangedEventArgs> changes = new List<PropertyValueChangedEventArgs>();

        private readonly ItemValue name = new ItemValue("Name", "abc") { PropertyControl = new PropertyTextboxCtrl(false) };
        private readonly ItemValue hidden = new ItemValue("Hidden", "h") { Visible = false };
        private readonly ItemValue locked = new ItemValue("Locked", "l") { Enabled = false };
        /// <summary>
        /// A range of 0 to 10 with step 1 is what makes the value 42 in ValueOutsideTheRange fall
        /// outside it.
        /// </summary>
        private readonly ItemValue count = new ItemValue("Count", 5) { Range = new PropertyValueRange<int>(0, 10, 1) };
        /// <summary>
        /// The byte array marks each entry as enabled (1) or disabled (0): here A and C are
        /// selectable and B is not.
        /// </summary>
        private readonly ItemValue channel = new ItemValue("Channel", "A")
        {
            PropertyControl = new PropertyListboxCtrl(new[] { "A", "B", "C" }, new byte[] { 1, 0, 1 })
        };
        private readonly ItemValue active = new ItemValue("Active", true) { PropertyControl = new PropertyCheckboxCtrl(new[] { "Yes", "No" }) };
        private readonly ItemValue script = new ItemValue("Script", "run.cmd") { PropertyControl = new PropertyButtonCtrl(true, "...") };
        /// <summary>
        /// With step 2, one press of the up button moves 4 to 6 rather than 5.
        /// </summary>
        private readonly ItemValue retries = new ItemValue("Retries", 4)
        {
            PropertyControl = new PropertyUpDownCtrl(),
            Range = new PropertyValueRange<int>(0, 10, 2)
        };

        public GridEditingTests()
        {
            // Options is nested inside General, so its four rows are expected to follow Count in
            // the flattened row order.
            PropertyNode general = new PropertyNode("General");
            general.PropertyItems.Add(name);
            general.PropertyItems.Add(hidden);
            general.PropertyItems.Add(locked);
            general.PropertyItems.Add(count);
            PropertyNode options = new PropertyNode("Options");
            options.PropertyItems.Add(channel);
            options.PropertyItems.Add(active);
            options.PropertyItems.Add(retries);
            options.PropertyItems.Add(script);
            general.PropertyItems.Add(options);

            // The control is added and the form shown before Populate, so that window handles
            // exist for Send and Key. The change handler is attached before any edit can raise an
            // event. DoEvents then lets the pending layout and painting run.
            PropertyConfiguratorUserControl userControl = configurator.ConfiguratorUserControl;
            userControl.Dock = DockStyle.Fill;
            userControl.ControlVisible = true;
            form.Controls.Add(userControl);
            form.Show();
            configurator.ConfiguratorCallback.PropertyValueChanged += (sender, e) => changes.Add(e);
            configurator.ParameterManager.Populate(new List<IPropertyNode> { general });
            Application.DoEvents();
        }

        private PropertyEditor Grid
        {
            get { return configurator.ConfiguratorUserControl.PropertyEditorCtrl; }
        }

        public void Dispose()
        {
            form.Dispose();
            configurator.Dispose();
        }

        [Fact]
        public void Populate_ShowsTheNodesRowsInOrder_WithoutHiddenItems_AndDisablesDisabledItems()
        {
            List<string> rows = new List<string>();
            // The walk ends when the enumerator runs past the last displayed row and its Property
            // becomes null.
            for (PropertyEnumerator row = Grid.FirstDisplayedProperty; row.Property != null; row.MoveNext())
            {
                // Node rows carry no IPropertyValue tag, so they are written with an empty value.
                // This tells "General=" apart from item rows.
                rows.Add(row.Property.DisplayName + "=" + (row.Property.Tag is IPropertyValue ? row.Property.Value.DisplayString : "")
                    + (row.Property.Enabled ? "" : " (disabled)"));
            }

            // Hidden is missing because it is invisible. Locked stays listed but disabled. Active
            // shows "Yes", the first display string, for the value true.
            Assert.Equal(new[] { "General=", "Name=abc", "Locked=l (disabled)", "Count=5", "Options=", "Channel=A", "Active=Yes", "Retries=4", "Script=run.cmd" }, rows);
        }

        [Fact]
        public void Populate_ThatThrowsOnARow_LeavesTheGridLayingOutTheNextContent()
        {
            PropertyNode broken = new PropertyNode("Broken");
            broken.PropertyItems.Add(new ItemValue("Level", 0.5)
            {
                PropertyControl = new PropertyTrackBarCtrl(),
                Range = new PropertyValueRange<double>(0, 1, 0.1)
            });
            // Populating a track-bar row with a double range is expected to throw FormatException
            // partway through filling the grid.
            Assert.Throws<FormatException>(() => configurator.ParameterManager.Populate(new List<IPropertyNode> { broken }));

            PropertyNode node = new PropertyNode("General");
            node.PropertyItems.Add(name);
            configurator.ParameterManager.Populate(new List<IPropertyNode> { node });
            // The second Populate must leave the grid working normally. Widening the form by 100
            // pixels must still widen the internal grid, which shows that layout goes on after the
            // failed fill.
            int width = Grid.InternalGrid.Width;
            form.Width += 100;
            Application.DoEvents();

            Assert.True(Grid.InternalGrid.Width > width);
        }

        [Fact]
        public void HelpIndex_IsTheSelectedValuesHelpId_AndMinusOneWithoutASelectedRow()
        {
            // With no row selected the help index is -1. Selecting Count then yields the HelpId
            // set on that item.
            Assert.Equal(-1, Grid.GetHelpIndex());

            count.HelpId = 12;
            Edit("Count");
            Assert.Equal(12, Grid.GetHelpIndex());
        }

        [Fact]
        public void TextEditor_Enter_SetsTheItemValue_AndRaisesPropertyValueChanged()
        {
            TextBox editor = (TextBox)Edit("Name");

            editor.Focus();
            // SelectAll makes the typed text replace "abc" instead of being inserted into it.
            editor.SelectAll();
            Type(editor, "xyz");
            Assert.Equal("xyz", editor.Text);
            Key(editor, Keys.Enter, '\r');

            Assert.Equal("xyz", name.Value);
            Assert.Same(name, Assert.Single(changes).Property);
            // One Enter commits once: the item gets the text, exactly one change event names it,
            // and its Modified state is Requested.
            Assert.Equal(ModificationType.Requested, name.Modified);
        }

        [Fact]
        public void TextEditor_OnAValueThatBecameNull_TakesTheTypedText()
        {
            // Setting the value to null and announcing it with a Value change leaves the row
            // without a value. The test then checks that the text "7" still becomes the int 7 on
            // commit.
            count.Value = null;
            count.FirePropertyItemChanged(PropertyItemChangeStates.Value);

            Assert.True(TypeInto(Edit("Count"), "7"));

            Assert.Equal(7, count.Value);
            Assert.Same(count, Assert.Single(changes).Property);
        }

        [Fact]
        public void ListEditor_DownArrow_SkipsTheDisabledEntry()
        {
            Control editor = Edit("Channel");

            editor.Focus();
            // From A, one Down press must pass over the disabled B and land on C, updating both
            // the item and the row's display string.
            Key(editor, Keys.Down);

            Assert.Equal("C", channel.Value);
            Assert.Equal("C", Row("Channel").Value.DisplayString);
            Assert.Same(channel, Assert.Single(changes).Property);
        }

        [Fact]
        public void ReadOnlyTextValue_RefusesTypedText_FromTheStart_AndAfterItemChanges()
        {
            ItemValue tag = new ItemValue("Tag", "fixed") { PropertyControl = new PropertyTextboxCtrl(false), ReadOnly = true };
            PropertyNode node = new PropertyNode("General");
            node.PropertyItems.Add(tag);
            configurator.ParameterManager.Populate(new List<IPropertyNode> { node });
            // While the item is read-only, the box refuses the typed text, so TypeInto reports
            // false.
            Assert.False(TypeInto(Edit("Tag"), "abc"));

            tag.ReadOnly = false;
            tag.FirePropertyItemChanged(PropertyItemChangeStates.ReadOnly);
            // The row stays selected, so the current in-place editor is used directly. It must
            // follow the ReadOnly change announced just before.
            Assert.True(TypeInto(Grid.InPlaceControl, "abc"));
            Assert.Equal("abc", tag.Value);

            tag.ReadOnly = true;
            tag.FirePropertyItemChanged(PropertyItemChangeStates.ReadOnly);
            Assert.False(TypeInto(Grid.InPlaceControl, "xyz"));
            Assert.Equal("abc", tag.Value);
            // Only the edit made while the item was writable raised an event; the refused typing
            // raised none.
            Assert.Single(changes);
        }

        [Fact]
        public void ListDropDown_WithTheValueNotListed_PicksNoValue_NorADisabledEntryWithoutEnabledNeighbour()
        {
            // "X" is not among the entries, and only A is enabled.
            ItemValue port = new ItemValue("Port", "X")
            {
                PropertyControl = new PropertyListboxCtrl(new[] { "A", "B", "C" }, new byte[] { 1, 0, 0 })
            };
            PropertyNode node = new PropertyNode("Ports");
            node.PropertyItems.Add(port);
            configurator.ParameterManager.Populate(new List<IPropertyNode> { node });
            Edit("Port");

            using (DropDownContentListBoxEx content = new DropDownContentListBoxEx())
            {
                content.InitializeContent(Grid.SelectedPropertyEnumerator, null);
                // The drop-down content is built straight from the selected row's enumerator. With
                // the current value not listed, no entry is picked, so GetValue is null.
                Assert.Null(content.GetValue());

                // Index 1 is the disabled B. The assignment is expected to leave the selection at
                // -1 and the value at null.
                content.SelectedIndex = 1;
                Assert.Equal(-1, content.SelectedIndex);
                Assert.Null(content.GetValue());
            }
        }

        [Fact]
        public void CheckboxEditor_OneClickOnAnUnselectedRow_TogglesTheBool()
        {
            // Selecting Active only to read its editor's bounds, then selecting Name, leaves
            // Active unselected while its value cell's position is known.
            Rectangle valueCell = Edit("Active").Bounds;
            Edit("Name");

            // The click lands 5 pixels inside the left of the value cell at half its height. One
            // click must both select the row and toggle true to false, shown as "No".
            Click(Grid.InternalGrid, valueCell.X + 5, valueCell.Y + valueCell.Height / 2);

            Assert.Equal(false, active.Value);
            Assert.Equal("No", Row("Active").Value.DisplayString);
            Assert.Same(active, Assert.Single(changes).Property);
        }

        [Fact]
        public void EditButton_TabInTheText_KeepsTheFocusInTheEditor()
        {
            // In tabbed browsing mode Tab could move to the next row. Here it is pressed inside
            // the button editor's text part, whose focus is expected to stay in the editor.
            Grid.NavigationKeyMode = PropertyEditor.TabbedBrowsingMode;
            Control editor = Edit("Script");
            editor.Controls[0].Focus();

            Key(editor.Controls[0], Keys.Tab);

            Assert.True(editor.ContainsFocus);
            Assert.False(Grid.InternalGrid.Focused);
        }

        [Fact]
        public void UpDownEditor_UpButton_StepsByTheRange_AndCommitsWhenLeft()
        {
            Control editor = Edit("Retries");

            // The point 3 pixels from the right edge and 2 from the top is meant to hit the up
            // button, stepping 4 by 2 to 6. The text changes, but no event is raised yet.
            Click(editor, editor.Width - 3, 2);
            Assert.Equal("6", editor.Text);
            Assert.Empty(changes);

            // Moving the focus to the grid leaves the editor, and only this commits the value 6
            // and raises the single change.
            Grid.InternalGrid.Focus();

            Assert.Equal(6, retries.Value);
            Assert.Same(retries, Assert.Single(changes).Property);
        }

        [Fact]
        public void HostRefusingTheChange_GetsThePreviousValueBack()
        {
            // This handler runs after the fixture's recorder and refuses every change. Toggling
            // the check box must then leave true in the item and "Yes" in the row.
            configurator.ConfiguratorCallback.PropertyValueChanged += (sender, e) => e.Changed = false;
            Control editor = Edit("Active");

            Click(editor, 5, editor.Height / 2);

            Assert.Equal(true, active.Value);
            Assert.Equal("Yes", Row("Active").Value.DisplayString);
        }

        [Fact]
        public void ValueOutsideTheRange_LeavesTheRowAndTheItemUnchanged()
        {
            TextBox editor = (TextBox)Edit("Count");

            editor.Focus();
            editor.SelectAll();
            // The box accepts "42" as text; the range is only checked when Enter commits.
            Type(editor, "42");
            Assert.Equal("42", editor.Text);
            Key(editor, Keys.Enter, '\r');

            // The out-of-range commit is refused: the item keeps 5, the row shows "5", and no
            // change event is raised.
            Assert.Equal(5, count.Value);
            Assert.Equal("5", Row("Count").Value.DisplayString);
            Assert.Empty(changes);
        }

        [Fact]
        public void ItemChanges_UpdateTheRowsReadOnlyRangeVisibilityAndDisplayedValues()
        {
            // Each item change only reaches the grid through FirePropertyItemChanged with the
            // matching state. Every change below is therefore announced right after it is made.
            name.ReadOnly = true;
            name.FirePropertyItemChanged(PropertyItemChangeStates.ReadOnly);
            count.Range = new PropertyValueRange<int>(0, 100, 1);
            count.FirePropertyItemChanged(PropertyItemChangeStates.Range);
            channel.Modified = ModificationType.Dependend;
            ((PropertyListboxCtrl)channel.PropertyControl).DisplayValues = new[] { "X", "Y", "Z" };
            channel.FirePropertyItemChanged(PropertyItemChangeStates.DisplayValues);
            locked.Visible = false;
            locked.FirePropertyItemChanged(PropertyItemChangeStates.Visible);

            Assert.True(Row("Name").Value.ReadOnly);
            // This only passes because the range was widened to 100; under the old maximum of 10,
            // the value 50 would be refused.
            Assert.True(Row("Count").Value.SetValue(50));
            Assert.Equal(new[] { "X", "Y", "Z" }, Row("Channel").Value.GetDisplayedValues());
            // Once Locked is made invisible, its row is gone from the displayed rows and Row
            // throws.
            Assert.Throws<ArgumentException>(() => Row("Locked"));
        }

        /// <summary>
        /// Finds a displayed row by its display name and throws ArgumentException when no row
        /// matches.
        /// </summary>
        private Property Row(string displayName)
        {
            for (PropertyEnumerator row = Grid.FirstDisplayedProperty; row.Property != null; row.MoveNext())
            {
                if (row.Property.DisplayName == displayName)
                {
                    return row.Property;
                }
            }
            throw new ArgumentException(displayName);
        }

        /// <summary>Selects the row and returns the editor the grid shows over its value.</summary>
        private Control Edit(string displayName)
        {
            PropertyEnumerator row = Grid.FirstDisplayedProperty;
            while (row.Property.DisplayName != displayName)
            {
                row.MoveNext();
            }
            Grid.SelectProperty(row);
            // The grid shows the in-place editor in response to the selection; DoEvents lets that
            // happen before the checks.
            Application.DoEvents();
            Assert.NotNull(Grid.InPlaceControl);
            Assert.True(Grid.InPlaceControl.Visible);
            return Grid.InPlaceControl;
        }

        /// <summary>Types the text into the focused text box and presses Enter; true when the box took the text.</summary>
        private static bool TypeInto(Control editor, string text)
        {
            TextBox box = (TextBox)editor;
            box.Focus();
            box.SelectAll();
            Type(box, text);
            // The result is read before Enter, because committing can change the box's text.
            bool taken = box.Text == text;
            Key(box, Keys.Enter, '\r');
            return taken;
        }

        private static void Send(Control control, int msg, int wParam, int lParam)
        {
            // This calls the control's window procedure directly, bypassing the message queue, so
            // the message is handled before Send returns.
            Message message = Message.Create(control.Handle, msg, new IntPtr(wParam), new IntPtr(lParam));
            control.WindowTarget.OnMessage(ref message);
        }

        /// <summary>A keystroke as the message loop delivers it: key down (dialog keys first), the character, key up.</summary>
        private static void Key(Control control, Keys key, char ch = '\0')
        {
            Message down = Message.Create(control.Handle, WM_KEYDOWN, new IntPtr((int)key), IntPtr.Zero);
            // PreProcessMessage gives dialog keys such as Tab, Enter and the arrows to the
            // key-processing chain first. Only a key that chain leaves unhandled reaches the
            // control as WM_KEYDOWN.
            if (!control.PreProcessMessage(ref down))
            {
                control.WindowTarget.OnMessage(ref down);
            }
            if (ch != '\0')
            {
                Send(control, WM_CHAR, ch, 0);
            }
            Send(control, WM_KEYUP, (int)key, 0);
        }

        private static void Type(Control control, string text)
        {
            foreach (char ch in text)
            {
                // Casting the upper-case character to Keys works for letters and digits, whose key
                // codes equal their upper-case character codes. For example, '7' gives Keys.D7 and
                // 'x' gives Keys.X.
                Key(control, (Keys)char.ToUpperInvariant(ch), ch);
            }
        }

        private static void Click(Control control, int x, int y)
        {
            // lParam packs y into the high word and x into the low word, as in Win32 mouse
            // messages. wParam 1 flags the left button as held down during the press, and 0 means
            // it is released.
            Send(control, WM_LBUTTONDOWN, 1, (y << 16) | x);
            Send(control, WM_LBUTTONUP, 0, (y << 16) | x);
        }

        private sealed class TestConfigurator : PropertyConfigurator
        {
            /// <summary>
            /// The fixture relies on InitializeControls having run in the constructor before it
            /// reads ConfiguratorUserControl and ParameterManager.
            /// </summary>
            public TestConfigurator()
            {
                InitializeControls();
            }
        }
    }
}
