using System;
using VisualHint.SmartPropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
	/// <summary>
	/// Property control for checkbox.
	/// </summary>
	/// <remarks>Supported data type: Boolean</remarks>
	public class PropertyCheckboxCtrl : IPropertyCtrl
	{
		#region IPropertyCtrl Members

		/// <summary>
		/// Returns the <see cref="PropertyValueLook"/> for this control.
		/// In this implementation it's PropertyValueLook.LookCheckbox.
		/// </summary>
		/// <value>Look for this control.</value>
		public PropertyValueLook Look
		{
			// Needs a Boolean value; FeelNone means the value toggles by clicking the box rather
			// than through an editor.
			get { return PropertyValueLook.LookCheckbox; }
		}

		/// <summary>
		/// Returns the <see cref="PropertyValueFeel"/> for this control.
		/// In this implementation it's PropertyValueFeel.FeelNone.
		/// </summary>
		/// <value>Feel for this control.</value>
		public PropertyValueFeel Feel
		{
			get { return PropertyValueFeel.FeelNone; }
		}

		#endregion
	}
}
