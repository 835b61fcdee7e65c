using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System.Windows.Forms;

    /// <summary>
    /// this interface provides all methods and properties to communicate with 
    /// the PropertyConfigurator.
    /// </summary>
    public interface IDataSourceAdapter : IDisposable
    {
        /// <summary>
        /// passes a reference to the configurator to the adapter.  The adapter
        /// can make use of it by issuing requests or by registering events
        /// </summary>
        /// <param name="propertyConfigurator">a reference to the configurator</param>
        void Initialize(IPropertyConfiguratorCallback propertyConfigurator);

        /// <summary>
        /// this method gets called by the PropertyConfigurator to build the tree and the properties
        /// for the configurator.
        /// </summary>
        void BuildDataStructure(object dataSource, object selectedItem);

        /// <summary>
        /// this methods gets called after all modification of the data structure have taken place.  
        /// if the method indicates (through the return value) that the modifications should not commit,
        /// the creator if this interface is in charge to roll back any changes previously before the call 
        /// (!of the creator) of this interface happend.
        /// </summary>
        /// <returns>true, if commit can be executed, otherwise a call of this method
        /// restores the previous state. rollback is the responsibilitiy of the
        /// creator of this interface.
        /// return false, avoids updating the data source from configuratord.</returns>
        bool Commit();

        /// <summary>
        /// Get- and Set-Property for the root node
        /// </summary>
        ITreeNodeItem RootNode { get; set; }

        /// <summary>
        /// Get- and Set-Property for the selected node
        /// </summary>
        ITreeNodeItem SelectedNode { get; set; }

        /// <summary>
        /// gets/sets the images for the tree-nodes
        /// </summary>
        ImageList Images { get; set; }
    }
}
