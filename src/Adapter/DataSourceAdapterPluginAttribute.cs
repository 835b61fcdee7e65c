using System;
using System.Collections.Generic;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Marks a plugin to serve as a DataSourceAdapter for
    /// Types given in the constructor.
    /// Only classes inherited from IDataSourceAdapter can be tagged
    /// with this attribute.<br/>
    /// <br/>
    /// Using this attribute replaces the use of the 
    /// DataSourceAdapterSourceTypesAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataSourceAdapterPluginAttribute : Attribute
    {
        private IList<Type> types;

        /// <summary>
        /// Creates a new atribute with no types inside
        /// </summary>
        public DataSourceAdapterPluginAttribute()
        {
            // The parameterless form starts with an empty type list, so the adapter is tagged for
            // no source types.
            types = new List<Type>(1);
        }

        /// <summary>
        /// Creates a new attribute with special types
        /// </summary>
        /// <param name="sourceTypes">the types to be used in this attribute</param>
        [CLSCompliant(false)]
        public DataSourceAdapterPluginAttribute(params Type[] sourceTypes)
        {
            if (sourceTypes == null)
            {
                throw new ArgumentNullException("sourceTypes");
            }
            // The array is copied into a new list, so later changes to the passed array do not
            // reach SourceTypes.
            types = new List<Type>(sourceTypes);
        }

        /// <summary>
        /// The types that will be recognized when
        /// this attribute is tagged to a DataSourceAdapter class.
        /// </summary>
        public ICollection<Type> SourceTypes
        {
            // The list is exposed as a mutable collection, so callers can add or remove types.
            get { return types; }
        }
    }
}
