// Stand-in for PDFTron PDFNet's low-level document (pdftron.SDF.SDFDoc): only the save options
// PDFDoc.Save takes.
namespace pdftron.SDF
{
    public class SDFDoc
    {
        public enum SaveOptions
        {
            e_incremental,
            e_linearized
        }
    }
}
