// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System.Drawing;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Paints the parts of the grid in the plain .NET style. Derived managers override the
    /// virtual members to change the look.
    /// </summary>
    public class DotnetDrawManager
    {
        /// <summary>The character shown for each character of a password.</summary>
        public virtual char PasswordChar
        {
            get { return '*'; }
        }

        /// <summary>Fills the value cell of the row with its value's background colour.</summary>
        public virtual void DrawPropertyValueBackground(Graphics graphics, Rectangle valueRect, PropertyEnumerator propEnum)
        {
            Color color = propEnum != null && propEnum.Property != null
                ? propEnum.Property.Value.BackColor
                : SystemColors.Window;
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, valueRect);
            }
        }
    }
}
