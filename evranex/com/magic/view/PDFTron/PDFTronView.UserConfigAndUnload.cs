/*
 * Applies a layout mode taken from the user configuration service response, and on unload hides
 * the message popup and sends locally stored unsynced annotations to the server. The handler
 * writes the mode into shared Config before calling SetLayoutMode, so that call sees the new
 * value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.magic.view;
using Newtonsoft.Json;
using evranex.com.magic.config;
using evranex.com.utils;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// Interaction logic for PDFTronView.xaml
    /// </summary>
    public partial class PDFTronView : UserControl
    {
        private void OnPDFTronUserConfigResponseReceived(object sender, evranex.com.magic.events.RestServiceResponseEventArgs e)
        {
            dynamic objResponse = e.Response;
            if (objResponse != null && objResponse.data != null && objResponse.data.userConfigurations != null)
            {
                // The configuration object arrives as a JSON string inside the response, so it is
                // parsed a second time to reach its fields.
                var configData = JsonConvert.DeserializeObject(objResponse.data.userConfigurations.configurationObject.Value);
                Config.PDFTronLayoutMode = configData.layoutMode.Value;
                SetLayoutMode();
            }
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            MessagePopUp.Visibility = Visibility.Collapsed;
            SyncAnnotations();
        }

        private void SyncAnnotations()
        {
            try
            {
                if (Network.IsAvailable)
                {
                    var annotationsList = FetchOutOfSyncPDFTronAnnotationsFromDB();
                    if (annotationsList.annotationsList.Any())
                    {
                        // Set before the request goes out, marking that this sync happens as the
                        // view closes.
                        isViewClosing = true;
                        var data = JsonConvert.SerializeObject(annotationsList);
                        ServiceManager.Instance.SyncAnnotationsPDFTron(LoginVM.Instance.JWTToken, data);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a failed sync does not propagate out of
                // the unload handler.
                HandleException.ExceptionLogging(Config.LogFile, "PDFTronView :: SyncAnnotations() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
    }
}
