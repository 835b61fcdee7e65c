/*
 * Event arguments for the closing of the configurator dialog, combining the dialog result with a
 * wrapped FormClosingEventArgs. Cancel reads and writes straight through to the wrapped arguments,
 * so a handler that sets it to true stops the form from closing.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration 
{
    using System;
    using System.Windows.Forms;

    public class PropertyConfiguratorDialogClosingEventArgs : EventArgs 
    {
        private FormClosingEventArgs formclosingEventArgs;
        private DialogResult dialogResult;

        /// <summary>
        /// evargs must not be null, because Cancel and CloseReason dereference it.
        /// </summary>
        public PropertyConfiguratorDialogClosingEventArgs(DialogResult result, FormClosingEventArgs evargs ) 
        {
            this.dialogResult = result;
            this.formclosingEventArgs = evargs;
        }

        public DialogResult Result 
        {
            get 
            {
                return dialogResult;
            }
        }

        public bool Cancel 
        {
            get 
            {
                return formclosingEventArgs.Cancel;
            }

            set 
            {
                this.formclosingEventArgs.Cancel = value;
            }
        }

        public CloseReason CloseReason 
        {
            get 
            {
                return formclosingEventArgs.CloseReason;
            }
        }
    }
}
