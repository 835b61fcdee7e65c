namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Defines whether the Min-/Max-Values are included in the range or not.
    /// </summary>
    [System.FlagsAttribute]
    public enum RangeBoundaries
    {
        /// <summary>
        /// Include both, Min and Max Value (closed Range)
        /// </summary>
        Default = 0,

        /// <summary>
        /// Exclude Min Value (Non-reachable Lower limit - open Range)
        /// </summary>
        LeftOpen = 1,

        /// <summary>
        /// Exclude Max Value (Non-reachable Upper limit - open Range)
        /// </summary>
        RightOpen = 2,

        /// <summary>
        /// No open boundary: the same closed range as Default
        /// </summary>
        NoBoundaries = Default
    }
}

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Untyped form of IRange&lt;T&gt; used by values whose type is only known at runtime.
    /// </summary>
    public interface IPropertyValueRange
    {
        /// <summary>
        /// Returns -1, 0 or 1 as in IRange&lt;T&gt;.Check; with Boundary set, whether reaching Min
        /// or Max counts as out of range depends on it.
        /// </summary>
        int Check(object value);

        /// <summary>
        /// Returns a new value one Step above the given value; no argument is changed in place.
        /// </summary>
        object Increase(object value);

        object Decrease(object value);

        /// <summary>
        /// gets/sets the max value
        /// </summary>
        object Max { get; set; }

        /// <summary>
        /// gets/sets the min value
        /// </summary>
        object Min { get; set; }

        /// <summary>
        /// gets/sets the step value
        /// </summary>
        object Step { get; set;}
        
        /// <summary>
        /// Gets/Sets whether extreme values of a range are valid or not.
        /// </summary>
        RangeBoundaries Boundary { get; set; }
    }
}
