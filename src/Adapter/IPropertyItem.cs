using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System.Drawing;

    /// <summary>
    /// Interface for property items.
    /// A single item of a property can either be the value itself (IPropertyValue)
    /// or a group of values (IPropertyNode).
    /// Both inherit from IPropertyItem.
    /// IPropertyItem defines the parent node of its value or group of values and the
    /// value its self.
    /// </summary>
    public interface IPropertyItem : IDataItem
    {
        /// <summary>
        /// the event gets raised whenever the basic value changes.
        /// </summary>
        event EventHandler<PropertyItemChangedEventArgs> PropertyItemChanged;

        /// <summary>
        /// gets/sets the parent data item of this item
        /// </summary>
        IDataItem Parent { get; set; }

        /// <summary>
        /// gets/sets the value
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// defines the corresponding display value
        /// </summary>
        DisplayValueFormatter DisplayValueFormat { get; set; }

        /// <summary>
        /// Defines whether this element can be edited;
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// gets/sets the ValueForeColor property
        /// </summary>
        Color ValueForeColor { get; set; }

        /// <summary>
        /// gets/sets the ValueBackColor property
        /// </summary>
        Color ValueBackColor { get; set; }
    }
}
