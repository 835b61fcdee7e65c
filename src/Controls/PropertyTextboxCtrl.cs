using VisualHint.SmartPropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
	/// <summary>
	/// Property control for textbox.
	/// This control offers single line input, the property grid handles multiline appearence as
	/// button.
	/// </summary>
	public class PropertyTextboxCtrl : IPropertyCtrl
	{
		#region private members
		/// <summary>
		/// Fixed at construction; it switches both Look and Feel together so the value is masked
		/// when shown and when edited.
		/// </summary>
		private bool password;
		#endregion

		/// <summary>
		/// Constructs a new instance of a test box control.
		/// </summary>
		/// <param name="password">If set to true, text string entered by user will be 
		/// displayed using the password character.</param>
		/// <remarks>The default password character is '*'.</remarks>
		public PropertyTextboxCtrl(bool password)
		{
			this.password = password;
		}

		#region IPropertyCtrl Members

		/// <summary>
		/// Returns the <see cref="PropertyValueLook"/> for this control.
		/// In this implementation it's PropertyValueLook.LookNone or 
		/// PropertyValueLook.LookPassword.
		/// </summary>
		/// <value>Look for this control.</value>
		public PropertyValueLook Look
		{
			get 
			{ 
				if (password)
				{
					// Look and Feel must agree, otherwise the text would be masked in one state
					// and plain in the other.
					return PropertyValueLook.LookPassword;
				}
				else
				{
					return PropertyValueLook.LookNone;
				}
			}
		}

		/// <summary>
		/// Returns the <see cref="PropertyValueFeel"/> for this control. 
		/// In this implementation it's PropertyValueFeel.FeelEdit or 
		/// PropertyValueFeel.FeelEditPassword.
		/// </summary>
		/// <value>Feel for this control.</value>
		/// <remarks>
		/// The PropertyValueFeel.FeelEdit define an edit box similar to the text box control.
		/// </remarks>
		public PropertyValueFeel Feel
		{
			get 
			{ 
				if (password)
				{
					return PropertyValueFeel.FeelEditPassword;
				}
				else
				{
					return PropertyValueFeel.FeelEdit;
				}
			}
		}
		#endregion
	}
}
