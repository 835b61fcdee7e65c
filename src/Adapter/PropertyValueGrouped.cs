using System.Collections.Generic;
using System.Diagnostics;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Represents a grouped PropertyValue in the Property Configurator tree view. All PropertyValue objects in the ValueItems collection
    /// are combined into one aggregated PropertyValue.
    /// </summary>
    [DebuggerDisplay("Name={Name}; DisplayName={DisplayName}; Value={Value}; Unit={Unit}")]
    public class PropertyValueGrouped : PropertyValue, IPropertyValueGrouped
    {
        #region private members
        /// <summary>
        /// All three fields start at the values shown, and the separator defaults to ';' until a
        /// caller changes it.
        /// </summary>
        private ICollection<IPropertyValue> propertyValues;
        private bool linked;
        private char separator = ';';
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the PropertyItemGrouped class.
        /// </summary>
        /// <param name="name">Name of the grouped property value.</param>
        /// <param name="value">Value of the grouped property value.</param>
        /// <param name="linked">Flag indicating, whether the property values are combined together (true) or not (false).</param>
        public PropertyValueGrouped(string name, object value, bool linked)
            : base(name, value)
        {
            // The linked flag is fixed at construction but can still be changed later through
            // Linked.
            this.linked = linked;
        }
        #endregion

        #region public properties
        /// <summary>
        /// The items of this ICollection represent the single property values of a grouped property node.
        /// </summary>
        /// <value>
        /// The Property values.
        /// </value>
        public ICollection<IPropertyValue> PropertyValues
        {
            get
            {
                // The list is created lazily, so the getter never returns null; after a null is
                // assigned, the next read creates and keeps a fresh empty list.
                if (this.propertyValues == null)
                {
                    return (this.propertyValues = new List<IPropertyValue>());
                }
                return this.propertyValues;
            }
            set
            {
                // The collection is stored by reference, so later changes the caller makes to it
                // show up in this group.
                this.propertyValues = value;
            }
        }


        /// <summary>
        /// A flag which indicates if the values respectively PropertyItem objects are linked in the Property Configurator or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if linked; otherwise, <c>false</c>.
        /// </value>
        public bool Linked
        {
            get
            {
                return this.linked;
            }
            set
            {
                this.linked = value;
            }
        }


        /// <summary>
        /// The separator character the Property Configurator uses in linked mode to differenciate
        /// between the values.
        /// </summary>
        /// <value>
        /// The separator character.
        /// </value>
        public char Separator 
        { 
            get
            {
                return this.separator;
            }
            set
            {
                // Any character is accepted, including one that may also occur inside the values
                // being combined.
                this.separator = value;
            }
        }
        #endregion

    }
}
