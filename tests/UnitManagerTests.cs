/*
 * Checks UnitManager's conversions between metric and imperial units, and that
 * MeasurementSystemChanged is raised only when the setting really changes.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Localization;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UnitManagerTests
    {
        [Fact]
        public void UnitManager_ConvertsBetweenMetricAndImperialAndReportsTheSwitch()
        {
            var manager = new UnitManager();
            int changes = 0;
            manager.MeasurementSystemChanged += (sender, e) => changes++;

            Measurement metric = manager.ReadUIMeasure(254, Unit.SILength.Millimeter);
            // With the metric system on, a value read in millimetres keeps its number.
            Assert.Equal(254, metric.MeasurementValue);

            manager.UsesMetricSystem = false;
            manager.UsesMetricSystem = false;
            // The second assignment sets the same value, so the event counts only one change.
            Assert.Equal(1, changes);

            Measurement shown = manager.WriteUIMeasure(metric);
            Assert.Same(Unit.ImperialLength.Inch, shown.Unit);
            // With imperial on, 254 mm is shown in inches: 254 / 25.4 = 10, compared to 9 decimal
            // places.
            Assert.Equal(10, shown.MeasurementValue, 9);
            Assert.Equal("in", shown.AbbrevationLabel);
            // With imperial on, reading 1 with Kilogram gives 0.4535924, the number of kilograms
            // in one pound.
            Assert.Equal(0.4535924, manager.ReadUIMeasure(1, Unit.SIWeight.Kilogram).MeasurementValue, 9);
            Assert.Equal(1.609344, new Measurement(1, Unit.ImperialLength.Mile).GetValueAs(Unit.SILength.Kilometer), 9);
            // A weight cannot be converted to a length, so ConvertAs returns null instead of
            // throwing.
            Assert.Null(new Measurement(1, Unit.SIWeight.Gram).ConvertAs(Unit.SILength.Meter));
        }
    }
}
