using System.Runtime.InteropServices;

namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// The pump's stored parameters of the bio and pulse modes, in the order the set commands
    /// send them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FilterSettingsData
    {
        /// <summary>Bio mode flow steps, 0..14.</summary>
        public byte FlowRateNight;
        public byte FlowRateDay;
        /// <summary>Pulse durations in seconds.</summary>
        public int HighDuration;
        public int LowDuration;
        /// <summary>Pulse flow steps, 0..14.</summary>
        public byte FlowRateHigh;
        public byte FlowRateLow;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
    }
}
