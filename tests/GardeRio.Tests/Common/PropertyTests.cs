/*
 * K3: Property<T> change notification and the valid-value event.
 */
using System.Collections.Generic;
using GardeRio.Common.Core;
using Xunit;

namespace GardeRio.Tests.Common
{
    /// <summary>
    /// Checks when Property&lt;T&gt; raises PropertyChanged and ValidValueChanged.
    /// </summary>
    public class PropertyTests
    {
        [Theory]
        [InlineData(false, 2)]
        [InlineData(true, 3)]
        public void NotifiesOncePerChangeAndForAnEqualValueOnlyWithIgnore(bool ignore, int expected)
        {
            // The expected counts pin down the flag. Without it, the repeated 5 raises nothing (5,
            // then 6, gives 2). With it, every set raises the event (3).
            var property = new Property<int>(ignore);
            int count = 0;
            property.PropertyChanged += (s, e) => { if (e.PropertyName == "Value") count++; };
            property.Value = 5;
            property.Value = 5;
            property.Value = 6;
            Assert.Equal(expected, count);
        }

        [Fact]
        public void ValidValueChangedOnlyForAValidValue()
        {
            // The predicate decides which values count as valid.
            var property = new Property<int>(x => x > 0);
            var valid = new List<int>();
            property.ValidValueChanged += valid.Add;
            property.Value = -1;
            property.Value = 3;
            // -1 fails x > 0, so only 3 reaches ValidValueChanged.
            Assert.Equal(new[] { 3 }, valid);
        }
    }
}
