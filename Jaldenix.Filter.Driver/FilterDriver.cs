using System;
using System.IO.Ports;

namespace Jaldenix.Filter.Driver
{
    /// <summary>
    /// Frames commands on the serial port and reads the pump's replies. A frame is the start
    /// byte, the bus address, the whole frame length and the command, then the payload. One
    /// exchange at a time holds the port.
    /// </summary>
    public class FilterDriver
    {
        public const int HeaderLength = 4;

        private const byte StartByte = 0x02;
        private const int ReadTimeout = 500;

        private static FilterDriver instance;
        private static readonly object _sync = new object();
        private static SerialPort _port;
        private static bool _isFtdi;

        private FilterDriver()
        {
        }

        /// <summary>
        /// Creates the driver; isFtdi chooses the bus device, which echoes every frame it sends.
        /// </summary>
        public static void CreateInstance(bool isFtdi)
        {
            lock (_sync)
            {
                instance = new FilterDriver();
                _isFtdi = isFtdi;
            }
        }

        public static FilterDriver Instance
        {
            get { return instance; }
        }

        public static void SetDeviceType(bool isFtdi)
        {
            lock (_sync)
            {
                _isFtdi = isFtdi;
            }
        }

        public static void InitializePort(string portName)
        {
            lock (_sync)
            {
                _port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One)
                {
                    ReadTimeout = ReadTimeout,
                    WriteTimeout = ReadTimeout
                };
                _port.Open();
            }
        }

        public static void UnInitializePort()
        {
            lock (_sync)
            {
                if (_port != null)
                {
                    _port.Close();
                    _port = null;
                }
            }
        }

        /// <summary>
        /// Moves the link to another port.
        /// </summary>
        public static void ChangePortName(string portName)
        {
            lock (_sync)
            {
                UnInitializePort();
                InitializePort(portName);
            }
        }

        public void ProgramShuttingDown()
        {
            UnInitializePort();
        }

        /// <summary>
        /// Sends the command to the bus address and reads the reply. A reply that fails the check
        /// is returned too; no reply within the read timeout throws TimeoutException.
        /// </summary>
        public FilterResponse ExecuteFilterCommand(FilterCommandMetadata command, bool isBroadcast, int address)
        {
            lock (_sync)
            {
                if (_port == null)
                {
                    throw new InvalidOperationException("No port is open.");
                }

                byte[] frame = new byte[command.SendFrameLength];
                frame[0] = StartByte;
                frame[1] = (byte)address;
                frame[2] = command.SendFrameLength;
                frame[3] = (byte)command.FilterCommand;
                Array.Copy(command.Data, 0, frame, HeaderLength, frame.Length - HeaderLength);

                _port.DiscardInBuffer();
                _port.Write(frame, 0, frame.Length);
                if (_isFtdi)
                {
                    // The bus device echoes the frame just sent.
                    ReadBytes(frame.Length);
                }

                byte[] header = ReadBytes(HeaderLength);
                FilterDataFrame reply = new FilterDataFrame()
                {
                    Address = header[1],
                    Command = (FilterCommands)header[3],
                    Data = ReadBytes(Math.Max(0, header[2] - HeaderLength))
                };

                bool successful;
                if (command.ExpectedResponseParameter != 0)
                {
                    successful = reply.Command == command.ExpectedResponseParameter &&
                        reply.Data.Length > 0 && reply.Data[0] == (byte)command.ExpectedCommandDataParameter;
                }
                else
                {
                    successful = reply.Command == command.ExpectedCommandParameter;
                }

                return new FilterResponse()
                {
                    // Any device answers a broadcast; otherwise the addressed one must.
                    ResponseSuccessful = successful && (isBroadcast || reply.Address == address),
                    FilterDataFrame = reply
                };
            }
        }

        private static byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                read += _port.Read(buffer, read, count - read);
            }
            return buffer;
        }
    }
}
