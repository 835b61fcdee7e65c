using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Represents a property value in the Property Configurator tree view.
    /// </summary>
    [DebuggerDisplay("Name={Name}; DisplayName={DisplayName}; Value={Value}; Unit={Unit}")]
    public class PropertyValue : PropertyItemBase, IPropertyValue
    {
        #region private members
        /// <summary>
        /// Each PropertyValue holds its own editing control, unit, range, descriptor and read-only
        /// flag; the setters store references as given and never copy them.
        /// </summary>
        private IPropertyCtrl propertyCtrl;
        private string unit;
        private IPropertyValueRange range;
        private ICustomTypeDescriptor typeDescriptor;
        private bool readOnly;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the PropertyValue class
        /// </summary>
        /// <param name="name">Name of the property value.</param>
        /// <param name="value">Value of the property value.</param>
        public PropertyValue(string name, object value)
            : base(name, value)
        {
            // A null value is rejected here, so a PropertyValue always starts with a non-null
            // value; base(name, value) has already run by the time this check throws.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// An user interface (UI) control inheriting from IPropertyCtrlbase. This
        /// control is shown when editing the property value in the Property Configurator.
        /// </summary>
        /// <value>
        /// The property UI control used for editing the value of the property item
        /// in the Property Configurator.
        /// </value>
        public IPropertyCtrl PropertyControl
        {
            get
            {
                return this.propertyCtrl;
            }
            set
            {
                // No null check is made, so the control can be cleared to null after construction.
                this.propertyCtrl = value;
            }
        }


        /// <summary>
        /// The measurement unit (e.g. m, s).
        /// </summary>
        /// <value>
        /// Measurement unit.
        /// </value>
        public string Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                // Null or empty is accepted; the unit is stored as given with no validation.
                this.unit = value;
            }
        }


        /// <summary>
        /// An IPropertyValueRange object which is used for validating the property value.
        /// </summary>
        /// <value>
        /// The property value range.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public IPropertyValueRange Range
        {
            get
            {
                return this.range;
            }
            set
            {
                // Null is accepted and leaves the value without a range to validate against.
                this.range = value;
            }
        }


        /// <summary>
        /// If the object is of complex data type, a ICustomTypeDescriptor object can be used to
        /// display an object property value in the property grid.
        /// </summary>
        /// <value>
        /// ICustomTypeDescriptor which used for displaying the property value.
        /// </value>
        public ICustomTypeDescriptor CustomTypeDescriptor
        {
            get
            {
                return this.typeDescriptor;
            }
            set
            {
                // Null is accepted; the descriptor is only an optional way to display a complex
                // value.
                this.typeDescriptor = value;
            }
        }


        /// <summary>
        /// Get/Sets a value indicating whether this PropertyValue is read-only.
        /// </summary>
        /// <value>
        /// true if read-only; otherwise, false.
        /// </value>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                // The flag is only stored here; nothing in this class stops the value from being
                // changed while it is set.
                this.readOnly = value;
            }
        }
        #endregion

    }
}
