using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for Animation.xaml
    /// </summary>
    public partial class Animation : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so every instance raises this same event, always with a null sender, each time
        /// it becomes visible.
        /// </summary>
        public static event EventHandler AnimationShown;
        /// <summary>
        /// Gets or sets the <see cref="SolidColorBrush"/> for particle color animation
        /// </summary>
        public SolidColorBrush ParticleColor
        {
            get { return (SolidColorBrush)GetValue(ParticleColorProperty); }
            set { SetValue(ParticleColorProperty, value); }
        }
        // Using a DependencyProperty as the backing store for ParticleColor.  This enables animation, styling, binding, etc...
        private static DependencyProperty ParticleColorProperty =
            DependencyProperty.Register("ParticleColor", typeof(SolidColorBrush), typeof(Animation), null);

        public Animation()
        {
            InitializeComponent();
            this.IsVisibleChanged += LoginControl_IsVisibleChanged;
        }

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // ContextIdle runs the callback only after queued layout and render work, so
                // listeners move focus once the newly shown control has settled.
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    AnimationShown?.Invoke(null, new EventArgs());
                }));
            }
        }

        /// <summary>
        /// When the UserControl is loaded, update looking by the dependency property value
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ParticleColor != null)
            {
                // The ellipse reads this key as a DynamicResource, so replacing the entry
                // recolours it; a null colour leaves the key unchanged.
                Resources["ParticleFillColor"] = ParticleColor;
            }
        }
    }
}
