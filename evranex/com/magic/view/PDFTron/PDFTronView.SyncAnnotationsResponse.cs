/*
 * Handles the server's reply to an annotation sync: each returned annotation's id and dirty flag
 * goes to the local database, then, unless the view is closing, a fresh fetch is requested with
 * the login token and the view's product, course, artifact and library ids. Errors are logged, not
 * rethrown.
 */
using CefSharp;
using Microsoft.Win32;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using evranex.com.utils;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// Interaction logic for PDFTronView.xaml
    /// </summary>
    public partial class PDFTronView : UserControl
    {
        #region OnPDFTronSyncAnnotationsResponseReceived()
        // stores the dirty state of each synced annotation, then reloads the annotations
        // from the server unless the view is closing
        private void OnPDFTronSyncAnnotationsResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                // With dynamic, members such as data.annotations resolve at runtime, so an
                // unexpected response shape throws into the catch below.
                dynamic responseObj = e.Response;
                if ((responseObj != null) &&
                   (responseObj.data != null) &&
                   (responseObj.data.annotations != null) &&
                   (responseObj.data.annotations.Count > 0))
                {
                    for (int i = 0, count = (int)responseObj.data.annotations.Count; i < count; i++)
                    {
                        string Id = responseObj.data.annotations[i].annotationId.ToString();
                        // Both values go to the database as strings; a null isDirty fails here at
                        // runtime.
                        string isDirty = responseObj.data.annotations[i].isDirty.ToString();

                        DatabaseManager.Instance.UpdatePDFTronAnnotationsIsDirty(Id, isDirty);
                    }
                }

                if (isViewClosing == false)
                {
                    ServiceManager.Instance.GetAnnotationsPDFTron(LoginVM.Instance.JWTToken, this.ProductID, this.CourseID, this.ArtifactID, this.LibraryType);
                }
            }
            catch (Exception ex)
            {
                // A failure midway keeps rows already updated, skips the reload and is only
                // logged.
                HandleException.ExceptionLogging(Config.LogFile, "PDFTronView :: OnPDFTronSyncAnnotationsResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

    }
}
