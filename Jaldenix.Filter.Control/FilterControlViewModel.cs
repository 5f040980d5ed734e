using System;
using System.Windows.Input;
using Jaldenix.Filter.Common;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// The filter-control page: the filter info, and the page of the pump's mode that
    /// SelectedSource names with SelectedViewModel as its data context. Turning to a mode page
    /// builds that page's view model from the pump's data; the error pages keep the view model
    /// that MainWindowViewModel.SetActiveTab sets.
    /// </summary>
    public class FilterControlViewModel : ViewModelBase
    {
        private Uri _selectedSource;
        private ViewModelBase _selectedViewModel;
        private PumpModes _requestedPumpMode = PumpModes.UNDEFINED;
        private ICommand _showPageCommand;

        public FilterControlViewModel()
        {
            FilterInfoViewModel = new FilterInfoViewModel();
        }

        public FilterInfoViewModel FilterInfoViewModel { get; private set; }

        public Uri SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                _selectedSource = value;
                BuildSelectedViewModel();
                OnPropertyChanged(() => SelectedSource);
            }
        }

        public ViewModelBase SelectedViewModel
        {
            get { return _selectedViewModel; }
            set
            {
                _selectedViewModel = value;
                OnPropertyChanged(() => SelectedViewModel);
            }
        }

        /// <summary>
        /// The mode a page's save is switching the pump to; UNDEFINED while none is.
        /// </summary>
        public PumpModes RequestedPumpMode
        {
            get { return _requestedPumpMode; }
            set
            {
                _requestedPumpMode = value;
                OnPropertyChanged(() => RequestedPumpMode);
            }
        }

        /// <summary>
        /// Turns to the mode page whose source the parameter names.
        /// </summary>
        public ICommand ShowPageCommand
        {
            get
            {
                return _showPageCommand ??
                    (_showPageCommand = new RelayCommand(a => SelectedSource = new Uri(a.ToString(), UriKind.Relative), b => b != null));
            }
        }

        private void BuildSelectedViewModel()
        {
            switch (_selectedSource.OriginalString)
            {
                case "/View/ConstantFlow.xaml":
                    SelectedViewModel = new ConstantFlowViewModel(App.ActualFilterData.FlowRate);
                    break;
                case "/View/ManualMode.xaml":
                    SelectedViewModel = new ManualModeViewModel(App.ActualFilterData.FlowRate);
                    break;
                case "/View/BioMode.xaml":
                    FilterDataService.GetFilterSettingsData();
                    SelectedViewModel = new BioModeViewModel(App.FilterSettingsData.FlowRateDay, App.FilterSettingsData.FlowRateNight,
                        App.SpecialFilterData.StartHour, App.SpecialFilterData.StartMinute);
                    break;
                case "/View/PulseMode.xaml":
                    FilterDataService.GetFilterSettingsData();
                    SelectedViewModel = new PulseModeViewModel(App.FilterSettingsData.FlowRateHigh, App.FilterSettingsData.FlowRateLow,
                        App.FilterSettingsData.HighDuration, App.FilterSettingsData.LowDuration);
                    break;
            }
        }
    }
}
