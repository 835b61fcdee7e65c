// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Mouse, keys and scrolling on the rows, handed over by <see cref="InternalGrid"/>.
    /// <list type="bullet">
    /// <item>A click selects a row (a click on the value cell then reaches its editor, unless the
    /// editor forbids the click-through); a click on the expand glyph, or a double click on a row
    /// with children, expands or collapses it; a click on a hyperlink raises
    /// HyperLinkPropertyClickedEvent; the column line can be dragged.</item>
    /// <item>Keys move the selection as <see cref="NavigationKeyMode"/> allows: Up/Down (also from a
    /// text box editor), Return (down one), Tab/Shift+Tab (next/previous row, into its editor)
    /// and Left (collapse, then up to the parent). Right expands; F4 and other keys go to the
    /// shown editor first.</item>
    /// <item>The scroll bar and the mouse wheel move the first displayed row.</item>
    /// <item>A press and a click on the rows also raise the grid's own MouseDown and Click.</item>
    /// </list>
    /// </summary>
    public partial class PropertyGrid
    {
        /// <summary>How near the column line (in pixels) the mouse grabs it.</summary>
        private const int SplitterGrip = 3;

        private bool draggingSplitter;
        /// <summary>The control a press was passed through to, until the release follows it.</summary>
        private Control clickThroughTarget;
        private bool updatingScrollBar;

        private bool EditorHasFocus
        {
            get { return inPlaceControl != null && inPlaceControl.ContainsFocus; }
        }

        /// <summary>The displayed row at the point of <see cref="InternalGrid"/>, or null.</summary>
        internal Property GetRowAt(Point point)
        {
            Property first = FirstDisplayedRow;
            if (first == null || point.X >= internalGrid.RowsWidth)
            {
                return null;
            }
            for (int i = first.DisplayIndex; i < DisplayedRows.Count; i++)
            {
                Rectangle itemRect = GetItemRect(DisplayedRows[i]);
                if (itemRect.Width < 0)
                {
                    break;
                }
                if (itemRect.Contains(point))
                {
                    return DisplayedRows[i];
                }
            }
            return null;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            InvalidateGrid();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            InvalidateGrid();
        }

        /// <summary>
        /// A mouse button pressed on the rows. The grid's own MouseDown is raised too, as for a
        /// press on the grid (PropertyEditor becomes the active control on it).
        /// </summary>
        internal void OnRowsMouseDown(MouseEventArgs e)
        {
            clickThroughTarget = null;
            bool editorKeptFocus = LeaveEditor();
            OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + internalGrid.Left, e.Y + internalGrid.Top, e.Delta));
            Property row = GetRowAt(e.Location);
            if (row == null || e.Button != MouseButtons.Left || editorKeptFocus)
            {
                // An editor that refused its text took the focus back: the selection stays.
                return;
            }
            if (IsOnSplitter(row, e.X))
            {
                draggingSplitter = true;
                internalGrid.Capture = true;
                return;
            }

            PropertyEnumerator propEnum = new PropertyEnumerator(this, row);
            Rectangle itemRect = GetItemRect(row);
            if (e.Clicks == 1 && row.Children.Count > 0 && IsOnGlyph(row, itemRect, e.Location))
            {
                ExpandProperty(propEnum, !row.Expanded);
            }
            SelectProperty(propEnum);

            if (row.Kind == RowKind.HyperLink)
            {
                if (GetLinkRect(row, itemRect).Contains(e.Location))
                {
                    OnHyperLinkPropertyClicked(new PropertyHyperLinkClickedEventArgs(propEnum));
                }
            }
            else if (!row.IsCategory && row.GetValueRect(itemRect).Contains(e.Location))
            {
                ClickThroughToEditor(row, e.Location);
            }
        }

        internal void OnRowsMouseMove(MouseEventArgs e)
        {
            if (draggingSplitter)
            {
                int minimum = leftColumnWidth * 2;
                LabelColumnWidth = Math.Max(minimum, Math.Min(e.X, internalGrid.RowsWidth - minimum));
                return;
            }
            Property row = GetRowAt(e.Location);
            Cursor cursor = Cursors.Default;
            if (row != null && IsOnSplitter(row, e.X))
            {
                cursor = Cursors.VSplit;
            }
            else if (row != null && row.Kind == RowKind.HyperLink && GetLinkRect(row, GetItemRect(row)).Contains(e.Location))
            {
                cursor = Cursors.Hand;
            }
            if (internalGrid.Cursor != cursor)
            {
                internalGrid.Cursor = cursor;
            }
        }

        internal void OnRowsMouseUp(MouseEventArgs e)
        {
            Control target = clickThroughTarget;
            clickThroughTarget = null;
            if (target != null && e.Button == MouseButtons.Left)
            {
                SendMouseMessage(target, Win32Calls.WM_LBUTTONUP, target.PointToClient(internalGrid.PointToScreen(e.Location)));
            }
            if (draggingSplitter)
            {
                draggingSplitter = false;
                internalGrid.Capture = false;
            }
        }

        /// <summary>A double click toggles a row with children, or asks the editor of the row to step its value.</summary>
        internal void OnRowsMouseDoubleClick(MouseEventArgs e)
        {
            Property row = GetRowAt(e.Location);
            if (row == null || e.Button != MouseButtons.Left || IsOnSplitter(row, e.X))
            {
                return;
            }
            Rectangle itemRect = GetItemRect(row);
            bool onLabel = row.IsCategory || e.X < itemRect.Left + labelColumnWidth;
            if (row.Children.Count > 0 && onLabel)
            {
                if (!IsOnGlyph(row, itemRect, e.Location))
                {
                    ExpandProperty(new PropertyEnumerator(this, row), !row.Expanded);
                }
                return;
            }
            IInPlaceControl editor = inPlaceControl as IInPlaceControl;
            if (onLabel && editor != null && inPlaceRow == row)
            {
                editor.ScrollValueOnDoubleClick((ModifierKeys & Keys.Shift) == 0, false);
            }
        }

        /// <summary>A click on the rows is a click on the grid.</summary>
        internal void OnRowsClick(EventArgs e)
        {
            OnClick(e);
        }

        internal void OnRowsMouseWheel(MouseEventArgs e)
        {
            int notches = e.Delta / 120;
            if (notches != 0)
            {
                ScrollToIndex(FirstDisplayedIndex() - notches * SystemInformation.MouseWheelScrollLines);
            }
        }

        /// <summary>A key pressed while the rows have the focus: the editor first, then navigation.</summary>
        internal void OnRowsKeyDown(KeyEventArgs e)
        {
            IInPlaceControl editor = inPlaceControl as IInPlaceControl;
            if (editor != null)
            {
                if (e.KeyCode == Keys.F4)
                {
                    editor.OnF4();
                    e.Handled = true;
                    return;
                }
                if (editor.OnParentKeyDown(e))
                {
                    e.Handled = true;
                    return;
                }
            }

            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    if ((NavigationKeyMode & NavigationKeyModes.KmArrowKeyMovesUpDown) != 0 && !e.Alt && !e.Control)
                    {
                        MoveSelection(e.KeyCode == Keys.Down ? 1 : -1, false);
                        e.Handled = true;
                    }
                    break;
                case Keys.Right:
                    if (selectedRow != null && selectedRow.Children.Count > 0)
                    {
                        ExpandProperty(SelectedPropertyEnumerator, true);
                        e.Handled = true;
                    }
                    break;
                case Keys.Left:
                    e.Handled = OnLeftKey();
                    break;
            }
        }

        /// <summary>
        /// A character typed on the rows starts editing: the shown editor takes the focus and the
        /// character, as if typed into it (a text box first selects its text, which the character
        /// replaces).
        /// </summary>
        internal void OnRowsKeyPress(KeyPressEventArgs e)
        {
            if (inPlaceControl == null || char.IsControl(e.KeyChar))
            {
                return;
            }
            inPlaceControl.Focus();
            Control target = inPlaceControl;
            Control focusedChild;
            while ((focusedChild = target.Controls.Cast<Control>().FirstOrDefault(c => c.ContainsFocus)) != null)
            {
                target = focusedChild;
            }
            if (!target.Focused)
            {
                return;
            }
            TextBoxBase textBox = target as TextBoxBase;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
            Win32Calls.SendMessage(target.Handle, Win32Calls.WM_CHAR, e.KeyChar, 0);
            e.Handled = true;
        }

        /// <summary>Tab and Return, pressed on the rows or in an editor that did not use them.</summary>
        internal bool OnRowsDialogKey(Keys keyData)
        {
            if ((keyData & (Keys.Control | Keys.Alt)) != 0)
            {
                return false;
            }
            Keys key = keyData & Keys.KeyCode;
            bool shift = (keyData & Keys.Shift) != 0;
            if (key == Keys.Tab && (NavigationKeyMode & NavigationKeyModes.KmTabKeyMovesNext) != 0)
            {
                IInPlaceControl editor = inPlaceControl as IInPlaceControl;
                if (editor != null && EditorHasFocus && !editor.GoToNextPropertyOnTab(!shift))
                {
                    return false;
                }
                // At either end the focus leaves the grid as usual.
                return MoveSelection(shift ? -1 : 1, true);
            }
            if (key == Keys.Return && !shift && (NavigationKeyMode & NavigationKeyModes.KmReturnKeyMovesDownOne) != 0)
            {
                if (!MoveSelection(1, false) && EditorHasFocus)
                {
                    // On the last row Return just leaves the editor, which commits it.
                    LeaveEditor();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the focus to the rows, which commits the editor. True when the editor kept (or
        /// got back) the focus because it refused its text: such a text box keeps the refused
        /// text and focuses itself again while it is left, which under Mono the rows' focus
        /// overrides (a click has even moved the focus before the rows hear of it). So a text
        /// box of the editor still holding a text other than its row's value gets the focus
        /// back here, its text selected.
        /// </summary>
        internal bool LeaveEditor()
        {
            Control editor = inPlaceControl;
            internalGrid.Focus();
            PropInPlaceTextbox refused = editor != null && editor == inPlaceControl ? RefusingTextBox(editor) : null;
            if (refused != null)
            {
                refused.Focus();
                refused.SelectAll();
            }
            return EditorHasFocus;
        }

        private static PropInPlaceTextbox RefusingTextBox(Control control)
        {
            PropInPlaceTextbox textBox = control as PropInPlaceTextbox;
            if (textBox != null && textBox.Visible && !textBox.ReadOnly && !textBox.ShowsValue)
            {
                return textBox;
            }
            foreach (Control child in control.Controls)
            {
                textBox = RefusingTextBox(child);
                if (textBox != null)
                {
                    return textBox;
                }
            }
            return null;
        }

        /// <summary>Up and Down typed into a one-line text box editor move the selection like on the rows.</summary>
        internal bool OnEditorKeyPreview(Control target, Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            if ((key != Keys.Up && key != Keys.Down) || (keyData & Keys.Modifiers) != 0
                || (NavigationKeyMode & NavigationKeyModes.KmArrowKeyMovesUpDown) == 0)
            {
                return false;
            }
            TextBoxBase textBox = target as TextBoxBase;
            if (textBox == null || textBox.Multiline || !EditorHasFocus || inPlaceControl is PropInPlaceUpDown || inPlaceControl is PropInPlaceList)
            {
                return false;
            }
            MoveSelection(key == Keys.Down ? 1 : -1, false);
            return true;
        }

        /// <summary>The scroll bar moved.</summary>
        internal void OnScrollBarValueChanged(int value)
        {
            if (!updatingScrollBar)
            {
                ScrollToIndex(value);
            }
        }

        /// <summary>
        /// Fits the scroll bar to the displayed rows and the height: it shows when the rows do not
        /// fit, and the first displayed row is moved up when rows below it would leave room.
        /// </summary>
        internal void UpdateScrollBar()
        {
            if (updatingScrollBar)
            {
                return;
            }
            IList<Property> rows = DisplayedRows;
            bool laidOut = internalGrid.ClientSize.Height > 0 && rows.Count > 0;
            int lastFirst = laidOut ? LastFirstIndex() : 0;
            int first = FirstDisplayedIndex();
            if (laidOut && first > lastFirst)
            {
                firstDisplayedRow = rows[lastFirst];
                first = lastFirst;
            }

            bool show = laidOut && lastFirst > 0;
            updatingScrollBar = true;
            try
            {
                if (show)
                {
                    VScrollBar scrollBar = internalGrid.ScrollBar;
                    scrollBar.Minimum = 0;
                    scrollBar.Maximum = rows.Count - 1;
                    scrollBar.LargeChange = rows.Count - lastFirst;
                    scrollBar.SmallChange = 1;
                    scrollBar.Value = first;
                }
                if (internalGrid.ScrollBarShown != show)
                {
                    internalGrid.ScrollBarShown = show;
                }
            }
            finally
            {
                updatingScrollBar = false;
            }
        }

        /// <summary>The rows area changed size: refit the scroll bar and move the editor.</summary>
        internal void OnRowsAreaResized()
        {
            if (updateCount > 0)
            {
                return;
            }
            UpdateScrollBar();
            RepositionInPlaceControl();
            internalGrid.Invalidate();
        }

        /// <summary>Scrolls so that the displayed row at <paramref name="index"/> is at the top (as far as the rows allow).</summary>
        private void ScrollToIndex(int index)
        {
            IList<Property> rows = DisplayedRows;
            if (rows.Count == 0)
            {
                return;
            }
            index = Math.Max(0, Math.Min(index, LastFirstIndex()));
            if (rows[index] == FirstDisplayedRow)
            {
                return;
            }
            FirstDisplayedRow = rows[index];
            // The editor was hidden when its row left the screen; it comes back with the row.
            if (inPlaceControl == null && selectedRow != null)
            {
                ShowSelectedInPlaceControl();
            }
        }

        private int FirstDisplayedIndex()
        {
            Property first = FirstDisplayedRow;
            return first == null ? 0 : first.DisplayIndex;
        }

        /// <summary>The lowest row that may be at the top: the rows from it to the last fill the height.</summary>
        private int LastFirstIndex()
        {
            IList<Property> rows = DisplayedRows;
            int height = internalGrid.ClientSize.Height;
            int index = rows.Count - 1;
            if (index < 0)
            {
                return 0;
            }
            // With row i at the top, the last row ends at BasicPropertyHeight + the heights of rows i+1 .. last.
            int bottom = BasicPropertyHeight;
            while (index > 0 && bottom + RowHeight(rows[index]) <= height)
            {
                bottom += RowHeight(rows[index]);
                index--;
            }
            return index;
        }

        /// <summary>
        /// Selects the displayed row <paramref name="step"/> rows away (the first or last row when
        /// none is selected). The focus follows into the new row's editor when the old editor had
        /// it or <paramref name="focusEditor"/> is set. False when there is no such row.
        /// </summary>
        private bool MoveSelection(int step, bool focusEditor)
        {
            IList<Property> rows = DisplayedRows;
            if (rows.Count == 0)
            {
                return false;
            }
            int index = selectedRow == null || !IsDisplayed(selectedRow)
                ? (step > 0 ? 0 : rows.Count - 1)
                : selectedRow.DisplayIndex + step;
            if (index < 0 || index >= rows.Count)
            {
                return false;
            }

            bool editorHadFocus = EditorHasFocus;
            if (LeaveEditor())
            {
                return true;
            }
            SelectProperty(new PropertyEnumerator(this, rows[index]));
            if ((editorHadFocus || focusEditor) && inPlaceControl != null)
            {
                FocusEditor();
            }
            else if (!ContainsFocus)
            {
                internalGrid.Focus();
            }
            return true;
        }

        /// <summary>Left collapses an expanded row, else (with KmLeftArrowKeyMovesFirstLevelUp) selects its parent.</summary>
        private bool OnLeftKey()
        {
            if (selectedRow == null)
            {
                return false;
            }
            if (selectedRow.Children.Count > 0 && selectedRow.Expanded)
            {
                ExpandProperty(SelectedPropertyEnumerator, false);
                return true;
            }
            if ((NavigationKeyMode & NavigationKeyModes.KmLeftArrowKeyMovesFirstLevelUp) != 0 && selectedRow.ParentProperty != null)
            {
                SelectProperty(new PropertyEnumerator(this, selectedRow.ParentProperty));
                return true;
            }
            return false;
        }

        /// <summary>
        /// After a click on the value cell, the press reaches the shown editor at that point (its
        /// innermost child there), as if the editor had been there, unless the editor forbids it;
        /// the release follows in <see cref="OnRowsMouseUp"/>. A text box is only focused, with its
        /// text selected.
        /// </summary>
        private void ClickThroughToEditor(Property row, Point point)
        {
            Control editor = inPlaceControl;
            if (editor == null || inPlaceRow != row || !editor.Bounds.Contains(point))
            {
                return;
            }
            Point local = new Point(point.X - editor.Left, point.Y - editor.Top);
            IInPlaceControl inPlace = editor as IInPlaceControl;
            if (inPlace != null && inPlace.OnForbidClickThrough(local))
            {
                return;
            }
            Control target = editor;
            for (Control child = target.GetChildAtPoint(local); child != null && child.Visible; child = target.GetChildAtPoint(local))
            {
                local.Offset(-child.Left, -child.Top);
                target = child;
            }
            if (target is TextBoxBase)
            {
                FocusEditor();
                return;
            }
            clickThroughTarget = target;
            SendMouseMessage(target, Win32Calls.WM_LBUTTONDOWN, local);
            // The target does not keep the mouse: the release comes to the rows and is passed on.
            target.Capture = false;
        }

        /// <summary>A left button message at <paramref name="point"/> of the control, handled by it as if it came from the mouse.</summary>
        private static void SendMouseMessage(Control control, int msg, Point point)
        {
            Win32Calls.SendMessage(control.Handle, msg, msg == Win32Calls.WM_LBUTTONDOWN ? 1 : 0, (point.Y << 16) | (point.X & 0xFFFF));
        }

        private void FocusEditor()
        {
            inPlaceControl.Focus();
            TextBoxBase textBox = inPlaceControl as TextBoxBase;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        private bool IsOnSplitter(Property row, int x)
        {
            return !row.IsCategory && row.Kind != RowKind.HyperLink && Math.Abs(x - labelColumnWidth) <= SplitterGrip;
        }

        private bool IsOnGlyph(Property row, Rectangle itemRect, Point point)
        {
            Rectangle slot = GetGlyphRect(row, itemRect);
            slot.Inflate(3, 3);
            return slot.Contains(point);
        }
    }
}
