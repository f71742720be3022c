using System.Collections.Generic;
using ElriBex;
using Xunit;

namespace ElriBex.Tests
{
    public class WindowPositionTests
    {
        [Fact]
        public void ParsesSavedPositionAndPrintsIt()
        {
            WindowPosition position = WindowPosition.ParseFromString("10,20,300,400", ',');

            Assert.Equal(10, position.Left);
            Assert.Equal(20, position.Top);
            Assert.Equal(300, position.Height);
            Assert.Equal(400, position.Width);
            Assert.Equal("WindowPosition Left: 10 Top: 20 Height: 300 Width: 400", position.ToString());
        }

        [Fact]
        public void SettersRaisePropertyChangedWithTheirName()
        {
            WindowPosition position = new WindowPosition();
            List<string> names = new List<string>();
            position.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            position.Left = 1;
            position.Top = 2;
            position.Width = 3;
            position.Height = 4;

            Assert.Equal(new[] { "Left", "Top", "Width", "Height" }, names);
        }

        [Fact]
        public void ParseRefusesTextWithoutDelimiterAndLeavesMissingPartsNaN()
        {
            Assert.Null(WindowPosition.ParseFromString(null, ','));
            Assert.Null(WindowPosition.ParseFromString("10;20", ','));

            WindowPosition partial = WindowPosition.ParseFromString("10,x,300", ',');
            Assert.Equal(10, partial.Left);
            Assert.True(double.IsNaN(partial.Top));
            Assert.True(double.IsNaN(partial.Height));
            Assert.True(double.IsNaN(partial.Width));
        }
    }
}
