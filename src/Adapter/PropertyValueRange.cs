/*
 * Describes a min/max/step range for values of type T and classifies values against it. Check
 * returns 1 above the upper bound, -1 below the lower bound and 0 inside, with Boundary choosing
 * whether each end is included; NaN doubles and floats always give 0. Increase and Decrease move a
 * value by one step without clamping it to the range, and the object-typed setters cast to T.
 */
using System;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    public class PropertyValueRange<T> : IPropertyValueRange where T : System.IComparable<T>, System.IEquatable<T>
    {
        private T min;
        private T max;
        private T step;
        private RangeBoundaries boundary;
        private bool acceptNaN;

        public PropertyValueRange(T min, T max, T step)
            : this(min, max, step, RangeBoundaries.Default)
        {
        }

        public PropertyValueRange(T min, T max, T step, RangeBoundaries boundary)
        {
            this.min = min;
            this.max = max;
            this.step = step;
            this.boundary = boundary;
            Type typeOfT = typeof(T);
            // Only double and float can hold NaN, so only they get the NaN test in Check.
            acceptNaN = typeOfT == typeof(double) || typeOfT == typeof(float);
        }

        public int Check(object value)
        {
            // Unboxing needs a boxed T exactly; any other type throws InvalidCastException.
            T val = (T)value;
            int checkResult = 0;
            bool nanValue = false;
            if (acceptNaN)
            {
                if (val.GetType() == typeof(double))
                { 
                    nanValue = Double.IsNaN((double)value);
                }else
                {
                    // Reached only for float, since acceptNaN is true for double or float alone.
                    nanValue = Single.IsNaN((float)value);
                }
            }
            if (!nanValue)
            {
                // Default includes both ends: with min 0 and max 10, both 0 and 10 give 0.
                if (boundary == RangeBoundaries.Default)
                {
                    if (val.CompareTo(max) > 0)
                    {
                        checkResult = 1;
                    }
                    else if (val.CompareTo(min) < 0)
                    {
                        checkResult = -1;
                    }
                }
                else
                {
                    // Example with min 0 and max 10: RightOpen makes 10 give 1, LeftOpen makes 0
                    // give -1, and both flags together accept only values strictly between.
                    bool isLeftOpen = (boundary & RangeBoundaries.LeftOpen) != 0;
                    bool isRightOpen = (boundary & RangeBoundaries.RightOpen) != 0;
                    if (isRightOpen)
                    {
                        if (val.CompareTo(max) >= 0)
                        {
                            checkResult = 1;
                        }
                    }
                    else
                    {
                        if (val.CompareTo(max) > 0)
                        {
                            checkResult = 1;
                        }
                    }
                    // This test runs after the upper one, so a value failing both ends (min above
                    // max) yields -1 here, while the Default branch yields 1.
                    if (isLeftOpen)
                    {
                        if (val.CompareTo(min) <= 0)
                        {
                            checkResult = -1;
                        }

                    }
                    else
                    {
                        if (val.CompareTo(min) < 0)
                        {
                            checkResult = -1;
                        }
                    }
                }
            }
            return checkResult;
        }

        public object Increase(object value)
        {
            T val = (T)value;
            return (new GenericType<T>(val) + new GenericType<T>(step)).Value;
        }

        public object Decrease(object value)
        {
            T val = (T)value;
            return (new GenericType<T>(val) - new GenericType<T>(step)).Value;
        }

        public object Max
        {
            get { return max; }
            set { max = (T)value; }
        }

        public object Min
        {
            get { return min; }
            set { min = (T)value; }
        }

        public object Step
        {
            get { return step; }
            set { step = (T)value; }
        }

        public RangeBoundaries Boundary
        {
            get { return boundary; }
            set { boundary = value; }
        }
    }
}
