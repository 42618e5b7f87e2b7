// Stand-in for PDFTron PDFNet's printing (pdftron.PDF.Print, PrinterMode, PageSet and the layer
// context pdftron.PDF.OCG.Context): the calls are taken, and printing sends nothing.
namespace pdftron.PDF
{
    public class PageSet
    {
        public PageSet(int rangeStart, int rangeEnd)
        {
        }
    }

    public class PrinterMode
    {
        public enum ScaleType
        {
            e_ScaleType_ReduceToOutputPage
        }

        public enum Orientation
        {
            e_Orientation_Portrait,
            e_Orientation_Landscape
        }

        public void SetScaleType(ScaleType scaleType)
        {
        }

        public void SetOrientation(Orientation orientation)
        {
        }
    }

    public static class Print
    {
        public static void StartPrintJob(PDFDoc doc, string printerName, string jobName, string outputFileName, PageSet pagesToPrint, PrinterMode printerMode, OCG.Context ctx)
        {
        }
    }
}

namespace pdftron.PDF.OCG
{
    /// <summary>
    /// The layer visibility a view shows; the stand-in has no layers.
    /// </summary>
    public class Context
    {
    }
}
