/*
 * Event arguments carrying the data source that became dirty; the class is COM-visible with a
 * fixed GUID so COM clients can receive it.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration 
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("1DD3B094-2B05-476a-B131-FB864B4CF71E")]
    [ComVisible(true)]
    public class ConfigurationDirtyEventArgs : EventArgs 
    {
        private object dataSource;

        public ConfigurationDirtyEventArgs(object dataSource) 
        {
            this.dataSource = dataSource;
        }
        
        public object DataSource 
        {
            // COM callers receive the data source as an IUnknown pointer.
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get
            {
                return dataSource;
            }
        }
    }
}
