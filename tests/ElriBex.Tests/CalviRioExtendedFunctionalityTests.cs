using System;
using ElriBex;
using Xunit;

namespace ElriBex.Tests
{
    public class CalviRioExtendedFunctionalityTests
    {
        [Fact]
        public void ParsesLooseText()
        {
            bool flag;
            Assert.True(CalviRioExtendedFunctionality.TryParseBool("true", out flag));
            Assert.True(flag);

            int number;
            Assert.True(CalviRioExtendedFunctionality.TryParseInt("42", -1, out number));
            Assert.Equal(42, number);

            int? nullable;
            Assert.True(CalviRioExtendedFunctionality.TryParseNullableInt("0", out nullable));
            Assert.Equal(0, nullable);

            double real;
            Assert.True(CalviRioExtendedFunctionality.TryParseDouble("1.5", out real));
            Assert.Equal(1.5, real);

            DateTime? date;
            Assert.True(CalviRioExtendedFunctionality.TryParseDateTime("2020-01-31", out date));
            Assert.Equal(new DateTime(2020, 1, 31), date);
        }

        [Fact]
        public void TextThatIsNoValueFails()
        {
            bool flag;
            Assert.False(CalviRioExtendedFunctionality.TryParseBool("abc", true, out flag));
            Assert.True(flag);
            Assert.False(CalviRioExtendedFunctionality.TryParseBool(null, true, out flag));
            Assert.True(flag);

            int number;
            Assert.False(CalviRioExtendedFunctionality.TryParseInt("abc", -1, out number));
            Assert.Equal(-1, number);

            int? nullable;
            Assert.False(CalviRioExtendedFunctionality.TryParseNullableInt("abc", out nullable));
            Assert.Null(nullable);

            double real;
            Assert.False(CalviRioExtendedFunctionality.TryParseDouble("abc", out real));
            Assert.True(double.IsNaN(real));

            DateTime? date;
            Assert.False(CalviRioExtendedFunctionality.TryParseDateTime("abc", out date));
            Assert.Null(date);
        }

        [Fact]
        public void OneMeansTrueAndBoxedBoolPassesThrough()
        {
            bool flag;
            Assert.True(CalviRioExtendedFunctionality.TryParseBool("1", out flag));
            Assert.True(flag);
            Assert.True(CalviRioExtendedFunctionality.TryParseBool(true, out flag));
            Assert.True(flag);
        }

        [Fact]
        public void IntEqualToTheDefaultCountsAsFailure()
        {
            int number;
            Assert.False(CalviRioExtendedFunctionality.TryParseInt("7", 7, out number));
            Assert.Equal(7, number);
        }

        [Fact]
        public void AlreadyTypedValuesPassAndOtherTypesAreRefused()
        {
            int number;
            Assert.True(CalviRioExtendedFunctionality.TryParseInt(5, -1, out number));
            Assert.Equal(5, number);
            DateTime? date;
            Assert.True(CalviRioExtendedFunctionality.TryParseDateTime(new DateTime(2020, 1, 31), out date));
            Assert.Equal(new DateTime(2020, 1, 31), date);
            Assert.False(CalviRioExtendedFunctionality.TryParseInt(5.5f, -1, out number));
        }

        [Fact]
        public void DateWithDayFirstIsReordered()
        {
            DateTime? date;
            Assert.True(CalviRioExtendedFunctionality.TryParseDateTime("31.01.2020", out date));
            Assert.Equal(new DateTime(2020, 1, 31), date);
        }
    }
}
