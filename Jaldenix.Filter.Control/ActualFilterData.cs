/*
 * Holds the latest filter readings as bindable properties and announces each change twice: through
 * ViewModelBase's property notification for bindings, and through a plain event per reading for
 * other view models. Setting FlowRate cascades into CalculatedFlowRate for the current
 * App.FilterType and unit system, which in turn sets CalculatedFlowRateString. Setting
 * TimeUntilNextService recomputes PollutionLevel from itself and TimeSinceLastService, so callers
 * set TimeSinceLastService first. NextServiceDate is worked out from the clock and
 * TimeUntilNextService each time it is read.
 */
namespace Jaldenix.Filter.Control
{
    using System;
    using System.Linq.Expressions;
    using Jaldenix.Filter.Common;

    public class ActualFilterData : ViewModelBase
    {
        // DataChanged event
        public event EventHandler OnRotorSpeedChanged;
        /// <summary>
        /// Each setter raises its event after the property notification and passes null EventArgs,
        /// so handlers must not read e.
        /// </summary>
        public event EventHandler OnRunningHoursChanged;
        public event EventHandler OnPollutionChanged;
        public event EventHandler OnTimeUntilNextServiceChanged;
        public event EventHandler OnTimeSinceLastServiceChanged;
        public event EventHandler OnFlowRateChanged;
        public event EventHandler OnCalculatedFlowRateChanged;

        #region Data

        private int _flowRate;
        private float _calculatedFlowRate;
        private string _calculatedFlowRateString;
        private int _timeSinceLastService;
        private int _timeUntilNextService;
        private int _pollutionLevel;
        private DateTime _nextServiceDate;
        private int _runningHours;
        private int _rotorSpeed;

        #endregion

        #region Properties

        public int FlowRate
        {
            get
            {
                return _flowRate;
            }
            
            set
            {
                _flowRate = value;
                base.OnPropertyChanged(() => FlowRate);

                // App.FilterType and the unit system are read only at this moment, so a later
                // change to either leaves CalculatedFlowRate as it is until FlowRate is set again.
                // The order matters: the calculated flow, its string and
                // OnCalculatedFlowRateChanged all come before OnFlowRateChanged.
                CalculatedFlowRate = Common.FilterParametersHelper.CalculateFlow(App.FilterType, _flowRate, GlobalApplicationClass.GetUnitSystem);

                if (OnFlowRateChanged != null)
                {
                    OnFlowRateChanged(this, null);
                }
            }
        }

        public float CalculatedFlowRate
        {
            get
            {
                return _calculatedFlowRate;
            }

            set
            {
                _calculatedFlowRate = value;
                base.OnPropertyChanged(() => CalculatedFlowRate);

                // The string is rebuilt on every set, even when the value is the same.
                CalculatedFlowRateString = FilterDataService.FormatFlowRate(_calculatedFlowRate);

                if (OnCalculatedFlowRateChanged != null)
                {
                    OnCalculatedFlowRateChanged(this, null);
                }
            }
        }

        public string CalculatedFlowRateString
        {
            get
            {
                return _calculatedFlowRateString;
            }

            set
            {
                _calculatedFlowRateString = value;
                base.OnPropertyChanged(() => CalculatedFlowRateString);
            }
        }

        public int TimeSinceLastService
        {
            get
            {
                return _timeSinceLastService;
            }

            set
            {
                _timeSinceLastService = value;
                base.OnPropertyChanged(() => TimeSinceLastService);

                if (OnTimeSinceLastServiceChanged != null)
                {
                    OnTimeSinceLastServiceChanged(this, null);
                }
            }
        }

        public int TimeUntilNextService
        {
            get
            {
                return _timeUntilNextService;
            }

            set
            {
                _timeUntilNextService = value;
                base.OnPropertyChanged(() => TimeUntilNextService);

                // This guard keeps the division below from dividing by zero. When the sum is zero
                // or negative, PollutionLevel keeps its previous value.
                if (((TimeSinceLastService / 60) + TimeUntilNextService) > 0)
                {
                    // All of this is integer arithmetic, and TimeSinceLastService is divided by 60
                    // first, so values under 60 count as 0. With 1558 and 4320: 1558/60 = 25, then
                    // 25*100 = 2500, then 2500/(25+4320) = 0. Setting PollutionLevel here raises
                    // OnPollutionChanged before OnTimeUntilNextServiceChanged.
                    PollutionLevel = (TimeSinceLastService / 60) * 100 / ((TimeSinceLastService / 60) + TimeUntilNextService);
                }

                if (OnTimeUntilNextServiceChanged != null)
                {
                    OnTimeUntilNextServiceChanged(this, null);
                }
            }
        }

        public int PollutionLevel
        {
            get
            {
                return _pollutionLevel;
            }

            set
            {
                _pollutionLevel = value;
                base.OnPropertyChanged(() => PollutionLevel);

                if (OnPollutionChanged != null)
                {
                    OnPollutionChanged(this, null);
                }
            }
        }

        public DateTime NextServiceDate
        {
            get
            {
                // This is computed on each read as now plus TimeUntilNextService hours, so 4320
                // gives a date 180 days ahead. It does not return the value passed to the setter.
                return DateTime.Now.AddHours(TimeUntilNextService);
            }

            set
            {
                // Assigning any value only raises the change notification, which makes bindings
                // read the computed date again.
                _nextServiceDate = value;
                base.OnPropertyChanged(() => NextServiceDate);
            }
        }

        public int RunningHours
        {
            get
            {
                return _runningHours;
            }

            set
            {
                _runningHours = value;
                base.OnPropertyChanged(() => RunningHours);

                if (OnRunningHoursChanged != null)
                {
                    OnRunningHoursChanged(this, null);
                }
            }
        }

        public int RotorSpeed
        {
            get
            {
                return _rotorSpeed;
            }

            set
            {
                _rotorSpeed = value;
                base.OnPropertyChanged(() => RotorSpeed);

                if (OnRotorSpeedChanged != null)
                {
                    OnRotorSpeedChanged(this, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// All fields start at their defaults, and no event fires until a setter runs.
        /// </summary>
        public ActualFilterData()
        {

        }
    }
}
