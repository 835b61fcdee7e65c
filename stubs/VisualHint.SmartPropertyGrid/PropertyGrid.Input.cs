// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Mouse and keys on the rows, handed over by <see cref="InternalGrid"/>. Kept simple for
    /// now: a click selects (and on the glyph expands or collapses) a row, a click on a hyperlink
    /// raises HyperLinkPropertyClickedEvent, a double click toggles a row with children, and the
    /// arrow keys move the selection.
    /// </summary>
    public partial class PropertyGrid
    {
        /// <summary>The displayed row at the point of <see cref="InternalGrid"/>, or null.</summary>
        internal Property GetRowAt(Point point)
        {
            Property first = FirstDisplayedRow;
            if (first == null)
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

        internal void OnRowsMouseDown(MouseEventArgs e)
        {
            internalGrid.Focus();
            Property row = GetRowAt(e.Location);
            if (row == null || e.Button != MouseButtons.Left)
            {
                return;
            }

            PropertyEnumerator propEnum = new PropertyEnumerator(this, row);
            int glyphRight = leftColumnWidth * (row.Depth + 1);
            if (row.Children.Count > 0 && e.X < glyphRight)
            {
                ExpandProperty(propEnum, !row.Expanded);
            }
            SelectProperty(propEnum);

            if (row.Kind == RowKind.HyperLink && row.GetValueRect(GetItemRect(row)).Contains(e.Location))
            {
                OnHyperLinkPropertyClicked(new PropertyHyperLinkClickedEventArgs(propEnum));
            }
        }

        internal void OnRowsMouseDoubleClick(MouseEventArgs e)
        {
            Property row = GetRowAt(e.Location);
            if (row != null && row.Children.Count > 0 && e.X < labelColumnWidth)
            {
                ExpandProperty(new PropertyEnumerator(this, row), !row.Expanded);
            }
        }

        internal void OnRowsKeyDown(KeyEventArgs e)
        {
            if (selectedRow == null || !IsDisplayed(selectedRow))
            {
                if (DisplayedRows.Count > 0 && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up))
                {
                    SelectProperty(new PropertyEnumerator(this, DisplayedRows[0]));
                    e.Handled = true;
                }
                return;
            }

            int index = selectedRow.DisplayIndex;
            PropertyEnumerator propEnum = new PropertyEnumerator(this, selectedRow);
            switch (e.KeyCode)
            {
                case Keys.Down:
                    if (index + 1 < DisplayedRows.Count)
                    {
                        SelectProperty(new PropertyEnumerator(this, DisplayedRows[index + 1]));
                    }
                    e.Handled = true;
                    break;
                case Keys.Up:
                    if (index > 0)
                    {
                        SelectProperty(new PropertyEnumerator(this, DisplayedRows[index - 1]));
                    }
                    e.Handled = true;
                    break;
                case Keys.Right:
                    ExpandProperty(propEnum, true);
                    e.Handled = true;
                    break;
                case Keys.Left:
                    ExpandProperty(propEnum, false);
                    e.Handled = true;
                    break;
            }
        }
    }
}
