/*
 * Edits and applies a pulse schedule: a high and a low flow step, each with its own duration in
 * seconds. The flow setters keep the high step at least as large as the low step. Each step is
 * turned into a flow value in the current unit system and then into a display string. DataChanged
 * compares the edited values with a baseline and gates SaveDataCommand. SaveData runs on a worker
 * thread, sends the schedule to the controller and reloads its data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Jaldenix.Filter.Driver;
using System.Windows.Input;
using System.Threading;

using Jaldenix.Filter.Common;


namespace Jaldenix.Filter.Control
{
    public class PulseModeViewModel : ViewModelBase, IViewModelBase
    {
        #region Fields

        /// <summary>
        /// Baseline values: DataChanged compares against these, and SaveData overwrites them.
        /// </summary>
        private int _currentFlowRateHigh;
        private int _currentFlowRateLow;
        private int _currentHighDuration;
        private int _currentLowDuration;

        private int _flowRateHigh;

        private float _calculatedFlowRateHigh;
        private string _calculatedFlowRateHighString;

        private int _flowRateLow;

        private float _calculatedFlowRateLow;
        private string _calculatedFlowRateLowString;

        private int _highDuration;
        private string _highDurationString;

        private int _lowDuration;
        private string _lowDurationString;

        /// <summary>
        /// Written by the DataChanged setter, but never read by its getter.
        /// </summary>
        private bool _dataChanged = false;

        private ICommand _saveDataCommand;
        private ICommand _saveUserSettingsCommand;

        #endregion // Fields

        #region Constructor

        public PulseModeViewModel(int flowRateHigh, int flowRateLow, int highDuration, int lowDuration)
        {
            this.IsBusy = false;

            // High is set while Low is still 0, then Low is set. If the low argument is larger,
            // the Low setter raises High to match, so (3, 7) gives 7 and 7.
            this.FlowRateHigh = flowRateHigh;
            this.FlowRateLow = flowRateLow;
            // Durations outside 5 to 100 become 5: 3 and 150 both give 5, while 60 stays 60.
            this.HighDuration = highDuration > 100 || highDuration < 5 ? 5 : highDuration;
            this.LowDuration = lowDuration > 100 || lowDuration < 5 ? 5 : lowDuration;

            // Baselines are read back from the properties, so they hold the adjusted values rather
            // than the raw arguments.
            _currentFlowRateHigh = FlowRateHigh;
            _currentFlowRateLow = FlowRateLow;
            _currentHighDuration = HighDuration;
            _currentLowDuration = LowDuration;

            App.OnUnitSystemChanged += new EventHandler(App_OnUnitSystemChanged);
        }

        void App_OnUnitSystemChanged(object sender, EventArgs e)
        {
            // Setting the steps again calculates the flows and their strings in the new unit system.
            FlowRateHigh = FlowRateHigh;
            FlowRateLow = FlowRateLow;
        }

        #endregion // Constructor

        #region FlowRateHigh Property

        public int FlowRateHigh
        {
            get { return _flowRateHigh; }
            set
            {
                _flowRateHigh = value;

                // Keeps High at least as large as Low. With High 10 and Low 6, setting High to 4
                // also sets Low to 4. The nested Low setter then sees equal values and does not
                // call back, and Low's notifications fire before High's.
                if (_flowRateHigh < FlowRateLow)
                {
                    FlowRateLow = _flowRateHigh;
                }

                OnPropertyChanged(() => FlowRateHigh);

                // The step is passed plus one to CalculateFlow. Assigning CalculatedFlowRateHigh
                // also rebuilds its string.
                CalculatedFlowRateHigh = FilterParametersHelper.CalculateFlow(App.FilterType, _flowRateHigh + 1, GlobalApplicationClass.GetUnitSystem);
            }
        }

        public float CalculatedFlowRateHigh
        {
            get { return _calculatedFlowRateHigh; }
            set
            {
                _calculatedFlowRateHigh = value;

                OnPropertyChanged(() => CalculatedFlowRateHigh);

                CalculatedFlowRateHighString = FilterDataService.FormatFlowRate(_calculatedFlowRateHigh);
            }
        }

        public string CalculatedFlowRateHighString
        {
            get { return _calculatedFlowRateHighString; }
            set
            {
                _calculatedFlowRateHighString = value;
                OnPropertyChanged(() => CalculatedFlowRateHighString);
            }
        }

        #endregion // FlowRateHigh Property

        #region FlowRateLow Property

        public int FlowRateLow
        {
            get { return _flowRateLow; }
            set
            {
                _flowRateLow = value;

                // Mirrors the rule in FlowRateHigh. With High 5, setting Low to 9 raises High to
                // 9.
                if (_flowRateLow > FlowRateHigh)
                {
                    FlowRateHigh = _flowRateLow;
                }

                OnPropertyChanged(() => FlowRateLow);

                CalculatedFlowRateLow = FilterParametersHelper.CalculateFlow(App.FilterType, _flowRateLow + 1, GlobalApplicationClass.GetUnitSystem);
            }
        }

        public float CalculatedFlowRateLow
        {
            get { return _calculatedFlowRateLow; }
            set
            {
                _calculatedFlowRateLow = value;

                OnPropertyChanged(() => CalculatedFlowRateLow);

                CalculatedFlowRateLowString = FilterDataService.FormatFlowRate(_calculatedFlowRateLow);
            }
        }

        public string CalculatedFlowRateLowString
        {
            get { return _calculatedFlowRateLowString; }
            set
            {
                _calculatedFlowRateLowString = value;
                OnPropertyChanged(() => CalculatedFlowRateLowString);
            }
        }

        #endregion // FlowRateLow Property

        #region HighDuration Property

        public int HighDuration
        {
            get { return _highDuration; }
            set
            {
                _highDuration = value;
               
                OnPropertyChanged(() => HighDuration);

                // The setter does not check the range. Only the constructor limits durations to 5
                // to 100.
                HighDurationString = string.Format("{0} s", _highDuration);
            }
        }

        public string HighDurationString
        {
            get { return _highDurationString; }
            set
            {
                _highDurationString = value;
                OnPropertyChanged(() => HighDurationString);
            }
        }

        #endregion // HighDuration Property

        #region LowDuration Property

        public int LowDuration
        {
            get { return _lowDuration; }
            set
            {
                _lowDuration = value;
                OnPropertyChanged(() => LowDuration);

                LowDurationString = string.Format("{0} s", _lowDuration);
            }
        }

        public string LowDurationString
        {
            get { return _lowDurationString; }
            set
            {
                _lowDurationString = value;
                OnPropertyChanged(() => LowDurationString);
            }
        }

        #endregion // LowDuration Property

        #region DataChanged Property

        public bool DataChanged
        {
            get 
            {
                // True when any of the four values differs from its baseline, or when the device
                // is not in PULSE mode.
                return !(FlowRateHigh == _currentFlowRateHigh &&
                            FlowRateLow == _currentFlowRateLow &&
                            HighDuration == _currentHighDuration &&
                            LowDuration == _currentLowDuration) ||
                            App.FilterMode != PumpModes.PULSE;
            }
            set
            {
                _dataChanged = value;
                OnPropertyChanged(() => DataChanged);
            }
        }

        #endregion // DataChanged Property

        #region SaveData Command

        public ICommand SaveDataCommand
        {
            get
            {
                if (_saveDataCommand == null)
                {
                    // Created once. IsBusy is set before the worker thread starts, so CanExecute
                    // turns false at once.
                    _saveDataCommand = new RelayCommand(
                        (object o) =>
                        {
                            // Disables the command until the save has ended.
                            this.IsBusy = true;
                            Thread t = new Thread(new ThreadStart(SaveData));
                            t.Start();
                        },
                        (object o) =>
                        {
                            return DataChanged && !IsBusy;
                        });
                }
                return _saveDataCommand;
            }
        }

        private void SaveData()
        {
            App.MainWindowViewModel.FilterControlViewModel.SelectedViewModel = this;
            this.IsBusy = true;

            // The baseline is updated before the device calls, so DataChanged compares against the
            // values being sent.
            _currentFlowRateHigh = FlowRateHigh;
            _currentFlowRateLow = FlowRateLow;
            _currentHighDuration = HighDuration;
            _currentLowDuration = LowDuration;

            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.PULSE;

            // When coming from MANUAL or BIO mode, a constant flow at the current SollStep is set
            // before the pulse schedule.
            if (App.FilterMode == PumpModes.MANUAL || App.FilterMode == PumpModes.BIO)
                App.GlobalFilterController.SetConstantFlow(App.FilterData.SollStep);

            App.GlobalFilterController.SetPulseMode(FlowRateHigh, FlowRateLow, HighDuration, LowDuration);

            // Reloads the cached controller data after the mode has been set.
            App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(false);
            App.FilterSettingsData = App.GlobalFilterController.GetFilterSettingsData(false);

            DataChanged = false;

            // IsBusy is cleared only if App.FilterMode already equals PULSE, and this must run
            // before the reset below.
            if (App.FilterMode == App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode)
                this.IsBusy = false;

            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.UNDEFINED;
        }

        #endregion // SaveData Command

        #region SaveUserSettings Command

        public ICommand SaveUserSettingsCommand
        {
            get
            {
                if (_saveUserSettingsCommand == null)
                {
                    _saveUserSettingsCommand = new RelayCommand(
                        (object o) =>
                        {
                            SaveUserSettings();
                        },
                        (object o) =>
                        {
                            return true;
                        });
                }
                return _saveUserSettingsCommand;
            }
        }

        private void SaveUserSettings()
        {
            SaveUserSettingsWindow saveUserSettingsWindow = new SaveUserSettingsWindow(App.MainAppWindow);

            // Takes the values currently being edited, which may not have been applied to the
            // device yet.
            UserFilterSettings ufs = new UserFilterSettings();
            ufs.FilterMode = PumpModes.PULSE;
            ufs.FlowRateHigh = FlowRateHigh;
            ufs.FlowRateLow = FlowRateLow;
            ufs.HighDuration = HighDuration;
            ufs.LowDuration = LowDuration;

            SettingsViewModel svm = new SettingsViewModel(ufs);

            // When the ViewModel asks to be closed, close the window.
            svm.ViewModelWindow = saveUserSettingsWindow;
            svm.RequestClose += (s, e) => saveUserSettingsWindow.Close();

            // Allow all controls in the window to bind to the ViewModel by setting the 
            // DataContext, which propagates down the element tree.
            saveUserSettingsWindow.DataContext = svm;
            // ShowDialog blocks until the window closes. This command can always run.
            saveUserSettingsWindow.ShowDialog();
        }

        #endregion // SaveUserSettings Command
    }
}
