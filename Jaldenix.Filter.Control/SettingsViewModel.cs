/*
 * Backs the settings page that stores and applies five pump-mode presets. UserFilterSettings is
 * one bindable preset: raw step, time and duration values, plus display strings derived from them.
 * SettingsViewModel loads presets 1 to 5 from FilterDataService, saves the preset given to its
 * constructor into a chosen slot after a naming dialog, and then reloads all five. ActivateMode
 * sends a preset to App.GlobalFilterController, refreshes the data cached on App, and switches the
 * main window to the filter control view.
 */
using System;
using Jaldenix.Filter.Common;
using System.Windows.Input;
using Jaldenix.Filter.Driver;
using System.Windows;
using FirstFloor.ModernUI.Presentation;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Holds the values of one preset; each setter raises a change notification through
    /// ViewModelBase's expression-based OnPropertyChanged.
    /// </summary>
    public class UserFilterSettings : ViewModelBase
    {
        private string _name;
        private PumpModes _filterMode;
        /// <summary>
        /// The flow fields hold the values sent to the controller, which CalculateFlow turns into a
        /// rate after one is added.
        /// </summary>
        private int _constantFlow;
        /// <summary>
        /// The *String fields only cache the last text produced; the flow getters overwrite them on
        /// every read.
        /// </summary>
        private string _constantFlowString;
        private int _flowRateDay;
        private string _flowRateDayString;
        private int _flowRateNight;
        private string _flowRateNightString;
        private int _startHour;
        private int _startMinute;
        private string _startTimeString;
        private int _flowRateHigh;
        private string _flowRateHighString;
        private int _flowRateLow;
        private string _flowRateLowString;
        private int _highDuration;
        private string _highDurationString;
        private int _lowDuration;
        private string _lowDurationString;

	    public string Name 
	    { 
		    get 
		    {
                // Only the displayed name is shortened. A 35-character name reads back as its
                // first 30 characters plus "...", 33 characters in all, while the full text stays
                // in _name.
                if (_name != null && _name.Length > 30)
                    return _name.Substring(0, 30) + "...";
                else
			        return _name; 
		    }
		    set 
		    {
			    _name = value;
                OnPropertyChanged(() => Name);
		    }
	    }

        public PumpModes FilterMode 
	    { 
		    get 
		    {
			    return _filterMode; 
		    }
		    set 
		    {
			    _filterMode = value;
                OnPropertyChanged(() => FilterMode);
		    }
	    }

        public int ConstantFlow 
	    { 
		    get 
		    {
			    return _constantFlow; 
		    }
		    set 
		    {
			    _constantFlow = value;
                OnPropertyChanged(() => ConstantFlow);
		    }
	    }

        public string ConstantFlowString
        {
            get
            {
                // The text is recomputed on every read from ConstantFlow, App.FilterType and the
                // current unit system, so any value assigned through the setter is replaced on the
                // next read. The stored value is passed plus one; for example, ConstantFlow 0
                // reaches CalculateFlow as 1.
                float calculatedFlowRate = FilterParametersHelper.CalculateFlow(App.FilterType,
                    ConstantFlow + 1, GlobalApplicationClass.GetUnitSystem);
                _constantFlowString = GetFlowrateString(calculatedFlowRate);
                return _constantFlowString;
            }
            set
            {
                // The setter's main effect is to raise a change notification, so bindings read the
                // getter again.
                _constantFlowString = value;
                OnPropertyChanged(() => ConstantFlowString);
            }
        }

        public int FlowRateDay 
	    { 
		    get 
		    {
			    return _flowRateDay; 
		    }
		    set 
		    {
			    _flowRateDay = value;
                OnPropertyChanged(() => FlowRateDay);
		    }
	    }

        public string FlowRateDayString
        {
            get
            {
                // This applies the same conversion as ConstantFlowString to the day rate.
                float calculatedFlowRate = FilterParametersHelper.CalculateFlow(App.FilterType,
                    FlowRateDay + 1, GlobalApplicationClass.GetUnitSystem);
                _flowRateDayString = GetFlowrateString(calculatedFlowRate);
                return _flowRateDayString;
            }
            set
            {
                _flowRateDayString = value;
                OnPropertyChanged(() => FlowRateDayString);
            }
        }

        public int FlowRateNight 
	    { 
		    get 
		    {
			    return _flowRateNight; 
		    }
		    set 
		    {
			    _flowRateNight = value;
                OnPropertyChanged(() => FlowRateNight);
		    }
	    }

        public string FlowRateNightString
        {
            get
            {
                // This applies the same conversion to the night rate.
                float calculatedFlowRate = FilterParametersHelper.CalculateFlow(App.FilterType,
                    FlowRateNight + 1, GlobalApplicationClass.GetUnitSystem);
                _flowRateNightString = GetFlowrateString(calculatedFlowRate);
                return _flowRateNightString;
            }
            set
            {
                _flowRateNightString = value;
                OnPropertyChanged(() => FlowRateNightString);
            }
        }

        /// <summary>
        /// StartHour and StartMinute are stored without range checks; StartTimeString and
        /// SetBioMode use them as they are.
        /// </summary>
        public int StartHour 
	    { 
		    get 
		    {
			    return _startHour; 
		    }
		    set 
		    {
			    _startHour = value;
                OnPropertyChanged(() => StartHour);
		    }
	    }

        public int StartMinute 
	    { 
		    get 
		    {
			    return _startMinute; 
		    }
		    set 
		    {
			    _startMinute = value;
                OnPropertyChanged(() => StartMinute);
		    }
	    }

        public string StartTimeString
        {
            get
            {
                // Hours and minutes are zero-padded to two digits in either unit system; for
                // example, StartHour 7 and StartMinute 5 give "07:05h".
                if (GlobalApplicationClass.GetUnitSystem == UnitSystems.Metric)
                    _startTimeString = String.Format("{0:00}:{1:00}h", StartHour, StartMinute);
                else
                    _startTimeString = String.Format("{0:00}:{1:00}h", StartHour, StartMinute);

                return _startTimeString;
            }
            set
            {
                _startTimeString = value;
                OnPropertyChanged(() => StartTimeString);
            }
        }

        public int FlowRateHigh 
	    { 
		    get 
		    {
			    return _flowRateHigh; 
		    }
		    set 
		    {
			    _flowRateHigh = value;
                OnPropertyChanged(() => FlowRateHigh);
		    }
	    }

        public string FlowRateHighString
        {
            get
            {
                // The high and low pulse rates use the same plus-one conversion as the other flow
                // strings.
                float calculatedFlowRate = FilterParametersHelper.CalculateFlow(App.FilterType,
                    FlowRateHigh + 1, GlobalApplicationClass.GetUnitSystem);
                _flowRateHighString = GetFlowrateString(calculatedFlowRate); 
                return _flowRateHighString;
            }
            set
            {
                _flowRateHighString = value;
                OnPropertyChanged(() => FlowRateHighString);
            }
        }

        public int FlowRateLow 
	    { 
		    get 
		    {
			    return _flowRateLow; 
		    }
		    set 
		    {
			    _flowRateLow = value;
                OnPropertyChanged(() => FlowRateLow);
		    }
	    }

        public string FlowRateLowString 
	    { 
		    get 
		    {
			    float calculatedFlowRate = FilterParametersHelper.CalculateFlow(App.FilterType,
                    FlowRateLow + 1, GlobalApplicationClass.GetUnitSystem);
                _flowRateLowString = GetFlowrateString(calculatedFlowRate); 
                return _flowRateLowString;
		    }
		    set 
		    {
			    _flowRateLowString = value;
                OnPropertyChanged(() => FlowRateLowString);
		    }
	    }

        public int HighDuration 
	    { 
		    get 
		    {
			    return _highDuration; 
		    }
		    set 
		    {
			    _highDuration = value;
                OnPropertyChanged(() => HighDuration);
                // The duration text is pushed from this setter rather than computed in a getter,
                // so HighDurationString stays null until HighDuration is first set. A value of 12
                // becomes "12 s".
                HighDurationString = string.Format("{0} s", _highDuration);
		    }
	    }

        public string HighDurationString
        {
            get
            {
                return _highDurationString;
            }
            set
            {
                _highDurationString = value;
                OnPropertyChanged(() => HighDurationString);
            }
        }

        public int LowDuration 
	    { 
		    get 
		    {
			    return _lowDuration; 
		    }
		    set 
		    {
			    _lowDuration = value;
                OnPropertyChanged(() => LowDuration);
                // The low phase follows the same pattern; a value set directly on
                // LowDurationString is overwritten at the next LowDuration assignment.
                LowDurationString = string.Format("{0} s", _lowDuration);
		    }
	    }

        public string LowDurationString
        {
            get
            {
                return _lowDurationString;
            }
            set
            {
                _lowDurationString = value;
                OnPropertyChanged(() => LowDurationString);
            }
        }

        private string GetFlowrateString(float calculatedFlowRate)
        {
            // All flow strings share FilterDataService's formatting, so their formatting is
            // decided there.
            return FilterDataService.FormatFlowRate(calculatedFlowRate);
        }
    }

    /// <summary>
    /// Drives the settings window: it exposes the five stored presets and the commands that save
    /// into a slot or activate a preset.
    /// </summary>
    public class SettingsViewModel : WindowViewModelBase
    {
        #region Fields

        /// <summary>
        /// _userFilterSettings is the preset that SaveSettings stores; only the second constructor
        /// sets it.
        /// </summary>
        private UserFilterSettings _userFilterSettings;
        /// <summary>
        /// _userFilterSettings1 to 5 mirror slots 1 to 5 of FilterDataService, and all of them are
        /// reassigned each time InitializeSettings runs.
        /// </summary>
        private UserFilterSettings _userFilterSettings1;
        private UserFilterSettings _userFilterSettings2;
        private UserFilterSettings _userFilterSettings3;
        private UserFilterSettings _userFilterSettings4;
        private UserFilterSettings _userFilterSettings5;

        private ICommand sourceChangingCommand;
        private ICommand _saveSettingsCommand;
        private ICommand _activateModeCommand;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Simple contructor.
        /// </summary>
        public SettingsViewModel()
        {
            InitializeSettings();
        }

        /// <summary>
        /// The preset passed here is the one SaveSettings names and stores; the parameterless
        /// constructor leaves it null.
        /// </summary>
        public SettingsViewModel(UserFilterSettings userFilterSettings)
        {
            this._userFilterSettings = userFilterSettings;
            InitializeSettings();
        }

        /// <summary>
        /// Assigns each slot's result to its property; every setter raises a change notification,
        /// so bound views show the stored presets.
        /// </summary>
        private void InitializeSettings()
        {
            this.UserFilterSettings1 = FilterDataService.GetUserFilterSettings(1);
            this.UserFilterSettings2 = FilterDataService.GetUserFilterSettings(2);
            this.UserFilterSettings3 = FilterDataService.GetUserFilterSettings(3);
            this.UserFilterSettings4 = FilterDataService.GetUserFilterSettings(4);
            this.UserFilterSettings5 = FilterDataService.GetUserFilterSettings(5);
        }

        #endregion // Constructor

        #region Properties

	    public UserFilterSettings UserFilterSettings1
	    {
		    get { return _userFilterSettings1; }
            set 
            {
                // Replacing a slot object raises a change notification, so bindings move to the
                // new preset.
                _userFilterSettings1 = value;
                OnPropertyChanged(() => UserFilterSettings1);
            }
	    }

        public UserFilterSettings UserFilterSettings2
        {
            get { return _userFilterSettings2; }
            set
            {
                _userFilterSettings2 = value;
                OnPropertyChanged(() => UserFilterSettings2);
            }
        }

        public UserFilterSettings UserFilterSettings3
        {
            get { return _userFilterSettings3; }
            set
            {
                _userFilterSettings3 = value;
                OnPropertyChanged(() => UserFilterSettings3);
            }
        }

        public UserFilterSettings UserFilterSettings4
        {
            get { return _userFilterSettings4; }
            set
            {
                _userFilterSettings4 = value;
                OnPropertyChanged(() => UserFilterSettings4);
            }
        }

        public UserFilterSettings UserFilterSettings5
        {
            get { return _userFilterSettings5; }
            set
            {
                _userFilterSettings5 = value;
                OnPropertyChanged(() => UserFilterSettings5);
            }
        }

        public ICommand SourceChangingCommand
        {
            get
            {
                // Each command is created on first read and then reused, so bindings always get
                // the same instance.
                if (sourceChangingCommand == null)
                {
                    sourceChangingCommand = new RelayCommand((a) =>
                        this.SourceChanged(a), (param) => true);
                }

                return sourceChangingCommand;
            }
        }

        public ICommand SaveSettingsCommand
        {
            get
            {
                if (_saveSettingsCommand == null)
                {
                    // The command is enabled only with a non-null parameter, which SaveSettings
                    // needs because it calls ToString on that parameter to pick the slot.
                    _saveSettingsCommand = new RelayCommand((a) =>
                        this.SaveSettings(a), (param) => param != null);
                }

                return _saveSettingsCommand;
            }
        }

        public ICommand ActivateModeCommand
        {
            get
            {
                if (_activateModeCommand == null)
                {
                    // The command is enabled only with a non-null parameter; ActivateMode ignores
                    // parameters that are not UserFilterSettings.
                    _activateModeCommand = new RelayCommand((a) =>
                        this.ActivateMode(a), (param) => param != null);
                }

                return _activateModeCommand;
            }
        }

        #endregion // Properties

        #region Commands

        private void SourceChanged(object sender)
        {
        }

        private void SaveSettings(object parameter)
        {
            // First ask for the friendly name of saved settings
            ChooseFriendlyNameWindow nameWindow = new ChooseFriendlyNameWindow(ViewModelWindow);
            // The dialog's view model receives the preset object itself rather than a copy, so any
            // change it makes is part of what gets stored.
            ChooseFriendlyNameViewModel viewModel = new ChooseFriendlyNameViewModel(nameWindow, this._userFilterSettings);
            viewModel.ViewModelWindow = nameWindow;
            // RequestClose from the view model closes the window, which ends ShowDialog.
            viewModel.RequestClose += (s, e) => { nameWindow.Close(); };
            nameWindow.DataContext = viewModel;
            
            // ShowDialog blocks until the window closes. Only a true result saves; false or null
            // does nothing.
            Nullable<bool> result = nameWindow.ShowDialog();

            if (result.HasValue && result.Value)
	        {
                // The parameter selects the slot by its text, so the string "3" and the integer 3
                // both store into slot 3. Any other value stores nothing but still reloads the
                // slots and reports OK.
                switch (parameter.ToString())
                {
                    case "1":
                    {
                        FilterDataService.SetUserFilterSettings(1, this._userFilterSettings);
                        break;
                    }
                    case "2":
                    {
                        FilterDataService.SetUserFilterSettings(2, this._userFilterSettings);
                        break;
                    }
                    case "3":
                    {
                        FilterDataService.SetUserFilterSettings(3, this._userFilterSettings);
                        break;
                    }
                    case "4":
                    {
                        FilterDataService.SetUserFilterSettings(4, this._userFilterSettings);
                        break;
                    }
                    case "5":
                    {
                        FilterDataService.SetUserFilterSettings(5, this._userFilterSettings);
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }

                // Reloading reassigns all five slot properties, so the page shows what is now
                // stored.
                InitializeSettings();

                // The confirmation appears after reloading, whichever slot was chosen.
                MessageBox.Show("OK", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
	        }
        }

        private void ActivateMode(object sender)
        {
            // An exception from any step ends the method with an error message. Device calls made
            // before the failure stay applied, and the view does not change.
            try
            {
                // A null parameter, or one that is not a UserFilterSettings, skips everything,
                // including the view change.
                UserFilterSettings parameters = sender as UserFilterSettings;

                if (parameters != null)
                {
                    // Only the three listed modes send anything to the controller; any other
                    // FilterMode still switches the view.
                    switch (parameters.FilterMode)
                    {
                        case PumpModes.ConstantFlow:
                        {
                            // Constant flow needs only the step value. Afterwards, the general
                            // filter data cached on App is refreshed from the controller.
                            App.GlobalFilterController.SetConstantFlow(parameters.ConstantFlow);
                            App.FilterData = App.GlobalFilterController.GetFilterData();
                            App.MainWindowViewModel.SetActiveTab();
                            break;
                        }
                        case PumpModes.BioMode:
                        {
                            // When App.FilterMode is LowLevel, the filter is first set to constant
                            // flow at App.FilterData.SollStep before bio mode is requested.
                            if (App.FilterMode == PumpModes.LowLevel)
                            {
                                App.GlobalFilterController.SetConstantFlow(App.FilterData.SollStep);
                            }
                            // Start hour and minute are cast to short for the controller call.
                            App.GlobalFilterController.SetBioMode(
                                parameters.FlowRateDay,
                                parameters.FlowRateNight,
                                (short)parameters.StartHour,
                                (short)parameters.StartMinute);
                            // Bio and pulse modes refresh App.SpecialFilterData and
                            // App.FilterSettingsData rather than App.FilterData.
                            App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(false);
                            App.FilterSettingsData = App.GlobalFilterController.GetFilterSettingsData(false);
                            App.MainWindowViewModel.SetActiveTab();
                            break;
                        }
                        case PumpModes.Pulse:
                        {
                            // The requested mode is recorded on the filter control view model
                            // before any device call, so it stays set even if a later call throws.
                            App.MainWindowViewModel.FilterControlViewModel.RequestedPumpMode = PumpModes.Pulse;
                            // From LowLevel or BioMode, the filter is first put into constant flow
                            // at App.FilterData.SollStep, and then pulse mode is set.
                            if (App.FilterMode == PumpModes.LowLevel ||
                                App.FilterMode == PumpModes.BioMode)
                            {
                                App.GlobalFilterController.SetConstantFlow(App.FilterData.SollStep);
                            }

                            App.GlobalFilterController.SetPulseMode(
                                parameters.FlowRateHigh,
                                parameters.FlowRateLow, 
                                parameters.HighDuration, 
                                parameters.LowDuration);
                            App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(false);
                            App.FilterSettingsData = App.GlobalFilterController.GetFilterSettingsData(false);
                            App.MainWindowViewModel.SetActiveTab();
                            break;
                        }
                    }

                    // Change to filtercontrol view
                    App.MainAppWindow.ContentSource = new Uri(@"View/FilterControl.xaml", UriKind.Relative);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion // Commands
    }
}
