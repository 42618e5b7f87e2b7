using System.Windows.Controls;
using System.Windows.Data;
using evranex.com.magic.converter;

namespace evranex.com.magic.view.externalComponents
{
    /// <summary>
    /// The view of a component (reader, video, PDF): shown while its manager is Visible.
    /// </summary>
    public class ExternalComponent : UserControl
    {
        protected void ShowWhileVisible(evranex.com.magic.vm.externalComponents.ExternalComponent objManager)
        {
            SetBinding(VisibilityProperty, new Binding("Visible") { Source = objManager, Converter = new BoolToVisibilityConverter() });
        }
    }
}
