using System;
using System.Globalization;
using System.Windows;

namespace evranex.com.magic.converter
{
    /// <summary>
    /// As IntValueToVisibilityConverter, but shown whatever the value while the product waits
    /// for a forced update.
    /// </summary>
    public class ForceUpdateVisibilityConverter : IntValueToVisibilityConverter
    {
        public bool ForceUpdate { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ForceUpdate ? Visibility.Visible : base.Convert(value, targetType, parameter, culture);
        }
    }
}
