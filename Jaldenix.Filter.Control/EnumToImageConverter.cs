/*
 * Turns a FilterErrors value into the icon a binding shows for it: Convert picks a file name for
 * each error kind and passes it to ImageHelper.GetImage, whose result is returned. General and any
 * value without its own case both get Warning.png, so enum members added later show the warning
 * icon.
 */
using System;
using Jaldenix.Filter.Common;
using Jaldenix.Filter.Driver;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Jaldenix.Filter.Control
{
    [ValueConversion(typeof(FilterErrors), typeof(BitmapImage))]
    public class EnumToImageConverter : IValueConverter
    {
        // Convert FilterErrors to an image
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imageResource = string.Empty;

            // The value is unboxed directly, so a null value or a value of another type throws
            // here instead of reaching the default branch.
            FilterErrors filterError = (FilterErrors)value;
            switch (filterError)
            { 
                case FilterErrors.General:
                {
                    imageResource = "Warning.png";
                    break;
                }
                case FilterErrors.Rotor:
                {
                    imageResource = "Rotor.png";
                    break;
                }
                case FilterErrors.Temperature:
                {
                    imageResource = "Thermometer.png";
                    break;
                }
                case FilterErrors.Air:
                {
                    imageResource = "Air_Bubbles2.png";
                    break;
                }
                default:
                {
                    imageResource = "Warning.png";
                    break;
                }
            }

            return ImageHelper.GetImage(imageResource, "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the enum-to-image direction exists; any value converted back yields null.
            return null;
        }
    }
}
