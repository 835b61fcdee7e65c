namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using VisualHint.SmartPropertyGrid;


    /// <summary>
    /// Base class for a Property which is available for the Property Configuration.
    /// All properties should inherit from this class to ensure a validation during the
    /// configuration.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Not part of a library.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Not part of a library.")]
    public abstract class PropertyItemBase : DataItemBase, IPropertyItem
    {
        private IDataItem parent;
        private bool enabled = true;
        private object value;
        private DisplayValueFormatter formatter;
        private Color valueForeColor;
        private Color valueBackColor;


        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyItemBase"/> class.
        /// </summary>
        /// <param name="name">The name of the property item.</param>
        /// <param name="value">The value of the property item.</param>
        protected PropertyItemBase(string name, object value)
            : base(name)
        {
            // The value is stored as given, with no conversion or check.
            this.value = value;
        }

        /// <summary>
        /// The handler may be null, and FirePropertyItemChanged checks for that.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "Does not support none event handler delegate.")]
        public event EventHandler<PropertyItemChangedEventArgs> PropertyItemChanged;

        #region IPropertyItem Members

        /// <summary>
        /// Gets the parent of the item.
        /// </summary>
        public IDataItem Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the property item.
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Gets or sets the display value format, which can be set for the proper string output
        /// for the property.
        /// </summary>
        public DisplayValueFormatter DisplayValueFormat
        {
            get
            {
                return this.formatter;
            }
            set
            {
                this.formatter = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this value shall be enabled or disabled.
        /// For the moment this means, that if the value is disabled and the editor shall be opened
        /// with F2, the editor will not open.
        /// </summary>
        public bool Enabled
        {
            get 
            {
                return this.enabled;
            }

            set 
            {
                this.enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the value text background.
        /// </summary>
        public Color ValueBackColor
        {
            get
            {
                return this.valueBackColor;
            }

            set
            {
                this.valueBackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the value text foreground.
        /// </summary>
        public Color ValueForeColor
        {
            get
            {
                return this.valueForeColor;
            }

            set
            {
                this.valueForeColor = value;
            }
        }

        /// <summary>
        /// Raises nothing when no handler is attached. The handler is read twice, so removing it
        /// between the check and the call would throw.
        /// </summary>
        public virtual void FirePropertyItemChanged(PropertyItemChangeStates changeState)
        {
            if (PropertyItemChanged != null) PropertyItemChanged(this, new PropertyItemChangedEventArgs(this, changeState));
        }
        #endregion
    }
}
