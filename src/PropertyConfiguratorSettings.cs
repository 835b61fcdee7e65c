using System;
using System.Drawing;
using System.Configuration;
using System.Reflection;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
	/// <summary>
	/// This class provides the ability to customize the PropertyConfigurator Control 
	/// (and the PropertyDialog).
	/// It's possible to
	/// - set the size of the dialog,
	/// - hide the gripper on a modal dialog,
	/// - set some flags used to hide several sub-controls, so the GUI may fit in a special GUI design,
	/// - define the appearance of a property grid.
	/// </summary>
	/// <remarks>
	/// Settings are read from the application settings of the configuration file 
	/// belonging to this assembly.
	/// </remarks>
	internal static class PropertyConfiguratorSettings
	{
		/// <summary>
		/// Width of a modal or non-modal dialog. Default value is 700.
		/// </summary>
		public static int dialogWidth = 700;

		/// <summary>
		/// Height of a modal or non-modal dialog. Default value is 500.
		/// </summary>
		public static int dialogHeight = 500;


		/// <summary>
		/// Indicates, that the gripper in a modal dialog is to be hidden. Default is false.
		/// </summary>
		public static readonly bool gripperHiddenModal;

		/// <summary>
		/// Indicates, that the Navigator of a non-modal dialog is to be displayed. Default is true.
		/// </summary>
		public static readonly bool displayNavigatorNonModal = true;

		/// <summary>
		/// Indicates, that the Toolbar above a Property Page of a non-modal dialog is to be displayed. Default is false.
		/// </summary>
		public static readonly bool displayPPGToolbarNonModal;

		/// <summary>
		/// Indicates, that the Description area above a Property Page of a non-modal dialog is to be displayed. Default is true.
		/// </summary>
		public static readonly bool displayPPGDescriptionNonModal = true;

		/// <summary>
		/// Indicates, that the splitter between property page and description area of a non-modal dialog is vertically arranged. Default is true.
		/// </summary>
		/// <remarks>value false: Splitter arranged on the bottom of the property page.</remarks>
		public static readonly bool splitterVerticalNonModal = true;

        /// <summary>
        /// Set only from the configuration file; defaults to false when the setting is not read.
        /// </summary>
        public static readonly bool displayButtonsNonModal;
	    /// <summary>
		/// Indicates, that there is some special tabbed browsing inside the editor. Default is false.
		/// </summary>
		public static readonly bool editorTabbedBrowsing;

		/// <summary>
		/// Color of property labels of a grid-based property page. Default is SystemColors.ControlText.
		/// </summary>
		public static readonly Color gridPropertyLabelColor = SystemColors.ControlText;

		/// <summary>
		/// ForeColor with disabled property label (GridLook only). Default is SystemColors.ControlDark.
		/// </summary>
		public static readonly Color gridDisabledForeColor = SystemColors.ControlDark;

		/// <summary>
		/// ForeColor with readonly property label (GridLook only). Default is SlateGray.
		/// </summary>
		public static readonly Color gridReadOnlyForeColor = Color.FromName("SlateGray");

		/// <summary>
		/// Indicates, that the grid-based property page has it's own property label color (!= SystemColors.ControlText). Default is false.
		/// </summary>
		public static readonly bool gridUseOwnPropertyLabelColor;


		/// <summary>
		/// Internal property, indicates, the state of the startup data retrieval.
		/// </summary>
		private static bool appSettingSucceeded;

		/// <summary>
		/// Internal property, indicates, the state of application setting persistence.
		/// </summary>
		private static bool appSettingWritingSucceeded = true;

		/// <summary>
		/// Internal property, holds the opened application configuration.
		/// </summary>
		private static System.Configuration.Configuration cfgApplication;

		/// <summary>
		/// Static constructor, initializes all properties.
		/// </summary>
		static PropertyConfiguratorSettings()
		{
			// try to open the application settings of this assembly.
			try
			{
				// Opens the file named after this DLL plus .config, not the host executable's
				// configuration, so settings travel with the library.
				ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
				string sCurrentExecutable = System.Reflection.Assembly.GetExecutingAssembly().Location;
				sCurrentExecutable += ".config";
				configFile.ExeConfigFilename = sCurrentExecutable;
				// When opening fails, cfgApplication stays null and every field keeps its
				// initializer value.
				cfgApplication = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
			}
			catch (ConfigurationException)
			{
			}

			// Becomes true only if all keys parse, so a partial file counts as not read.
			appSettingSucceeded = false;
			// if a configuration file exists - continue
			if (cfgApplication != null)
			{
				System.Configuration.AppSettingsSection settingSection = cfgApplication.AppSettings;
				if (settingSection != null)
				{
					try
					{
						// Settings are read in order; a missing key throws NullReferenceException
						// and a bad value FormatException, leaving keys after it at their defaults
						// while keys before it keep their new values.
						dialogWidth = Int32.Parse(settingSection.Settings["DialogWidth"].Value);
						dialogHeight = Int32.Parse(settingSection.Settings["DialogHeight"].Value);
						gripperHiddenModal = Boolean.Parse(settingSection.Settings["GripperHiddenModal"].Value);
						displayNavigatorNonModal = Boolean.Parse(settingSection.Settings["DisplayNavigatorNonModal"].Value);
						displayPPGToolbarNonModal = Boolean.Parse(settingSection.Settings["DisplayPPGToolbarNonModal"].Value);
						displayPPGDescriptionNonModal = Boolean.Parse(settingSection.Settings["DisplayPPGDescriptionNonModal"].Value);
						splitterVerticalNonModal = Boolean.Parse(settingSection.Settings["SplitterVerticalNonModal"].Value);
                        displayButtonsNonModal = Boolean.Parse(settingSection.Settings["DisplayButtonsNonModal"].Value);
	                    editorTabbedBrowsing = Boolean.Parse(settingSection.Settings["EditorTabbedBrowsing"].Value);
						// Color.FromName accepts any string; an unknown name gives a color with
						// zero components instead of an error.
						gridPropertyLabelColor = Color.FromName(settingSection.Settings["GridPropertyLabelColor"].Value);
						gridDisabledForeColor = Color.FromName(settingSection.Settings["GridDisabledForeColor"].Value);
						gridReadOnlyForeColor = Color.FromName(settingSection.Settings["GridReadOnlyForeColor"].Value);
						gridUseOwnPropertyLabelColor = Boolean.Parse(settingSection.Settings["GridUseOwnPropertyLabelColor"].Value);

						appSettingSucceeded = true;
					}
					catch (FormatException)
					{
					}
					catch (NullReferenceException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Synchronized locks on the type, so calls are serialized across threads.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static void StoreSettings()
		{
            // If app. settings (config file) was being read successfully.
			if (appSettingSucceeded && appSettingWritingSucceeded)
			{
			}
		}

		/// <summary>
		/// Returns the state of reading the application settings from the configuration file.
		/// </summary>
		public static bool AppSettingSucceeded
		{
			get
			{
				return appSettingSucceeded;
			}
		}

		/// <summary>
		/// Returns the state of application setting persistence from the configuration file.
		/// </summary>
		public static bool AppSettingWritingSucceeded
		{
			get
			{
				return appSettingWritingSucceeded;
			}
		}
	}
}
