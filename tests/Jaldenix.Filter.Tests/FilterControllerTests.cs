using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Jaldenix.Filter.Common;
using Jaldenix.Filter.Driver;
using Xunit;

namespace Jaldenix.Filter.Tests
{
    /// <summary>
    /// The controller's jobs against the pump stand-in on a serial pty pair. After each test the
    /// controller is opened on the first pump again.
    /// </summary>
    [Collection("Pump")]
    public class FilterControllerTests : IDisposable
    {
        private readonly PumpFixture _pump;
        private readonly FilterController _controller;

        public FilterControllerTests(PumpFixture pump)
        {
            _pump = pump;
            _controller = pump.Controller;
        }

        /// <summary>
        /// xUnit disposes the test class after every test, so this undoes any port change, closed
        /// port or SetDeviceType(true) a test leaves behind.
        /// </summary>
        public void Dispose()
        {
            _pump.Restore();
        }

        private PumpModes Mode()
        {
            return _controller.GetOperationalMode(_controller.GetFilterData().PumpeMode);
        }

        [Fact]
        public void DeviceTypeAndFirmware()
        {
            Assert.Equal((int)FilterTypes.Filter_2074_2274, _controller.GetFilterDeviceType());
            Assert.Equal("1.7", _controller.GetFilterFirmwareVersion());
            Assert.False(_controller.IsExecutingCommand);
        }

        [Fact]
        public void ActualDataFollowsTheStep()
        {
            _controller.SetConstantFlow(6);

            FilterData data = _controller.GetFilterData();

            Assert.Equal(6, data.SollStep);
            Assert.Equal(1, data.PumpeOn);
            float flow = FilterParametersHelper.CalculateFlow(FilterTypes.Filter_2074_2274, 7, UnitSystems.Metric);
            Assert.Equal((int)(flow / 60 * 100), data.DFS);
        }

        [Fact]
        public void ConstantFlow()
        {
            Assert.True(_controller.SetConstantFlow(3));

            Assert.Equal(3, _controller.GetFilterData().SollStep);
            Assert.Equal(PumpModes.CONSTANT, Mode());
        }

        [Fact]
        public void BioMode()
        {
            Assert.True(_controller.SetBioMode(11, 2, 6, 30));

            FilterSettingsData settings = _controller.GetFilterSettingsData();
            SpecialData special = _controller.GetSpecialFilterData();
            Assert.Equal(11, settings.FlowRateDay);
            Assert.Equal(2, settings.FlowRateNight);
            Assert.Equal(6, special.StartHour);
            Assert.Equal(30, special.StartMinute);
            Assert.Equal(PumpModes.BIO, Mode());
        }

        [Fact]
        public void PulseMode()
        {
            Assert.True(_controller.SetPulseMode(13, 4, 40, 15));

            FilterSettingsData settings = _controller.GetFilterSettingsData();
            Assert.Equal(13, settings.FlowRateHigh);
            Assert.Equal(4, settings.FlowRateLow);
            Assert.Equal(40, settings.HighDuration);
            Assert.Equal(15, settings.LowDuration);
            Assert.Equal(PumpModes.PULSE, Mode());
        }

        [Fact]
        public void ManualModeWithKeys()
        {
            // The switch pauses 400 ms in all, so the busy flag must read set for the 300 ms after
            // it is first seen.
            Task<bool> switching = Task.Run(() => _controller.SetManualMode());
            // SpinUntil gives false after 5 s if the flag never sets, which fails the test instead
            // of hanging it.
            Assert.True(SpinWait.SpinUntil(() => _controller.IsExecutingCommand, 5000));
            Stopwatch watch = Stopwatch.StartNew();
            bool seenIdle = false;
            while (watch.ElapsedMilliseconds < 300)
            {
                seenIdle |= !_controller.IsExecutingCommand;
                Thread.Sleep(10);
            }
            Assert.True(switching.Result);
            Assert.False(seenIdle);
            Assert.Equal(PumpModes.MANUAL, Mode());
            Assert.Equal(0, _controller.GetFilterData().SollStep);

            Assert.True(_controller.IncreaseManualFlow());
            Assert.True(_controller.IncreaseManualFlow());
            Assert.Equal(2, _controller.GetFilterData().SollStep);

            Assert.True(_controller.DecreaseManualFlow());
            Assert.Equal(1, _controller.GetFilterData().SollStep);
        }

