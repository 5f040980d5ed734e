namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Errors shown on the error page.
    /// </summary>
    public enum FilterErrors
    {
        General = 1,
        Rotor = 2,
        Temperature = 3,
        Air = 4,
        AirPocket = Air,
        DryRunningProtection = 5
    }
}
