using System;
using System.Windows.Input;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// View model of a window that asks its view to close it through RequestClose.
    /// </summary>
    public abstract class WindowViewModelBase : ViewModelBase, IRequestCloseViewModel
    {
        private ICommand _closeCommand;

        public event EventHandler RequestClose;

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new RelayCommand(a => OnRequestClose(), b => true));
            }
        }

        protected void OnRequestClose()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }
    }
}
