/*
 * Holds the current filter error for display and raises a change notification when ErrorType is
 * assigned. It has no commands and reads no device state.
 */
using System.Windows;
using System.Windows.Controls;
using Jaldenix.Filter.Driver;

using Jaldenix.Filter.Common;

namespace Jaldenix.Filter.Control
{
    public class ErrorModeViewModel : ViewModelBase, IViewModelBase
    {
        #region Fields

        /// <summary>
        /// Starts at the zero value of FilterErrors until it is assigned.
        /// </summary>
        private FilterErrors _errorType = 0x0;

        #endregion // Fields

        #region Constructor

        public ErrorModeViewModel()
        {
        }

        #endregion // Constructor

        #region ErrorType Property

        public FilterErrors ErrorType
        {
            get { return _errorType; }
            set
            {
                _errorType = value;

                OnPropertyChanged(() => ErrorType);
            }
        }

        #endregion // ErrorType Property
    }
}
