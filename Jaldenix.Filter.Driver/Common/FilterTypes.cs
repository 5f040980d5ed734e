namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Filter models; the value is 2000 plus the type byte the pump reports.
    /// </summary>
    public enum FilterTypes
    {
        Filter_2074_2274 = 2074
    }
}