        [Fact]
        public void SpecialFilterData()
        {
            DateTime before = DateTime.Now;
            Assert.True(_controller.SetSpecialFilterData(21, 15));
            DateTime after = DateTime.Now;

            SpecialData special = _controller.GetSpecialFilterData();
            Assert.Equal(21, special.StartHour);
            Assert.Equal(15, special.StartMinute);
            // Either timestamp is accepted so a minute rollover during the call still passes, e.g.
            // before 10:59 and after 11:00.
            Assert.Contains((special.Hour, special.Minute),
                new[] { ((byte)before.Hour, (byte)before.Minute), ((byte)after.Hour, (byte)after.Minute) });
        }

        [Fact]
        public void ChangingAndReleasingThePort()
        {
            _controller.SetConstantFlow(2);
            _controller.ChangePortName(_pump.SecondPumpPort);
            _controller.SetConstantFlow(8);
            Assert.Equal(8, _controller.GetFilterData().SollStep);

            _controller.ChangePortName(_pump.PumpPort);
            Assert.Equal(2, _controller.GetFilterData().SollStep);

            _controller.UninitializeCurrentPort();
            Assert.Throws<InvalidOperationException>(() => _controller.GetFilterData());
        }

        [Fact]
        public void ConstantFlowOutsideTheStepsSendsNothing()
        {
            // With no port open, any exchange would throw.
            _controller.UninitializeCurrentPort();
            // Valid steps are 0 to 14, so -1 and 15 are the nearest values outside that range on
            // each side.
            Assert.False(_controller.SetConstantFlow(-1));
            Assert.False(_controller.SetConstantFlow(15));
            Assert.False(_controller.IsExecutingCommand);
        }

        [Fact]
        public void PortWithNoPumpTimesOut()
        {
            _controller.InitializeFilterDriver(_pump.SilentPort);
            Assert.Throws<TimeoutException>(() => _controller.GetFilterDeviceType());
        }

        [Fact]
        public void BusDeviceDropsTheEcho()
        {
            _controller.SetDeviceType(true);
            _controller.InitializeFilterDriver(_pump.EchoPort);

            Assert.True(_controller.SetConstantFlow(5));
            Assert.Equal(5, _controller.GetFilterData().SollStep);
            Assert.Equal((int)FilterTypes.Filter_2074_2274, _controller.GetFilterDeviceType());
        }

        [Fact]
        public void ReplyFailingTheCheckIsStillReturned()
        {
            byte[] data = new byte[128];
            data[0] = 7;
            FilterResponse response = FilterDriver.Instance.ExecuteFilterCommand(new FilterCommandMetadata()
            {
                FilterCommand = FilterCommands.CMD_SET_NORMALMODE,
                ExpectedResponseParameter = FilterCommands.REP_SEND_ACK,
                ExpectedCommandDataParameter = FilterCommands.CMD_SET_MODE,
                SendFrameLength = 5,
                Data = data
            }, false, 96);

            Assert.False(response.ResponseSuccessful);
            Assert.Equal(FilterCommands.REP_SEND_ACK, response.FilterDataFrame.Command);
            Assert.Equal((byte)FilterCommands.CMD_SET_NORMALMODE, response.FilterDataFrame.Data[0]);
        }

        /// <summary>
        /// Each row pins one reported mode word to its decoded mode, including zero and a word
        /// outside the known ones.
        /// </summary>
        [Theory]
        [InlineData(0x0000, PumpModes.PM_UNAVAILABLE)]
        [InlineData(0x0001, PumpModes.PM_NORMAL)]
        [InlineData(0x0005, PumpModes.PULSE)]
        [InlineData(0x0028, PumpModes.MANUAL)]
        [InlineData(0x4000, PumpModes.PM_UNDEFINED)]
        public void OperationalModeDecoding(short reported, PumpModes expected)
        {
            Assert.Equal(expected, _controller.GetOperationalMode(reported));
        }
    }
}
