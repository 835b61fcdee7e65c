/*
 * Pins down how PropertyValueRange<T> classifies and steps values, and how three grid validators
 * built on it accept or reject input. The range tests build ranges directly and read the -1/0/1
 * result of Check. The validator tests create a throwaway PropertyGrid and append one managed row
 * through the Row helper. They then hand that row and a range to the validator, and the using
 * block disposes the grid once the assertions finish.
 */
using System;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using VisualHint.SmartPropertyGrid;
using Xunit;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    public class RangeValidationTests
    {
        /// <summary>
        /// Check gives -1 below, 0 inside and 1 above the range. An open flag makes its own
        /// endpoint count as outside: with LeftOpen on 0..10, Check(0) gives -1, while Default
        /// keeps both 0 and 10 at 0.
        /// </summary>
        [Theory]
        [InlineData(RangeBoundaries.Default, 0, 0)]
        [InlineData(RangeBoundaries.LeftOpen, -1, 0)]
        [InlineData(RangeBoundaries.RightOpen, 0, 1)]
        [InlineData(RangeBoundaries.LeftOpen | RangeBoundaries.RightOpen, -1, 1)]
        public void Check_ExcludesOnlyOpenBounds(RangeBoundaries boundary, int atMin, int atMax)
        {
            var range = new PropertyValueRange<int>(0, 10, 1, boundary);

            Assert.Equal(atMin, range.Check(0));
            Assert.Equal(atMax, range.Check(10));
            Assert.Equal(0, range.Check(5));
            // Values past either end are outside whatever the boundary flags are.
            Assert.Equal(-1, range.Check(-1));
            Assert.Equal(1, range.Check(11));
        }

        [Fact]
        public void Check_NaN_CountsAsInRange()
        {
            // NaN is expected to count as inside the range for both double and float, not to be
            // rejected.
            Assert.Equal(0, new PropertyValueRange<double>(0, 1, 0.1).Check(double.NaN));
            Assert.Equal(0, new PropertyValueRange<float>(0, 1, 0.1f).Check(float.NaN));
        }

        [Fact]
        public void IncreaseAndDecrease_StepPrimitiveValuesWithoutClampingToTheBounds()
        {
            var range = new PropertyValueRange<int>(0, 10, 3);

            // 9 + 3 = 12 and 0 - 3 = -3, so a step can leave the range and callers must check the
            // result themselves.
            Assert.Equal(12, range.Increase(9));
            Assert.Equal(-3, range.Decrease(0));
        }

        [Fact]
        public void IncreaseAndDecrease_UseTheOperatorsOfNonPrimitiveTypes()
        {
            var range = new PropertyValueRange<decimal>(0m, 1m, 0.25m);

            // decimal is not a primitive type, so 0.5 ± 0.25 goes through its arithmetic
            // operators.
            Assert.Equal(0.75m, range.Increase(0.5m));
            Assert.Equal(0.25m, range.Decrease(0.5m));
        }
    
        [Fact]
        public void RangeValidator_RejectsValuesBelowOrAboveTheRange_AndWhenModifyingSetsTheLimit()
        {
            using (var grid = new PropertyGrid())
            {
                PropertyEnumerator row = Row(grid, typeof(int), 5);
                var validator = new PropertyValueRangeValidator(row, new PropertyValueRange<int>(0, 10, 1));

                // With modify false, a rejected value leaves the row at 5. With modify true, the
                // violated bound is written (0 for -1, 10 for 11), yet Check still returns false.
                Assert.True(validator.Check(10, false));
                Assert.False(validator.Check(-1, false));
                Assert.False(validator.Check(11, false));
                Assert.Equal(5, row.Property.Value.GetValue());

                Assert.False(validator.Check(-1, true));
                Assert.Equal(0, row.Property.Value.GetValue());
                Assert.False(validator.Check(11, true));
                Assert.Equal(10, row.Property.Value.GetValue());
            }
        }

        [Fact]
        public void GroupedRangeValidator_ConvertsTextToTheRangeTypeBeforeChecking()
        {
            using (var grid = new PropertyGrid())
            {
                var validator = new PropertyValueGroupedRangeValidator(
                    Row(grid, typeof(int), 5), new PropertyValueRange<int>(0, 10, 1));

                Assert.True(validator.Check("7", false));
                Assert.False(validator.Check("12", false));
                // Text that cannot be converted to int makes Check return false rather than throw.
                Assert.False(validator.Check("seven", false));
            }
        }

        [Fact]
        public void TextRangeValidator_ChecksTheTextLength()
        {
            using (var grid = new PropertyGrid())
            {
                // A double range also checks that the length is converted to the type of Max.
                var validator = new PropertyValueTextRangeValidator(
                    Row(grid, typeof(string), "abc"), new PropertyValueRange<double>(1, 5, 1));

                // Length 5 equals Max and passes. Length 0 is below Min 1 and length 6 is above
                // Max 5, so both fail.
                Assert.True(validator.Check("abcde", false));
                Assert.False(validator.Check(string.Empty, false));
                Assert.False(validator.Check("abcdef", false));
            }
        }

        /// <summary>
        /// Appends a root category with id 0 and, under it, a managed row with id 1 of the given
        /// type and initial value. It returns that row's enumerator for the validators.
        /// </summary>
        private static PropertyEnumerator Row(PropertyGrid grid, Type valueType, object value)
        {
            return grid.AppendManagedProperty(grid.AppendRootCategory(0, "Root"), 1, "Row", valueType, value, "");
        }
    }
}
