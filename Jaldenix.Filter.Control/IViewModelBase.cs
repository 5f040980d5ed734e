using System.Windows.Controls;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Definition of ViewModel base which support closing a window.
    /// </summary>
    public interface IViewModelBase
    {
        /// <summary>
        /// Represent the owner window that is hosting ViewModel.
        /// </summary>
        ContentControl OwnerWindow { get; set; }

        /// <summary>
        /// Represent the Window that is hosts ViewModel and is closed.
        /// </summary>
        ContentControl ViewModelWindow { get; set; }
    }
}
