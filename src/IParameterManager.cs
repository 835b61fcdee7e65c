using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

    /// <summary>
    /// implements the ParameterManager interface.
    /// </summary>
    interface IParameterManager
    {
        /// <summary>
        /// populates the property nodes with the passed collection of nodes.
        /// </summary>
        /// <param name="rootNodes">the collection of nodes</param>
        void Populate(ICollection<IPropertyNode> rootNodes);
        
        /// <summary>
        /// sets the dirty flags recursivly based on the flag-setting-algorithm
        /// reference: "Funktionsweise der Datenobjektefelder.doc"
        /// </summary>                
        void Update(IPropertyItem propertyItem, PropertyItemChangeStates changeState);
    }
}
