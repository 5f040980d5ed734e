using System.Runtime.InteropServices;

namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Payload of the 60 byte actual-data frame: the pump's current readings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FilterData
    {
        /// <summary>Set flow step, 0..14.</summary>
        public byte SollStep;
        public byte PumpeOn;
        /// <summary>Mode bits, decoded by GetOperationalMode.</summary>
        public short PumpeMode;
        /// <summary>Minutes since the last service.</summary>
        public int ActualTime;
        /// <summary>Hours until the next service.</summary>
        public int WartungHours;
        public ushort Drehzahl;
        /// <summary>Running time in minutes.</summary>
        public int RunTime;
        /// <summary>Flow in 1/100 l/min.</summary>
        public ushort DFS;
        /// <summary>Rotor frequency in 1/100 Hz.</summary>
        public ushort Frequenz;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)]
        public byte[] Reserved;
    }
}
