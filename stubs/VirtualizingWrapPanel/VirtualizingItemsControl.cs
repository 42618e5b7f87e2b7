// Stand-in for VirtualizingItemsControl of the VirtualizingWrapPanel library (not served by any
// registry here): an ItemsControl that lays its items out in rows that wrap, inside its own vertical
// ScrollViewer (so ScrollViewer.ScrollChanged reaches it). Items are not virtualized.
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    public class VirtualizingItemsControl : ItemsControl
    {
        private static readonly ControlTemplate _objTemplate = CreateTemplate();

        static VirtualizingItemsControl()
        {
            ItemsPanelTemplate objPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            objPanel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(objPanel));
        }

        public VirtualizingItemsControl()
        {
            // Set here rather than as a default value: a Control applies only a template it was given.
            Template = _objTemplate;
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory objScrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            // With no horizontal scrolling the panel is as wide as the control, so its rows wrap.
            objScrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            objScrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            objScrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));

            ControlTemplate objTemplate = new ControlTemplate(typeof(VirtualizingItemsControl));
            objTemplate.VisualTree = objScrollViewer;
            objTemplate.Seal();
            return objTemplate;
        }
    }
}
