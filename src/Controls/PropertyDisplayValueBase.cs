using System;
using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// base class for property fields that provides
    /// an arbitrary list of display values
    /// </summary>
    public abstract class PropertyDisplayValueBase
    {
        // list of string values to be displayed
        private IList<string> displayValues;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="displayValues">the string values to be displayed</param>
        protected PropertyDisplayValueBase(IList<string> displayValues)
        {
            // A null list is rejected here, but the setter below accepts null without a check.
            if (displayValues == null)
            {
                throw new ArgumentNullException("displayValues");
            }
            // The caller's list is kept as given, so later changes made through it show up in
            // DisplayValues.
            this.displayValues = displayValues;
        }

        /// <summary>
        /// The string values to be displayed
        /// </summary>
        public IList<string> DisplayValues
        {
            get { return displayValues; }
            set { displayValues = value; }
        }
    }
}
