/*
 * Turns the shared App.ActualFilterData readings into the text and values of a filter info panel.
 * The constructor attaches a handler to each ActualFilterData event, so App.ActualFilterData must
 * exist before this view model is built. Each handler then writes into a property here, which
 * raises the notification for bindings. The flow and rotor speed texts are built from
 * App.FilterData rather than from the ActualFilterData values. NextServiceDateString,
 * FirmwareVersionString and FilterTypeString compute their text when read and are refreshed by
 * assigning to them.
 */
namespace Jaldenix.Filter.Control
{
    using System;
    using System.Linq.Expressions;
    using Resources;
    using Jaldenix.Filter.Common;

    public class FilterInfoViewModel : ViewModelBase
    {
        #region Data

        private string _calculatedFlowRateString;
        private int _pollutionLevel;
        private string _nextServiceDateString;
        private string _runningHoursString;
        private string _rotorSpeedString;
        private string _firmwareVersionString;
        private string _filterTypeString;

        #endregion Data

        #region Constructor

        public FilterInfoViewModel()
        {
            // The handlers attach to the ActualFilterData instance that exists at construction
            // time. If App.ActualFilterData were replaced later, this view model would still be
            // listening to the old instance.
            App.ActualFilterData.OnRotorSpeedChanged += new EventHandler(ActualFilterData_OnRotorSpeedChanged);
            App.ActualFilterData.OnCalculatedFlowRateChanged += new EventHandler(ActualFilterData_OnCalculatedFlowRateChanged);
            App.ActualFilterData.OnFlowRateChanged += new EventHandler(ActualFilterData_OnFlowRateChanged);
            App.ActualFilterData.OnPollutionChanged += new EventHandler(ActualFilterData_OnPollutionChanged);
            App.ActualFilterData.OnRunningHoursChanged += new EventHandler(ActualFilterData_OnRunningHoursChanged);
            App.ActualFilterData.OnTimeSinceLastServiceChanged += new EventHandler(ActualFilterData_OnTimeSinceLastServiceChanged);
            App.ActualFilterData.OnTimeUntilNextServiceChanged += new EventHandler(ActualFilterData_OnTimeUntilNextServiceChanged);
        }

        #endregion Constructor

        #region Methods

        void ActualFilterData_OnTimeUntilNextServiceChanged(object sender, EventArgs e)
        {
            // These strings are computed when read; each reading from the pump makes bindings
            // read them again.
            NextServiceDateString = null;
            FirmwareVersionString = null;
            FilterTypeString = null;
        }

        /// <summary>
        /// Nothing shown here depends on TimeSinceLastService alone. Its effect reaches this view
        /// model through PollutionLevel when TimeUntilNextService is set.
        /// </summary>
        void ActualFilterData_OnTimeSinceLastServiceChanged(object sender, EventArgs e)
        {
        }

        void ActualFilterData_OnRunningHoursChanged(object sender, EventArgs e)
        {
            // RunningHours is divided by 60 with integer division, so 54272 shows as 904 h, after
            // the localized Global.RunningTime text.
            RunningHoursString = string.Format("{0} {1} h", Global.RunningTime, App.ActualFilterData.RunningHours / 60);
        }

        void ActualFilterData_OnPollutionChanged(object sender, EventArgs e)
        {
            PollutionLevel = App.ActualFilterData.PollutionLevel;
        }

        void ActualFilterData_OnFlowRateChanged(object sender, EventArgs e)
        {
            // This reads App.FilterData.DFS, not the FlowRate that raised the event, so
            // App.FilterData must be assigned before ActualFilterData.FlowRate is. For example, a
            // DFS of 250 gives 250 / 100.0 * 60 = 150.0.
            double flowrate = App.FilterData.DFS / 100.0 * 60; // interne Einheit ln/min, anzeige l/h bzw. ga/min, anzeige gal/h
            string strFlowrate = string.Empty;
            // Metric keeps the value as it is, and American divides it by LitersInGallon. Both cut
            // off the fraction with an int cast, so 150.9 shows as 150. Any other unit system
            // leaves strFlowrate empty, and the text then ends after the colon.
            if (GlobalApplicationClass.GetUnitSystem == Jaldenix.Filter.Common.UnitSystems.Metric)
            {
                strFlowrate = string.Format("{0} l/h", (int)flowrate);
            }
            else if (GlobalApplicationClass.GetUnitSystem == Jaldenix.Filter.Common.UnitSystems.American)
            {
                flowrate = flowrate / Common.Constants.LitersInGallon;
                strFlowrate = string.Format("{0} gal/h", (int)flowrate);
            }

            // This replaces whatever CalculatedFlowRateString held, because the
            // OnCalculatedFlowRateChanged handler below does not touch it.
            CalculatedFlowRateString = string.Format("{0}: {1}", Global.FlowRate, strFlowrate);
        }

        void ActualFilterData_OnCalculatedFlowRateChanged(object sender, EventArgs e)
        {
        }

        void ActualFilterData_OnRotorSpeedChanged(object sender, EventArgs e)
        {
            // This is built from App.FilterData.Frequenz, not from the RotorSpeed value that
            // raised the event. A Frequenz of 3500 gives 3500 * 60 / 100 = 2100 rpm.
            RotorSpeedString = string.Format("{0} {1} rpm", Global.RotorSpeed, App.FilterData.Frequenz * 60 / 100);
        }

        #endregion Methods

        #region Properties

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
            }
        }

        public string NextServiceDateString
        {
            get
            {
                // The text is computed on each read as the month name and four-digit year of
                // ActualFilterData.NextServiceDate, in the current culture. The backing field
                // plays no part in what is shown.
                return string.Format("{0} {1:MMMM yyyy}", Global.NextService, App.ActualFilterData.NextServiceDate);
            }

            set
            {
                _nextServiceDateString = value;
                base.OnPropertyChanged(() => NextServiceDateString);
            }
        }

        public string RunningHoursString
        {
            get
            {
                return _runningHoursString;
            }

            set
            {
                _runningHoursString = value;
                base.OnPropertyChanged(() => RunningHoursString);
            }
        }

        public string RotorSpeedString
        {
            get
            {
                return _rotorSpeedString;
            }

            set
            {
                _rotorSpeedString = value;
                base.OnPropertyChanged(() => RotorSpeedString);
            }
        }

        public string FirmwareVersionString
        {
            get
            {
                return string.Format("Firmware Version: {0}", App.FirmwareVersion);
            }

            set
            {
                _firmwareVersionString = value;
                base.OnPropertyChanged(() => FirmwareVersionString);
            }
        }

        public string FilterTypeString
        {
            get
            {
                string filterTypeString = string.Empty;
                // Filter_2074_2274 gets a label with a slash. Any other FilterTypes member is
                // shown as its enum name with the "Filter_" prefix removed.
                if (App.FilterType == FilterTypes.Filter_2074_2274)
                {
                    filterTypeString = "2074/2274";
                }
                else
                {
                    filterTypeString = App.FilterType.ToString().Replace("Filter_", string.Empty);
                }
                return string.Format("Filter: {0}", filterTypeString);
            }

            set
            {
                _filterTypeString = value;
                base.OnPropertyChanged(() => FilterTypeString);
            }
        }

        #endregion Properties
    }
}
