using pdftron.PDF;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// What a background print job needs, gathered on the UI thread. The job takes its name from
    /// the document's file name.
    /// </summary>
    public class PrinterArguments
    {
        public PrinterArguments(PDFDoc docToPrint, string strPrinterName, string strFileName, PageSet pageSet, PrinterMode printerMode, pdftron.PDF.OCG.Context ocg)
        {
            DocToPrint = docToPrint;
            PrinterName = strPrinterName;
            PageSet = pageSet;
            PrinterMode = printerMode;
            OCG = ocg;
        }

        public PDFDoc DocToPrint { get; private set; }
        public string PrinterName { get; private set; }
        public PageSet PageSet { get; private set; }
        public PrinterMode PrinterMode { get; private set; }
        public pdftron.PDF.OCG.Context OCG { get; private set; }
    }
}
