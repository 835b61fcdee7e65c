/*
 * Tests the adapter plugin registry: a folder search that maps each source interface named in a
 * DataSourceAdapterPlugin attribute to its adapter type, and lookups that create an adapter for a
 * given data source. Every test notes the MessageLog count first and reads only the messages added
 * after it. The log is static and shared by all tests, so this is how each test checks the search
 * report or a failure message in order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageService;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
using Xunit;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    public interface ITestSource
    {
    }

    public interface IUncreatableSource
    {
    }

    public class TestSource : ITestSource
    {
    }

    public class UncreatableSource : IUncreatableSource
    {
    }

    /// <summary>
    /// The attribute ties TestAdapter to ITestSource. The first test expects the registry key to be
    /// ITestSource's full name, and a TestSource to get a TestAdapter.
    /// </summary>
    [DataSourceAdapterPlugin(typeof(ITestSource))]
    public class TestAdapter : IDataSourceAdapter
    {
        public ITreeNodeItem RootNode { get; set; }

        public ITreeNodeItem SelectedNode { get; set; }

        public ImageList Images { get; set; }

        public void Initialize(IPropertyConfiguratorCallback propertyConfigurator)
        {
        }

        public void BuildDataStructure(object dataSource, object selectedItem)
        {
        }

        public bool Commit()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }

    // Tagged as a plugin but not an IDataSourceAdapter, so no instance can be handed out.
    [DataSourceAdapterPlugin(typeof(IUncreatableSource))]
    public class NotAnAdapter
    {
    }

    public class AdapterPluginTests
    {
        /// <summary>
        /// One context is shared by all tests. Its invariant culture keeps results independent of
        /// machine settings, and its messages end up in the static MessageLog.
        /// </summary>
        private static readonly IPropertyConfiguratorContext Context = new PropertyConfiguratorContext(
            CultureInfo.InvariantCulture, new MessageWrapper(201, 11, "Property Configuration"));

        private static string LibraryDirectory
        {
            // This is the folder of the assembly that holds AdapterPluginManager. The first test
            // expects a search there to find the tagged types of this test assembly.
            get { return Path.GetDirectoryName(typeof(AdapterPluginManager).Assembly.Location); }
        }

        private static BaseMessage[] MessagesSince(int count)
        {
            // MessageLog.Messages returns a copy, so skipping the earlier count leaves exactly the
            // messages logged since.
            return MessageLog.Messages.Skip(count).ToArray();
        }

        [Fact]
        public void InitializeAdapterPlugins_RegistersTaggedTypesBySourceTypeAndReportsTheSearch()
        {
            int before = MessageLog.Messages.Count;

            var plugins = AdapterPluginManager.InitializeAdapterPlugins(LibraryDirectory, Context);

            Assert.Equal(typeof(TestAdapter), plugins[typeof(ITestSource).FullName].AdapterType);
            BaseMessage[] messages = MessagesSince(before);
            // The search is expected to open with a LookUpAdapterPlugins message whose first
            // parameter is the searched folder, to report the plugin assembly by its full name,
            // and to close with LookUpAdapterPluginsFinished.
            Assert.Equal(LibraryDirectory, Assert.IsType<LookUpAdapterPlugins>(messages.First()).Parameters[0]);
            Assert.Contains(messages, m => m is PluginFound && (string)m.Parameters[0] == typeof(TestAdapter).Assembly.FullName);
            Assert.IsType<LookUpAdapterPluginsFinished>(messages.Last());
        }

        [Fact]
        public void InitializeAdapterPlugins_FolderWithoutPlugins_ReportsNoneFound()
        {
            // A new GUID-named folder is sure to be empty. The finally block removes it even when
            // an assertion fails.
            string emptyDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(emptyDirectory);
            try
            {
                int before = MessageLog.Messages.Count;

                var plugins = AdapterPluginManager.InitializeAdapterPlugins(emptyDirectory, Context);

                Assert.Empty(plugins);
                Assert.IsType<AdapterPluginsNotFound>(MessagesSince(before).Last());
            }
            finally
            {
                Directory.Delete(emptyDirectory);
            }
        }

        [Fact]
        public void TryGetAdapter_SourceImplementingPluginInterface_CreatesNewAdapter()
        {
            var manager = new AdapterPluginManager(Context);

            IDataSourceAdapter first, second;
            Assert.True(manager.TryGetAdapter(new TestSource(), out first));
            manager.TryGetAdapter(new TestSource(), out second);

            Assert.IsType<TestAdapter>(first);
            // Two lookups for the same source type must give two separate instances, not one
            // shared adapter.
            Assert.NotSame(first, second);
        }

        [Fact]
        public void TryGetAdapter_UnknownSource_GivesNoAdapterAndNoMessage()
        {
            var manager = new AdapterPluginManager(Context);
            // The count is taken after the manager is built, so only the lookup's own messages are
            // checked. A plain object matches no tagged interface, and that case is expected to
            // log nothing.
            int before = MessageLog.Messages.Count;

            IDataSourceAdapter adapter;
            Assert.False(manager.TryGetAdapter(new object(), out adapter));

            Assert.Null(adapter);
            Assert.Empty(MessagesSince(before));
        }

        [Fact]
        public void TryGetAdapter_PluginThatCannotBeCreated_ReportsFailure()
        {
            var manager = new AdapterPluginManager(Context);
            int before = MessageLog.Messages.Count;

            IDataSourceAdapter adapter;
            Assert.False(manager.TryGetAdapter(new UncreatableSource(), out adapter));

            // NotAnAdapter is registered for IUncreatableSource but does not implement
            // IDataSourceAdapter. The lookup must therefore fail with exactly one
            // FailCreateAdapterInstance message, whose first parameter is that type's full name.
            var message = Assert.IsType<FailCreateAdapterInstance>(Assert.Single(MessagesSince(before)));
            Assert.Equal(typeof(NotAnAdapter).FullName, message.Parameters[0]);
        }
    }
}
