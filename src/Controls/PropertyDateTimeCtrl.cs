using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
	/// <summary>
	/// Property control for date and time.
	/// </summary>
	public class PropertyDateTimeCtrl : IPropertyCtrl
	{
		/// <summary>
		/// Used only when format is Custom; stays null when the format-based constructor is used.
		/// </summary>
		private string customFormat;
		private DateTimePickerFormat format;
		private bool showUpDown;

		/// <summary>
		/// Constructs a new instance of a datetime control.
		/// </summary>
		/// <param name="showUpDown">
		/// <c>true</c> = enable in-place date/time editing else <c>false</c>.
		/// </param>
		public PropertyDateTimeCtrl(bool showUpDown)
			: this(showUpDown, DateTimePickerFormat.Short)
		{
		}

		/// <summary>
		/// Constructs a new instance of a datetime control.
		/// </summary>
		/// <param name="showUpDown">
		/// <c>true</c> = enable in-place date/time editing else <c>false</c>.
		/// </param>
		/// <param name="customFormat">
		/// Format by which a date is to be displayed or collected. <see cref="DateTimePickerFormat"/>.
		/// </param>
		public PropertyDateTimeCtrl(bool showUpDown, string customFormat)
		{
			// Supplying a pattern always forces the Custom format so the pattern takes effect.
			this.showUpDown = showUpDown;
			this.customFormat = customFormat;
			this.format = DateTimePickerFormat.Custom;
		}

		/// <summary>
		/// Constructs a new instance of a datetime control.
		/// </summary>
		/// <param name="showUpDown">
		/// <c>true</c> = enable in-place date/time editing else <c>false</c>.
		/// </param>
		/// <param name="format">
		/// Format by which a date is to be displayed or collected. <see cref="DateTimePickerFormat"/>.
		/// </param>
		public PropertyDateTimeCtrl(bool showUpDown, DateTimePickerFormat format)
		{
			this.showUpDown = showUpDown;
			this.format = format;
		}

		#region internal members
		internal string CustomFormat
		{
			get 
			{ 
				return customFormat; 
			}
		}

		internal DateTimePickerFormat Format
		{
			get 
			{ 
				return format; 
			}
		}

		internal bool ShowUpDown
		{
			get 
			{ 
				return showUpDown; 
			}
		}
		#endregion

		#region IPropertyCtrl Members

		/// <summary>
		/// Returns the <see cref="PropertyValueLook"/> for this control. 
		/// In this implementation it's PropertyValueLook.LookDateTime.
		/// </summary>
		/// <value>Look for this control.</value>
		public PropertyValueLook Look
		{
			// The grid mapper reads Format, CustomFormat and ShowUpDown from this control only
			// when the Look is LookDateTime.
			get { return PropertyValueLook.LookDateTime; }
		}

		/// <summary>
		/// Returns the <see cref="PropertyValueFeel"/> for this control.
		/// In this implementation it's <see cref="PropertyValueFeel.FeelDateTime"/>.
		/// </summary>
		/// <value>Feel for this control.</value>
		/// <remarks>
		/// The <see cref="PropertyValueFeel.FeelDateTime"/> define an edit box similar to 
		/// the <see cref="System.Windows.Forms.DateTimePicker"/> control.
		/// </remarks>
		public PropertyValueFeel Feel
		{
			get { return PropertyValueFeel.FeelDateTime; }
		}

		#endregion
	}
}
