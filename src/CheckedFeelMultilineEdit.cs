/*
 * Editing works as in CheckedFeelEdit, but the in-place text box has Multiline set. The box is
 * created here before CheckedFeelEdit.ShowControl runs; that method finds mInPlaceCtrl already set
 * and only binds, fills and places the box. MoveControl is replaced so the box fills the row's
 * height below the text top instead of being centred on one line of text.
 */
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;
using System.Drawing;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    internal class CheckedFeelMultilineEdit : CheckedFeelEdit
    {
        public CheckedFeelMultilineEdit(PropertyGrid grid, bool password)
            : base(grid, password)
        {
            this.Name = "CheckedFeelMultilineEdit";
        }


        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            CheckedInPlacePropertyValueTextBox box = null;
            // The box must be created before the base call, because that call would otherwise
            // build a single-line box. Unlike the base, no PasswordChar is assigned here even when
            // Password is true.
            if (mInPlaceCtrl == null)
            {
                box = new CheckedInPlacePropertyValueTextBox(((PropertyEditor)mPropCtrl).ConfiguratorContext, Password, false);
                box.Visible = false;
                box.Parent = mParentWnd;
                box.Multiline = true;
                mInPlaceCtrl = box;
            }
            return base.ShowControl(valueRect, propEnum);
        }

        public override void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum, bool forceMove)
        {
            Graphics graphics = this.mParentWnd.CreateGraphics();
            Rectangle stringValueRect = propEnum.Property.Value.GetStringValueRect(graphics, valueRect, Point.Empty);
            graphics.Dispose();

            stringValueRect.X -= (propEnum.Property.Value.EditboxLeftMargin == -1) ? PropertyGrid.GlobalTextMargin : propEnum.Property.Value.EditboxLeftMargin;
            // The width stops GlobalTextMargin short of the cell's right edge. Y moves down 2 and
            // the height runs to one pixel above the row bottom. For example, a text top of 10 and
            // a row bottom of 50 give Y 12 and height 37.
            stringValueRect.Width = valueRect.Right - stringValueRect.Left - PropertyGrid.GlobalTextMargin;
            stringValueRect.Y += 2;
            stringValueRect.Height = valueRect.Bottom - stringValueRect.Y - 1;

            if (this.mInPlaceCtrl.Bounds != stringValueRect)
            {
                this.mInPlaceCtrl.Bounds = stringValueRect;
            }
        }
    }
}
