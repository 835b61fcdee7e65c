/*
 * Checks that PropertyConfiguratorSettings takes its values from the .config file beside the
 * assembly holding AdapterPluginManager, and that a missing file is logged. The first test parses
 * that file with LINQ to XML and compares each listed key with the static field it feeds, parsing
 * ints and bools and comparing colors by name. The second test copies the test folder's DLLs into
 * a fresh temporary folder and starts an AppDomain there. Static state is per domain, so a probe
 * running inside it loads the settings anew with no config file present. The finally block unloads
 * the domain and then deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    public class SettingsTests
    {
        /// <summary>Runs in a domain whose folder holds the assemblies but no config file.</summary>
        public class ConfiguratorWithoutConfigFile : MarshalByRefObject
        {
            /// <summary>
            /// Creating and disposing a modal configurator is expected to load the settings in this
            /// domain. Log entries come back as type names in a string array, which crosses the
            /// domain boundary by value.
            /// </summary>
            public string[] MessagesOfNewConfigurator()
            {
                new PropertyConfiguratorModal().Dispose();
                return torneTec.Common.MessageHandler.MessageService.MessageLog.Messages.Select(m => m.GetType().Name).ToArray();
            }
        }

        private static string Setting(XDocument config, string key)
        {
            // Single throws if the key is missing or repeated, so a duplicate or absent add
            // element fails the test instead of comparing the wrong value.
            return config.Descendants("add").Single(e => (string)e.Attribute("key") == key).Attribute("value").Value;
        }

        [Fact]
        public void Settings_AreReadFromTheConfigFileBesideTheLibrary()
        {
            // Appending .config to Assembly.Location gives the file next to the library, e.g.
            // X.dll becomes X.dll.config.
            string path = typeof(AdapterPluginManager).Assembly.Location + ".config";
            XDocument config = XDocument.Load(path);

            // Reading must have succeeded before the fields are worth comparing.
            Assert.True(PropertyConfiguratorSettings.AppSettingSucceeded);
            Assert.Equal(int.Parse(Setting(config, "DialogWidth")), PropertyConfiguratorSettings.dialogWidth);
            Assert.Equal(int.Parse(Setting(config, "DialogHeight")), PropertyConfiguratorSettings.dialogHeight);
            Assert.Equal(bool.Parse(Setting(config, "GripperHiddenModal")), PropertyConfiguratorSettings.gripperHiddenModal);
            Assert.Equal(bool.Parse(Setting(config, "DisplayNavigatorNonModal")), PropertyConfiguratorSettings.displayNavigatorNonModal);
            Assert.Equal(bool.Parse(Setting(config, "DisplayPPGToolbarNonModal")), PropertyConfiguratorSettings.displayPPGToolbarNonModal);
            Assert.Equal(bool.Parse(Setting(config, "DisplayPPGDescriptionNonModal")), PropertyConfiguratorSettings.displayPPGDescriptionNonModal);
            Assert.Equal(bool.Parse(Setting(config, "SplitterVerticalNonModal")), PropertyConfiguratorSettings.splitterVerticalNonModal);
            Assert.Equal(bool.Parse(Setting(config, "DisplayButtonsNonModal")), PropertyConfiguratorSettings.displayButtonsNonModal);
            Assert.Equal(bool.Parse(Setting(config, "EditorTabbedBrowsing")), PropertyConfiguratorSettings.editorTabbedBrowsing);
            // Colors are compared by Name, so the config value has to be written as the color's
            // name.
            Assert.Equal(Setting(config, "GridPropertyLabelColor"), PropertyConfiguratorSettings.gridPropertyLabelColor.Name);
            Assert.Equal(Setting(config, "GridDisabledForeColor"), PropertyConfiguratorSettings.gridDisabledForeColor.Name);
            Assert.Equal(Setting(config, "GridReadOnlyForeColor"), PropertyConfiguratorSettings.gridReadOnlyForeColor.Name);
            Assert.Equal(bool.Parse(Setting(config, "GridUseOwnPropertyLabelColor")), PropertyConfiguratorSettings.gridUseOwnPropertyLabelColor);
        }
    
        [Fact]
        public void MissingConfigFile_IsReportedAsConfigFileNotFound()
        {
            // A GUID-named folder under the temp path keeps separate runs from sharing files.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(folder, Path.GetFileName(dll)));
            }
            // ApplicationBase points at the copy, so the new domain resolves assemblies from
            // there.
            AppDomain domain = AppDomain.CreateDomain("without config", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                // The probe is created inside the new domain and used through a proxy because it
                // derives from MarshalByRefObject.
                var probe = (ConfiguratorWithoutConfigFile)domain.CreateInstanceAndUnwrap(
                    typeof(ConfiguratorWithoutConfigFile).Assembly.FullName, typeof(ConfiguratorWithoutConfigFile).FullName);

                Assert.Contains("ConfigFileNotFound", probe.MessagesOfNewConfigurator());
            }
            finally
            {
                // The domain is unloaded first because it holds the copied DLLs loaded, and
                // deleting them while loaded can fail.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }
    }
}
