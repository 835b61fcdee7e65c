// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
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
        /// base makes <see cref="mInPlaceCtrl"/> visible, first letting the grid raise
        /// OnInPlaceCtrlVisible when the control is not already its shown editor; derived feels
        /// create, fill and move the control, then call the base.
        /// </summary>
        public virtual Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                return null;
            }
            if (mPropCtrl.InPlaceControl != mInPlaceCtrl)
            {
                mPropCtrl.OnInPlaceControlShowing(mInPlaceCtrl, propEnum);
            }
            mInPlaceCtrl.Visible = true;
            return mInPlaceCtrl;
        }

        /// <summary>Places the in-place control over the value cell.</summary>
        public virtual void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum, bool forceMove)
        {
            if (mInPlaceCtrl != null && (forceMove || mInPlaceCtrl.Bounds != valueRect))
            {
                mInPlaceCtrl.Bounds = valueRect;
            }
        }
    }

    /// <summary>
    /// Base of the feels the grid registers itself: creates its editor on first use, then points
    /// it at the row and fills it each time it is shown.
    /// </summary>
    internal abstract class BuiltInFeel : PropertyFeel
    {
        protected BuiltInFeel(PropertyGrid grid, string name)
            : base(grid)
        {
            Name = name;
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                Control editor = CreateEditor();
                if (editor == null)
                {
                    return null;
                }
                editor.Visible = false;
                editor.Parent = mParentWnd;
                mInPlaceCtrl = editor;
            }

            mInPlaceCtrl.Font = propEnum.Property.Value.Font;
            IInPlaceControl inPlace = mInPlaceCtrl as IInPlaceControl;
            if (inPlace != null)
            {
                inPlace.OwnerPropertyEnumerator = propEnum;
            }
            FillEditor(propEnum);
            MoveControl(valueRect, propEnum, false);
            return base.ShowControl(valueRect, propEnum);
        }

        /// <summary>Creates the editor, or returns null when the feel has none.</summary>
        protected abstract Control CreateEditor();

        /// <summary>Puts the row's value into the editor.</summary>
        protected virtual void FillEditor(PropertyEnumerator propEnum)
        {
        }
    }

    /// <summary>"edit": a text box.</summary>
    internal sealed class EditFeel : BuiltInFeel
    {
        public EditFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceTextbox(false);
        }

        protected override void FillEditor(PropertyEnumerator propEnum)
        {
            TextBox box = (TextBox)mInPlaceCtrl;
            box.ReadOnly = propEnum.Property.Value.ReadOnly;
            if (!box.Focused)
            {
                box.Text = propEnum.Property.Value.DisplayString;
            }
        }
    }

    /// <summary>"list" and "editlist": a drop-down list, with typing allowed for "editlist".</summary>
    internal sealed class ListFeel : BuiltInFeel
    {
        private readonly bool editable;

        public ListFeel(PropertyGrid grid, string name, bool editable)
            : base(grid, name)
        {
            this.editable = editable;
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceList(editable);
        }

        protected override void FillEditor(PropertyEnumerator propEnum)
        {
            ((PropInPlaceList)mInPlaceCtrl).ActualText = propEnum.Property.Value.DisplayString;
        }
    }

    /// <summary>"checkbox".</summary>
    internal sealed class CheckboxFeel : BuiltInFeel
    {
        public CheckboxFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceCheckbox();
        }
    }

    /// <summary>"radiobutton".</summary>
    internal sealed class RadioButtonFeel : BuiltInFeel
    {
        public RadioButtonFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceRadioButton();
        }
    }

    /// <summary>"datetime".</summary>
    internal sealed class DateTimeFeel : BuiltInFeel
    {
        public DateTimeFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceDateTime();
        }
    }

    /// <summary>"updown".</summary>
    internal sealed class UpDownFeel : BuiltInFeel
    {
        public UpDownFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceUpDown();
        }
    }

    /// <summary>"trackbar": no editor yet.</summary>
    internal sealed class TrackbarFeel : BuiltInFeel
    {
        public TrackbarFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return null;
        }
    }

    /// <summary>"maskededit": a text box for now (the mask is in the row's PropertyMaskedEditLook).</summary>
    internal sealed class MaskedEditFeel : BuiltInFeel
    {
        public MaskedEditFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceTextbox(false);
        }

        protected override void FillEditor(PropertyEnumerator propEnum)
        {
            TextBox box = (TextBox)mInPlaceCtrl;
            box.ReadOnly = propEnum.Property.Value.ReadOnly;
            if (!box.Focused)
            {
                box.Text = propEnum.Property.Value.GetStringValue();
            }
        }
    }

    /// <summary>"fontbutton": a button that opens a font chooser.</summary>
    internal sealed class FontButtonFeel : BuiltInFeel
    {
        public FontButtonFeel(PropertyGrid grid, string name)
            : base(grid, name)
        {
        }

        protected override Control CreateEditor()
        {
            return new PropInPlaceButton();
        }
    }
}
