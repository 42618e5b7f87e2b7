using System.Windows.Controls;
using System.Windows.Data;
using evranex.com.magic.vm.externalComponents;

namespace evranex.com.magic.view.externalComponents
{
    /// <summary>
    /// Plays the video VideoManager opens, while it is shown.
    /// </summary>
    public class VideoControl : ExternalComponent
    {
        /// <summary>
        /// With Manual behaviour, playback happens only through the Play and Stop calls below.
        /// </summary>
        private readonly MediaElement _objPlayer = new MediaElement { LoadedBehavior = MediaState.Manual };

        public VideoControl()
        {
            Content = _objPlayer;
            _objPlayer.SetBinding(MediaElement.SourceProperty, new Binding("Source") { Source = VideoManager.Instance });
            ShowWhileVisible(VideoManager.Instance);
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                {
                    _objPlayer.Play();
                }
                else
                {
                    // Stop rewinds the video, so it starts from the beginning each time the
                    // control is shown again.
                    _objPlayer.Stop();
                }
            };
        }
    }
}
