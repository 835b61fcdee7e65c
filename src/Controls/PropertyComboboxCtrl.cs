using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
	/// <summary>
	/// Represents a combo box.
	/// </summary>
	public class PropertyComboboxCtrl : PropertyDisplayValueBase, IPropertyCtrl, IPropertyImages
	{
		#region Private members
		/// <summary>
		/// Stays null until a caller assigns Images; nothing in this class creates the list.
		/// </summary>
		private ImageList images;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructs a new instance of a combo box property.
		/// </summary>
		/// <param name="displayValues">Various values the user can select. Use the null 
		/// character ("\0") to create a separator bar.</param>
		public PropertyComboboxCtrl(IList<string> displayValues) : base(displayValues)
		{
		}
		#endregion

		#region IPropertyCtrl Members

		/// <summary>
		/// Returns the PropertyValueLook for this control. In this implementation it's PropertyValueLook.LookNone.
		/// </summary>
		/// <value>Look for this control.</value>
		public PropertyValueLook Look
		{
			get { return PropertyValueLook.LookNone; }
		}

		/// <summary>
		/// Returns the PropertyValueFeel for this control. In this implementation it's PropertyValueFeel.FeelEditList.
		/// </summary>
		/// <value>Feel for this control.</value>
		/// <remarks>
		/// The PropertyValueFeel.FeelEditList define an combo box similar to the combo box control.
		/// </remarks>
		public PropertyValueFeel Feel
		{
			// FeelEditList allows both typing and picking from the list, unlike a pure drop-down.
			get { return PropertyValueFeel.FeelEditList; }
		}

		#endregion

		#region IPropertyImages Members

		/// <summary>
		/// Image positions are expected to line up with the display values, but this class does not
		/// check that.
		/// </summary>
		public ImageList Images
		{
			get
			{
				return images;
			}
			set
			{
				images = value;
			}
		}
		#endregion
	}
}
