/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
namespace Jaldenix.Filter.Control
{
    using Jaldenix.Filter.Driver;
    using Microsoft.Win32;
    using System.IO.Ports;
    using Jaldenix.Filter.Common;

    public class ViewModelResolver
    {
        public ViewModelResolver()
        {
        }
    }
}
