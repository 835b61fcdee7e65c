using System;
using System.Windows.Forms;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Custom Button for rendering around focus by hand.
    /// </summary>
    internal class PropertyConfiguratorDialogButton : Button
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyConfiguratorDialogButton"/> class.
        /// </summary>
        public PropertyConfiguratorDialogButton()
            : base()
        {
            this.DoubleBuffered = true;
            // Padding is a struct, so this is a copy: the button's own Padding stays unchanged,
            // and only Margin receives the widened values.
            System.Windows.Forms.Padding margin = Padding;
            margin.Left += PropertyConfiguratorConstants.BUTTON_PADDING_LEFT;
            margin.Right += PropertyConfiguratorConstants.BUTTON_PADDING_RIGHT;
            Margin = margin;
            // These styles paint the button in one buffered pass, which avoids flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
        }
        #endregion


        #region overrides
        /// <summary>
        /// Dispose unmanagend ressources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns early.
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Raises the GotFocus event.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
        #endregion
    }
}
