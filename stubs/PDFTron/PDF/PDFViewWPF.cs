// Stand-in for PDFTron PDFNet's WPF viewer control (pdftron.PDF.PDFViewWPF): holds the document
// and keeps the viewer's state (current page, zoom, view and presentation mode, rotation). Nothing
// is rendered, so the control shows nothing and a text search finds nothing.
using System.Windows.Controls;

namespace pdftron.PDF
{
    public class PDFViewWPF : Control
    {
        public enum PageViewMode
        {
            e_fit_page,
            e_fit_width
        }

        public enum PagePresentationMode
        {
            e_single_page,
            e_single_continuous,
            e_facing,
            e_facing_continuous,
            e_facing_cover,
            e_facing_continuous_cover
        }

        public class Selection
        {
        }

        public delegate void FindTextFinishedDelegate(PDFViewWPF viewer, bool found, Selection selection);

        public event FindTextFinishedDelegate FindTextFinished;

        private PDFDoc _doc;
        private int _iCurrentPage;
        private double _dZoom = 1;
        private PageViewMode _pageViewMode = PageViewMode.e_fit_width;
        private PagePresentationMode _presentationMode = PagePresentationMode.e_single_continuous;
        private Page.Rotate _rotation = Page.Rotate.e_0;
        private readonly OCG.Context _ocgContext = new OCG.Context();

        /// <summary>
        /// Shows the document from its first page.
        /// </summary>
        public void SetDoc(PDFDoc doc)
        {
            _doc = doc;
            _iCurrentPage = doc.GetPageCount() > 0 ? 1 : 0;
        }

        public PDFDoc GetDoc()
        {
            return _doc;
        }

        public void CloseDoc()
        {
            _doc = null;
            _iCurrentPage = 0;
        }

        public int GetCurrentPage()
        {
            return _iCurrentPage;
        }

        /// <summary>
        /// Pages count from 1; a page the document does not have is refused with false.
        /// </summary>
        public bool SetCurrentPage(int pageNumber)
        {
            if (_doc == null || pageNumber < 1 || pageNumber > _doc.GetPageCount())
            {
                return false;
            }
            _iCurrentPage = pageNumber;
            return true;
        }

        public bool GotoFirstPage()
        {
            return SetCurrentPage(1);
        }

        public bool GotoLastPage()
        {
            return _doc != null && SetCurrentPage(_doc.GetPageCount());
        }

        public bool GotoNextPage()
        {
            return SetCurrentPage(_iCurrentPage + 1);
        }

        public bool GotoPreviousPage()
        {
            return SetCurrentPage(_iCurrentPage - 1);
        }

        public double GetZoom()
        {
            return _dZoom;
        }

        public void SetZoom(double zoom)
        {
            _dZoom = zoom;
        }

        public PageViewMode GetPageViewMode()
        {
            return _pageViewMode;
        }

        public void SetPageViewMode(PageViewMode mode)
        {
            _pageViewMode = mode;
        }

        public PagePresentationMode GetPagePresentationMode()
        {
            return _presentationMode;
        }

        public void SetPagePresentationMode(PagePresentationMode mode)
        {
            _presentationMode = mode;
        }

        public Page.Rotate GetRotation()
        {
            return _rotation;
        }

        public void RotateClockwise()
        {
            _rotation = (Page.Rotate)(((int)_rotation + 1) % 4);
        }

        public void RotateCounterClockwise()
        {
            _rotation = (Page.Rotate)(((int)_rotation + 3) % 4);
        }

        /// <summary>
        /// The stand-in has no page text, so the search ends at once with nothing found.
        /// </summary>
        public void FindText(string searchStr, bool matchCase, bool matchWholeWord, bool searchUp, bool regExp)
        {
            FindTextFinishedDelegate handler = FindTextFinished;
            if (handler != null)
            {
                handler(this, false, null);
            }
        }

        /// <summary>
        /// Nothing is drawn, so there is nothing to redraw.
        /// </summary>
        public void Update()
        {
        }

        public void Update(Annot annot, int pageNumber)
        {
        }

        public OCG.Context GetOCGContext()
        {
            return _ocgContext;
        }
    }
}
