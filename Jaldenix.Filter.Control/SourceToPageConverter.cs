/*
 * Turns a root-relative source Uri into a loaded page by trimming its leading slashes and passing
 * the relative path to Application.LoadComponent; a null or non-Uri value gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Loads the page that a source such as /View/ConstantFlow.xaml names.
    /// </summary>
    [ValueConversion(typeof(Uri), typeof(object))]
    public class SourceToPageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Uri source = value as Uri;
            return source == null ? null : Application.LoadComponent(new Uri(source.OriginalString.TrimStart('/'), UriKind.Relative));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only: converting back always gives null.
            return null;
        }
    }
}
