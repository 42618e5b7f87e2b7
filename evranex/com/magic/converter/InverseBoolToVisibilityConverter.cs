using System;
using System.Globalization;

namespace evranex.com.magic.converter
{
    /// <summary>
    /// The other sense: true shows as Value_False, anything else as Value_True.
    /// </summary>
    public class InverseBoolToVisibilityConverter : BoolToVisibilityConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Value_False : Value_True;
        }
    }
}
