/*
 * Checks that flow grows linearly with the step, step 1 being a fifteenth of step 15, and that the
 * imperial figure is the metric one divided by LitersInGallon, to three decimals.
 */
using Jaldenix.Filter.Common;
using Xunit;

namespace Jaldenix.Filter.Tests
{
    public class FilterParametersHelperTests
    {
        [Fact]
        public void FlowPerUnitSystem()
        {
            float litres = FilterParametersHelper.CalculateFlow(FilterTypes.Filter_2074_2274, 15, UnitSystems.Metric);
            float gallons = FilterParametersHelper.CalculateFlow(FilterTypes.Filter_2074_2274, 15, UnitSystems.Imperial);

            Assert.Equal(litres / 15, FilterParametersHelper.CalculateFlow(FilterTypes.Filter_2074_2274, 1, UnitSystems.Metric), 3);
            Assert.Equal(litres / Constants.LitersInGallon, gallons, 3);
        }
    }
}
