// Stand-in for the filter pump: a console program that is the pump on the other end of the
// serial link. It reads the frames that the driver sends, answers those addressed to the filter
// (96) or to everyone (255), keeps the pump's state and reports it back. With --echo it first
// sends every frame it receives back, as the bus device does.
//
// Usage: PumpStandIn <port> [--echo]
using System;
using System.Diagnostics;
using System.IO.Ports;

namespace Jaldenix.Filter.PumpStandIn
{
    public static class Program
    {
        private const byte StartByte = 0x02;
        private const byte FilterAddress = 96;
        private const byte BroadcastAddress = 255;
        private const int HeaderLength = 4;

        private const byte GetDeviceId = 0x01;
        private const byte GetPumpVersion = 0x02;
        private const byte GetActualData = 0x10;
        private const byte GetParameterData = 0x11;
        private const byte ReadSpecialData = 0x12;
        private const byte WriteSpecialData = 0x13;
        private const byte SetMode = 0x20;
        private const byte SetNormalMode = 0x21;
        private const byte SetNocturnalMode = 0x22;
        private const byte SetPulsMode = 0x23;
        private const byte SetKey = 0x24;
        private const byte SendAck = 0x80;
        private const byte SendActualData = 0x90;
        private const byte SendParameterData = 0x91;

        private const byte KeyUp = 0x01;
        private const byte KeyDown = 0x02;

        private const short ModeNormal = 0x0001;
        private const short ModeManual = 0x0008;

        private const byte TypeByte = 74;
        private const byte FirmwareMajor = 1;
        private const byte FirmwareMinor = 7;
        private const float RatedFlow = 1250f;
        private const int ServiceIntervalHours = 4320;

        private static byte _step = 4;
        private static short _mode = ModeNormal;
        private static byte _flowRateDay = 10;
        private static byte _flowRateNight = 3;
        private static int _highDuration = 30;
        private static int _lowDuration = 10;
        private static byte _flowRateHigh = 12;
        private static byte _flowRateLow = 2;
        private static byte[] _specialData = new byte[64];
        private static readonly Stopwatch _running = Stopwatch.StartNew();

        public static void Main(string[] args)
        {
            bool echo = Array.IndexOf(args, "--echo") >= 0;
            using (SerialPort port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One))
            {
                port.ReadTimeout = SerialPort.InfiniteTimeout;
                port.Open();
                Console.WriteLine("Pump stand-in answering on {0}{1}", args[0], echo ? " with echo" : string.Empty);
                while (true)
                {
                    byte[] frame = ReadFrame(port);
                    if (echo)
                    {
                        port.Write(frame, 0, frame.Length);
                    }
                    if (frame[1] == FilterAddress || frame[1] == BroadcastAddress)
                    {
                        byte[] reply = Answer(frame[3], new ArraySegment<byte>(frame, HeaderLength, frame.Length - HeaderLength).ToArray());
                        port.Write(reply, 0, reply.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Skips to the next start byte, then reads the frame as long as its length byte says.
        /// </summary>
        private static byte[] ReadFrame(SerialPort port)
        {
            while (port.ReadByte() != StartByte)
            {
            }
            byte address = (byte)port.ReadByte();
            byte length = (byte)port.ReadByte();
            byte[] frame = new byte[Math.Max((int)length, HeaderLength)];
            frame[0] = StartByte;
            frame[1] = address;
            frame[2] = length;
            for (int i = 3; i < frame.Length; i++)
            {
                frame[i] = (byte)port.ReadByte();
            }
            return frame;
        }

        private static byte[] Answer(byte command, byte[] data)
        {
            switch (command)
            {
                case GetDeviceId:
                    return Reply(SendAck, 6, new byte[] { FirmwareMajor, FirmwareMinor });
                case GetPumpVersion:
                    return Reply(SendAck, 6, new byte[] { 1, TypeByte });
                case GetActualData:
                    return Reply(SendActualData, 56, ActualData());
                case GetParameterData:
                    return Reply(SendParameterData, 32, ParameterData());
                case ReadSpecialData:
                    return Reply(ReadSpecialData, 64, _specialData);
                case WriteSpecialData:
                    _specialData = (byte[])data.Clone();
                    break;
                case SetMode:
                    _mode = BitConverter.ToInt16(data, 0);
                    break;
                case SetNormalMode:
                    _step = data[0];
                    _mode = ModeNormal;
                    break;
                case SetNocturnalMode:
                    _flowRateNight = data[0];
                    _flowRateDay = data[1];
                    break;
                case SetPulsMode:
                    _highDuration = BitConverter.ToInt32(data, 0);
                    _lowDuration = BitConverter.ToInt32(data, 4);
                    _flowRateHigh = data[8];
                    _flowRateLow = data[9];
                    break;
                case SetKey:
                    if (_mode == ModeManual && data[0] == KeyUp && _step < 14)
                    {
                        _step++;
                    }
                    else if (_mode == ModeManual && data[0] == KeyDown && _step > 0)
                    {
                        _step--;
                    }
                    break;
            }
            return Reply(SendAck, 2, new byte[] { command });
        }

        private static byte[] ActualData()
        {
            int minutes = (int)_running.Elapsed.TotalMinutes;
            float flowPerHour = RatedFlow * (_step + 1) / 15;
            ushort frequency = (ushort)((_step + 1) * 400);
            byte[] data = new byte[56];
            data[0] = _step;
            data[1] = 1;
            BitConverter.GetBytes(_mode).CopyTo(data, 2);
            BitConverter.GetBytes(minutes).CopyTo(data, 4);
            BitConverter.GetBytes(ServiceIntervalHours - minutes / 60).CopyTo(data, 8);
            BitConverter.GetBytes((ushort)(frequency * 60 / 100)).CopyTo(data, 12);
            BitConverter.GetBytes(minutes).CopyTo(data, 14);
            BitConverter.GetBytes((ushort)(flowPerHour / 60 * 100)).CopyTo(data, 18);
            BitConverter.GetBytes(frequency).CopyTo(data, 20);
            return data;
        }

        private static byte[] ParameterData()
        {
            byte[] data = new byte[32];
            data[0] = _flowRateNight;
            data[1] = _flowRateDay;
            BitConverter.GetBytes(_highDuration).CopyTo(data, 2);
            BitConverter.GetBytes(_lowDuration).CopyTo(data, 6);
            data[10] = _flowRateHigh;
            data[11] = _flowRateLow;
            return data;
        }

        private static byte[] Reply(byte command, int payloadLength, byte[] payload)
        {
            byte[] reply = new byte[HeaderLength + payloadLength];
            reply[0] = StartByte;
            reply[1] = FilterAddress;
            reply[2] = (byte)reply.Length;
            reply[3] = command;
            Array.Copy(payload, 0, reply, HeaderLength, Math.Min(payload.Length, payloadLength));
            return reply;
        }
    }
}
