using torneTec.ConfigurationDesk.PropertyConfiguration.Model;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Implements a button that can be used to show a dialog.
    /// The look displays a button control with the given button text.
    /// The feel shows a dialog if the user clicks the button.
    /// An assigenment of type of property controls this class must
    /// be defined as last property control assignments.
    /// </summary>
    public partial class PropertyButtonCtrl
    {
        private IPropertyValueDialogConstructor dialogHandler;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="buttonText">displayed text on the button</param>
        /// <param name="dialogHandler">dialog handler that shows a dialog
        /// if the user clicks the button.</param>
        public PropertyButtonCtrl(string buttonText, IPropertyValueDialogConstructor dialogHandler)
            :this(buttonText,dialogHandler,false)
        {
        }
        
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="buttonText">displayed text on the button</param>
        /// <param name="dialogHandler">dialog handler that shows a dialog
        /// if the user clicks the button.</param>
        public PropertyButtonCtrl(string buttonText,
            IPropertyValueDialogConstructor dialogHandler, bool readOnly)
            : this(!readOnly, buttonText)
        {
            this.dialogHandler = dialogHandler;
        }

        /// <summary>
        /// Returns the dialogHandler passed to the constructor. Nothing here checks it for null.
        /// </summary>
        public IPropertyValueDialogConstructor Visualizer
        {
            get
            {
                return this.dialogHandler;
            }
        }
    }
}
