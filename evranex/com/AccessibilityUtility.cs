using System.Windows;

namespace evranex.com
{
    /// <summary>
    /// The font size the accessibility setting adds to texts; the views bind FontSize to it.
    /// </summary>
    public static class AccessibilityUtility
    {
        public static readonly DependencyProperty AppendedFontSizeProperty =
            DependencyProperty.RegisterAttached("AppendedFontSize", typeof(double), typeof(AccessibilityUtility));

        public static double GetAppendedFontSize(DependencyObject objElement)
        {
            return (double)objElement.GetValue(AppendedFontSizeProperty);
        }

        public static void SetAppendedFontSize(DependencyObject objElement, double dValue)
        {
            objElement.SetValue(AppendedFontSizeProperty, dValue);
        }
    }
}
