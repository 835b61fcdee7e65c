using System.Collections.Generic;
using System.Windows.Forms;

using torneTec.ConfigurationDesk.PropertyConfiguration.Model;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    /// <summary>
    /// Defines a property control based on a list of display values.
    /// </summary>
    /// <remarks>This class is not designed for inheritance.</remarks>
    public class PropertyListboxCtrl : PropertyDisplayValueBase, IPropertyCtrl, IPropertyImages
    {
        private IList<byte> enableStates;
        private ImageList images;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyListboxCtrl"/> class.
        /// </summary>
        /// <param name="displayValues">List of values displayed to the user.</param>
        public PropertyListboxCtrl(IList<string> displayValues) :
            this(displayValues, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyListboxCtrl"/> class,
        /// specifying the status for each display value.
        /// </summary>
        /// <param name="displayValues">List of values displayed to the user.</param>
        /// <param name="enableStates">Specifies the status for each value with corresponding index to the display values.</param>
        public PropertyListboxCtrl(IList<string> displayValues, IList<byte> enableStates) :
            base(displayValues)
        {
            // The field is assigned before the length check, but a throw leaves no instance
            // behind, so the mismatch never escapes.
            this.enableStates = enableStates;

            // A null list means no per-value states; a non-null list must match the display values
            // one to one, index for index.
            if (enableStates != null && enableStates.Count != displayValues.Count)
            {
                throw new System.ArgumentOutOfRangeException("enableStates", "Length must be euqal to length of displayValues.");
            }
        }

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
                return PropertyValueFeel.FeelList;
            }
        }

        /// <summary>
        /// Gets or sets the status for each value with corresponding index to the display values.
        /// </summary>
        public IList<byte> EnablesStates
        {
            // The setter skips the constructor's length check, so a list assigned here may differ
            // in length from the display values.
            get { return this.enableStates; }
            set { this.enableStates = value; }
        }

        #region IPropertyImages Members

        /// <summary>
        /// Gets or sets the images.
        /// </summary>
        /// <value>The images.</value>
        public ImageList Images
        {
            get { return images; }
            set { images = value; }
        }

        #endregion
    }
}
