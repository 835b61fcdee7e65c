using VisualHint.SmartPropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
	/// <summary>
	/// Hyperlinked control. The value shown is a hyperlink.
	/// </summary>
	public class PropertyHyperlinkCtrl : IPropertyCtrl
	{
		/// <summary>
		/// Constructs a new instance of the hyperlinked control.
		/// </summary>
		public PropertyHyperlinkCtrl()
		{
		}

		#region IPropertyCtrl Members

		/// <summary>
		/// Returns the PropertyValueLook for this control. In this implementation it's PropertyValueLook.LookNone.
		/// </summary>
		/// <value>Look for this control.</value>
		public PropertyValueLook Look
		{
			// LookNone leaves drawing to the grid's default, so the hyperlink appearance has to
			// come from elsewhere; this control only selects an edit-box feel.
			get { return PropertyValueLook.LookNone; }
		}

		/// <summary>
		/// Returns the PropertyValueFeel for this control. In this implementation it's PropertyValueFeel.FeelEdit.
		/// </summary>
		/// <value>Feel for this control.</value>
		/// <remarks>
		/// The PropertyValueFeel.FeelEdit define an edit box similar to the text box control.
		/// </remarks>
		public PropertyValueFeel Feel
		{
			// FeelEdit means the value can be typed in place like any text property.
			get { return PropertyValueFeel.FeelEdit; }
		}

		#endregion
	}
}
