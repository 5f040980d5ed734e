/*
 * Edits and applies a day/night flow schedule for BIO pump mode. Each flow setting is a step
 * number that is turned into a flow value in the current unit system and then into a display
 * string. The start time is kept both as hour and minute and as a total in minutes; setting the
 * total rebuilds the hour, the minute and a label that adds a day when the time is already past.
 * DataChanged compares the edited values with the last loaded or saved ones, and it gates
 * SaveDataCommand. SaveData runs on a worker thread, sends the schedule to the controller and
 * reloads its data.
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
    public class BioModeViewModel : ViewModelBase, IViewModelBase
    {
        #region Fields

        /// <summary>
        /// Baseline values: DataChanged compares the editable properties with these, and SaveData
        /// overwrites them with what it sends.
        /// </summary>
        private int _currentFlowRateDay;
        private int _currentFlowRateNight;
        private int _currentStartHour;
        private int _currentStartMinute;
        private int _currentStartMinutesTotal;

        private int _flowRateDay;

        private float _calculatedFlowRateDay;
        private string _calculatedFlowRateDayString;

        private int _flowRateNight;

        private float _calculatedFlowRateNight;
        private string _calculatedFlowRateNightString;

        private short _startHour;
        private string _startHourString;

        private short _startMinute;
        private string _startMinuteString;

        /// <summary>
        /// Written by the DataChanged setter, but the DataChanged getter never reads it.
        /// </summary>
        private bool _dataChanged = false;

        private int _startMinutesTotal;
        private string _startMinutesTotalString;

        private ICommand _saveDataCommand;
        private ICommand _saveUserSettingsCommand;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// An hour above 23 or a minute above 59 is reset to 0 before assignment, so (25, 10)
        /// becomes 00:10. Flow steps are passed as given: the setters ignore values above 14, while
        /// the baseline fields below still take the raw argument.
        /// </summary>
        public BioModeViewModel(int flowRateDay, int flowRateNight, short startHour, short startMinute)
        {
            this.IsBusy = false;

            if (startHour > 23)
                startHour = 0;

            if (startMinute > 59)
                startMinute = 0;

            this.FlowRateDay = flowRateDay;
            this.FlowRateNight = flowRateNight;

            this.StartHour = startHour;
            this.StartMinute = startMinute;

            _currentFlowRateDay = flowRateDay;
            _currentFlowRateNight = flowRateNight;

            _currentStartHour = startHour;
            _currentStartMinute = startMinute;

            // 7 h and 45 min give 465. The StartMinutesTotal setter splits this back into the same
            // hour and minute and builds the display string.
            StartMinutesTotal = StartHour * 60 + StartMinute;

            _currentStartMinutesTotal = StartMinutesTotal;

            
            App.OnUnitSystemChanged += new EventHandler(App_OnUnitSystemChanged);
            App.OnLanguageChanged += new EventHandler(App_OnLanguageChanged);

        }

        void App_OnLanguageChanged(object sender, EventArgs e)
        {
            // Assigning the property to itself rebuilds StartMinutesTotalString, so the translated
            // "Day" suffix follows the new language. The comparison with the current time is also
            // redone.
            StartMinutesTotal = StartMinutesTotal;
        }

        /// <summary>
        /// Setting the steps again calculates the flows and their strings in the new unit system.
        /// </summary>
        void App_OnUnitSystemChanged(object sender, EventArgs e)
        {
            FlowRateDay = FlowRateDay;
            FlowRateNight = FlowRateNight;
        }

        #endregion // Constructor

        #region FlowRateDay Property

        public int FlowRateDay
        {
            get { return _flowRateDay; }
            set
            {
                // Steps above 14 are dropped silently. The old value stays and no notification is
                // raised. There is no lower bound.
                if (value > 14)
                    return;

                _flowRateDay = value;

                OnPropertyChanged(() => FlowRateDay);

                // The step is passed plus one, so steps 0 to 14 reach CalculateFlow as 1 to 15.
                // Assigning CalculatedFlowRateDay also refreshes its string.
                CalculatedFlowRateDay = FilterParametersHelper.CalculateFlow(App.FilterType, _flowRateDay+1, GlobalApplicationClass.GetUnitSystem);
            }
        }

        public float CalculatedFlowRateDay
        {
            get { return _calculatedFlowRateDay; }
            set
            {
                _calculatedFlowRateDay = value;

                OnPropertyChanged(() => CalculatedFlowRateDay);

                CalculatedFlowRateDayString = FilterDataService.FormatFlowRate(_calculatedFlowRateDay);
            }
        }

        public string CalculatedFlowRateDayString
        {
            get { return _calculatedFlowRateDayString; }
            set
            {
                _calculatedFlowRateDayString = value;
                OnPropertyChanged(() => CalculatedFlowRateDayString);
            }
        }

        #endregion // FlowRateDay Property

        #region FlowRateNight Property

        public int FlowRateNight
        {
            get { return _flowRateNight; }
            set
            {
                // Same upper limit of 14 as the day step. Larger values leave the old value
                // unchanged.
                if (value > 14)
                    return;

                _flowRateNight = value;

                OnPropertyChanged(() => FlowRateNight);

                CalculatedFlowRateNight = FilterParametersHelper.CalculateFlow(App.FilterType, _flowRateNight + 1, GlobalApplicationClass.GetUnitSystem);
            }
        }

        public float CalculatedFlowRateNight
        {
            get { return _calculatedFlowRateNight; }
            set
            {
                _calculatedFlowRateNight = value;

                OnPropertyChanged(() => CalculatedFlowRateNight);

                CalculatedFlowRateNightString = FilterDataService.FormatFlowRate(_calculatedFlowRateNight);
            }
        }

        public string CalculatedFlowRateNightString
        {
            get { return _calculatedFlowRateNightString; }
            set
            {
                _calculatedFlowRateNightString = value;
                OnPropertyChanged(() => CalculatedFlowRateNightString);
            }
        }

        #endregion // FlowRateNight Property

        #region StartHour Property

        public short StartHour
        {
            get { return _startHour; }
            set
            {
                _startHour = value;
               
                OnPropertyChanged(() => StartHour);

                // Runs on every StartHour assignment, including those made by the
                // StartMinutesTotal setter.
                StartHourString = string.Format("{0} s", _startHour);
            }
        }

        public string StartHourString
        {
            get { return _startHourString; }
            set
            {
                _startHourString = value;
                OnPropertyChanged(() => StartHourString);
            }
        }

        #endregion // StartHour Property

        #region StartMinute Property

        public short StartMinute
        {
            get { return _startMinute; }
            set
            {
                _startMinute = value;
                OnPropertyChanged(() => StartMinute);

                StartMinuteString = string.Format("{0} s", _startMinute);
            }
        }

        public string StartMinuteString
        {
            get { return _startMinuteString; }
            set
            {
                _startMinuteString = value;
                OnPropertyChanged(() => StartMinuteString);
            }
        }

        #endregion // StartMinute Property

        #region DataChanged Property

        public bool DataChanged
        {
            get 
            {
                // True when any of the five values differs from its baseline, or when the device
                // is not in BIO mode. This keeps saving possible with unchanged values while
                // another mode is active.
                return !(FlowRateDay == _currentFlowRateDay &&
                            FlowRateNight == _currentFlowRateNight &&
                            StartHour == _currentStartHour &&
                            StartMinute == _currentStartMinute &&
                            StartMinutesTotal == _currentStartMinutesTotal) ||
                            App.FilterMode != PumpModes.BIO;
            }
            set
            {
                // Assigning any value raises the notification, so bindings re-read the computed
                // getter above.
                _dataChanged = value;
                OnPropertyChanged(() => DataChanged);
            }
        }

        #endregion // DataChanged Property

        #region StartMinutesTotal Property

        public int StartMinutesTotal
        {
            get { return _startMinutesTotal; }
            set
            {
                _startMinutesTotal = value;

                OnPropertyChanged(() => StartMinutesTotal);

                // Integer division splits the total: 465 / 60 = 7 hours, and 465 - 420 = 45
                // minutes.
                int startHour = StartMinutesTotal / 60;
                StartHour = (short)startHour;

                int startMinute = (StartMinutesTotal - startHour * 60);
                StartMinute = (short)startMinute;

                // Compared with the local clock when the total is assigned. 06:30 (390) set at
                // 14:00 (840) gives "06:30h + 1 Day", with Day translated. A time equal to now
                // counts as today. The label only changes when StartMinutesTotal is assigned
                // again.
                if (StartMinutesTotal < (DateTime.Now.Hour * 60 + DateTime.Now.Minute))
                {
                    StartMinutesTotalString = string.Format("{0:00}:{1:00}h + 1 {2}", startHour, startMinute, TranslationManager.Instance.Translate("Day"));
                }
                else
                    StartMinutesTotalString = string.Format("{0:00}:{1:00}h", startHour, startMinute);
            }
        }

        public string StartMinutesTotalString
        {
            get { return _startMinutesTotalString; }
            set
            {
                _startMinutesTotalString = value;

                OnPropertyChanged(() => StartMinutesTotalString);
            }
        }
        #endregion // StartMinutesTotal Property

        #region SaveData Command

        public ICommand SaveDataCommand
        {
            get
            {
                if (_saveDataCommand == null)
                {
                    // Created once on first access. IsBusy is set before the worker starts, so
                    // CanExecute turns false at once. SaveData then runs off the UI thread.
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
            // Marks this view model as the selected one in FilterControlViewModel while the save
            // runs.
            App.MainWindowViewModel.FilterControlViewModel.SelectedViewModel = this;
            this.IsBusy = true;

            // Hour and minute are rebuilt from the total so that the device gets exactly the time
            // the total stands for.
            int startHour = StartMinutesTotal / 60;
            int startMinute = (StartMinutesTotal - startHour * 60);

            this.StartHour = (short)startHour;
            this.StartMinute = (short)startMinute;

            // Records the mode being switched to. It is reset to UNDEFINED at the end of this
            // method.
            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.BIO;

            // The baseline is updated before the device calls, so afterwards DataChanged compares
            // against what is being sent.
            _currentFlowRateDay = FlowRateDay;
            _currentFlowRateNight = FlowRateNight;
            _currentStartHour = StartHour;
            _currentStartMinute = StartMinute;
            _currentStartMinutesTotal = StartMinutesTotal;

            // When coming from MANUAL mode, a constant flow at the current SollStep is set first,
            // then the BIO schedule.
            if (App.FilterMode == PumpModes.MANUAL)
                App.GlobalFilterController.SetConstantFlow(App.FilterData.SollStep);

            App.GlobalFilterController.SetBioMode(FlowRateDay, FlowRateNight, StartHour, StartMinute);

            // Reloads the cached controller data after the new mode has been set.
            App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(false);
            App.FilterSettingsData = App.GlobalFilterController.GetFilterSettingsData(false);

            // Only raises the notification. The getter stays false once the device reports BIO.
            DataChanged = false;

            // IsBusy is cleared here only if App.FilterMode already equals the requested BIO mode.
            // Otherwise this method leaves it true. This check must run before the reset below.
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
            // The dialog window is owned by the main application window.
            SaveUserSettingsWindow saveUserSettingsWindow = new SaveUserSettingsWindow(App.MainAppWindow);

            // Takes the values currently being edited, which may not have been saved to the device
            // yet.
            UserFilterSettings ufs = new UserFilterSettings();
            ufs.FilterMode = PumpModes.BIO;
            ufs.FlowRateDay = FlowRateDay;
            ufs.FlowRateNight = FlowRateNight;
            ufs.StartHour = StartHour;
            ufs.StartMinute = StartMinute;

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
