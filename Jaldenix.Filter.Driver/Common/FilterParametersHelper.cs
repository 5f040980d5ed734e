namespace Jaldenix.Filter.Common
{
    public static class FilterParametersHelper
    {
        /// <summary>
        /// Flow in l/h at the highest of the 15 steps.
        /// </summary>
        private const float RatedFlow_2074_2274 = 1250f;

        /// <summary>
        /// Flow at step 1..15, in l/h for Metric and in gal/h for Imperial/American.
        /// </summary>
        public static float CalculateFlow(FilterTypes filterType, int step, UnitSystems unitSystem)
        {
            float flow = RatedFlow_2074_2274 * step / 15;
            if (unitSystem == UnitSystems.Imperial)
            {
                flow = flow / Constants.LitersInGallon;
            }
            return flow;
        }
    }
}
