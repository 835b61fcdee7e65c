// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>The kinds of rows the grid holds.</summary>
    internal enum RowKind
    {
        RootCategory,
        SubCategory,
        Property,
        HyperLink
    }

    /// <summary>
    /// One row of the grid: a category, a property or a hyperlink. Rows form a tree (each row keeps
    /// its parent and its children in order). A row has a main <see cref="Value"/> (categories and
    /// hyperlinks have one that holds nothing) and may have additional values added by key.
    /// </summary>
    public class Property
    {
        private readonly PropertyGrid grid;
        private readonly List<Property> children = new List<Property>();
        private readonly List<PropertyValue> additionalValues = new List<PropertyValue>();
        private PropertyValue value;
        private string displayName;
        private string comment;
        private Font font;
        private int heightMultiplier = 1;
        private PropertyLook look;

        internal Property(PropertyGrid grid, Property parent, int id, string name, RowKind kind)
        {
            this.grid = grid;
            ParentProperty = parent;
            Id = id;
            Name = name;
            displayName = name;
            comment = string.Empty;
            Kind = kind;
            Visible = true;
            OwnEnabled = true;
            ImageIndex = -1;
            BackColor = Color.Empty;
            ForeColor = Color.Empty;
            value = new PropertyValue(this);
        }

        public PropertyGrid ParentGrid
        {
            get { return grid; }
        }

        /// <summary>The main value of the row.</summary>
        public PropertyValue Value
        {
            get { return value; }
        }

        public object Tag { get; set; }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value ?? string.Empty;
                // The alphabetical order depends on the names.
                grid.OnRowLayoutChanged();
            }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                comment = value ?? string.Empty;
                grid.OnRowAppearanceChanged(this);
            }
        }

        /// <summary>The label font; the grid's font when none is set.</summary>
        public Font Font
        {
            get { return font ?? grid.Font; }
            set
            {
                font = value;
                grid.OnRowAppearanceChanged(this);
            }
        }

        /// <summary>The row height in basic row heights.</summary>
        public int HeightMultiplier
        {
            get { return heightMultiplier; }
            set
            {
                heightMultiplier = value < 1 ? 1 : value;
                grid.OnRowLayoutChanged();
            }
        }

        /// <summary>The label background; Color.Empty means the grid's colour.</summary>
        public Color BackColor { get; set; }

        /// <summary>The label text colour; Color.Empty means the grid's colour.</summary>
        public Color ForeColor { get; set; }

        /// <summary>Index of the label image in the grid's ImageList; -1 for none.</summary>
        public int ImageIndex { get; set; }

        /// <summary>How the value is shown; null for the plain text look.</summary>
        public PropertyLook Look
        {
            get { return look; }
            set
            {
                look = value;
                grid.OnRowAppearanceChanged(this);
            }
        }

        /// <summary>The editor kind of the row; null means the row has no in-place editor.</summary>
        public PropertyFeel Feel { get; set; }

        /// <summary>True when the row and all its parents are enabled.</summary>
        public bool Enabled
        {
            get { return OwnEnabled && (ParentProperty == null || ParentProperty.Enabled); }
        }

        public bool Selected
        {
            get { return grid.SelectedRow == this; }
        }

        /// <summary>Adds a value bound to <paramref name="memberName"/> of <paramref name="container"/>, reached by key.</summary>
        public void AddValue(object valueKey, object container, string memberName, params Attribute[] attributes)
        {
            additionalValues.RemoveAll(v => Equals(v.Key, valueKey));
            additionalValues.Add(new PropertyValue(this, valueKey, container, memberName, attributes));
            grid.OnRowAppearanceChanged(this);
        }

        /// <summary>The value added under the key, or null.</summary>
        public PropertyValue GetValue(object valueKey)
        {
            return additionalValues.Find(v => Equals(v.Key, valueKey));
        }

        /// <summary>The value part of the row rectangle <paramref name="itemRect"/>.</summary>
        public Rectangle GetValueRect(Rectangle itemRect)
        {
            return grid.GetValueRect(itemRect);
        }

        internal int Id { get; private set; }

        internal string Name { get; private set; }

        internal RowKind Kind { get; private set; }

        internal bool IsCategory
        {
            get { return Kind == RowKind.RootCategory || Kind == RowKind.SubCategory; }
        }

        internal Property ParentProperty { get; private set; }

        internal IList<Property> Children
        {
            get { return children; }
        }

        /// <summary>The additional values in the order they were added.</summary>
        internal IEnumerable<PropertyValue> AdditionalValues
        {
            get { return additionalValues; }
        }

        /// <summary>Whether the row is shown (ShowProperty); a hidden row hides its children.</summary>
        internal bool Visible { get; set; }

        internal bool Expanded { get; set; }

        /// <summary>The row's own enabled state (EnableProperty), without its parents.</summary>
        internal bool OwnEnabled { get; set; }

        /// <summary>Nesting level: 0 for root categories.</summary>
        internal int Depth
        {
            get { return ParentProperty == null ? 0 : ParentProperty.Depth + 1; }
        }

        /// <summary>Position in the grid's displayed rows; valid only while <see cref="DisplayVersion"/> matches the grid's.</summary>
        internal int DisplayIndex { get; set; }

        internal int DisplayVersion { get; set; }

        internal void SetMainValue(PropertyValue mainValue)
        {
            value = mainValue;
        }
    }

    /// <summary>A top-level category row, which may show a text in its value column.</summary>
    public class RootCategory : Property
    {
        private string valueText = string.Empty;

        internal RootCategory(PropertyGrid grid, int id, string name)
            : base(grid, null, id, name, RowKind.RootCategory)
        {
        }

        /// <summary>The text shown in the category's value column.</summary>
        public string ValueText
        {
            get { return valueText; }
            set
            {
                valueText = value ?? string.Empty;
                ParentGrid.OnRowAppearanceChanged(this);
            }
        }
    }
}
