using System;
using Jaldenix.Filter.Common;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// The filter-control page: the filter info, and the page of the pump's mode that
    /// SelectedSource names with SelectedViewModel as its data context.
    /// </summary>
    public class FilterControlViewModel : ViewModelBase
    {
        private Uri _selectedSource;
        private ViewModelBase _selectedViewModel;
        private PumpModes _requestedPumpMode = PumpModes.UNDEFINED;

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
    }
}
