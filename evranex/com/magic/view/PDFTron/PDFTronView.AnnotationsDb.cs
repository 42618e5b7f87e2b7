/*
 * Turns a dynamic annotation response into a PDFTronData record, stamps it with the current
 * product, course, artifact and user, and marks it dirty. It then looks up any stored row for the
 * same user and annotation id, adding a new row when none exists or updating the existing one. Any
 * exception is logged and not rethrown.
 */
using CefSharp;
using Microsoft.CSharp.RuntimeBinder;
using model.com.magic.model;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using HandleException = evranex.com.utils.HandleException;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// Interaction logic for PDFTronView.xaml
    /// </summary>
    public partial class PDFTronView : UserControl
    {

        private void InsertOrUpdateAnnotationInDB(dynamic response)
        {
            try {
                PDFTronData pdftronData = new PDFTronData();
            // Each field is copied only when present in the response; absent fields keep whatever
            // default PDFTronData gives them.
            dynamic value = response._id;
            if (value != null)
            {
                pdftronData.AnnotationId = value.ToString();
            }

            value = response.annotationType;
            if (value != null)
            {
                pdftronData.AnnotationType = value.ToString();
            }

            value = response.documentSource;
            if (value != null)
            {
                pdftronData.DocumentSource = value.ToString();
            }

            value = response.pageNumber;
            if (value != null)
            {
                pdftronData.PageNumber = value.ToString();
            }

            value = response.annotationObject;
            if (value != null)
            {
                pdftronData.PdftronAnnotation = value.ToString();
            }

            value = response.createdAt;
            if (value != null)
            {
                // The format call is bound at runtime against the value's actual type, so that
                // type needs a ToString(format, provider) overload; otherwise a
                // RuntimeBinderException is caught below and nothing is saved.
                pdftronData.CreatedAt = value.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
            }

            value = response.updatedAt;
            if (value != null)
            {
                pdftronData.ModifiedAt = value.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
            }

            pdftronData.ProductId = ProductID;
            pdftronData.CourseId = CourseID;
            pdftronData.CourseArtifactId = ArtifactID;
            pdftronData.LoginId = LoginVM.Instance.UserName;
            // Every insert or update through this method is flagged as changed.
            pdftronData.IsDirty = "True";

            // The lookup is keyed by user name and annotation id, so a missing _id is looked up
            // with PDFTronData's default for that field.
            DataSet ds = DatabaseManager.Instance.FetchPDFTronAnnotation(LoginVM.Instance.UserName, pdftronData.AnnotationId);
            if (ds != null)
            {
                // If the fetch returns null, the record is neither added nor updated.
                DataRowCollection rows = ds.Tables["PDFTronData"].Rows;
                if (rows.Count == 0)
                {
                    pdftronData.Action = "ADD";
                    DatabaseManager.Instance.AddPDFTronAnnotation(pdftronData);
                }
                else
                {
                    // The stored Action is kept rather than overwritten, so a row saved as "ADD"
                    // stays "ADD" after later edits.
                    pdftronData.Action = rows[0]["Action"].ToString();
                    DatabaseManager.Instance.UpdatePDFTronAnnotation(pdftronData);
                }
            }
            } catch(Exception ex)
            {
                // Failures only go to the configured log; callers get no signal that the save
                // failed.
                HandleException.ExceptionLogging(config.Config.LogFile, "PDFTronView :: InsertOrUpdateAnnotationInDB() " + ex.Message, ex.StackTrace, config.Config.WriteLog);
            }
        }


    }
}
