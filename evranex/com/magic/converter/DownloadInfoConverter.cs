using System;
using System.Globalization;
using System.Windows.Data;

namespace evranex.com.magic.converter
{
    /// <summary>
    /// The text over a download's progress ring. Values: downloaded percentage, downloading,
    /// downloaded (and paused, which shows the percentage too): "45%" until the download is done,
    /// then nothing.
    /// </summary>
    public class DownloadInfoConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 2 && values[2] is bool && (bool)values[2])
            {
                return string.Empty;
            }
            return values[0] is int && (int)values[0] >= 0 ? values[0] + "%" : string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
