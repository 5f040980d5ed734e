/*
 * Backs a naming dialog. FriendlyName holds the typed text and notifies bindings when it changes.
 * OK copies that text into the given UserFilterSettings and sets the window's DialogResult to
 * true, while Cancel sets it to false and leaves the settings untouched.
 */
using System.Windows;
using System.Windows.Input;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Asks for the name of a preset: OK names it and gives the window a true dialog result,
    /// Cancel a false one.
    /// </summary>
    public class ChooseFriendlyNameViewModel : WindowViewModelBase
    {
        private readonly Window _window;
        private readonly UserFilterSettings _userFilterSettings;
        private string _friendlyName;
        private ICommand _okCommand;
        private ICommand _cancelCommand;

        public ChooseFriendlyNameViewModel(Window window, UserFilterSettings userFilterSettings)
        {
            _window = window;
            _userFilterSettings = userFilterSettings;
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
            set
            {
                _friendlyName = value;
                OnPropertyChanged(() => FriendlyName);
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // Created on first read and reused after that; its predicate makes it always
                // executable, even when the name is empty or null.
                return _okCommand ?? (_okCommand = new RelayCommand(a =>
                {
                    _userFilterSettings.Name = FriendlyName;
                    // In a window opened with ShowDialog, setting DialogResult closes it, so the
                    // name is stored before this.
                    _window.DialogResult = true;
                }, b => true));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(a => _window.DialogResult = false, b => true));
            }
        }
    }
}
