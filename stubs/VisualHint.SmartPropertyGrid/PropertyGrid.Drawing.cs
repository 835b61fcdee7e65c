// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Painting: the rows on <see cref="InternalGrid"/> (<see cref="PaintRows"/>, a row at a time
    /// in <see cref="PaintRow"/>) and the comments area on the grid itself (<see cref="OnPaint"/>).
    /// Kept simple for now: labels, values through PropertyValue.DrawValue, the selection and the
    /// column line.
    /// </summary>
    public partial class PropertyGrid
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle commentsRect = CommentsRect;
            if (commentsRect.Height > 0)
            {
                PaintComments(e.Graphics, commentsRect);
            }
        }

        /// <summary>Paints the displayed rows that are on screen, from the first displayed row down.</summary>
        internal void PaintRows(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Rectangle client = internalGrid.ClientRectangle;
            using (SolidBrush background = new SolidBrush(gridBackColor))
            {
                graphics.FillRectangle(background, client);
            }

            Property first = FirstDisplayedRow;
            if (first == null)
            {
                return;
            }
            for (int i = first.DisplayIndex; i < DisplayedRows.Count; i++)
            {
                Property row = DisplayedRows[i];
                Rectangle itemRect = GetItemRect(row);
                if (itemRect.Width < 0)
                {
                    break;
                }
                if (itemRect.IntersectsWith(e.ClipRectangle))
                {
                    PaintRow(graphics, row, itemRect);
                }
            }
        }

        private void PaintRow(Graphics graphics, Property row, Rectangle itemRect)
        {
            PropertyEnumerator propEnum = new PropertyEnumerator(this, row);
            bool selected = row == selectedRow;
            Color labelBack = selected
                ? (GridContainsFocus ? SelectedBackColor : SelectedNotFocusedBackColor)
                : (row.IsCategory ? CommentsBackColor : (row.BackColor.IsEmpty ? gridBackColor : row.BackColor));
            Color labelFore = selected && GridContainsFocus
                ? HighlightedTextColor
                : (!row.Enabled ? DisabledForeColor : (row.ForeColor.IsEmpty ? gridForeColor : row.ForeColor));

            Rectangle labelRect = row.IsCategory
                ? itemRect
                : new Rectangle(itemRect.Left, itemRect.Top, labelColumnWidth, itemRect.Height);
            using (SolidBrush brush = new SolidBrush(labelBack))
            {
                graphics.FillRectangle(brush, labelRect);
            }

            if (row.Children.Count > 0)
            {
                int glyphX = leftColumnWidth * row.Depth + (leftColumnWidth - 9) / 2;
                int glyphY = itemRect.Top + (itemRect.Height - 9) / 2;
                Rectangle glyph = new Rectangle(glyphX, glyphY, 8, 8);
                graphics.DrawRectangle(SystemPens.ControlDark, glyph);
                graphics.DrawLine(SystemPens.ControlText, glyph.Left + 2, glyph.Top + 4, glyph.Right - 2, glyph.Top + 4);
                if (!row.Expanded)
                {
                    graphics.DrawLine(SystemPens.ControlText, glyph.Left + 4, glyph.Top + 2, glyph.Left + 4, glyph.Bottom - 2);
                }
            }

            int indent = GetLabelIndent(row);
            Rectangle textRect = new Rectangle(labelRect.Left + indent, labelRect.Top, labelRect.Width - indent, labelRect.Height);
            TextRenderer.DrawText(graphics, row.DisplayName, row.Font, textRect, labelFore,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);

            if (row.IsCategory)
            {
                RootCategory category = row as RootCategory;
                if (category != null && category.ValueText.Length > 0)
                {
                    Rectangle valueRect = row.GetValueRect(itemRect);
                    valueRect.Offset(GlobalTextMargin, 0);
                    TextRenderer.DrawText(graphics, category.ValueText, row.Font, valueRect, labelFore,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                        | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
                }
                return;
            }

            Rectangle cell = row.GetValueRect(itemRect);
            if (row.Kind == RowKind.HyperLink)
            {
                using (Font linkFont = new Font(row.Font, FontStyle.Underline))
                {
                    TextRenderer.DrawText(graphics, row.DisplayName, linkFont,
                        new Rectangle(cell.Left + GlobalTextMargin, cell.Top, cell.Width - GlobalTextMargin, cell.Height),
                        SystemColors.HotTrack, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                        | TextFormatFlags.NoPrefix);
                }
            }
            else
            {
                drawManager.DrawPropertyValueBackground(graphics, cell, propEnum);
                Color valueFore = !row.Enabled ? DisabledForeColor : (row.Value.ReadOnly ? ReadOnlyForeColor : row.Value.ForeColor);
                row.Value.DrawValue(graphics, cell, valueFore, propEnum, null);
            }

            using (Pen line = new Pen(SystemColors.Control))
            {
                graphics.DrawLine(line, cell.Left - 1, itemRect.Top, cell.Left - 1, itemRect.Bottom - 1);
                graphics.DrawLine(line, itemRect.Left, itemRect.Bottom - 1, itemRect.Right, itemRect.Bottom - 1);
            }
        }

        /// <summary>The selected row's name in bold and its comment, word-wrapped.</summary>
        private void PaintComments(Graphics graphics, Rectangle commentsRect)
        {
            using (SolidBrush background = new SolidBrush(CommentsBackColor))
            {
                graphics.FillRectangle(background, commentsRect);
            }
            if (selectedRow == null)
            {
                return;
            }

            Rectangle textRect = commentsRect;
            textRect.Inflate(-GlobalTextMargin - 1, -GlobalTextMargin - 1);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                Size titleSize = Win32Calls.GetTextExtent(graphics, selectedRow.DisplayName, bold);
                TextRenderer.DrawText(graphics, selectedRow.DisplayName, bold, textRect, CommentsForeColor,
                    TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                textRect.Y += titleSize.Height + 3;
                textRect.Height -= titleSize.Height + 3;
            }
            Win32Calls.DrawText(graphics, selectedRow.Comment, ref textRect, Font, CommentsForeColor,
                Win32Calls.DT_LEFT | Win32Calls.DT_NOPREFIX | Win32Calls.DT_WORDBREAK);
        }
    }
}
