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
    /// The rows: a tree of <see cref="Property"/> objects under <see cref="rootRows"/>, and the
    /// list of displayed rows (shown rows whose parents are all expanded, in display order),
    /// rebuilt lazily after any change of the tree, of a shown/expanded state or of the display
    /// mode. Enumerators walk that list.
    /// </summary>
    public partial class PropertyGrid
    {
        private readonly List<Property> rootRows = new List<Property>();
        private List<Property> displayedRows;
        private int displayVersion;
        private Property selectedRow;
        private Property firstDisplayedRow;
        private int updateCount;

        /// <summary>The selected row, or the end position (Property null) when none is.</summary>
        public PropertyEnumerator SelectedPropertyEnumerator
        {
            get { return new PropertyEnumerator(this, selectedRow); }
        }

        /// <summary>A new enumerator at the first row shown at the top of the grid.</summary>
        public PropertyEnumerator FirstDisplayedProperty
        {
            get { return new PropertyEnumerator(this, FirstDisplayedRow); }
        }

        /// <summary>The end position (just past the last row).</summary>
        public PropertyEnumerator RightBound
        {
            get { return new PropertyEnumerator(this, null); }
        }

        internal Property SelectedRow
        {
            get { return selectedRow; }
        }

        /// <summary>The displayed rows in display order.</summary>
        internal IList<Property> DisplayedRows
        {
            get
            {
                if (displayedRows == null)
                {
                    RebuildDisplayedRows();
                }
                return displayedRows;
            }
        }

        /// <summary>The row at the top of the grid (the scroll position); null when no row is displayed.</summary>
        internal Property FirstDisplayedRow
        {
            get
            {
                if (firstDisplayedRow == null || !IsDisplayed(firstDisplayedRow))
                {
                    firstDisplayedRow = DisplayedRows.FirstOrDefault();
                }
                return firstDisplayedRow;
            }
            set
            {
                firstDisplayedRow = value;
                OnRowLayoutChanged();
            }
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0)
            {
                updateCount--;
            }
            if (updateCount == 0)
            {
                OnRowLayoutChanged();
            }
        }

        /// <summary>Removes every row.</summary>
        public void Clear()
        {
            HideInPlaceControl();
            rootRows.Clear();
            selectedRow = null;
            firstDisplayedRow = null;
            OnRowLayoutChanged();
        }

        public PropertyEnumerator AppendRootCategory(int id, string name)
        {
            RootCategory row = new RootCategory(this, id, name);
            return AddRow(null, row);
        }

        public PropertyEnumerator AppendSubCategory(PropertyEnumerator parent, int id, string name)
        {
            Property parentRow = ParentRowOf(parent);
            return AddRow(parentRow, new Property(this, parentRow, id, name, RowKind.SubCategory));
        }

        /// <summary>Appends a row whose value is the member <paramref name="memberName"/> of <paramref name="container"/>.</summary>
        public PropertyEnumerator AppendProperty(PropertyEnumerator parent, int id, string name, object container,
            string memberName, string comment, params Attribute[] attributes)
        {
            Property parentRow = ParentRowOf(parent);
            Property row = new Property(this, parentRow, id, name, RowKind.Property);
            row.SetMainValue(new PropertyValue(row, null, container, memberName, attributes));
            row.Comment = comment;
            ApplyAttachments(row);
            return AddRow(parentRow, row);
        }

        /// <summary>Appends a row whose value the grid stores itself, starting with <paramref name="defaultValue"/>.</summary>
        public PropertyEnumerator AppendManagedProperty(PropertyEnumerator parent, int id, string name, Type valueType,
            object defaultValue, string comment, params Attribute[] attributes)
        {
            Property parentRow = ParentRowOf(parent);
            Property row = new Property(this, parentRow, id, name, RowKind.Property);
            row.SetMainValue(new PropertyValue(row, valueType, defaultValue, attributes));
            row.Comment = comment;
            ApplyAttachments(row);
            return AddRow(parentRow, row);
        }

        /// <summary>Appends a row showing its name as a link; a click raises HyperLinkPropertyClickedEvent.</summary>
        public PropertyEnumerator AppendHyperLinkProperty(PropertyEnumerator parent, int id, string name, string comment)
        {
            Property parentRow = ParentRowOf(parent);
            Property row = new Property(this, parentRow, id, name, RowKind.HyperLink);
            row.Comment = comment;
            return AddRow(parentRow, row);
        }

        /// <summary>Expands or collapses the row; a change raises PropertyExpandedEvent.</summary>
        public void ExpandProperty(PropertyEnumerator propEnum, bool expand)
        {
            Property row = RowOf(propEnum);
            if (row == null || row.Expanded == expand)
            {
                return;
            }
            row.Expanded = expand;
            OnRowLayoutChanged();
            OnPropertyExpanded(new PropertyExpandedEventArgs(new PropertyEnumerator(this, row), expand));
        }

        /// <summary>Shows or hides the row (with its children).</summary>
        public void ShowProperty(PropertyEnumerator propEnum, bool show)
        {
            Property row = RowOf(propEnum);
            if (row == null || row.Visible == show)
            {
                return;
            }
            row.Visible = show;
            OnRowLayoutChanged();
        }

        /// <summary>Enables or disables the row (a disabled row disables its children and gets no editor).</summary>
        public void EnableProperty(PropertyEnumerator propEnum, bool enable)
        {
            Property row = RowOf(propEnum);
            if (row == null || row.OwnEnabled == enable)
            {
                return;
            }
            row.OwnEnabled = enable;
            InvalidateGrid();
            if (selectedRow != null && updateCount == 0)
            {
                ShowSelectedInPlaceControl();
            }
        }

        /// <summary>Scrolls so that the displayed row is in view.</summary>
        public void EnsureVisible(PropertyEnumerator propEnum)
        {
            Property row = RowOf(propEnum);
            if (row == null || !IsDisplayed(row) || FirstDisplayedRow == null)
            {
                return;
            }

            IList<Property> rows = DisplayedRows;
            int first = FirstDisplayedRow.DisplayIndex;
            int index = row.DisplayIndex;
            if (index < first)
            {
                first = index;
            }
            else
            {
                int height = internalGrid.ClientSize.Height;
                while (first < index && height > 0 && RowBottom(first, index) > height)
                {
                    first++;
                }
            }
            if (rows[first] != firstDisplayedRow)
            {
                FirstDisplayedRow = rows[first];
            }
        }

        /// <summary>Selects the row (the end position selects nothing) and shows its editor; false when the row is not displayed.</summary>
        public bool SelectProperty(PropertyEnumerator propEnum)
        {
            Property row = propEnum == null ? null : propEnum.Property;
            if (row != null && (row.ParentGrid != this || !IsDisplayed(row)))
            {
                return false;
            }
            if (row == selectedRow)
            {
                ShowSelectedInPlaceControl();
                return true;
            }

            HideInPlaceControl();
            selectedRow = row;
            if (row != null)
            {
                EnsureVisible(propEnum);
            }
            InvalidateGrid();
            OnPropertySelected(new PropertySelectedEventArgs(new PropertyEnumerator(this, row)));
            ShowSelectedInPlaceControl();
            return true;
        }

        /// <summary>Sets the label column to fit the widest property label (at most two thirds of the width).</summary>
        public void AdjustLabelColumn()
        {
            int widest = 0;
            foreach (Property row in AllRows().Where(r => !r.IsCategory))
            {
                int textWidth = TextRenderer.MeasureText(row.DisplayName, row.Font, Size.Empty,
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
                widest = Math.Max(widest, GetLabelIndent(row) + textWidth + 2 * GlobalTextMargin);
            }
            if (widest == 0)
            {
                return;
            }
            int width = Math.Max(widest, 2 * leftColumnWidth);
            int available = internalGrid.ClientSize.Width;
            if (available > 0)
            {
                width = Math.Min(width, available * 2 / 3);
            }
            LabelColumnWidth = width;
        }

        /// <summary>The value column part of a row rectangle.</summary>
        internal Rectangle GetValueRect(Rectangle itemRect)
        {
            int left = itemRect.Left + labelColumnWidth;
            return new Rectangle(left, itemRect.Top, Math.Max(0, itemRect.Right - left), itemRect.Height);
        }

        /// <summary>Where the label text of the row starts, from the left edge of the rows.</summary>
        internal int GetLabelIndent(Property row)
        {
            return leftColumnWidth * (row.Depth + 1) + GlobalTextMargin;
        }

        /// <summary>
        /// The rectangle of a displayed row on <see cref="InternalGrid"/>, or (-1, -1, -1, -1) when it
        /// is not on screen. Rows follow each other from the first displayed row, whose top is
        /// raised by its extra height (so its last basic line is the top line).
        /// </summary>
        internal Rectangle GetItemRect(Property row)
        {
            Property first = FirstDisplayedRow;
            if (row == null || first == null || !IsDisplayed(row) || row.DisplayIndex < first.DisplayIndex)
            {
                return new Rectangle(-1, -1, -1, -1);
            }
            int top = RowBottom(first.DisplayIndex, row.DisplayIndex) - RowHeight(row);
            int width = internalGrid.RowsWidth;
            if (top >= internalGrid.ClientSize.Height)
            {
                return new Rectangle(-1, -1, -1, -1);
            }
            return new Rectangle(0, top, width, RowHeight(row));
        }

        internal int RowHeight(Property row)
        {
            return BasicPropertyHeight * row.HeightMultiplier;
        }

        /// <summary>The next displayed row after <paramref name="row"/>, or null.</summary>
        internal Property GetNextDisplayedRow(Property row)
        {
            IList<Property> rows = DisplayedRows;
            if (IsDisplayed(row))
            {
                int next = row.DisplayIndex + 1;
                return next < rows.Count ? rows[next] : null;
            }

            // A row that is not displayed: the next displayed row after it in tree order.
            Property candidate = NextInTreeOrder(row, false);
            while (candidate != null && !IsDisplayed(candidate))
            {
                // Category children are displayed without their category in alphabetical mode.
                candidate = NextInTreeOrder(candidate, !candidate.IsCategory || displayMode != DisplayModes.Alphabetical);
            }
            return candidate;
        }

        internal bool IsDisplayed(Property row)
        {
            return row != null && row.ParentGrid == this && DisplayedRows != null && row.DisplayVersion == displayVersion
                && row.DisplayIndex >= 0;
        }

        /// <summary>
        /// The tree, a shown/expanded state or the display mode changed: the displayed rows are
        /// rebuilt, a selection that is no longer displayed moves to its nearest displayed parent,
        /// and the editor follows its row.
        /// </summary>
        internal void OnRowLayoutChanged()
        {
            displayedRows = null;
            if (updateCount == 0)
            {
                UpdateScrollBar();
                InvalidateGrid();
                KeepSelectionDisplayed();
                RepositionInPlaceControl();
            }
        }

        /// <summary>Something drawn for the row changed.</summary>
        internal void OnRowAppearanceChanged(Property row)
        {
            InvalidateGrid();
        }

        /// <summary>A row's value became read-only or writable: repaint, and show the selected row's editor anew for it.</summary>
        internal void OnRowReadOnlyChanged(Property row)
        {
            InvalidateGrid();
            if (updateCount == 0 && row == selectedRow)
            {
                ShowSelectedInPlaceControl();
            }
        }

        /// <summary>A row's value changed: repaint, and refill the shown editor if it is the row's.</summary>
        internal void OnRowValueChanged(Property row)
        {
            InvalidateGrid();
            if (updateCount == 0 && row == selectedRow && inPlaceControl != null && !inPlaceControl.ContainsFocus)
            {
                ShowSelectedInPlaceControl();
            }
        }

        internal void InvalidateGrid()
        {
            if (updateCount == 0 && internalGrid != null)
            {
                internalGrid.Invalidate();
                Invalidate(CommentsRect);
            }
        }

        private PropertyEnumerator AddRow(Property parentRow, Property row)
        {
            if (parentRow == null)
            {
                rootRows.Add(row);
            }
            else
            {
                parentRow.Children.Add(row);
            }
            OnRowLayoutChanged();
            return new PropertyEnumerator(this, row);
        }

        private Property ParentRowOf(PropertyEnumerator parent)
        {
            Property row = parent == null ? null : parent.Property;
            if (row != null && row.ParentGrid != this)
            {
                throw new ArgumentException("The parent row belongs to another grid.", "parent");
            }
            return row;
        }

        private Property RowOf(PropertyEnumerator propEnum)
        {
            Property row = propEnum == null ? null : propEnum.Property;
            return row != null && row.ParentGrid == this ? row : null;
        }

        /// <summary>When the selected row is no longer displayed, its nearest displayed parent is selected.</summary>
        private void KeepSelectionDisplayed()
        {
            if (selectedRow == null || updateCount > 0 || IsDisplayed(selectedRow))
            {
                return;
            }
            Property row = selectedRow.ParentProperty;
            while (row != null && !IsDisplayed(row))
            {
                row = row.ParentProperty;
            }
            SelectProperty(new PropertyEnumerator(this, row));
        }

        /// <summary>Bottom of row <paramref name="index"/> when row <paramref name="first"/> is at the top.</summary>
        private int RowBottom(int first, int index)
        {
            IList<Property> rows = DisplayedRows;
            int bottom = BasicPropertyHeight - RowHeight(rows[first]);
            for (int i = first; i <= index; i++)
            {
                bottom += RowHeight(rows[i]);
            }
            return bottom;
        }

        private void RebuildDisplayedRows()
        {
            displayVersion++;
            List<Property> rows = new List<Property>();
            if (displayMode == DisplayModes.Alphabetical)
            {
                IEnumerable<Property> tops = ShownRows(rootRows, true)
                    .Where(r => !r.IsCategory && (r.ParentProperty == null || r.ParentProperty.IsCategory))
                    .OrderBy(r => r.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
                foreach (Property top in tops)
                {
                    rows.Add(top);
                    if (top.Expanded)
                    {
                        rows.AddRange(ShownRows(top.Children, false));
                    }
                }
            }
            else
            {
                rows.AddRange(ShownRows(rootRows, false));
            }

            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].DisplayIndex = i;
                rows[i].DisplayVersion = displayVersion;
            }
            displayedRows = rows;
        }

        /// <summary>The shown rows of the subtrees in tree order, entering expanded rows (or all rows with <paramref name="ignoreExpanded"/>).</summary>
        private static IEnumerable<Property> ShownRows(IEnumerable<Property> rows, bool ignoreExpanded)
        {
            foreach (Property row in rows)
            {
                if (!row.Visible)
                {
                    continue;
                }
                yield return row;
                if (ignoreExpanded || row.Expanded)
                {
                    foreach (Property child in ShownRows(row.Children, ignoreExpanded))
                    {
                        yield return child;
                    }
                }
            }
        }

        private IEnumerable<Property> AllRows()
        {
            Stack<Property> pending = new Stack<Property>(Enumerable.Reverse(rootRows));
            while (pending.Count > 0)
            {
                Property row = pending.Pop();
                yield return row;
                for (int i = row.Children.Count - 1; i >= 0; i--)
                {
                    pending.Push(row.Children[i]);
                }
            }
        }

        /// <summary>The next row in tree order, entering the row's children unless <paramref name="skipChildren"/>.</summary>
        private Property NextInTreeOrder(Property row, bool skipChildren)
        {
            if (!skipChildren && row.Children.Count > 0)
            {
                return row.Children[0];
            }
            while (row != null)
            {
                IList<Property> siblings = row.ParentProperty == null ? rootRows : row.ParentProperty.Children;
                int index = siblings.IndexOf(row);
                if (index >= 0 && index + 1 < siblings.Count)
                {
                    return siblings[index + 1];
                }
                row = row.ParentProperty;
            }
            return null;
        }
    }
}
