using System;
using System.Globalization;
using System.Windows.Data;

namespace evranex.com.magic.converter
{
    /// <summary>
    /// Gives a bound value as text (the user's first name as the profile tooltip).
    /// </summary>
    public class CustomValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
