using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Shows a grey hint text in an empty TextBox or PasswordBox (drawn as its background).
    /// </summary>
    public class PlaceHolderHelper
    {
        public static void SetPlaceHolderText(Control box, string text)
        {
            // The background is captured once, here; a Background set later is overwritten at the
            // next text change.
            Brush background = box.Background;
            VisualBrush hint = new VisualBrush(new TextBlock() { Text = text, Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) })
            {
                AlignmentX = AlignmentX.Left,
                Stretch = Stretch.None
            };
            // The box must be a TextBox or PasswordBox; any other control leaves passwordBox null
            // and throws when the handler is attached.
            TextBox textBox = box as TextBox;
            PasswordBox passwordBox = box as PasswordBox;
            // The hint shows only at length 0; a box holding just spaces counts as filled.
            Action update = () => box.Background = (textBox != null ? textBox.Text : passwordBox.Password).Length == 0 ? hint : background;
            if (textBox != null)
            {
                textBox.TextChanged += (sender, e) => update();
            }
            else
            {
                passwordBox.PasswordChanged += (sender, e) => update();
            }
            // Applied once right away so a box that starts empty shows the hint before any typing.
            update();
        }
    }

    public class WaterMarkTextHelper
    {
        public static void SetWatermarkText(PasswordBox box, string text)
        {
            PlaceHolderHelper.SetPlaceHolderText(box, text);
        }
    }
}
