using System;
using System.Windows.Forms;
using CefSharp.WinForms;
using EvdaVo.Wasp3D.Designer;
using evranex.com.magic.events;
using evranex.com.magic.WindowFormAndBrowser;

namespace evranex.WebBrowser
{
    /// <summary>
    /// The object the reader's and the internal browser's pages call back into (registered as
    /// magicDeskTopObject). The page calls hand on to the DTChromeWebBrowser that shows the page
    /// (the one given, or else the one showing Browser), whose methods of the same name pass the
    /// work to the view models; backToLibrary and backToCourseToc tell the views to go back.
    /// </summary>
    public class CallbackObjectForJs
    {
        private readonly DTChromeWebBrowser _objHost;

        public CallbackObjectForJs(DTChromeWebBrowser objHost = null)
        {
            _objHost = objHost;
        }

        public static event EventHandler BackToLibrary;

        public static event EventHandler BackToCourseToc;

        public static IWinFormsWebBrowser Browser { get; set; }

        private DTChromeWebBrowser Host
        {
            get
            {
                if (_objHost != null)
                {
                    return _objHost;
                }
                Control objControl = Browser as Control;
                while (objControl != null && !(objControl is DTChromeWebBrowser))
                {
                    objControl = objControl.Parent;
                }
                return objControl as DTChromeWebBrowser;
            }
        }

        public void backToLibrary()
        {
            // The reader's page closes its book first: the recordings' upload, the final
            // annotation push and the page blanking follow in MReadBrowser.CloseBrowser.
            (_objHost as MReadBrowser)?.CloseBrowser();
            BackToLibrary?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// strAction is what the course page asks for: "close" or "viewanswer".
        /// </summary>
        public void backToCourseToc(string strAction)
        {
            BackToCourseToc?.Invoke(null, new CustomDataEventArgs { Data = strAction });
        }

        public void saveDataInProductsInfoTable(string strData)
        {
            Host.saveDataInProductsInfoTable(strData);
        }

        public void updateDataInProductsInfoTable(string strData)
        {
            Host.updateDataInProductsInfoTable(strData);
        }

        public void getDataFromProductsInfoTable(string strData)
        {
            Host.getDataFromProductsInfoTable(strData);
        }

        public void startRecording(string strData)
        {
            Host.startRecording(strData);
        }

        public void stopRecording(string strData)
        {
            Host.stopRecording(strData);
        }

        public void startRecordingV2(string strData)
        {
            Host.startRecordingV2(strData);
        }

        public void onCallbackReceived(string strData)
        {
            Host.onCallbackReceived(strData);
        }

        public void deleteResourceFile(string strData)
        {
            Host.deleteResourceFile(strData);
        }

        public void getProductResourcesData(string strData)
        {
            Host.getProductResourcesData(strData);
        }

        public void getResourceTypeData(string strData)
        {
            Host.getResourceTypeData(strData);
        }

        public void updateResourceSubmitStatus(string strData)
        {
            Host.updateResourceSubmitStatus(strData);
        }

        public void playPauseReplayStopAudio(string strData)
        {
            Host.playPauseReplayStopAudio(strData);
        }

        public void findAudioDuration(string strData)
        {
            Host.findAudioDuration(strData);
        }

        public void playSpeech(string strData)
        {
            Host.playSpeech(strData);
        }

        public void pauseSpeech(string strData)
        {
            Host.pauseSpeech(strData);
        }

        public void resumeSpeech(string strData)
        {
            Host.resumeSpeech(strData);
        }

        public void stopSpeech(string strData)
        {
            Host.stopSpeech(strData);
        }

        public void addAnalyticsData(string strData)
        {
            Host.addAnalyticsData(strData);
        }

        public void storeSapphireLog(string strData)
        {
            Host.storeSapphireLog(strData);
        }

        public void validateToken(string strData)
        {
            Host.validateToken(strData);
        }

        public void launchPage(string strData)
        {
            Host.launchPage(strData);
        }

        public void flipToShareRedirection(string strData)
        {
            Host.flipToShareRedirection(strData);
        }

        public void sessionExpired(string strData)
        {
            Host.sessionExpired(strData);
        }

        public void getAudioPath(string strData)
        {
            Host.getAudioPath(strData);
        }
    }
}
