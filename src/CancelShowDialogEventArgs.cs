/*
 * Cancellable event arguments with two extra writable values, a dirty flag and a dialog result,
 * that handlers can set alongside Cancel.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration 
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public class CancelShowDialogEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Starts false, and dlgResult starts at DialogResult.None, the enum default, until a
        /// handler sets them.
        /// </summary>
        private bool dirty;
        private DialogResult dlgResult;

        public bool Dirty 
        {
            get 
            {
                return this.dirty;
            }

            set 
            {
                this.dirty = value;
            }
        }

        public DialogResult DialogResult 
        {
            get 
            {
                return this.dlgResult;
            }

            set 
            {
                this.dlgResult = value;
            }
        }
    }
}
