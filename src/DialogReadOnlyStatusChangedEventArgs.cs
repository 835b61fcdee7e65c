using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
	/// <summary>
	/// Event arguments for ReadOnly status changed events. 
	/// </summary>
	internal class DialogReadOnlyStatusChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Indicates, that the dialog is in read only mode. 
		/// </summary>
		bool readOnly;

		/// <summary>
		/// Constructs a EventArgs for ReadOnly status changed events.
		/// </summary>
		/// <param name="readOnly">The state of the consumer (e.g. Dialog).</param>
		public DialogReadOnlyStatusChangedEventArgs (bool readOnly)
		{
			// The value can be changed later through the ReadOnly setter, so handlers see whatever
			// was last assigned, not only the constructor argument.
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Indicates that the Dialog is in read only mode. 
		/// </summary>
		/// <value>ReadOnly status.</value>
		public bool ReadOnly
		{
			get
			{
				return this.readOnly; 
			}
			set
			{
				this.readOnly = value; 
			}
		}
	}
}
