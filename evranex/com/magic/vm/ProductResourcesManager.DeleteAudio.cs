/*
 * Shuts down any current media player on the UI thread, then deletes the given audio file and
 * reports success.
 */
using System;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        public bool DeleteAudioV2(string strFilePath)
        {
            bool isDeleted = false;

            // Invoke waits for the delegate, so isDeleted is final before the return reads it.
            System.Windows.Application.Current.Dispatcher.Invoke(
            System.Windows.Threading.DispatcherPriority.Normal,
              (Action)(() =>
              {
                  try
                  {
                      // The player is released before deleting, whichever file it was playing.
                      if (objMediaPlayer != null)
                      {
                          _iPlayAudioResourceType = 0;
                          objMediaPlayer.Stop();
                          objMediaPlayer.MediaEnded -= background_MediaEnded;
                          objMediaPlayer.Close();
                          objMediaPlayer = null;
                      }
                      // A missing file yields false, not an exception.
                      if (System.IO.File.Exists(strFilePath))
                      {
                          System.IO.File.Delete(strFilePath);
                          isDeleted = true;
                      }
                  }
                  catch (Exception) { isDeleted = false; }
              }));




            return isDeleted;
        }
    }
}
