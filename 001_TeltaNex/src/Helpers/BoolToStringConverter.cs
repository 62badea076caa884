/*
 * Maps a bound boolean to GlobalSensorState.On or Off. Null gives Off, a value that is not a bool
 * throws when cast, and ConvertBack is not supported, so bindings must be one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TeltaNex.Helpers
{
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return GlobalSensorState.Off;

            return (bool)value ? GlobalSensorState.On : GlobalSensorState.Off;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
