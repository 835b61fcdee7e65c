namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System;

    /// <summary>
    /// Class that holds all formatting information about a property value that is used
    /// for formatting the property value as a string.
    /// This is useful if the default <see cref="IPropertyValue.DisplayString" /> method
    /// must be changed.
    /// </summary>
    public class DisplayValueFormatter
    {
        private IFormatProvider provider;
        private string format;
        private IPropertyValueFilter filter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayValueFormatter"/> class.
        /// </summary>
        /// <param name="format">The format string.</param>
        public DisplayValueFormatter(string format)
            : this(null, format, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayValueFormatter"/> class.
        /// </summary>
        /// <param name="filter">The filter for the property values that shall be returned.</param>
        public DisplayValueFormatter(IPropertyValueFilter filter)
            : this(null, null, filter)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayValueFormatter"/> class.
        /// </summary>
        /// <param name="format">The format string.</param>
        /// <param name="filter">The filter for the property values that shall be returned.</param>
        public DisplayValueFormatter(string format, IPropertyValueFilter filter)
            : this(null, format, filter)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayValueFormatter"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="format">The format string.</param>
        public DisplayValueFormatter(IFormatProvider provider, string format)
            : this(provider, format, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayValueFormatter"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="format">The format string.</param>
        /// <param name="filter">The filter for the property values that shall be returned.</param>
        public DisplayValueFormatter(IFormatProvider provider, string format, IPropertyValueFilter filter)
        {
            this.provider = provider;
            this.format = format;
            this.filter = filter;
        }

        /// <summary>
        /// Gets or sets the format provider.
        /// </summary>
        /// <value>The format provider.</value>
        public IFormatProvider FormatProvider 
        {
            get
            {
                return this.provider;
            }

            set
            {
                this.provider = value;
            }
        }

        /// <summary>
        /// Gets or sets the format string.
        /// </summary>
        /// <value>The format string.</value>
        public string Format 
        {
            get 
            {
                return this.format;
            }

            set 
            {
                this.format = value;
            }
        }

        /// <summary>
        /// Gets or sets the property value filter.
        /// </summary>
        /// <value>The property value filter.</value>
        public IPropertyValueFilter PropertyValueFilter 
        {
            get 
            {
                return this.filter;
            }

            set 
            {
                this.filter = value;
            }
        }
    }
}
