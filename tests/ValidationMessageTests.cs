/*
 * Checks which error message ParameterManager.CreateValidationErrorMessage builds for a
 * value-range or text-length validator under each boundary setting, and the order of its
 * parameters. Each case builds a 1..10 int range, a PropertyValue shown as Speed that carries it,
 * and a validator with a null row. It then compares the message type and Parameters with the
 * constants.
 */
using System;
using System.Linq;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
using Xunit;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Tests
{
    public class ValidationMessageTests
    {
        /// <summary>
        /// Distinct constants let each expected parameter be traced to its source: 42 entered,
        /// Speed as the name, 1 and 10 as the bounds.
        /// </summary>
        private const int Entered = 42;
        private const string Name = "Speed";
        private const int Min = 1;
        private const int Max = 10;

        // expectedParameters names the message parameters in order: value, name, min, max.
        [Theory]
        [InlineData(false, RangeBoundaries.NoBoundaries, typeof(ValidationErrorMinMax), "value name min max")]
        [InlineData(false, RangeBoundaries.LeftOpen, typeof(ValidationErrorMinMaxLeftOpen), "name min max value")]
        [InlineData(false, RangeBoundaries.RightOpen, typeof(ValidationErrorMinMaxRightOpen), "name min max value")]
        [InlineData(false, RangeBoundaries.LeftOpen | RangeBoundaries.RightOpen, typeof(ValidationErrorMinMaxLefRightOpen), "value name min max")]
        [InlineData(true, RangeBoundaries.NoBoundaries, typeof(ValidationErrorTextLength), "name min")]
        [InlineData(true, RangeBoundaries.LeftOpen, typeof(ValidationErrorTextLengthLeftOpen), "name min max")]
        [InlineData(true, RangeBoundaries.RightOpen, typeof(ValidationErrorTextLength), "name min")]
        public void CreateValidationErrorMessage_PicksMessageByValidatorAndBoundaries(
            bool textValidator, RangeBoundaries boundary, Type expectedType, string expectedParameters)
        {
            // The single-open messages put the value last, while the closed and both-open messages
            // put it first. Text-length messages drop the value, and all but LeftOpen also drop
            // max.
            var range = new PropertyValueRange<int>(Min, Max, 1, boundary);
            var propertyValue = new PropertyValue("speed", 5) { DisplayName = Name, Range = range };
            // The validators get a null row because this case needs only their type and range.
            PropertyValueRangeValidator validator = textValidator
                ? new PropertyValueTextRangeValidator(null, range)
                : new PropertyValueRangeValidator(null, range);

            var message = ParameterManager.CreateValidationErrorMessage(propertyValue, validator, Entered);

            Assert.IsType(expectedType, message);
            // For example, "name min" becomes { "Speed", 1 }, which is compared in order with
            // message.Parameters.
            object[] expected = expectedParameters.Split(' ').Select(Parameter).ToArray();
            Assert.Equal(expected, message.Parameters.ToArray());
        }

        private static object Parameter(string key)
        {
            switch (key)
            {
                case "value": return Entered;
                case "name": return Name;
                case "min": return Min;
                // Any other key, in practice "max", maps to Max.
                default: return Max;
            }
        }
    }
}
