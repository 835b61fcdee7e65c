using torneTec.ConfigurationDesk.PropertyConfiguration.Model;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Defines and displays a push button.
    /// The push button can consists of an editable text box, help label and the button.
    /// </summary>
    public partial class PropertyButtonCtrl : IPropertyCtrl
    {
        private string buttonText;
        private bool editable;

        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyButtonCtrl"/> class.
        /// </summary>
        /// <param name="editable">if set to <see langword="true"/> an editable textbox is 
        /// displayed. Otherwise the property node value is displayed only.</param>
        public PropertyButtonCtrl(bool editable)
            : this(editable, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyButtonCtrl"/> class,
        /// specifying the button text.
        /// </summary>
        /// <param name="editable">if set to <see langword="true"/> an editable textbox is 
        /// displayed. Otherwise the property node value is displayed only.</param>
        /// <param name="buttonText">Text displayed to the user on the button.</param>
        public PropertyButtonCtrl(bool editable, string buttonText)
        {
            this.editable = editable;
            // A null text falls back to "..."; the property setter below has no such fallback and
            // stores null as given.
            this.buttonText = (buttonText != null) ? buttonText : "...";
        }
        #endregion

        /// <summary>
        /// Represents the text displayed to the user on the button.
        /// </summary>
        public string ButtonText
        {
            get { return buttonText; }
            set { buttonText = value; }
        }

        /// <summary>
        /// Gets a value indicating whether an editable textbox is part of the 
        /// property value control displayed by the property navigator.
        /// </summary>
        public bool Editable
        {
            get { return editable; }
        }

        #region IPropertyCtrl Members

        /// <summary>
        /// Gets the look of the property value control.
        /// </summary>
        public PropertyValueLook Look
        {
            get
            {
                return PropertyValueLook.LookNone;
            }
        }

        /// <summary>
        /// Gets the feel of the property value control.
        /// </summary>
        public PropertyValueFeel Feel
        {
            get
            {
                // Only the constructor sets this flag, so the feel stays fixed for the instance's
                // life: button alone, or text box plus button.
                if (this.editable == false)
                {
                    return PropertyValueFeel.FeelButton;
                }
                return PropertyValueFeel.FeelEditButton;
            }
        }
        #endregion
    }
}
