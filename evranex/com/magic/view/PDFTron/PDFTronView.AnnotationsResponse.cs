/*
 * Replaces the locally stored annotations for the current product, course, artifact, library type
 * and user with the set returned by the REST service. It first deletes the synced local rows, then
 * writes each returned annotation through InsertOrUpdateAnnotationInDB, then hides the message
 * popup and calls FetchAndRenderAnnotations so the view reads the refreshed database.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using Newtonsoft.Json;
using CefSharp;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// Interaction logic for PDFTronView.xaml
    /// </summary>
    public partial class PDFTronView : UserControl
    {
        private void OnPDFTronAnnotationsResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic response = e.Response;

                //deleting local data
                DatabaseManager.Instance.DeleteSyncedPDFTronAnnotations(ProductID, CourseID, ArtifactID, LibraryType, LoginVM.Instance.UserName);


                // If the response, its data, or its annotations are null, or the list is empty,
                // nothing is inserted, but the popup is still hidden and the view re-renders from
                // whatever remains after the deletion.
                if (response != null)
                {
                    if (response.data != null)
                    {
                        if (response.data.annotations != null)
                        {
                            if (response.data.annotations.Count > 0)
                            {

                                for (int i = 0; i < response.data.annotations.Count; i++)
                                {
                                    // Each annotation has its own try block, so one that fails to
                                    // save is logged and the loop goes on to the next.
                                    try
                                    {
                                        dynamic annotation = response.data.annotations[i];
                                        InsertOrUpdateAnnotationInDB(annotation);
                                    }
                                    catch (Exception ex)
                                    {
                                        HandleException.ExceptionLogging(Config.LogFile, "PDFTronView.xaml.cs :: OnPDFTronAnnotationsResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);

                                    }
                                }

                                
                            }
                        }
                    }
                }

                MessagePopUp.Visibility = Visibility.Collapsed;
                FetchAndRenderAnnotations();
            }
            catch (Exception ex)
            {
                // If the outer block fails, for example during the deletion, the popup is hidden
                // and the error logged, but the view is not re-rendered.
                MessagePopUp.Visibility = Visibility.Collapsed;
                HandleException.ExceptionLogging(Config.LogFile, "PDFTronView.xaml.cs :: OnPDFTronAnnotationsResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);


            }


        }
    }
}
