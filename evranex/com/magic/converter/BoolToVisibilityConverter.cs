using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace evranex.com.magic.converter
{
    /// <summary>
    /// Shows true as Value_True and anything else as Value_False (Visible and Collapsed unless
    /// the view sets them).
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            Value_True = Visibility.Visible;
            Value_False = Visibility.Collapsed;
        }

        public Visibility Value_True { get; set; }
        public Visibility Value_False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Value_True : Value_False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
