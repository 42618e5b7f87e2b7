/*
 * Scroll viewer whose mouse-wheel and keyboard scrolling can be switched off through
 * EnableScrolling, which starts true. Preview handlers check the flag before the viewer scrolls.
 * On unload the viewer turns scrolling off and detaches those handlers, so the flag no longer
 * blocks input afterwards.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace evranex.com.magic.view
{
    public class ExtendedScrollViewer : ScrollViewer, IDisposable
    {
        public bool EnableScrolling { get; set; }

        public ExtendedScrollViewer()
        {
            EnableScrolling = true;
            ScrollToTop();
            PreviewMouseWheel += ExtendedScrollViewer_PreviewMouseWheel;
            Unloaded += ExtendedScrollViewer_Unloaded;
            // Content scrolls by pixels rather than by whole items.
            CanContentScroll = false;
            PreviewKeyDown += ExtendedScrollViewer_PreviewKeyDown;
        }

        private void ExtendedScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the event handled stops the viewer's own scrolling while scrolling is
            // disabled.
            e.Handled = !EnableScrolling;
        }

        private void ExtendedScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = !EnableScrolling;
        }

        private void ExtendedScrollViewer_Unloaded(object sender, EventArgs e)
        {
            EnableScrolling = false;
            Unloaded -= ExtendedScrollViewer_Unloaded;
            PreviewKeyDown -= ExtendedScrollViewer_PreviewKeyDown;
            PreviewMouseWheel -= ExtendedScrollViewer_PreviewMouseWheel;
        }

        /// <summary>
        /// Dispose releases nothing here; derived classes may override it.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
        }

        #region IDisposable Members
        /// <summary>
        /// Calls the protected virtual Dispose method, in turn releasing managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
