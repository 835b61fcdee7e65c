// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// A position in the grid's rows, compared by position (two enumerators are equal when they
    /// stand on the same row of the same grid). <see cref="MoveNext"/> walks the displayed rows in
    /// order: rows that are shown and whose parents are all expanded. Past the last row the
    /// enumerator equals <see cref="RightBound"/> and its <see cref="Property"/> is null.
    /// </summary>
    public class PropertyEnumerator : ICloneable
    {
        private readonly PropertyGrid grid;
        private Property current;

        internal PropertyEnumerator(PropertyGrid grid, Property property)
        {
            this.grid = grid;
            current = property;
        }

        /// <summary>The row at this position, or null at the end.</summary>
        public Property Property
        {
            get { return current; }
        }

        /// <summary>The parent row; the end position for a root category.</summary>
        public PropertyEnumerator Parent
        {
            get { return new PropertyEnumerator(grid, current == null ? null : current.ParentProperty); }
        }

        /// <summary>The end position (just past the last row).</summary>
        public PropertyEnumerator RightBound
        {
            get { return new PropertyEnumerator(grid, null); }
        }

        /// <summary>Moves to the next displayed row; returns false when the end is reached.</summary>
        public bool MoveNext()
        {
            if (current == null || grid == null)
            {
                return false;
            }
            current = grid.GetNextDisplayedRow(current);
            return current != null;
        }

        /// <summary>An enumerator over the displayed rows starting at this position.</summary>
        public PropertyEnumerator GetVisibleDeepEnumerator()
        {
            return new PropertyEnumerator(grid, current);
        }

        public object Clone()
        {
            return new PropertyEnumerator(grid, current);
        }

        public override bool Equals(object obj)
        {
            PropertyEnumerator other = obj as PropertyEnumerator;
            return other != null && other.grid == grid && other.current == current;
        }

        public override int GetHashCode()
        {
            return current == null ? 0 : current.GetHashCode();
        }

        public static bool operator ==(PropertyEnumerator left, PropertyEnumerator right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator !=(PropertyEnumerator left, PropertyEnumerator right)
        {
            return !(left == right);
        }
    }
}
