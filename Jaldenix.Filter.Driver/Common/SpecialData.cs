using System.Runtime.InteropServices;

namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Payload of the 68 byte special-data frame: the clock time it was written at and the start
    /// time of the bio mode's day.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpecialData
    {
        public byte Hour;
        public byte Minute;
        public byte StartHour;
        public byte StartMinute;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public byte[] Reserved;
    }
}
