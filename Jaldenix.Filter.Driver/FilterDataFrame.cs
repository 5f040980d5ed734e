using System;

namespace Jaldenix.Filter.Driver
{
    /// <summary>
    /// One frame read from the pump: its bus address, its command and its payload.
    /// </summary>
    public class FilterDataFrame
    {
        public Byte Address { get; set; }
        public FilterCommands Command { get; set; }
        public Byte[] Data { get; set; }
    }
}
