/*
 * Exposes the filter's operations as method calls on one shared controller. Each command fills a
 * 128-byte payload, wraps it in a FilterCommandMetadata with the expected reply codes and frame
 * lengths, sends it through the FilterDriver singleton, and turns the FilterResponse into a bool,
 * a number, a string or a structure deserialized by MarshallHelper. CreateInstance must run once
 * before Instance is read, and it also creates the driver. Port selection and release go through
 * static FilterDriver members. The public methods that send commands raise IsExecutingCommand for
 * their duration, under the same lock used for creation, unless a read is called with
 * isSingleCommand false.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Jaldenix.Filter.Common;

namespace Jaldenix.Filter.Driver
{
    public class FilterController
    {
        #region Singleton objects
        /// <summary>
        /// Holds the only controller. Only CreateInstance sets it, and Instance reads it, throwing
        /// while it is still null.
        /// </summary>
        private static volatile FilterController instance;
        /// <summary>
        /// A single lock object shared by instance creation and both IsExecutingCommand accessors,
        /// so all three contend on the same monitor.
        /// </summary>
        private static object _sync = new Object();
        #endregion

        #region Private variables
        /// <summary>
        /// Cached from FilterDriver.Instance in the constructor. Every command is sent through this
        /// object, while port and device-type setup use static FilterDriver members instead.
        /// </summary>
        private FilterDriver _filterDriver;
        /// <summary>
        /// Backing flag for IsExecutingCommand; it is read and written only while _sync is held.
        /// </summary>
        private bool _isExecutingCommand;
        #endregion

        #region Constructors
        private FilterController()
        {

            // The driver singleton is created here, before FilterDriver.Instance is read on the
            // next line, so building the controller is also what brings the driver into being.
            FilterDriver.CreateInstance(false);
            _filterDriver = FilterDriver.Instance;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Set object
        /// </summary>
        public static void CreateInstance()
        {
            // A second call throws instead of replacing the instance, so the controller and the
            // driver created in its constructor are built only once.
            if (instance != null)
            {
                throw new Exception("Object already created");
            }
            else
            {
                lock (_sync)
                {
                    // The constructor runs inside the lock, so driver creation also happens while
                    // _sync is held.
                    instance = new FilterController();
                }
            }
        }

        /// <summary>
        /// Property to return the instance of object
        /// </summary>
        public static FilterController Instance
        {
            get
            {
                // Callers must have run CreateInstance first; until then every read throws rather
                // than returning null.
                if (instance == null)
                {
                    throw new Exception("Object not created");
                }
                return instance;
            }
        }

        /// <summary>
        /// To set the kind of device used for the port
        /// </summary>
        /// <param name="isFtdi"></param>
        public void SetDeviceType(bool isFtdi)
        {
            FilterDriver.SetDeviceType(isFtdi);
        }

        /// <summary>
        /// To change the serial port on the fly
        /// </summary>
        /// <param name="portName"></param>
        public void ChangePortName(string portName)
        {
            // Switches the port through the driver without the release step that
            // InitializeFilterDriver performs first.
            FilterDriver.ChangePortName(portName);
        }

        /// <summary>
        /// To start the filter driver to send data to port
        /// </summary>
        /// <param name="portName"></param>
        public void InitializeFilterDriver(string portName)
        {
            // Releasing any current port before opening the new one lets this be called again, for
            // example to reconnect on a different port name.
            FilterDriver.UnInitializePort();
            FilterDriver.InitializePort(portName);
        }

        /// <summary>
        /// To release the port currently in use
        /// </summary>
        public void UninitializeCurrentPort()
        {
            FilterDriver.UnInitializePort();
        }

        /// <summary>
        /// Attach the serial port shutdown event to the driver
        /// </summary>
        /// <param name="attach"></param>
        public void AttachToProgramShutdownEvent(Action<EventHandler> attach)
        {
            // The caller decides how to subscribe, for example with a lambda that adds the handler
            // to an application exit event; the controller only hands over OnProgramShuttingDown.
            attach(OnProgramShuttingDown);
        }

        #endregion

        #region Property
        public bool IsExecutingCommand
        {
            get
            {
                // The getter also locks, so a reader on another thread sees the latest value
                // written by a command method.
                lock (_sync)
                {
                    return _isExecutingCommand;
                }
            }
            set
            {
                lock (_sync)
                {
                    _isExecutingCommand = value;
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Actions to take when shutting down the program
        /// </summary>
        private void OnProgramShuttingDown(object o, EventArgs e)
        {
            // Forwards shutdown to the cached driver instance rather than to the static port
            // methods.
            _filterDriver.ProgramShuttingDown();
        }
        #endregion

        #region Commands

        public bool SetKey(FilterKeys filterKey)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetKey");
            // The flag is cleared once the driver returns, whatever the reply. IncreaseManualFlow
            // and DecreaseManualFlow also raise and clear it around this call.
            IsExecutingCommand = true;
            // Only the first byte, the key code, is filled; the remaining 127 bytes stay zero.
            byte[] cmdData = new byte[128];
            cmdData[0] = (byte)filterKey;

            // Write commands name REP_SEND_ACK as the expected response and repeat their own
            // command as the expected command data, whereas reads set ExpectedCommandParameter
            // instead.
            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_SET_KEY,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_SET_KEY,
                ExpectedReceiveFrameLength = 6,
                SendFrameLength = 5,
                Data = cmdData
            };

            // The false and 96 are passed unchanged by almost every command; only
            // GetFilterFirmwareVersion sends true and 255.
            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            IsExecutingCommand = false;
            if (response.ResponseSuccessful)
            {
                return true;
            }
            return false;
        }

        public bool SetConstantFlow(int constantFlow)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetConstantFlow");
            IsExecutingCommand = true;
            // Created up front so that an out-of-range value skips the send and still reaches the
            // check below, where ResponseSuccessful is false by default.
            FilterResponse response = new FilterResponse();
            // Only 0 to 14 inclusive are sent; for example, 15 or -1 sends nothing and returns
            // false.
            if (constantFlow >= 0 && constantFlow <= 14)
            {
                byte[] cmdData = new byte[128];
                cmdData[0] = (byte)constantFlow;

                FilterCommandMetadata command = new FilterCommandMetadata()
                {
                    FilterCommand = FilterCommands.CMD_SET_NORMALMODE,
                    ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                    ExpectedCommandDataParameter = FilterCommands.CMD_SET_NORMALMODE,
                    ExpectedReceiveFrameLength = 6,
                    SendFrameLength = 5,
                    Data = cmdData
                };

                response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            }
            IsExecutingCommand = false;
            if (response.ResponseSuccessful)
            {
                return true;
            }
            return false;
        }

        public bool SetManualMode()
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetManualMode");
            // The nested SetConstantFlow clears the flag when it ends, so it is set again for the
            // pump-mode commands and pauses that follow.
            IsExecutingCommand = true;
            //First set the constant flow mode
            SetConstantFlow(0);
            IsExecutingCommand = true;
            //Delay then send command again
            Thread.Sleep(200);
            //Then we send a request to set manual mode
            SetPumpMode(PumpModes.PM_REGLOFF);
            Thread.Sleep(200);
            // The results of SetConstantFlow and of the first SetPumpMode are ignored; only this
            // second PM_REGLOFF request decides the return value.
            bool result = SetPumpMode(PumpModes.PM_REGLOFF);
            IsExecutingCommand = false;
            return result;
        }

        public bool IncreaseManualFlow()
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC IncreaseManualFlow");
            IsExecutingCommand = true;

            // SetKey clears the flag itself when it ends, and the next line clears it again, so
            // the flag is false on return either way.
            bool response = SetKey(FilterKeys.KEY_UP);
            IsExecutingCommand = false;
            return response;
        }

        public bool DecreaseManualFlow()
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC DecreaseManualFlow");
            IsExecutingCommand = true;

            bool response = SetKey(FilterKeys.KEY_DOWN);
            IsExecutingCommand = false;
            return response;
        }

        public bool SetBioMode(int flowRateDay, int flowRateNight, short startHour, short startMinute)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetBioMode");
            IsExecutingCommand = true;

            // The result of switching to PM_NACHT is not checked, so the return value reflects
            // only the nocturnal-mode command below.
            SetPumpMode(PumpModes.PM_NACHT);

            // Read once, so the delay computed here and the current time written in the
            // special-data command come from the same clock reading.
            DateTime dateTime = DateTime.Now;

            //Convert current time into total minutes
            short TotalMinutesCurrentTime = (short)((dateTime.Hour * 60) + dateTime.Minute);
            short TotalMinutesRequestedTime = (short)((startHour * 60) + startMinute);
            // A start time earlier than now is taken as tomorrow. At 22:30 (1350) with a start of
            // 06:15 (375), the delay is 1440 - 1350 + 375 = 465 minutes. A start equal to now
            // gives 0, not a full day.
            bool TotalMinutesRequestedTimeIsInNextDay = TotalMinutesRequestedTime < TotalMinutesCurrentTime;
            if (TotalMinutesRequestedTimeIsInNextDay)
            {
                TotalMinutesRequestedTime = (short)((60 * 24) - TotalMinutesCurrentTime + TotalMinutesRequestedTime);
            }
            else
            {
                // Same-day case: at 08:00 (480) with a start of 09:30 (570), the delay is 90
                // minutes.
                TotalMinutesRequestedTime = (short)(TotalMinutesRequestedTime - TotalMinutesCurrentTime);
            }

            //Next we need to convert it into a 2 byte short number to store the total minutes
            Byte shortLow = (byte)TotalMinutesRequestedTime;
            // The delay goes out low byte first: 465 is 0x01D1, so 0xD1 goes to index 2 and 0x01
            // to index 3. For hours 0 to 23 and minutes 0 to 59, the delay stays between 0 and
            // 1439.
            Byte shortHigh = (byte)(TotalMinutesRequestedTime >> 8);

            // Flow rates keep only their low byte, so 300 is sent as 44.
            Byte loByteFlowday = (byte)flowRateDay;
            Byte loByteFlownight = (byte)flowRateNight;

            byte[] cmdData = new byte[128];
            // The night flow comes first, then the day flow, the reverse of the parameter order.
            cmdData[0] = loByteFlownight;
            cmdData[1] = loByteFlowday;
            cmdData[2] = shortLow;
            cmdData[3] = shortHigh;

            // Unlike the other set commands, this one expects an 8-byte reply.
            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_SET_NOCTURNALMODE,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_SET_NOCTURNALMODE,
                ExpectedReceiveFrameLength = 8,
                SendFrameLength = 8,
                Data = cmdData
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);

            //Lastly, we need to set the time that bio mode was started.
            int hour = dateTime.Hour;
            int minute = dateTime.Minute;

            // A fresh buffer, so no nocturnal-mode bytes carry over. Its layout matches
            // SetSpecialFilterData: current hour, current minute, start hour, start minute.
            cmdData = new byte[128];
            cmdData[0] = (byte)hour;
            cmdData[1] = (byte)minute;
            cmdData[2] = (byte)startHour;
            cmdData[3] = (byte)startMinute;

            command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_WRITE_SPECIALDATA,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_WRITE_SPECIALDATA,
                ExpectedReceiveFrameLength = 6,
                SendFrameLength = 68,
                Data = cmdData
            };

            // The reply to this write is discarded and does not affect the result.
            _filterDriver.ExecuteFilterCommand(command, false, 96);
            IsExecutingCommand = false;
            if (response.ResponseSuccessful)
            {
                return true;
            }
            return false;
        }

        public bool SetPulseMode(int flowRateHigh, int flowRateLow, int highDuration, int lowDuration)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetPulseMode");
            IsExecutingCommand = true;
            // As in SetBioMode, the result of the mode switch is not checked.
            SetPumpMode(PumpModes.PM_PULS);

            // BitConverter yields four bytes in the machine's byte order, as
            // BitConverter.IsLittleEndian reports. They are copied whole to indices 0 to 3 (high
            // duration) and 4 to 7 (low duration).
            Byte[] arrayDurationHigh = BitConverter.GetBytes(highDuration);
            Byte[] arrayDurationLow = BitConverter.GetBytes(lowDuration);

            // Each flow rate keeps only its low byte: the high flow goes to index 8 and the low
            // flow to index 9.
            Byte loByteFlowHigh = (byte)flowRateHigh;
            Byte loByteFlowLow = (byte)flowRateLow;

            byte[] cmdData = new byte[128];

            Array.Copy(arrayDurationHigh, 0, cmdData, 0, 4);
            Array.Copy(arrayDurationLow, 0, cmdData, 4, 4);
            cmdData[8] = loByteFlowHigh;
            cmdData[9] = loByteFlowLow;

            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_SET_PULSMODE,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_SET_PULSMODE,
                ExpectedReceiveFrameLength = 6,
                SendFrameLength = 14,
                Data = cmdData
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            IsExecutingCommand = false;
            if (response.ResponseSuccessful)
            {
                return true;
            }
            return false;
        }

        public bool SetSpecialFilterData(int startHour, int startMinute)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetSpecialFilterData");
            IsExecutingCommand = true;
            // The hour and minute values are cast to byte without a range check, so a startHour of
            // 256 would be sent as 0.
            DateTime dateTime = DateTime.Now;
            int hour = dateTime.Hour;
            int minute = dateTime.Minute;

            byte[] cmdData = new byte[128];
            cmdData[0] = (byte)hour;
            cmdData[1] = (byte)minute;
            cmdData[2] = (byte)startHour;
            cmdData[3] = (byte)startMinute;

            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_WRITE_SPECIALDATA,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_WRITE_SPECIALDATA,
                ExpectedReceiveFrameLength = 6,
                SendFrameLength = 68,
                Data = cmdData
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            IsExecutingCommand = false;
            if (response.ResponseSuccessful)
            {
                return true;
            }
            return false;
        }

        public FilterData GetFilterData()
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC GetFilterData");
            IsExecutingCommand = true;
            // No parameters are sent: the 128-byte buffer stays zero, and only the expected reply
            // code REP_SEND_ACTUALDATA is set.
            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_GET_ACTUALDATA,
                ExpectedCommandParameter = FilterCommands.REP_SEND_ACTUALDATA,
                ExpectedReceiveFrameLength = 60,
                SendFrameLength = 5,
                Data = new byte[128]
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            FilterDataFrame data = response.FilterDataFrame;
            // The frame's Data goes straight to MarshallHelper without checking
            // ResponseSuccessful.
            FilterData filterData = MarshallHelper.DeserializeStructure<FilterData>(data.Data);
            IsExecutingCommand = false;
            return filterData;
        }

        public SpecialData GetSpecialFilterData(bool isSingleCommand = true)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC GetSpecialFilterData");
            // With isSingleCommand false, the caller owns IsExecutingCommand, so this read neither
            // raises nor clears it within a longer sequence.
            if (isSingleCommand)
            {
                IsExecutingCommand = true;
            }
            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_READ_SPECIALDATA,
                ExpectedCommandParameter = FilterCommands.CMD_READ_SPECIALDATA,
                ExpectedReceiveFrameLength = 68,
                SendFrameLength = 5,
                Data = new byte[128]
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            FilterDataFrame data = response.FilterDataFrame;
            SpecialData filterSpecialData = MarshallHelper.DeserializeStructure<SpecialData>(data.Data);
            if (isSingleCommand)
            {
                IsExecutingCommand = false;
            }
            return filterSpecialData;
        }
        public FilterSettingsData GetFilterSettingsData(bool isSingleCommand = true)
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC GetFilterSettingsData");
            if (isSingleCommand)
            {
                IsExecutingCommand = true;
            }

            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_GET_PARAMETERDATA,
                ExpectedCommandParameter = FilterCommands.REP_SEND_PARAMETERDATA,
                ExpectedReceiveFrameLength = (Byte)(Marshal.SizeOf(typeof(FilterSettingsData)) + FilterDriver.HeaderLength),
                SendFrameLength = 5,
                Data = new byte[128]
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            FilterDataFrame data = response.FilterDataFrame;
            FilterSettingsData filterSettingsData = MarshallHelper.DeserializeStructure<FilterSettingsData>(data.Data);
            if (isSingleCommand)
            {
                IsExecutingCommand = false;
            }

            return filterSettingsData;
        }     

        public int GetFilterDeviceType()
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC GetFilterDeviceType");
            IsExecutingCommand = true;
            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_GET_PUMPVERSION,
                ExpectedCommandParameter = FilterCommands.REP_SEND_ACK,
                ExpectedReceiveFrameLength = 10,
                SendFrameLength = 5,
                Data = new byte[128]
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            FilterDataFrame data = response.FilterDataFrame;
            IsExecutingCommand = false;
            // The device type is 2000 plus the second data byte, so a byte of 17 gives 2017; the
            // first byte is not used.
            return 2000 + data.Data[1];
        }

        public string GetFilterFirmwareVersion()
        {
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC GetFilterFirmwareVersion");
            IsExecutingCommand = true;
            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_GET_DEVICEID,
                ExpectedCommandParameter = FilterCommands.REP_SEND_ACK,
                ExpectedReceiveFrameLength = 10,
                SendFrameLength = 5,
                Data = new byte[128]
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, true, 255);
            FilterDataFrame data = response.FilterDataFrame;
            Byte firmwareVersion1 = data.Data[0];
            Byte firmwareVersion2 = data.Data[1];
            IsExecutingCommand = false;
            // The two bytes are joined with a dot and not padded, so 3 and 7 give "3.7", and 3 and
            // 10 give "3.10".
            return String.Format("{0}.{1}", firmwareVersion1, firmwareVersion2);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Set the operational mode for the filter
        /// </summary>
        /// <param name="pumpMode"></param>
        /// <returns></returns>
        private bool SetPumpMode(PumpModes pumpMode)
        {
            // This method leaves IsExecutingCommand alone; its callers hold the flag around it.
            Trace.WriteLine(">>>>>>>>>>>>>>>> FC SetPumpMode");
            byte[] cmdData = new byte[128];
            // The mode is split into two bytes, low at index 0 and high at index 1, so 0x0102
            // becomes 0x02 then 0x01.
            cmdData[1] = (byte)((short)pumpMode >> 8);
            cmdData[0] = (byte)((short)pumpMode & 0xff);

            FilterCommandMetadata command = new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_SET_MODE,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_SET_MODE,
                ExpectedReceiveFrameLength = 6,
                SendFrameLength = 6,
                Data = cmdData
            };

            FilterResponse response = _filterDriver.ExecuteFilterCommand(command, false, 96);
            if (response.ResponseSuccessful)
            {
                return true;
            }
            return false;
        }

        public PumpModes GetOperationalMode(short unmaskedOperationalMode)
        {
            // Zero means no mode is reported.
            if (unmaskedOperationalMode == 0)
            {
                return PumpModes.PM_UNAVAILABLE;
            }
            var possibleModes = EnumHelper.GetEnumList<PumpModes>();
            // PM_NORMAL matches only by exact equality and is skipped in the bit test below.
            if (unmaskedOperationalMode == (short)PumpModes.PM_NORMAL)
            {
                return PumpModes.PM_NORMAL;
            }
            // Returns the first listed mode whose bits are all set in the value: 6 against a mode
            // of 4 gives 6 & 4 == 4 and matches. When several modes fit, the order from
            // EnumHelper.GetEnumList decides which one is returned.
            foreach (PumpModes mode in possibleModes)
            {
                if (mode != PumpModes.PM_NORMAL && mode != PumpModes.PM_UNAVAILABLE)
                {
                    int result = unmaskedOperationalMode & (short)mode;
                    if (result == (short)mode)
                    {
                        return mode;
                    }
                }
            }
            // No mode's bits were all present in the value.
            return PumpModes.PM_UNDEFINED;
        }
        #endregion
    }
}
