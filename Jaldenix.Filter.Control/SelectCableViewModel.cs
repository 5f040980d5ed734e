using System.Windows;
using System.Windows.Input;
using Jaldenix.Filter.Common;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// The first-start dialog: stores the cable chosen and closes the window.
    /// </summary>
    public class SelectCableViewModel : ViewModelBase
    {
        private readonly Window _window;
        private ICommand _selectCableCommand;

        public SelectCableViewModel(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// The parameter is the name of a CableTypes value.
        /// </summary>
        public ICommand SelectCableCommand
        {
            get
            {
                return _selectCableCommand ??
                    (_selectCableCommand = new RelayCommand(a => SelectCable(a), b => b != null));
            }
        }

        private void SelectCable(object parameter)
        {
            GlobalApplicationClass.SetCableType((CableTypes)System.Enum.Parse(typeof(CableTypes), parameter.ToString()));
            _window.Close();
        }
    }
}
