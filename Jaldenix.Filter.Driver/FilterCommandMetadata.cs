/*
 * Describes one filter command for the driver: its command code, the reply codes it expects, its
 * send and receive frame lengths, and its payload buffer.
 */
using System;

namespace Jaldenix.Filter.Driver
{
    public class FilterCommandMetadata
    {
        public FilterCommands FilterCommand { get; set; }
        public FilterCommands ExpectedCommandParameter { get; set; }
        public FilterCommands ExpectedResponseParameter { get; set; }
        public FilterCommands ExpectedCommandDataParameter { get; set; }
        public Byte SendFrameLength { get; set; }
        public Byte ExpectedReceiveFrameLength { get; set; }
        public Byte[] Data { get; set; }
    }
}
