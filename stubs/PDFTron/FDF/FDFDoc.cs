// Stand-in for PDFTron PDFNet's FDF document (pdftron.FDF.FDFDoc): annotations as XFDF
// (ISO 19444-1), read from and written to text.
using System.Xml;
using System.Xml.Linq;
using pdftron.Common;

namespace pdftron.FDF
{
    public class FDFDoc
    {
        internal static readonly XNamespace XfdfNamespace = "http://ns.adobe.com/xfdf/";

        internal readonly XDocument _xfdf;

        internal FDFDoc(XDocument xfdf)
        {
            _xfdf = xfdf;
        }

        public FDFDoc(FDFDoc fdfDoc)
        {
            _xfdf = fdfDoc._xfdf;
        }

        /// <summary>
        /// Text that is not XML throws PDFNetException.
        /// </summary>
        public static FDFDoc CreateFromXFDF(string xfdf)
        {
            try
            {
                return new FDFDoc(XDocument.Parse(xfdf));
            }
            catch (XmlException ex)
            {
                throw new PDFNetException(ex.Message);
            }
        }

        public string SaveAsXFDF()
        {
            return _xfdf.Declaration + _xfdf.ToString(SaveOptions.DisableFormatting);
        }
    }
}
