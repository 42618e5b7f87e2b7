/*
 * Grid column definition that can be hidden through a bool Visible property, which defaults to
 * true and also works as an attached property. Changing Visible re-runs width coercion. Coercion
 * forces the width to zero when hidden and otherwise keeps the requested width, which defaults to
 * one star. Inside a Grid it also hides or shows the first child placed in that column.
 */
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view
{
    public class ColumnDefinitionExtended : ColumnDefinition
    {
        private static DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool),
            typeof(ColumnDefinitionExtended), new PropertyMetadata(true, OnVisibleChanged));

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        static ColumnDefinitionExtended()
        {
            // The coercion callback also runs on every Width change, so a hidden column stays at
            // zero even if Width is set later.
            WidthProperty.OverrideMetadata(typeof(ColumnDefinitionExtended), new FrameworkPropertyMetadata(new GridLength(1.0, GridUnitType.Star), null, new CoerceValueCallback(CoerceWidth)));
        }

        public static void SetVisible(DependencyObject obj, bool nVisible)
        {
            obj.SetValue(VisibleProperty, nVisible);
        }

        public static bool GetVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(VisibleProperty);
        }

        private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            obj.CoerceValue(WidthProperty);
        }

        private static object CoerceWidth(DependencyObject obj, object nValue)
        {
            UIElement oElement = null;
            ColumnDefinitionExtended mExtDef = (ColumnDefinitionExtended)obj;
            Grid mGrid = (Grid)mExtDef.Parent;
            // Without a parent Grid, the width follows Visible alone.
            if (mGrid != null)
            {
                int nIndex = mGrid.ColumnDefinitions.IndexOf(mExtDef);
                int nCount = mGrid.Children.Count;
                // Find the element in current column
                for (int i = 0; i < nCount; i++)
                {
                    if (Grid.GetColumn(mGrid.Children[i]) == nIndex)
                    {
                        oElement = mGrid.Children[i];
                        break;
                    }
                }

                // Set visibility for current elemtent, since setting width may not work
                if (oElement != null)
                    oElement.Visibility = (mExtDef.Visible) ? Visibility.Visible : Visibility.Hidden;

                // For example, a column set to 200 pixels gets 0 while hidden and 200 again once
                // Visible is true, since the requested value is kept.
                if (!mExtDef.Visible)
                    return new GridLength(0.0);
                else
                    return nValue;
            }
            return (mExtDef.Visible) ? nValue : new GridLength(0.0);
        }
    }
}
