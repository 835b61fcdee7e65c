/*
 * Finds data-source adapter plugins by scanning the DLLs in the executing assembly's folder. It
 * maps full names of source types to the adapter types that declare them in
 * DataSourceAdapterPluginAttribute. The map is static: the first constructor call builds it, and
 * every later manager reuses it whatever context it was given. TryGetAdapter matches a data source
 * against the map by interface name, and AdapterPluginInfo creates a fresh adapter instance on
 * each request. Progress and failures are reported through the context's MessageWrapper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using torneTec.Common.MessageHandler;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
	internal class AdapterPluginManager
	{
		/// <summary>
		/// Key is a source type's full name and value is the adapter that handles it.
		/// </summary>
		private static Dictionary<string, AdapterPluginInfo> plugins;
        private IPropertyConfiguratorContext context;

		public AdapterPluginManager(IPropertyConfiguratorContext context)
		{
            this.context = context;
			if (plugins == null)
			{
				string assemblyDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
				plugins = InitializeAdapterPlugins(assemblyDirectory, context);
			}
		}

        internal static Dictionary<string, AdapterPluginInfo> InitializeAdapterPlugins(string pluginDir, 
            IPropertyConfiguratorContext context)
        {
			Dictionary<string, AdapterPluginInfo> plugins = new Dictionary<string, AdapterPluginInfo>();
			
			// Messages submitted during the scan belong to a message context that is disposed when
			// the using block ends.
			using (IMessageContext messageContext = 
                context.MessageWrapper.CreateContext(new LookUpAdapterPlugins(pluginDir)))
			{
				// Only files directly in the folder are scanned, not subfolders.
				foreach (string dllPath in Directory.GetFiles(pluginDir, "*.dll"))
				{
					try
					{
						// Any exception while loading a file or reading its types is swallowed by
						// the catch below, and the scan moves on to the next file.
						Assembly assembly = Assembly.LoadFrom(dllPath);
						Type dsAdapterAttributeType = typeof(DataSourceAdapterPluginAttribute);
						foreach (Type type in assembly.GetTypes())
						{
							// With inherit set to false, the attribute must be declared on the
							// type itself; a derived type of an attributed class does not count.
							if (type.IsDefined(dsAdapterAttributeType, false))
							{
								DataSourceAdapterPluginAttribute attr = 
									(DataSourceAdapterPluginAttribute)Attribute.GetCustomAttribute(type, dsAdapterAttributeType, false);

                                if (attr != null)
                                {
                                    context.MessageWrapper.Submit(new PluginFound(assembly.FullName));
                                    foreach (Type sourceType in attr.SourceTypes)
                                    {
                                        // Assigning through the indexer means a later plugin that
                                        // claims the same source type replaces the earlier entry,
                                        // so the last one found wins.
                                        plugins[sourceType.FullName] = new AdapterPluginInfo(assembly.FullName, type);
                                    }
                                }
							}
						}
					}
					catch (Exception)
					{
						// ignore any file, that is not a valid assembly or hasn't the right signature
					}
				}
				context.MessageWrapper.Submit(new LookUpAdapterPluginsFinished());

				// Reported only when no source type was registered at all, including when every
				// DLL failed to load.
				if (plugins.Count == 0)
				{
                    context.MessageWrapper.Submit(new AdapterPluginsNotFound());
				}

			}
			return plugins;
		}

		/// <summary>
		/// The interfaces are checked in the order GetInterfaces returns them, and the first
		/// registered name wins; the data source's class name itself is never looked up on this
		/// path. A null data source is looked up under a fixed type name.
		/// </summary>
		public bool TryGetAdapter(object dataSource, out IDataSourceAdapter adapter)
		{
			adapter = null;
			AdapterPluginInfo info = null;
			if (dataSource != null)
			{
				Type t = dataSource.GetType();
				if (!t.IsInterface)
				{
					// Loop through all interfaces of this object.
					// Stop at first match.
					Type[] interfaces = dataSource.GetType().GetInterfaces();
					foreach (Type interfaceType in interfaces)
					{
						if (plugins.TryGetValue(interfaceType.FullName, out info))
						{
							adapter = info.Instance;
							break;
						}
					}
				}
				else if (plugins.TryGetValue(t.FullName, out info))
				{
					adapter = info.Instance;
				}
			}
            else if (plugins.TryGetValue("TestAdapterImpl.TestAdapterImpl", out info))
            {
                adapter = info.Instance;
            }

            // A match was found but Instance returned null because creation failed. This is
            // reported, and the method returns false.
            if (info != null && adapter == null)
            {
                context.MessageWrapper.Submit(new FailCreateAdapterInstance(info.AdapterType.FullName));
            }

			return (adapter != null);
		}
	}

	/// <summary>
	/// Keeps the assembly name and the adapter type for one plugin registration.
	/// </summary>
	internal class AdapterPluginInfo
	{
		private string assemblyName;
		private Type adapterType;

		/// <summary>
		/// Each read creates a new adapter by loading the assembly by its full name and unwrapping
		/// the handle. IO, system and application exceptions yield null instead. A failed cast is
		/// an InvalidCastException, which is a SystemException, so it also yields null.
		/// </summary>
		public IDataSourceAdapter Instance
		{
			get
			{
				IDataSourceAdapter adapter = null;
				try
				{
                    System.Runtime.Remoting.ObjectHandle handle = Activator.CreateInstance(this.assemblyName, this.adapterType.FullName);
                    adapter = (IDataSourceAdapter)handle.Unwrap();
				}
                catch (IOException)
                { }
                catch (SystemException)
                { }
                catch (ApplicationException)
                { }
				return adapter;
			}
		}

		public AdapterPluginInfo(string assemblyName, Type adapterType)
		{
			this.assemblyName = assemblyName;
			this.adapterType = adapterType;
		}

		public string AssemblyName
		{
			get { return assemblyName; }
		}

		public Type AdapterType
		{
			get { return adapterType; }
		}
	}
}
