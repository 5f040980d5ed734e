/*
 * Hands out the application's view models from static fields, so every locator instance shares the
 * same set. The constructor first fixes App.FilterType and makes sure App.ActualFilterData exists,
 * because the view models built afterwards read both. It then creates each missing view model and
 * fills several with sample values. ActualFilterData is filled only after FilterInfoViewModel has
 * subscribed, so those sample values pass through its handlers into the info texts.
 */
namespace Jaldenix.Filter.Control
{
    using Jaldenix.Filter.Driver;
    using Jaldenix.Filter.Common;

    public class ViewModelLocator
    {
        static MainWindowViewModel _mainWindowViewModel;
        static ConstantFlowViewModel _constantFlowViewModel;
        static BioModeViewModel _bioModeViewModel;
        static PulseModeViewModel _pulseModeViewModel;
        static ManualModeViewModel _manualModeViewModel;
        static ErrorModeViewModel _errorModeViewModel;
        static FilterInfoViewModel _filterInfoViewModel;
        static SettingsViewModel _settingsViewModel;
        static SelectCableViewModel _selectCableViewModel;

        /// <summary>
        /// Runs on every instantiation. FilterType is reset each time, ActualFilterData is built
        /// only when there is none, and the view models only on the first run.
        /// </summary>
        public ViewModelLocator()
        {
            // This is set before any view model is built, because the FlowRate setters of
            // ActualFilterData and ManualModeViewModel pass App.FilterType to CalculateFlow.
            App.FilterType = FilterTypes.Filter_2074_2274;
            if (App.ActualFilterData == null)
            {
                // This must exist before FilterInfoViewModel is created, because that constructor
                // attaches handlers to its events.
                App.ActualFilterData = new ActualFilterData();
            }

            if (_mainWindowViewModel == null)
            {
                _mainWindowViewModel = new MainWindowViewModel();
            }

            if (_constantFlowViewModel == null)
            {
                _constantFlowViewModel = new ConstantFlowViewModel(0);
            }

            if (_bioModeViewModel == null)
            {
                _bioModeViewModel = new BioModeViewModel(5, 12, 13, 45);
            }

            if (_pulseModeViewModel == null)
            {
                _pulseModeViewModel = new PulseModeViewModel(5, 12, 13, 45);

                // These are fixed sample display values for the pulse view.
                _pulseModeViewModel.CalculatedFlowRateHigh = 22f;
                _pulseModeViewModel.CalculatedFlowRateHighString = "12 l/h";
                _pulseModeViewModel.CalculatedFlowRateLowString = "3 l/h";
                _pulseModeViewModel.HighDurationString = "22 s";
                _pulseModeViewModel.LowDurationString = "4 s";
            }

            if (_manualModeViewModel == null)
            {
                // The view model starts at step 8, which it passes to CalculateFlow as 9.
                _manualModeViewModel = new ManualModeViewModel(8);
            }

            if (_errorModeViewModel == null)
            {
                _errorModeViewModel = new ErrorModeViewModel();
                _errorModeViewModel.ErrorType = FilterErrors.DryRunningProtection;
            }

            if (_filterInfoViewModel == null)
            {
                // It is created before the sample readings below so that its handlers run for each
                // of them.
                _filterInfoViewModel = new FilterInfoViewModel();

                // FlowRate is set first, which makes FilterInfoViewModel build its flow text from
                // App.FilterData.DFS.
                App.ActualFilterData.FlowRate = 12;
                // TimeSinceLastService is set before TimeUntilNextService, because only the latter
                // recomputes PollutionLevel: 1558/60 = 25, then 2500/(25+4320) = 0.
                App.ActualFilterData.TimeSinceLastService = 1558;
                App.ActualFilterData.TimeUntilNextService = 4320;
                App.ActualFilterData.RotorSpeed = 21;
                // This shows as 904 h after FilterInfoViewModel divides it by 60.
                App.ActualFilterData.RunningHours = 54272;
                // Setting 10 here replaces the 0 computed when TimeUntilNextService was set.
                App.ActualFilterData.PollutionLevel = 10;
            }

            if (_settingsViewModel == null)
            {
                _settingsViewModel = new SettingsViewModel();

                // Five sample user settings cover constant-flow, bio and pulse modes.
                _settingsViewModel.UserFilterSettings1 = new UserFilterSettings { Name = "Constant Flow by Alex 1234567890", FilterMode = PumpModes.ConstantFlow, ConstantFlow = 12 };
                _settingsViewModel.UserFilterSettings2 = new UserFilterSettings { Name = "Bio Mode by Alex", FilterMode = PumpModes.Bio, FlowRateDay = 14, FlowRateNight = 10, StartHour = 8, StartMinute = 35 };
                _settingsViewModel.UserFilterSettings3 = new UserFilterSettings { Name = "Pulse Mode by Alex", FilterMode = PumpModes.PulsMode, FlowRateHigh = 14, FlowRateLow = 10, HighDuration = 30, LowDuration = 120 };

                _settingsViewModel.UserFilterSettings4 = new UserFilterSettings { Name = "Pulse Mode by Alex", FilterMode = PumpModes.Bio, FlowRateDay = 14, FlowRateNight = 10, StartHour = 8, StartMinute = 35 };
                _settingsViewModel.UserFilterSettings5 = new UserFilterSettings { Name = "Pulse Mode by Alex", FilterMode = PumpModes.PulsMode, FlowRateHigh = 8, FlowRateLow = 2, HighDuration = 45, LowDuration = 10 };
            }

            if (_selectCableViewModel == null)
            {
                _selectCableViewModel = new SelectCableViewModel(null);
            }
        }

        /// <summary>
        /// Each getter returns the shared static instance that the constructor created.
        /// </summary>
        public MainWindowViewModel MainWindowViewModel
        {
            get
            {
                return _mainWindowViewModel;
            }
        }

        public ConstantFlowViewModel ConstantFlowViewModel
        {
            get
            {
                return _constantFlowViewModel;
            }
        }
        public BioModeViewModel BioModeViewModel
        {
            get
            {
                return _bioModeViewModel;
            }
        }

        public PulseModeViewModel PulseModeViewModel
        {
            get
            {
                return _pulseModeViewModel;
            }
        }

        public ManualModeViewModel ManualModeViewModel
        {
            get
            {
                return _manualModeViewModel;
            }
        }

        public ErrorModeViewModel ErrorModeViewModel
        {
            get
            {
                return _errorModeViewModel;
            }
        }

        public FilterInfoViewModel FilterInfoViewModel
        {
            get
            {
                return _filterInfoViewModel;
            }
        }

        public SettingsViewModel SettingsViewModel
        {
            get
            {
                return _settingsViewModel;
            }
        }

        public SelectCableViewModel SelectCableViewModel
        {
            get
            {
                return _selectCableViewModel;
            }
        }
    }
}
