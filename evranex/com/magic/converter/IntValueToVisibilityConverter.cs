using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace evranex.com.magic.converter
{
    /// <summary>
    /// Shows an int according to a list of values: SetValues("-1", true) shows it only at -1,
    /// SetValues("-1,100", false) shows it at anything but -1 and 100. A bool target (Focusable)
    /// gets true where the element would be shown.
    /// </summary>
    public class IntValueToVisibilityConverter : IValueConverter
    {
        private int[] _arrValues = new int[0];
        private bool _bVisibleOnMatch;

        public void SetValues(string strValues, bool bVisibleOnMatch)
        {
            _arrValues = strValues.Split(',').Select(s => int.Parse(s.Trim())).ToArray();
            _bVisibleOnMatch = bVisibleOnMatch;
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bShow = (value is int && _arrValues.Contains((int)value)) == _bVisibleOnMatch;
            if (targetType == typeof(bool))
            {
                return bShow;
            }
            return bShow ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
