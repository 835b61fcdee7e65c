using System.Windows.Forms;
using System.Drawing;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Sizable tool window that holds a property configurator user control and keeps keyboard focus
    /// across resizes.
    /// </summary>
    public class PropertyConfiguratorDialogForm : Form, IActiveControl
    {
        /// <summary>
        /// Resize grip
        /// </summary>
        private GripperControl gripper;

        /// <summary>
        /// the associated user control
        /// </summary>
        private PropertyConfiguratorUserControl userControl;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "PropertyConfiguratorDialogForm";
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resizeGripper"></param>
        public PropertyConfiguratorDialogForm(bool resizeGripper)
        {
            InitializeComponent();

            // Layout is suspended while size limits, border style and paint styles change, so the
            // form lays out once at ResumeLayout.
            this.SuspendLayout();
            MinimumSize = new Size(PropertyConfiguratorConstants.DIALOG_MINIMUM_WIDTH, PropertyConfiguratorConstants.DIALOG_MINIMUM_HEIGHT);
            MaximumSize = SystemInformation.MaxWindowTrackSize;
            KeyPreview = true;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            DoubleBuffered = true;
            // Painting only in WM_PAINT with an off-screen buffer keeps the sizable window from
            // flickering while it is dragged.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            BackColor = Color.FromName("Control");
            // The gripper takes the inverse flag, so passing false to this constructor creates it
            // hidden.
            gripper = new GripperControl(!resizeGripper, this);
            this.ResumeLayout();
        }

        /// <summary>
        /// If an OnLayout event occurs the caption text will loose its focus.
        /// Therefore we save it here and make it an active control again
        /// after the adjustment of the form.
        /// </summary>
        /// <param name="levent"></param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Only a visible form laying out because of a Bounds change restores focus; other
            // layout passes leave the active control alone.
            bool restoreActiveControl = ((levent.AffectedProperty == "Bounds") && this.Visible);
            Control active = null;
            if (restoreActiveControl)
            {
                active = this.ActiveControl;
            }
            base.OnLayout(levent);
            if (restoreActiveControl)
            {
                // Layout during a resize can move focus away, so the control that was active
                // before base.OnLayout is put back.
                this.ActiveControl = active;
            }
        }

        #region Public part
        #region Properties
        /// <summary>
        /// Shows or hides the gripper
        /// </summary>
        public bool GripperHidden
        {
            get { return gripper.Hidden; }
            set { gripper.Hidden = value; }
        }

        internal PropertyConfiguratorUserControl ConfiguratorUserControl
        {
            set { userControl = value; }
        }
        #endregion

        /// <summary>
        /// Helper method to set the active control ...
        /// </summary>
        /// <param name="activeControl">the new active control</param>
        public void SetActiveControl(Control activeControl)
        {
            // Until a user control is assigned, this call does nothing.
            if (userControl != null)
            {
                userControl.SetActiveControl(activeControl);
            }
        }

        /// <summary>
        /// un-initialize ...
        /// </summary>
        /// <param name="disposing">dispose...</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose returns early, so the container is never disposed twice.
            if (this.IsDisposed)
            {
                return;
            }
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private System.ComponentModel.IContainer components;
    }
}
