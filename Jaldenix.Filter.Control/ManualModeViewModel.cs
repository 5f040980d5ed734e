/*
 * Backs the manual-mode screen: it keeps a flow step, derives the flow and its text for the
 * current filter type and unit system, and reports whether the screen differs from the pump's
 * state. The step comes from the constructor, and later from App.FilterData.SollStep whenever App
 * raises OnSollStepChanged; each time, the baseline that DataChanged compares against is reset.
 * The increase and decrease commands only ask App.GlobalFilterController to change the flow.
 * Saving runs on a new thread that switches the controller to manual mode, reads the filter data
 * and mode back, and clears IsBusy only when the pump reports manual mode.
 */
namespace Jaldenix.Filter.Control
{
    using Jaldenix.Filter.Driver;
    using System;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Resources;
    using Jaldenix.Filter.Common;

    public class ManualModeViewModel : ViewModelBase
    {
        #region Data

        /// <summary>
        /// This is the baseline step for DataChanged. It is set right after FlowRate, both in the
        /// constructor and in the SollStep handler, so the two match.
        /// </summary>
        int _originalFlowRate;

        private int _flowRate;
        private float _calculatedFlowRate;
        private string _calculatedFlowRateString;
        private bool _dataChanged;
        private bool _upButtonClicked;
        private bool _downButtonClicked;
        private bool _isManualModeEnabled;

        #endregion

        #region Constructor

        public ManualModeViewModel(int flowRate)
        {
            // Starting as not busy enables SaveDataCommand, whose can-execute test is !IsBusy.
            base.IsBusy = false;

            FlowRate = flowRate;
            // The baseline is taken after FlowRate is set, so DataChanged starts false as long as
            // App.FilterMode is Manual.
            _originalFlowRate = flowRate;

            // These App events keep FlowRate in line with the pump's step and the chosen unit
            // system.
            App.OnUnitSystemChanged += new EventHandler(App_OnUnitSystemChanged);
            App.OnSollStepChanged += new EventHandler(App_OnSollStepChanged);
        }

        #endregion

        #region Methods

        void App_OnSollStepChanged(object sender, EventArgs e)
        {
            // Setting both together makes DataChanged depend only on the pump mode until the step
            // changes again.
            FlowRate = App.FilterData.SollStep;
            _originalFlowRate = FlowRate;
        }

        void App_OnUnitSystemChanged(object sender, EventArgs e)
        {
            // Setting the step again calculates the flow and its string in the new unit system.
            FlowRate = FlowRate;
        }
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

                // CalculateFlow receives the step plus one, so a step of 8 is passed as 9.
                // ActualFilterData, by contrast, passes its FlowRate unchanged. The result flows
                // on into CalculatedFlowRateString.
                CalculatedFlowRate = Common.FilterParametersHelper.CalculateFlow(App.FilterType, _flowRate + 1, GlobalApplicationClass.GetUnitSystem);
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

                CalculatedFlowRateString = FilterDataService.FormatFlowRate(_calculatedFlowRate);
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

        public bool DataChanged
        {
            get
            {
                // This is true when the step has moved from its baseline or the pump is not in
                // manual mode. For example, step 8 with baseline 8 still reports true while in Bio
                // mode.
                return (this.FlowRate != _originalFlowRate ||
                        !(App.FilterMode == PumpModes.Manual));
            }

            set
            {
                // The value given here is stored but never returned. Assigning only prompts
                // bindings to run the getter above again.
                _dataChanged = value;
                OnPropertyChanged(() => DataChanged);
            }
        }

        public bool UpButtonClicked
        {
            get
            {
                return _upButtonClicked;
            }

            set
            {
                _upButtonClicked = value;
                OnPropertyChanged(() => UpButtonClicked);
            }
        }

        public bool DownButtonClicked
        {
            get
            {
                return _downButtonClicked;
            }

            set
            {
                _downButtonClicked = value;
                OnPropertyChanged(() => DownButtonClicked);
            }
        }

        public bool IsManualModeEnabled
        {
            get
            {
                // This is read live from App.FilterMode. It is also the can-execute test for the
                // flow and button commands, so those are disabled outside manual mode.
                return App.FilterMode == PumpModes.Manual;
            }

            set
            {
                _isManualModeEnabled = value;
                OnPropertyChanged(() => IsManualModeEnabled);
            }
        }

        #endregion

        #region Commands

