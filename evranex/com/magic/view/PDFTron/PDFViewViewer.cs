using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using pdftron.PDF;
using pdftron.PDF.Tools;
using pdftron.SDF;
using evranex.com.magic.config;
using evranex.com.magic.view.PDFTron.Controls;
using evranex.com.utils;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// One document in a PDFTronView tab: the PDFTron view with its tool manager, and the
    /// annotation panel beside it (the "navibar"). Page, zoom, layout and tool changes are shown
    /// back on the PDFTronView's toolbars.
    /// </summary>
    public class PDFViewViewer : DockPanel
    {
        private readonly PDFTronView _objView;
        /// <summary>
        /// The panel is fixed at 200 wide; NaviWidth reports that width while the panel is visible
        /// and 0 once it is collapsed.
        /// </summary>
        private readonly AnnotationsControl _objNavibar = new AnnotationsControl { Width = 200 };

        /// <summary>
        /// Used only as the suggested file name in SaveAs.
        /// </summary>
        public string _safeDocName;

        public PDFViewViewer(PDFTronView objView)
        {
            _objView = objView;
            Current_View = new PDFViewWPF();
            ToolManager = new ToolManager(Current_View);
            // Tool changes from any source, the annotation panel included, re-check the toolbar
            // buttons.
            ToolManager.ToolModeChanged += newToolType => UpdateToolButtonStates();
            // The panel is added before the view because the DockPanel's last child fills the
            // remaining space; reversing the two lets the view take it all.
            SetDock(_objNavibar, Dock.Left);
            Children.Add(_objNavibar);
            Children.Add(Current_View);
        }

        public PDFViewWPF Current_View { get; private set; }

        public ToolManager ToolManager { get; private set; }

        public double ZoomLevel
        {
            get { return Current_View.GetZoom(); }
            set { Current_View.SetZoom(value); }
        }

        public double NaviWidth
        {
            get { return _objNavibar.Visibility == Visibility.Visible ? _objNavibar.Width : 0; }
        }

        /// <summary>
        /// False when the file can't be read as a PDF (the reason is logged).
        /// </summary>
        public bool OpenPDF(string strFileName)
        {
            try
            {
                // If the file can't be read, the PDFDoc constructor throws before SetDoc, so the
                // view keeps whatever document it had.
                Current_View.SetDoc(new PDFDoc(strFileName));
                // Annotation tools are enabled only after the document is set.
                _objNavibar.EnableAnnotationTools(Current_View, ToolManager);
                return true;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PDFViewViewer :: OpenPDF() " + ex.Message, ex.StackTrace, Config.WriteLog);
                return false;
            }
        }

        public bool CloseFile()
        {
            Current_View.CloseDoc();
            return true;
        }

        public void Save(string strFileName, bool bIncremental)
        {
            // Incremental saves append the changes to the file; otherwise the whole file is
            // rewritten linearized. SaveAs always does the full rewrite.
            GetPDFDoc().Save(strFileName, bIncremental ? SDFDoc.SaveOptions.e_incremental : SDFDoc.SaveOptions.e_linearized);
        }

        public void SaveAs()
        {
            SaveFileDialog objDialog = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", FileName = _safeDocName };
            if (objDialog.ShowDialog() == true)
            {
                Save(objDialog.FileName, false);
            }
        }

        public PDFDoc GetPDFDoc()
        {
            return Current_View.GetDoc();
        }

        public int GetPageCount()
        {
            return GetPDFDoc().GetPageCount();
        }

        public int GetCurrentPageNumber()
        {
            return Current_View.GetCurrentPage();
        }

        public void SetCurrentPage(int iPageNumber)
        {
            Current_View.SetCurrentPage(iPageNumber);
            // The box shows the page read back from the view, not iPageNumber.
            ShowPageNumber();
        }

        public void FirstPage()
        {
            Current_View.GotoFirstPage();
            ShowPageNumber();
        }

        public void PrevPage()
        {
            Current_View.GotoPreviousPage();
            ShowPageNumber();
        }

        public void NextPage()
        {
            Current_View.GotoNextPage();
            ShowPageNumber();
        }

        public void LastPage()
        {
            Current_View.GotoLastPage();
            ShowPageNumber();
        }

        private void ShowPageNumber()
        {
            _objView.txtbox_pagenum.Text = GetCurrentPageNumber().ToString();
        }

        public void ZoomIn()
        {
            // Each step is a factor of 1.25, e.g. 1.0 → 1.25 → 1.5625; ZoomOut divides by the same
            // factor, so one in and one out returns to the starting zoom, up to rounding.
            ZoomLevel = ZoomLevel * 1.25;
            _objView.UpdateZoomState();
        }

        public void ZoomOut()
        {
            ZoomLevel = ZoomLevel / 1.25;
            _objView.UpdateZoomState();
        }

        public void FitPage()
        {
            Current_View.SetPageViewMode(PDFViewWPF.PageViewMode.e_fit_page);
        }

        public void FitWidth()
        {
            Current_View.SetPageViewMode(PDFViewWPF.PageViewMode.e_fit_width);
        }

        public pdftron.PDF.Page.Rotate GetRotation()
        {
            return Current_View.GetRotation();
        }

        public void RotateClockwise()
        {
            Current_View.RotateClockwise();
        }

        public void RotateCounterClockwise()
        {
            Current_View.RotateCounterClockwise();
        }

        public void PageSingle()
        {
            SetPresentationMode(PDFViewWPF.PagePresentationMode.e_single_page);
        }

        public void PageSingleContinuous()
        {
            SetPresentationMode(PDFViewWPF.PagePresentationMode.e_single_continuous);
        }

        public void PageFacing()
        {
            SetPresentationMode(PDFViewWPF.PagePresentationMode.e_facing);
        }

        public void PageFacingContinuous()
        {
            SetPresentationMode(PDFViewWPF.PagePresentationMode.e_facing_continuous);
        }

        public void PageFacingCover()
        {
            SetPresentationMode(PDFViewWPF.PagePresentationMode.e_facing_cover);
        }

        public void PageFacingCoverContinous()
        {
            SetPresentationMode(PDFViewWPF.PagePresentationMode.e_facing_continuous_cover);
        }

        private void SetPresentationMode(PDFViewWPF.PagePresentationMode mode)
        {
            Current_View.SetPagePresentationMode(mode);
            UpdatePresentationModeButtonStates();
        }

        /// <summary>
        /// Only the toolbar button of the layout shown stays pressed.
        /// </summary>
        public void UpdatePresentationModeButtonStates()
        {
            // The mode is read back from the view, so the buttons follow the layout actually
            // shown.
            PDFViewWPF.PagePresentationMode mode = Current_View.GetPagePresentationMode();
            _objView.SinglePageButton.IsChecked = mode == PDFViewWPF.PagePresentationMode.e_single_page;
            _objView.SingleContinuousButton.IsChecked = mode == PDFViewWPF.PagePresentationMode.e_single_continuous;
            _objView.FacingButton.IsChecked = mode == PDFViewWPF.PagePresentationMode.e_facing;
            _objView.FacingContinuousButton.IsChecked = mode == PDFViewWPF.PagePresentationMode.e_facing_continuous;
            _objView.FacingCoverButton.IsChecked = mode == PDFViewWPF.PagePresentationMode.e_facing_cover;
            _objView.FacingCoverContinuousButton.IsChecked = mode == PDFViewWPF.PagePresentationMode.e_facing_continuous_cover;
        }

        /// <summary>
        /// Only the button and menu item of the current tool stay checked.
        /// </summary>
        public void UpdateToolButtonStates()
        {
            ToolManager.ToolType mode = ToolManager.CurrentTool.ToolMode;
            // Pan and annotation edit have both a toolbar button and a menu item; the text-select
            // tools only a button; the drawing and markup tools only a menu item.
            _objView.t_pan.IsChecked = _objView.PanToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_pan;
            _objView.t_annot_edit.IsChecked = _objView.AnnotationEditToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_annot_edit;
            _objView.t_text_rect.IsChecked = mode == ToolManager.ToolType.e_text_select_rectangle;
            _objView.t_text_struct.IsChecked = mode == ToolManager.ToolType.e_text_select_structure;
            _objView.LineToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_line;
            _objView.ArrowToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_arrow;
            _objView.RectangleToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_rect;
            _objView.OvalToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_ellipse;
            _objView.InkToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_ink;
            _objView.TextBoxToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_free_text;
            _objView.CalloutToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_text;
            _objView.StickyNoteToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_sticky_note;
            _objView.HighlightToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_text_highlight;
            _objView.UnderlineToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_text_underline;
            _objView.StrikeoutToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_text_strikeout;
            _objView.SquigglyToolMenuItem.IsChecked = mode == ToolManager.ToolType.e_text_squiggly;
        }

        public void OpenNavibar()
        {
            _objNavibar.Visibility = Visibility.Visible;
            // Called after the visibility change so the side window buttons see the new state.
            _objView.UpdateSidewindowButtons();
        }

        public void CloseNavibar()
        {
            _objNavibar.Visibility = Visibility.Collapsed;
            _objView.UpdateSidewindowButtons();
        }

        public void FindText(string str, bool match_case, bool match_whole_word, bool search_up, bool reg_exp)
        {
            // Results come back through FindTextFinished, which reaches the PDFTronView only
            // between Activate and Deactivate.
            Current_View.FindText(str, match_case, match_whole_word, search_up, reg_exp);
        }

        /// <summary>
        /// The viewer in the selected tab reports its search results to the PDFTronView.
        /// </summary>
        public void Activate()
        {
            // Activate and Deactivate must be paired: a second Activate adds the handler again,
            // and each result is then reported twice.
            Current_View.FindTextFinished += _objView.FindTextFinishedHandler;
        }

        public void Deactivate()
        {
            Current_View.FindTextFinished -= _objView.FindTextFinishedHandler;
        }

        // The PDFTron view shows no text selection of its own (select all, deselect and the
        // search highlight are hidden features of the toolbar), so these have nothing to change.
        public void SelectAll()
        {
        }

        public void DeselectAll()
        {
        }

        public void ClearSearchSelection(bool bClear)
        {
        }
    }
}
