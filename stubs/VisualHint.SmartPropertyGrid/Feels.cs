// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// The editor kind of a row. A feel owns one in-place control (<see cref="mInPlaceCtrl"/>,
    /// created on first use as a child of the grid's drawing surface <see cref="mParentWnd"/>),
    /// which the grid asks it to show over the selected row's value cell
    /// (<see cref="ShowControl"/>) and to move when the cell moves (<see cref="MoveControl"/>).
    /// Feels are registered on the grid by name.
    /// </summary>
    public class PropertyFeel
    {
        /// <summary>The in-place control; null until created.</summary>
        protected Control mInPlaceCtrl;

        /// <summary>The grid the feel belongs to.</summary>
        protected PropertyGrid mPropCtrl;

        /// <summary>The parent of the in-place control (the grid's drawing surface).</summary>
        protected Control mParentWnd;

        public PropertyFeel(PropertyGrid grid)
        {
            mPropCtrl = grid;
            mParentWnd = grid.InternalGrid;
        }

        public string Name { get; set; }

        /// <summary>
        /// Shows the in-place control for the row and returns it (null when there is none). The
        /// base makes <see cref="mInPlaceCtrl"/> (a text box read-only as the value is) visible,
        /// first letting the grid raise OnInPlaceCtrlVisible, each time the control is placed for
        /// a row (also when it is already shown: a derived feel may have just reset what a
        /// handler sets); derived feels create, fill and move the control, then call the base.
        /// </summary>
        public virtual Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                return null;
            }
            TextBoxBase textBox = mInPlaceCtrl as TextBoxBase;
            if (textBox != null)
            {
                textBox.ReadOnly = propEnum.Property.Value.ReadOnly;
            }
            mPropCtrl.OnInPlaceControlShowing(mInPlaceCtrl, propEnum);
            mInPlaceCtrl.Visible = true;
            return mInPlaceCtrl;
        }

        /// <summary>Places the in-place control over the value cell (less the row's bottom grid line).</summary>
        public virtual void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum, bool forceMove)
        {
            if (mInPlaceCtrl == null)
            {
                return;
            }
            // The editor gets its window before it is sized: a composite editor may create its
            // children's windows when resized, and under Mono a child window created before its
            // parent's is left without a parent and never painted.
            if (!mInPlaceCtrl.IsHandleCreated && mParentWnd.IsHandleCreated)
            {
                mInPlaceCtrl.Handle.ToInt64();
            }
            Rectangle bounds = new Rectangle(valueRect.X, valueRect.Y, valueRect.Width, Math.Max(0, valueRect.Height - 1));
            if (forceMove || mInPlaceCtrl.Bounds != bounds)
            {
                mInPlaceCtrl.Bounds = bounds;
            }
        }
    }

    /// <summary>
    /// A feel the grid registers itself: it creates its editor on first use, then points it at
    /// the row, fills it and places it each time it is shown. No editor is shown for a read-only
    /// value, except by the text feels (a read-only text box still lets the text be selected).
    /// </summary>
    internal sealed class BuiltInFeel : PropertyFeel
    {
        private readonly Func<Control> createEditor;
        private readonly bool showWhenReadOnly;

        public BuiltInFeel(PropertyGrid grid, string name, Func<Control> createEditor, bool showWhenReadOnly)
            : base(grid)
        {
            Name = name;
            this.createEditor = createEditor;
            this.showWhenReadOnly = showWhenReadOnly;
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (propEnum.Property.Value.ReadOnly && !showWhenReadOnly)
            {
                return null;
            }
            if (mInPlaceCtrl == null)
            {
                mInPlaceCtrl = createEditor();
                mInPlaceCtrl.Visible = false;
                mInPlaceCtrl.Parent = mParentWnd;
                if (mParentWnd.IsHandleCreated)
                {
                    // The window first, then its children's (see PropertyFeel.MoveControl).
                    mInPlaceCtrl.Handle.ToInt64();
                }
            }

            mInPlaceCtrl.Font = propEnum.Property.Value.Font;
            ((IInPlaceControl)mInPlaceCtrl).OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum, false);
            return base.ShowControl(valueRect, propEnum);
        }

        public override void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum, bool forceMove)
        {
            TextBoxBase textBox = mInPlaceCtrl as TextBoxBase;
            if (textBox == null)
            {
                base.MoveControl(valueRect, propEnum, forceMove);
                return;
            }

            // A text box starts where the value text starts, less its left margin, and is centred
            // on the text height.
            PropertyValue value = propEnum.Property.Value;
            Rectangle bounds;
            using (Graphics graphics = mParentWnd.CreateGraphics())
            {
                bounds = value.GetStringValueRect(graphics, valueRect, Point.Empty);
            }
            bounds.X -= value.EditboxLeftMargin == -1 ? PropertyGrid.GlobalTextMargin : value.EditboxLeftMargin;
            int height = Math.Min(textBox.PreferredHeight, valueRect.Height - 1);
            bounds = new Rectangle(bounds.X, valueRect.Y + (valueRect.Height - 1 - height) / 2, valueRect.Right - bounds.X, height);
            if (forceMove || textBox.Bounds != bounds)
            {
                textBox.Bounds = bounds;
            }
        }

        /// <summary>Registers the grid's own feels.</summary>
        internal static void RegisterAll(PropertyGrid grid)
        {
            Register(grid, "edit", () => new PropInPlaceTextbox(false), true);
            Register(grid, "list", () => new PropInPlaceList(false), false);
            Register(grid, "editlist", () => new PropInPlaceList(true), false);
            Register(grid, "checkbox", () => new PropInPlaceCheckbox(), false);
            Register(grid, "radiobutton", () => new PropInPlaceRadioButton(), false);
            Register(grid, "datetime", () => new PropInPlaceDateTime(), false);
            Register(grid, "updown", () => new PropInPlaceUpDown(), false);
            Register(grid, "trackbar", () => new PropInPlaceTrackbar(), false);
            Register(grid, "maskededit", () => new PropInPlaceMaskedTextbox(), true);
            Register(grid, "fontbutton", () => new PropInPlaceFontButton(), false);
            Register(grid, "button", () => new PropInPlaceButton(), false);
        }

        private static void Register(PropertyGrid grid, string name, Func<Control> createEditor, bool showWhenReadOnly)
        {
            grid.RegisterFeel(name, new BuiltInFeel(grid, name, createEditor, showWhenReadOnly));
        }
    }
}
