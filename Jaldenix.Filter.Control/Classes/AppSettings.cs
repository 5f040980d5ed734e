using System.Configuration;

namespace Jaldenix.Filter.Control.Classes
{
    /// <summary>
    /// Settings from the program's App.config.
    /// </summary>
    public static class AppSettings
    {
        public static bool IsBetaVersion
        {
            get { return bool.Parse(ConfigurationManager.AppSettings["IsBetaVersion"]); }
        }
    }
}
