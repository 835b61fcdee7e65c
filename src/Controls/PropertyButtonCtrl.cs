namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Implements a button that can be used to show a dialog.
    /// The look displays a button control with the given button text.
    /// The feel shows a dialog if the user clicks the button.
    /// An assigenment of type of property controls this class must
    /// be defined as last property control assignments.
    /// </summary>
    public class PropertyButtonCtrl : IPropertyCtrl
    {
        private string btnText;
        private IPropertyValueDialogConstructor visHandler;
        private bool readOnlyContact;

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
            IPropertyValueDialogConstructor dialogHandler, bool readOnlyContact)
        {
            this.btnText = buttonText;
            this.visHandler = dialogHandler;
            // When readOnlyContact is true, Look and Feel return the read-only button variants.
            this.readOnlyContact = readOnlyContact;
        }

        #region IPropertyCtrl Members

        public PropertyValueLook Look
        {
            get 
            {
                return readOnlyContact ? PropertyValueLook.LookDisplayButtonReadOnly : PropertyValueLook.LookDisplayButton;
            }
        }

        public PropertyValueFeel Feel
        {
            get 
            {
                return readOnlyContact ? PropertyValueFeel.FeelButtonEditReadOnly : PropertyValueFeel.FeelButtonEdit;
            }
        }

        /// <summary>
        /// PropertyEditor.OnInPlaceCtrlVisible copies this text onto PropInPlaceButton and
        /// CheckedInPlaceEditButton controls when they are shown.
        /// </summary>
        public string ButtonText
        {
            get
            {
                return this.btnText;
            }
        }

        /// <summary>
        /// Returns the dialogHandler passed to the constructor. Nothing here checks it for null.
        /// </summary>
        public IPropertyValueDialogConstructor Visualizer
        {
            get
            {
                return this.visHandler;
            }
        }

        #endregion
    }
}
