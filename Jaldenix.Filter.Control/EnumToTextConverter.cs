/*
 * Maps a FilterErrors value to the message shown for it, taking each text from a property of
 * Global so the wording comes from resources rather than code. Unlike the image converter, values
 * without their own case fall back to the FilterError text, not to the General text.
 */
using System;
using Jaldenix.Filter.Common;
using Jaldenix.Filter.Driver;
using System.Windows.Data;
using Jaldenix.Filter.Control.Resources;

namespace Jaldenix.Filter.Control
{
    [ValueConversion(typeof(FilterErrors), typeof(string))]
    public class EnumToTextConverter : IValueConverter
    {
        // Convert FilterErrors to a text
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = string.Empty;

            // This is the same unboxing as in the image converter: null or a value of another type
            // throws instead of reaching the default branch.
            FilterErrors filterError = (FilterErrors)value;
            switch (filterError)
            {
                case FilterErrors.General:
                    {
                        text = Global.GeneralError;
                        break;
                    }
                case FilterErrors.Rotor:
                    {
                        text = Global.RotorError;
                        break;
                    }
                case FilterErrors.Temperature:
                    {
                        text = Global.TemperatureError;
                        break;
                    }
                case FilterErrors.Air:
                    {
                        text = Global.AirError;
                        break;
                    }
                default:
                    {
                        text = Global.FilterError;
                        break;
                    }
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value converted back yields null, so the text cannot be turned back into an
            // error value.
            return null;
        }
    }
}
