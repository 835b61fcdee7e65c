namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
	/// <summary>
	/// Property control of Look "Custom".
	/// This control shows a button, which opens a <see cref="System.Windows.Forms.Form"/> or a <see cref="System.Windows.Forms.FolderBrowserDialog"/>.
	/// </summary>
	public class PropertyCustomCtrl : PropertyButtonCtrl
	{
		#region private members
		/// <summary>
		/// Contains the data for constructor parameter initialisation.
		/// </summary>
		private object data;
		#endregion

		/// <summary>
		/// Constructs a new instance of custom control.
		/// </summary>
		/// <param name="editable">
		/// <c>true</c> = allow text input.
		///	<c>false</c> = no text input is allowed, clicking the button is necessary.
		/// </param>
		/// <param name="buttonText">Text, which appears on the button.</param>
		public PropertyCustomCtrl(bool editable, string buttonText, object data) : base(editable, buttonText)
		{
			// The object is kept as given and not copied, so later changes to it by the caller are
			// visible through Data.
			this.data = data;
		}

		/// <summary>
		/// Returns the data for constructor parameter initialisation.
		/// </summary>
		/// <value>Contains the data for constructor parameter initialisation.</value>
		public object Data
		{
			// Data has a public setter, so the value can be replaced after construction and may be
			// null.
			get { return data; }
			set { data = value; }
		}
	}
}
