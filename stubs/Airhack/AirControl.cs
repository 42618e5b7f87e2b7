// Stand-in for AirControl of the Airhack library (not served by any registry here), which shows a WPF
// overlay (Front) over a viewer (Back). Here Front is simply stacked over Back in one Grid; Alpha is
// the layer that holds Front.
using System.Windows;
using System.Windows.Controls;

namespace Airhack
{
    public class AirControl : ContentControl
    {
        private readonly Grid _grdLayers = new Grid();
        private FrameworkElement _objBack;

        public AirControl()
        {
            Alpha = new AlphaLayer();
            _grdLayers.Children.Add(Alpha);
            Content = _grdLayers;
        }

        public FrameworkElement Back
        {
            get { return _objBack; }
            set
            {
                if (_objBack != null)
                {
                    _grdLayers.Children.Remove(_objBack);
                }
                _objBack = value;
                if (_objBack != null)
                {
                    // Under the Alpha layer.
                    _grdLayers.Children.Insert(0, _objBack);
                }
            }
        }

        public FrameworkElement Front
        {
            get { return (FrameworkElement)Alpha.Child; }
            set { Alpha.Child = value; }
        }

        public AlphaLayer Alpha { get; private set; }
    }

    public class AlphaLayer : Decorator
    {
        /// <summary>
        /// Lays out and redraws Front again, e.g. after its visibility or image changed.
        /// </summary>
        public void Refresh()
        {
            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();
        }
    }
}
