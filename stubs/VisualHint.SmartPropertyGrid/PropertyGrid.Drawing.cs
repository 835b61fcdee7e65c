// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Painting: the rows on <see cref="InternalGrid"/> (<see cref="PaintRows"/>, a row at a time
    /// in <see cref="PaintRow"/>) and the comments area on the grid itself (<see cref="OnPaint"/>).
    /// A row is the left margin (with the expand glyph of root categories), the label column up
    /// to <see cref="LabelColumnWidth"/> and the value column, which the row's look paints.
    /// Category rows span both columns; hyperlink rows show their name as a link over both.
    /// </summary>
    public partial class PropertyGrid
    {
        private const int GlyphSize = 9;

        private const TextFormatFlags LabelFlags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter
            | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;

        /// <summary>The colour of the left margin, the category rows and the grid lines.</summary>
        private static Color MarginColor
        {
            get { return SystemColors.Control; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle commentsRect = CommentsRect;
            if (commentsRect.Height > 0 && commentsRect.IntersectsWith(e.ClipRectangle))
            {
                PaintComments(e.Graphics, commentsRect);
            }
        }

        /// <summary>Paints the displayed rows that are on screen, from the first displayed row down.</summary>
        internal void PaintRows(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            using (SolidBrush background = new SolidBrush(gridBackColor))
            {
                graphics.FillRectangle(background, internalGrid.ClientRectangle);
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

        /// <summary>The rectangle of a hyperlink row's link text.</summary>
        internal Rectangle GetLinkRect(Property row, Rectangle itemRect)
        {
            int left = itemRect.Left + GetLabelIndent(row);
            int width;
            using (Font linkFont = new Font(row.Font, FontStyle.Underline))
            {
                width = TextRenderer.MeasureText(row.DisplayName, linkFont, Size.Empty, LabelFlags).Width;
            }
            return new Rectangle(left, itemRect.Top, Math.Min(width, Math.Max(0, itemRect.Right - left)), itemRect.Height);
        }

        /// <summary>The expand glyph of a row with children, in the margin slot of its nesting level.</summary>
        internal Rectangle GetGlyphRect(Property row, Rectangle itemRect)
        {
            int x = itemRect.Left + leftColumnWidth * row.Depth + (leftColumnWidth - GlyphSize) / 2;
            int y = itemRect.Top + (Math.Min(itemRect.Height, BasicPropertyHeight) - GlyphSize) / 2;
            return new Rectangle(x, y, GlyphSize, GlyphSize);
        }

        private void PaintRow(Graphics graphics, Property row, Rectangle itemRect)
        {
            bool selected = row == selectedRow;
            bool focused = GridContainsFocus;
            Color selectedBack = focused ? SelectedBackColor : SelectedNotFocusedBackColor;
            Color labelFore = selected && focused
                ? HighlightedTextColor
                : (!row.Enabled ? DisabledForeColor : (row.ForeColor.IsEmpty ? gridForeColor : row.ForeColor));

            Rectangle margin = new Rectangle(itemRect.Left, itemRect.Top, Math.Min(leftColumnWidth, itemRect.Width), itemRect.Height);
            FillRect(graphics, MarginColor, margin);

            // The label cell (the whole row for categories and hyperlinks).
            bool spansRow = row.IsCategory || row.Kind == RowKind.HyperLink;
            int labelRight = spansRow ? itemRect.Right : Math.Min(itemRect.Right, itemRect.Left + labelColumnWidth);
            Rectangle labelCell = new Rectangle(margin.Right, itemRect.Top, Math.Max(0, labelRight - margin.Right), itemRect.Height);
            Color labelBack = row.IsCategory ? MarginColor : (row.BackColor.IsEmpty ? gridBackColor : row.BackColor);
            FillRect(graphics, selected ? selectedBack : labelBack, labelCell);

            if (row.Children.Count > 0)
            {
                DrawGlyph(graphics, GetGlyphRect(row, itemRect), row.Expanded);
            }

            int textLeft = itemRect.Left + GetLabelIndent(row);
            if (ImageList != null && row.ImageIndex >= 0 && row.ImageIndex < ImageList.Images.Count)
            {
                int side = Math.Min(ImageList.ImageSize.Height, BasicPropertyHeight - 2);
                graphics.DrawImage(ImageList.Images[row.ImageIndex],
                    new Rectangle(textLeft, itemRect.Top + (Math.Min(itemRect.Height, BasicPropertyHeight) - side) / 2, side, side));
                textLeft += side + GlobalTextMargin;
            }
            Rectangle textRect = new Rectangle(textLeft, itemRect.Top, Math.Max(0, labelRight - textLeft - GlobalTextMargin), itemRect.Height);

            if (row.Kind == RowKind.HyperLink)
            {
                Color linkColor = selected && focused ? HighlightedTextColor : (row.Enabled ? SystemColors.HotTrack : DisabledForeColor);
                using (Font linkFont = new Font(row.Font, FontStyle.Underline))
                {
                    TextRenderer.DrawText(graphics, row.DisplayName, linkFont, textRect, linkColor, LabelFlags);
                }
            }
            else if (row.IsCategory)
            {
                using (Font bold = new Font(row.Font, FontStyle.Bold))
                {
                    TextRenderer.DrawText(graphics, row.DisplayName, bold, textRect, labelFore, LabelFlags);
                }
                RootCategory category = row as RootCategory;
                if (category != null && category.ValueText.Length > 0)
                {
                    Rectangle valueRect = row.GetValueRect(itemRect);
                    valueRect.X += GlobalTextMargin;
                    valueRect.Width -= 2 * GlobalTextMargin;
                    TextRenderer.DrawText(graphics, category.ValueText, row.Font, valueRect, labelFore, LabelFlags);
                }
            }
            else
            {
                TextRenderer.DrawText(graphics, row.DisplayName, row.Font, textRect, labelFore, LabelFlags);
                PaintValue(graphics, row, itemRect);
            }
        }

        private void PaintValue(Graphics graphics, Property row, Rectangle itemRect)
        {
            PropertyEnumerator propEnum = new PropertyEnumerator(this, row);
            Rectangle cell = row.GetValueRect(itemRect);
            drawManager.DrawPropertyValueBackground(graphics, cell, propEnum);
            Color valueFore = !row.Enabled ? DisabledForeColor : (row.Value.ReadOnly ? ReadOnlyForeColor : row.Value.ForeColor);
            GraphicsState state = graphics.Save();
            graphics.SetClip(cell);
            row.Value.DrawValue(graphics, cell, valueFore, propEnum, null);
            graphics.Restore(state);

            using (Pen line = new Pen(MarginColor))
            {
                graphics.DrawLine(line, cell.Left - 1, itemRect.Top, cell.Left - 1, itemRect.Bottom - 1);
                graphics.DrawLine(line, itemRect.Left + leftColumnWidth, itemRect.Bottom - 1, itemRect.Right, itemRect.Bottom - 1);
            }
        }

        private static void DrawGlyph(Graphics graphics, Rectangle glyph, bool expanded)
        {
            graphics.FillRectangle(SystemBrushes.Window, glyph);
            graphics.DrawRectangle(SystemPens.ControlDark, glyph.X, glyph.Y, glyph.Width - 1, glyph.Height - 1);
            int middleX = glyph.X + glyph.Width / 2;
            int middleY = glyph.Y + glyph.Height / 2;
            graphics.DrawLine(SystemPens.ControlText, glyph.X + 2, middleY, glyph.Right - 3, middleY);
            if (!expanded)
            {
                graphics.DrawLine(SystemPens.ControlText, middleX, glyph.Y + 2, middleX, glyph.Bottom - 3);
            }
        }

        private static void FillRect(Graphics graphics, Color color, Rectangle rect)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// The selected row's name in bold and its comment, word-wrapped, inside a frame 2 pixels
        /// in from the top and bottom and GlobalTextMargin + 1 in from the frame: the layout that
        /// PropertyEditor measures to decide whether the comment needs its tooltip.
        /// </summary>
        private void PaintComments(Graphics graphics, Rectangle commentsRect)
        {
            using (SolidBrush background = new SolidBrush(CommentsBackColor))
            {
                graphics.FillRectangle(background, commentsRect);
            }
            Rectangle frame = commentsRect;
            frame.Inflate(0, -2);
            graphics.DrawRectangle(SystemPens.ControlDark, frame.X, frame.Y, frame.Width - 1, frame.Height - 1);
            if (selectedRow == null)
            {
                return;
            }

            Rectangle textRect = frame;
            textRect.Inflate(-GlobalTextMargin - 1, -GlobalTextMargin - 1);
            GraphicsState state = graphics.Save();
            graphics.SetClip(textRect);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                Size titleSize = Win32Calls.GetTextExtent(graphics, selectedRow.DisplayName, bold);
                TextRenderer.DrawText(graphics, selectedRow.DisplayName, bold, textRect, CommentsForeColor,
                    TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix
                    | TextFormatFlags.NoPadding);
                textRect.Y += titleSize.Height + 3;
                textRect.Height -= titleSize.Height + 3;
            }
            Win32Calls.DrawText(graphics, selectedRow.Comment, ref textRect, Font, CommentsForeColor,
                Win32Calls.DT_LEFT | Win32Calls.DT_NOPREFIX | Win32Calls.DT_WORDBREAK);
            graphics.Restore(state);
        }
    }
}
