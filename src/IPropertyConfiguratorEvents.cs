using System;
using System.Runtime.InteropServices;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Interface that provides COM connectable events
    /// </summary>
    [Guid("551CD41E-931B-400d-9DB9-FE96B8902E01"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        ComVisible(true)
    ]
    public interface IPropertyConfiguratorEvents
    {
        /// <summary>
        /// provides notification of configurationDirty events
        /// </summary>
        [DispId(1)]
        void ConfigurationDirty([In, MarshalAs(UnmanagedType.IDispatch)] object sender, ConfigurationDirtyEventArgs arg);
    }
}
