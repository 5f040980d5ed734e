using System;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Provides the RequestClose event and an abstraction on how to close a View.
    /// </summary>
    public interface IRequestCloseViewModel
    {
        /// <summary>
        /// Raised to ask the hosting view to close; the view decides how.
        /// </summary>
        event EventHandler RequestClose;
    }
}
