/*
 * Edits and applies a single constant flow step. The step is turned into a flow value in the
 * current unit system and then into a display string. The edited step is compared with a baseline
 * to enable SaveDataCommand. SaveData runs on a worker thread: it sends the step to the
 * controller, rereads the device data and operating mode, and clears IsBusy once the device
 * reports the requested mode.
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
    public class ConstantFlowViewModel : ViewModelBase, IViewModelBase
    {
        #region Fields

        /// <summary>
        /// The last loaded or saved step. DataChanged compares FlowRate with it.
        /// </summary>
        private int _currentFlowRate;

        private int _flowRate;

        private float _calculatedFlowRate;
        private string _calculatedFlowRateString;

        private bool _dataChanged = false;

        private ICommand _saveDataCommand;
        private ICommand _saveUserSettingsCommand;

        #endregion // Fields

        #region Constructor

        public ConstantFlowViewModel(int flowRate)
        {
            this.IsBusy = false;

            // The FlowRate setter has no range check, unlike the flow setters in BioModeViewModel.
            this.FlowRate = flowRate;
            _currentFlowRate = flowRate;

            App.OnUnitSystemChanged += new EventHandler(App_OnUnitSystemChanged);
            App.OnSollStepChanged += new EventHandler(App_OnSollStepChanged);
        }

        void App_OnSollStepChanged(object sender, EventArgs e)
        {
            // Takes the device's SollStep as both the edited value and the baseline, which
            // discards any unsaved edit.
            this.FlowRate = App.FilterData.SollStep;
            _currentFlowRate = FlowRate;
        }

        void App_OnUnitSystemChanged(object sender, EventArgs e)
        {
            // Setting the step again calculates the flow and its string in the new unit system.
            this.FlowRate = FlowRate;
        }

        #endregion // Constructor

        #region FlowRate Property

        public int FlowRate
        {
            get { return _flowRate; }
            set
            {
                _flowRate = value;

                OnPropertyChanged(() => FlowRate);

                // The step is passed plus one to CalculateFlow. Assigning CalculatedFlowRate also
                // rebuilds its string.
                CalculatedFlowRate = FilterParametersHelper.CalculateFlow(App.FilterType, _flowRate + 1, GlobalApplicationClass.GetUnitSystem);
            }
        }

        public float CalculatedFlowRate
        {
            get { return _calculatedFlowRate; }
            set
            {
                _calculatedFlowRate = value;

                OnPropertyChanged(() => CalculatedFlowRate);

                CalculatedFlowRateString = FilterDataService.FormatFlowRate(_calculatedFlowRate);
            }
        }

        public string CalculatedFlowRateString
        {
            get { return _calculatedFlowRateString; }
            set
            {
                _calculatedFlowRateString = value;
                OnPropertyChanged(() => CalculatedFlowRateString);
            }
        }

        #endregion // FlowRate Property

        #region DataChanged Property

        public bool DataChanged
        {
            get 
            {
                // True when the step differs from its baseline or when the device is not in
                // CONSTANT mode.
                return FlowRate != _currentFlowRate ||
                App.FilterMode != PumpModes.CONSTANT;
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
                    // Created once. IsBusy is set before the worker starts, so CanExecute turns
                    // false at once.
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
            // The baseline is updated before the device calls.
            _currentFlowRate = FlowRate;

            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.CONSTANT;

            // When the device is in BIO mode, this call plus the two below make three
            // SetConstantFlow calls in total.
            if (App.FilterMode == PumpModes.BIO)
                App.GlobalFilterController.SetConstantFlow(FlowRate);

            App.GlobalFilterController.SetConstantFlow(FlowRate);
            // Sleeps for one second on the worker thread only, between the two identical calls.
            Thread.Sleep(1000);
            App.GlobalFilterController.SetConstantFlow(FlowRate);

            // Rereads the data and derives FilterMode from PumpeMode, so the check below uses the
            // mode just reported by the device.
            App.FilterData = App.GlobalFilterController.GetFilterData();
            App.FilterMode = App.GlobalFilterController.GetOperationalMode(App.FilterData.PumpeMode);

            // IsBusy is cleared only if the mode just read matches CONSTANT, and this must run
            // before RequestedPumpMode is reset.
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
            // IsBusy stays true while the dialog is open, which disables SaveDataCommand. It is
            // cleared after ShowDialog returns.
            this.IsBusy = true;
            SaveUserSettingsWindow saveUserSettingsWindow = new SaveUserSettingsWindow(App.MainAppWindow);

            UserFilterSettings ufs = new UserFilterSettings();
            ufs.FilterMode = PumpModes.CONSTANT;
            ufs.ConstantFlow = FlowRate;

            SettingsViewModel svm = new SettingsViewModel(ufs);

            // When the ViewModel asks to be closed, close the window.
            svm.ViewModelWindow = saveUserSettingsWindow;
            svm.RequestClose += (s, e) => saveUserSettingsWindow.Close();

            // Allow all controls in the window to bind to the ViewModel by setting the 
            // DataContext, which propagates down the element tree.
            saveUserSettingsWindow.DataContext = svm;
            saveUserSettingsWindow.ShowDialog();
            this.IsBusy = false;
        }

        #endregion // SaveUserSettings Command
    }
}
