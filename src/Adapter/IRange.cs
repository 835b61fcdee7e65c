using System;
namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// provides a data range interface
    /// </summary>
    /// <typeparam type="T">type specification of the range</typeparam>
    public interface IRange<T> where T : IComparable<T>, IEquatable<T>
    {

        /// <summary>
        /// gets the minimum value in type specific manner
        /// </summary>
        T Min { get; set; }

        /// <summary>
        /// gets  in type specific manner the maximum value
        /// </summary>
        T Max { get; set; }

        /// <summary>
        /// gets the step value of the range related to its type
        /// </summary>
        T Step { get; set; }

        /// <summary>
        /// checks whether the value is inside, outside or on the inside of the borders of the range
        /// </summary>
        /// <param name="value">value to check</param>
        /// <returns>integer of the values:
        ///             -1 : if the type specific value is lower or equal to the minimum value
        ///              0 : the type specific value is inside the range
        ///              1 : the type specific value is higher or equal to the maximum value
        ///</returns>
        int Check(T value);

        /// <summary>
        /// increases the given value by the minimum step value
        /// </summary>
        /// <param name="value"> the given value to increase by the minimum step </param>
        /// <returns>type specific value which is the result of [value + Step]</returns>
        T Increase(T value);

        /// <summary>
        /// decreases the given value by the minimum step value
        /// </summary>
        /// <param name="value">the given value to decrease by the minimum step</param>
        /// <returns>type specific value which is the result of [value - Step]</returns>
        T Decrease(T value);
    }
}
