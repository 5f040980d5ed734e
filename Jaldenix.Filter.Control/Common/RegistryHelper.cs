using Microsoft.Win32;

namespace Jaldenix.Filter.Common
{
    public static class RegistryHelper
    {
        /// <summary>
        /// The key below HKEY_CURRENT_USER at the path, created when it is missing.
        /// </summary>
        public static RegistryKey GetSubKey(string path, bool writable)
        {
            return Registry.CurrentUser.CreateSubKey(path, writable);
        }
    }
}