        private ICommand _saveDataCommand;
        public ICommand SaveDataCommand
        {
            get
            {
                if (_saveDataCommand == null)
                {
                    // Each execution starts a new thread. IsBusy is set here, so the command is
                    // disabled until the save has ended.
                    _saveDataCommand = new RelayCommand(
                    a => { IsBusy = true; new Thread(new ThreadStart(SaveData)).Start(); },
                    b => !IsBusy);
                }
                return _saveDataCommand;
            }
        }

        private ICommand _increaseFlowCommand;
        public ICommand IncreaseFlowCommand
        {
            get
            {
                if (_increaseFlowCommand == null)
                {
                    _increaseFlowCommand = new RelayCommand(
                    a => IncreaseFlow(),
                    b => IsManualModeEnabled);
                }
                return _increaseFlowCommand;
            }
        }

        private ICommand _decreaseFlowCommand;
        public ICommand DecreaseFlowCommand
        {
            get
            {
                if (_decreaseFlowCommand == null)
                {
                    _decreaseFlowCommand = new RelayCommand(
                    a => DecreaseFlow(),
                    b => IsManualModeEnabled);
                }
                return _decreaseFlowCommand;
            }
        }

        private ICommand _buttonMouseDownCommand;
        public ICommand ButtonMouseDownCommand
        {
            get
            {
                if (_buttonMouseDownCommand == null)
                {
                    _buttonMouseDownCommand = new RelayCommand(
                    a => ButtonMouseDown(a),
                    b => IsManualModeEnabled);
                }
                return _buttonMouseDownCommand;
            }
        }

        private ICommand _buttonMouseUpCommand;
        public ICommand ButtonMouseUpCommand
        {
            get
            {
                if (_buttonMouseUpCommand == null)
                {
                    _buttonMouseUpCommand = new RelayCommand(
                    a => ButtonMouseUp(a),
                    b => IsManualModeEnabled);
                }
                return _buttonMouseUpCommand;
            }
        }

        #endregion

        #region Methods

        private void ButtonMouseDown(object sender)
        {
            // Only a Button sender is handled, so the command must receive the button itself as
            // its argument. The button's CommandParameter text then chooses which flag to set, and
            // any other sender or text is ignored.
            Button button = sender as Button;

            if (button != null)
            {
                string buttonParameter = button.CommandParameter.ToString();
                switch (buttonParameter)
                {
                    case "UpButton":
                        UpButtonClicked = true;
                        break;
                    case "DownButton":
                        DownButtonClicked = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// This mirrors ButtonMouseDown and clears the flag that it set, so each flag is true only
        /// between the press and the release of its button.
        /// </summary>
        private void ButtonMouseUp(object sender)
        {
            Button button = sender as Button;

            if (button != null)
            {
                string buttonParameter = button.CommandParameter.ToString();
                switch (buttonParameter)
                {
                    case "UpButton":
                        UpButtonClicked = false;
                        break;
                    case "DownButton":
                        DownButtonClicked = false;
                        break;
                    default:
                        break;
                }
            }
        }

        #region Save Manual Mode

        private void SaveData()
        {
            // This runs on the thread started by SaveDataCommand. This view model is made the
            // selected one before any mode change is requested.
            App.MainWindowViewModel.FilterControlViewModel.SelectedViewModel = this;

            // IsBusy is set again here as well as in the command, so it holds for the whole
            // sequence.
            IsBusy = true;

            // RequestedPumpMode is set before SetManualMode and kept until the end, where it is
            // compared with the mode read back and then reset.
            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.Manual;
            App.GlobalFilterController.SetManualMode();

            App.FilterData = App.GlobalFilterController.GetFilterData();
            // The mode comes from the PumpeMode just read, so the check below reflects what the
            // controller reports after SetManualMode.
            App.FilterMode = App.GlobalFilterController.GetOperationalMode(App.FilterData.PumpeMode);

            // These two assignments only raise notifications. Their getters recompute from
            // App.FilterMode and the baseline.
            IsManualModeEnabled = true;
            DataChanged = false;

            App.FilterData = App.GlobalFilterController.GetFilterData();

            // If the pump reports any other mode, this method leaves IsBusy true, and
            // SaveDataCommand stays disabled.
            if (App.FilterMode == App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode)
            {
                IsBusy = false;
            }

            // The reset must come after the comparison above, because that comparison reads
            // RequestedPumpMode.
            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.NotDefined;
        }


        private void IncreaseFlow()
        {
            // This does not change FlowRate here. FlowRate changes only when App raises
            // OnSollStepChanged.
            App.GlobalFilterController.IncreaseManualFlow();
        }

        private void DecreaseFlow()
        {
            App.GlobalFilterController.DecreaseManualFlow();
        }

        #endregion

        #endregion
    }
}
