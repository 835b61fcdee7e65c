/*
 * Edits a property value in the grid through a CheckedInPlacePropertyValueTextBox, which is
 * created on the first ShowControl and reused after that. ShowControl binds the box to the row's
 * IPropertyValue, sets a length limit for string values from the range maximum, and copies the
 * font and text. It then calls MoveControl to place the box and hands over to the base feel. The
 * password flag, passed to the constructor, decides whether the box masks its text, and so whether
 * it shows the raw string value or the display string.
 */
using System;
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;
using System.Drawing;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    internal class CheckedFeelEdit : PropertyFeel
    {
        /// <summary>
        /// Read only when the box is first created, so a change made through Password affects only
        /// a box that does not exist yet.
        /// </summary>
        private bool password;

        public CheckedFeelEdit(PropertyGrid grid, bool password):base(grid)
        {
            this.Name = "CheckedFeelEdit";
            this.password = password;
        }

       protected bool Password
        {
            get { return password; }
            set { password = value; }
        }

        #region PropertyFeel Members

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            CheckedInPlacePropertyValueTextBox box = null;
            // Only the first show builds the box. Later calls reuse mInPlaceCtrl and skip the
            // password and parent setup.
            if (mInPlaceCtrl == null)
            {
                // The cast requires the owning control to be a PropertyEditor, because the box is
                // given that editor's configurator context.
                box = new CheckedInPlacePropertyValueTextBox(((PropertyEditor)mPropCtrl).ConfiguratorContext, password, false);
                box.Visible = false;
                if (password)
                {
                    box.PasswordChar = propEnum.Property.ParentGrid.DrawManager.PasswordChar;
                }
                box.Parent = mParentWnd;
                mInPlaceCtrl = box;
            }
            else
            {
                box = (CheckedInPlacePropertyValueTextBox)mInPlaceCtrl;
            }
            // Tag is read with 'as', and the result is then used without a null check, so every
            // row shown with this feel must carry an IPropertyValue tag.
            IPropertyValue propertyValue = propEnum.Property.Tag as IPropertyValue;
            box.PropertyValue = propertyValue;
            // Reset on every show because one box serves every row that uses this feel, and a
            // limit left over from the previous row must not carry over.
            box.MaxLength = 0;
            // Only string values get a length limit, taken from Range.Max. For example, a Max of
            // 32 caps input at 32 characters.
            if (propertyValue.Range != null && propertyValue.Value != null && propertyValue.Value.GetType() == typeof(string))
            {
                // If Range.Max cannot be converted to an int in the value's culture, the exception
                // is swallowed and MaxLength stays at 0.
                try
                {
                    box.MaxLength = Convert.ToInt32(propertyValue.Range.Max, propEnum.Property.Value.CultureInfo);
                }
                catch
                {
                }
            }

            box.Font = propEnum.Property.Value.Font;
            box.OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum, false);
            // Text is refreshed only while the box does not have focus, so a value the user is
            // typing is not overwritten.
            if (!box.Focused)
            {
                // A masked box takes GetStringValue(), and an unmasked box takes DisplayString.
                // The comparisons avoid assigning text that has not changed.
                if (box.PasswordChar != '\0')
                {
                    if (box.Text != propEnum.Property.Value.GetStringValue())
                    {
                        box.Text = propEnum.Property.Value.GetStringValue();
                    }
                }
                else if (box.Text != propEnum.Property.Value.DisplayString)
                {
                    box.Text = propEnum.Property.Value.DisplayString;
                }
            }
            return base.ShowControl(valueRect, propEnum);
        }

        /// <summary>
        /// Fits the box to the text area and centres it vertically on the font's text height. For
        /// example, bounds 18 high with tmHeight 14 give space 4, so Y moves down by 2 and the height
        /// becomes 14.
        /// </summary>
        public override void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum, bool forceMove)
        {
            // There is nothing to place before ShowControl has created the box.
            if (this.mInPlaceCtrl == null)
            {
                return;
            }
            Graphics graphics = this.mParentWnd.CreateGraphics();
            Rectangle stringValueRect = propEnum.Property.Value.GetStringValueRect(graphics, valueRect, Point.Empty);
            // The box moves left by EditboxLeftMargin, or by GlobalTextMargin when that margin is
            // -1. The width is then stretched to the right edge of the value cell.
            stringValueRect.X -= (propEnum.Property.Value.EditboxLeftMargin == -1) ? PropertyGrid.GlobalTextMargin : propEnum.Property.Value.EditboxLeftMargin;
            stringValueRect.Width = valueRect.Right - stringValueRect.Left;
            Rectangle bounds = stringValueRect;
            bounds.Inflate(0, -1);
            Win32Calls.TEXTMETRIC lpTextMetric=new Win32Calls.TEXTMETRIC();
            Win32Calls.GetTextMetrics(graphics, this.mInPlaceCtrl.Font, ref lpTextMetric);
            // The Graphics object was created only for measuring, so it is disposed once the text
            // metrics have been read.
            graphics.Dispose();
            int space = bounds.Height - lpTextMetric.tmHeight;
            bounds.Y += space / 2;
            bounds.Height -= space;
            if (this.mInPlaceCtrl.Bounds != bounds)
            {
                this.mInPlaceCtrl.Bounds = bounds;
            }
        }

        #endregion
    }
}
