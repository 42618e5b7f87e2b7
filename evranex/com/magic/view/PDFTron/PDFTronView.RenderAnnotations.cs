/*
 * Loads the user's saved annotations for this product, course, artifact and library type from the
 * database and merges them into the open PDF.
 */
using evranex.com.magic.model;
using evranex.com.magic.vm;
using pdftron.FDF;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view.PDFTron
{
    public partial class PDFTronView : UserControl
    {
        private void FetchAndRenderAnnotations()
        {
            DataSet dsPDFAnnotations = DatabaseManager.Instance.FetchPDFTronAnnotations(ProductID, CourseID, ArtifactID, LibraryType, LoginVM.Instance.UserName);

            if (dsPDFAnnotations != null)
            {
                DataRowCollection drwCollectionAnnotations = dsPDFAnnotations.Tables["PDFTronData"].Rows;
                int intdrwCollAnnotations = drwCollectionAnnotations.Count;

                if (intdrwCollAnnotations > 0)
                {
                    foreach (DataRow iDrw in drwCollectionAnnotations)
                    {
                        try
                        {
                            // Each row holds XFDF text; a row whose parse or merge raises
                            // PDFNetException is skipped, so the rest still apply.
                            FDFDoc fdfDoc = new FDFDoc(FDFDoc.CreateFromXFDF(iDrw["PdftronAnnotation"].ToString()));
                            _currentViewer.GetPDFDoc().FDFMerge(fdfDoc);
                        }
                        catch (pdftron.Common.PDFNetException)
                        {
                        }
                    }
                    // The view redraws once, after all rows are merged, and only when rows were
                    // returned.
                    _currentViewer.Current_View.Update();
                }
            }
        }
    }
}
