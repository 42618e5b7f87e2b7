/*
 * Toolbar and menu handlers for the PDF viewer control: each click looks up the viewer in the
 * selected tab through GetCurrentViewer and forwards the action to it, doing nothing when no tab
 * is open. Opening a file builds a PDFViewViewer and, only if it loads, wraps it in a new selected
 * tab via LoadViewer, while closing removes the tab only after the viewer agrees to close.
 * EnableDisableFeatures maps feature flags onto control visibility, and EnableDisableFooter either
 * syncs the toolbars to a loaded document or resets them. Page-layout choices are also stored in
 * Config and sent to the service with the login token, and printing runs on a BackgroundWorker
 * while the document is read-locked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using Microsoft.Win32;
using pdftron.PDF;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// Interaction logic for PDFTronView.xaml
    /// </summary>
    public partial class PDFTronView : UserControl
    {
        /// <summary>
        /// Sets the visibility of every feature-dependent menu item and toolbar button from the
        /// flags on features. Menu entries and toolbar buttons for the same action are set one by
        /// one, so a new control for an existing action needs its own line here. A false flag
        /// collapses the control so it takes no layout space.
        /// </summary>
        void EnableDisableFeatures()
        {
            //Hide select and deselect features from UI
            selectAll.Visibility = Visibility.Collapsed;
            // Select/deselect and the fit menu entries are collapsed whatever the flags say, so
            // their click handlers below can only be reached from elsewhere.
            deselectAll.Visibility = Visibility.Collapsed;
            fitWidth.Visibility = Visibility.Collapsed;
            fitPage.Visibility = Visibility.Collapsed;

            //Page features
            singlePage.Visibility = GetVisibilityValue(features.ShowSingleView);
            // Several controls here and below share the features.ADD_PAGE flag rather than a flag
            // of their own, so toggling that one flag shows or hides all of them together.
            singleContinuous.Visibility = GetVisibilityValue(features.ADD_PAGE);
            facing.Visibility = GetVisibilityValue(features.ADD_PAGE);
            facingContinuous.Visibility = GetVisibilityValue(features.ADD_PAGE);
            facingCover.Visibility = GetVisibilityValue(features.ShowFACING_COVER);
            facingContinuousCover.Visibility = GetVisibilityValue(features.ADD_PAGE);
            zoomIn.Visibility = GetVisibilityValue(features.ADD_PAGE);
            zoomOut.Visibility = GetVisibilityValue(features.ADD_PAGE);
            // Both rotation directions follow the same SHOWROTATION flag, here and again for
            // rotateCWBtn and rotateCCWBtn further down.
            rotateClockwise.Visibility = GetVisibilityValue(features.SHOWROTATION);
            rotateCounterClockwise.Visibility = GetVisibilityValue(features.SHOWROTATION);
            //end

            //Navigation 
            pageNavigationMenu.Visibility = GetVisibilityValue(features.NAVIGATION);
            //end

            //Annotation
            PanToolMenuItem.Visibility = GetVisibilityValue(features.PAN);
            // Each annotation tool in the menu is gated separately, so a deployment can offer, for
            // example, line and ink but not polygon.
            AnnotationEditToolMenuItem.Visibility = GetVisibilityValue(features.ADD_PAGE);
            LineToolMenuItem.Visibility = GetVisibilityValue(features.LINE);
            PolylineToolMenuItem.Visibility = GetVisibilityValue(features.POLYLINE);
            PolygonToolMenuItem.Visibility = GetVisibilityValue(features.POLYGON);
            ArrowToolMenuItem.Visibility = GetVisibilityValue(features.ARROW);
            OvalToolMenuItem.Visibility = GetVisibilityValue(features.ADD_PAGE);
            RectangleToolMenuItem.Visibility = GetVisibilityValue(features.ADD_PAGE);
            InkToolMenuItem.Visibility = GetVisibilityValue(features.INK);
            HighlightToolMenuItem.Visibility = GetVisibilityValue(features.TEXT_HIGHLIGHT);
            UnderlineToolMenuItem.Visibility = GetVisibilityValue(features.TEXT_UNDERLINE);
            StrikeoutToolMenuItem.Visibility = GetVisibilityValue(features.TEXT_STRIKEOUT);
            SquigglyToolMenuItem.Visibility = GetVisibilityValue(features.TEXT_SQUIGGLY);
            TextBoxToolMenuItem.Visibility = GetVisibilityValue(features.ADD_PAGE);
            CalloutToolMenuItem.Visibility = GetVisibilityValue(features.CALLOUT);
            StickyNoteToolMenuItem.Visibility = GetVisibilityValue(features.STICKY_NOTE);
            // end

            // TOOL MENU
            t_pan.Visibility = GetVisibilityValue(features.PAN);
            // The tool-menu toggles mirror the annotation menu items above, and t_pan uses the
            // same PAN flag as PanToolMenuItem.
            t_text_rect.Visibility = GetVisibilityValue(features.ADD_PAGE);
            t_text_struct.Visibility = GetVisibilityValue(features.ADD_PAGE);
            t_annot_edit.Visibility = GetVisibilityValue(features.ADD_PAGE);
            //end

            zoomInBtn.Visibility = Visibility.Collapsed;
            // The zoom and fit toolbar buttons are collapsed unconditionally, like the zoom panel
            // at the end of this method.
            zoomOutBtn.Visibility = Visibility.Collapsed;
            fitPageBtn.Visibility = Visibility.Collapsed;
            fitWidthBtn.Visibility = Visibility.Collapsed;

            // Page View Mode
            SinglePageButton.Visibility = GetVisibilityValue(features.ADD_PAGE);
            // Page view mode buttons are the toolbar counterparts of the layout menu items at the
            // top, but here all six are tied to ADD_PAGE, including the single-page and
            // facing-cover ones that the menu gates with ShowSingleView and ShowFACING_COVER.
            SingleContinuousButton.Visibility = GetVisibilityValue(features.ADD_PAGE);
            FacingButton.Visibility = GetVisibilityValue(features.ADD_PAGE);
            FacingContinuousButton.Visibility = GetVisibilityValue(features.ADD_PAGE);
            FacingCoverButton.Visibility = GetVisibilityValue(features.ADD_PAGE);
            FacingCoverContinuousButton.Visibility = GetVisibilityValue(features.ADD_PAGE);

            // Rotation
            rotateCWBtn.Visibility = GetVisibilityValue(features.SHOWROTATION);
            rotateCCWBtn.Visibility = GetVisibilityValue(features.SHOWROTATION);

            // Toggle Navbar
            NavigationPanel.Visibility = GetVisibilityValue(features.NAVIGATION);

            // Zoom Controls
            zoomPanel.Visibility = Visibility.Collapsed;
            // The expand and collapse buttons for the navigation side bar are always collapsed, so
            // btnExpand_Clicked and btnCollapsed_Clicked are not reachable from these buttons.
            btn_expand.Visibility = Visibility.Collapsed;
            btn_collapse.Visibility = Visibility.Collapsed;
            //end
        }
        /// <summary>
        /// Maps a feature flag to a visibility: false gives Collapsed, true gives Visible, and
        /// Hidden is never returned, so hidden controls never reserve space.
        /// </summary>
        private Visibility GetVisibilityValue(bool value)
        {
            if(!value)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
        /// <summary>
        /// Lets the user pick a file and opens it in a new tab; cancelling the dialog or a failed
        /// load leaves the existing tabs untouched.
        /// </summary>
        private void btnOpen_Clicked(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();

            // Both checks make the dialog reject names of files or folders that do not exist, so
            // OpenPDF receives an existing path.
            fileDlg.CheckFileExists = true;
            fileDlg.CheckPathExists = true;
            fileDlg.Filter = "PDF (*.pdf)|*.pdf|All files (*.*)|*.*";
            fileDlg.DefaultExt = ".pdf";

            // In WPF ShowDialog returns true only when the user confirms, so Cancel or closing the
            // dialog skips the rest.
            if (fileDlg.ShowDialog().Value)
            {
                // Each opened file gets its own viewer, given this control as its owner.
                PDFViewViewer viewer = new PDFViewViewer(this);

                // The tab is created only when OpenPDF reports success; otherwise the new viewer
                // is simply dropped.
                if (viewer.OpenPDF(fileDlg.FileName))
                {
                    // SafeFileName is the bare file name without its folder, and it becomes the
                    // tab title and the viewer's document name.
                    LoadViewer(viewer, fileDlg.SafeFileName);
                }
            }
        }

        /// <summary>
        /// Brings the toolbars in line with the given viewer: with a loaded document it enables and
        /// fills them, otherwise it clears and disables them so no state from a closed document
        /// remains visible.
        /// </summary>
        private void EnableDisableFooter(PDFViewViewer _currentViewer)
        {
            // Both the viewer and its document must be present; a viewer without a document is
            // treated the same as no viewer.
            if (_currentViewer != null && _currentViewer.GetPDFDoc() != null)
            {
                this.toolbar_footer.IsEnabled = true;
                this.toolbar_header2.IsEnabled = true;
                this.toolbar_header3.IsEnabled = true;
                this.btn_save.IsEnabled = true;
                this.btn_print.IsEnabled = true;

                // For a 12-page document on page 3 the label reads " / 12" and the box reads "3",
                // which together show "3 / 12".
                this.txt_pagecount.Content = " / " + _currentViewer.GetPageCount();
                this.txtbox_pagenum.Text = _currentViewer.GetCurrentPageNumber().ToString();
                // The viewer refreshes its own tool and layout toggles, then the side window
                // buttons and zoom display are updated, and the viewer is activated last once the
                // toolbars match it.
                _currentViewer.UpdateToolButtonStates();
                _currentViewer.UpdatePresentationModeButtonStates();
                UpdateSidewindowButtons();
                UpdateZoomState();
                _currentViewer.Activate();
            }
            else
            {
                // Resetting the slider to its minimum and blanking the zoom and page fields leaves
                // nothing of the previous document on screen.
                slider_zoom.Value = slider_zoom.Minimum;
                txtbox_zoom.Text = "";
                txtbox_pagenum.Text = "";
                txt_pagecount.Content = "";

                toolbar_footer.IsEnabled = false;
                toolbar_header2.IsEnabled = false;
                toolbar_header3.IsEnabled = false;
                btn_save.IsEnabled = false;
                btn_print.IsEnabled = false;

                // Every layout toggle is unchecked, since without a document none of the modes
                // applies.
                SinglePageButton.IsChecked = false;
                SingleContinuousButton.IsChecked = false;
                FacingButton.IsChecked = false;
                FacingContinuousButton.IsChecked = false;
                FacingCoverButton.IsChecked = false;
                FacingCoverContinuousButton.IsChecked = false;

                // Every tool toggle, in both the toolbar and the menu, is unchecked for the same
                // reason, so reopening a file starts with no tool shown as active.
                t_pan.IsChecked = false;
                PanToolMenuItem.IsChecked = false;
                t_annot_edit.IsChecked = false;
                AnnotationEditToolMenuItem.IsChecked = false;
                t_text_rect.IsChecked = false;
                t_text_struct.IsChecked = false;
                LineToolMenuItem.IsChecked = false;
                ArrowToolMenuItem.IsChecked = false;
                RectangleToolMenuItem.IsChecked = false;
                OvalToolMenuItem.IsChecked = false;
                InkToolMenuItem.IsChecked = false;
                TextBoxToolMenuItem.IsChecked = false;
                CalloutToolMenuItem.IsChecked = false;
                StickyNoteToolMenuItem.IsChecked = false;
                HighlightToolMenuItem.IsChecked = false;
                UnderlineToolMenuItem.IsChecked = false;
                StrikeoutToolMenuItem.IsChecked = false;
                SquigglyToolMenuItem.IsChecked = false;
            }
        }

        private void btnOpenUrl_Clicked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Wraps a viewer in a new tab whose header holds the title and a small close button, adds
        /// it to PDFTab and selects it.
        /// </summary>
        private void LoadViewer(PDFViewViewer view, string title)
        {
            // Create a new tab and make it the current tab 
            TabItem tab = new TabItem();

            // A horizontal stack panel lets the title and the close button sit side by side in the
            // tab header.
            StackPanel headerItems = new StackPanel();
            headerItems.Orientation = Orientation.Horizontal;

            // Create Tab Name
            TextBlock tabName = new TextBlock();
            tabName.Text = title;
            headerItems.Children.Add(tabName);

            //Create Close Button
            Button closeTab = new Button();
            // An 11 by 11 button with a negative top padding keeps the "X" inside the small box,
            // and the transparent background and zero border make it look like a plain glyph.
            closeTab.Width = 11;
            closeTab.Height = 11;
            closeTab.Content = "X";
            closeTab.Padding = new Thickness(0,-3,1,0); // left top right bottom
            closeTab.BorderThickness = new Thickness(0);
            closeTab.Background = Brushes.Transparent;
            closeTab.Foreground = Brushes.DarkGray;
            closeTab.Margin = new Thickness(5,3,0,0); // left top right bottom

            headerItems.Children.Add(closeTab);

            // Hidden keeps the header's size in the layout but draws neither the title nor the
            // close button.
            headerItems.Visibility = Visibility.Hidden;
            // The close button shares btnClose_Clicked with the main close command, so it acts on
            // the selected tab and its viewer rather than on the tab it sits in.
            closeTab.Click += new RoutedEventHandler(btnClose_Clicked);
            
            tab.Header = headerItems;

            // The viewer keeps the same title that is shown on its tab.
            view._safeDocName = title;

            // The viewer is placed inside a Grid that becomes the tab content, so it fills the
            // whole tab area.
            Grid viewerHolder = new Grid();
            viewerHolder.Children.Add(view);

            tab.Content = viewerHolder;
            PDFTab.Items.Add(tab);
            // Selecting the tab right after adding it makes the newly opened file the current one,
            // which is the viewer that GetCurrentViewer then returns.
            tab.IsSelected = true;
        }

        /// <summary>
        /// Page navigation handlers; like the other handlers here, they do nothing when no viewer
        /// is open.
        /// </summary>
        private void btn_Prev_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PrevPage();
            }
        }

        private void btn_Next_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.NextPage();
            }
        }

        private void btn_ZoomIn_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ZoomIn();
            }
        }

        private void btn_ZoomOut_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ZoomOut();
            }
        }

        private void btnExit_Clicked(object sender, RoutedEventArgs e)
        {
            // Shuts down the PDFNet library; any use of PDFNet objects after this is not expected
            // to work.
            pdftron.PDFNet.Terminate();
        }

        private void btn_LastPage_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.LastPage();
            }
        }

        private void btn_FirstPage_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.FirstPage();
            }
        }

        private void btn_RotateCCW_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.RotateCounterClockwise();
            }
        }

        private void btn_RotateCW_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.RotateClockwise();
            }
        }

        /// <summary>
        /// Fit handlers stay wired even though their menu entries and toolbar buttons are collapsed
        /// in EnableDisableFeatures.
        /// </summary>
        private void FitWidth_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.FitWidth();
            }
        }

        private void FitPageClicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.FitPage();
            }
        }

        /// <summary>
        /// Each layout handler does three things in order: changes the current viewer's layout,
        /// records the mode string in Config, and sends the matching PageLayout name to the service
        /// with the login token. Nothing is stored or sent when no viewer is open.
        /// </summary>
        private void SinglePage_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PageSingle();
                // The Config string is not always the enum name: "single" goes with
                // PageLayout.Single here, while below "cover" goes with PageLayout.Cover and
                // "coverfacing" with PageLayout.CoverFacing.
                Config.PDFTronLayoutMode = "single";
                ServiceManager.Instance.SetPDFTronUserConfig(LoginVM.Instance.JWTToken, PageLayout.Single.ToString());
            }
        }

        private void SingleContinuous_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PageSingleContinuous();
                Config.PDFTronLayoutMode = "continuous";
                ServiceManager.Instance.SetPDFTronUserConfig(LoginVM.Instance.JWTToken, PageLayout.Continuous.ToString());
            }
        }

        private void Facing_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PageFacing();
                Config.PDFTronLayoutMode = "facing";
                ServiceManager.Instance.SetPDFTronUserConfig(LoginVM.Instance.JWTToken, PageLayout.Facing.ToString());
            }
        }

        private void FacingContinuous_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PageFacingContinuous();
                Config.PDFTronLayoutMode = "facingcontinuous";
                ServiceManager.Instance.SetPDFTronUserConfig(LoginVM.Instance.JWTToken, PageLayout.FacingContinuous.ToString());
            }
        }

        /// <summary>
        /// This continuous cover mode is saved as "cover" with PageLayout.Cover, while the
        /// non-continuous FacingCover_Clicked below uses "coverfacing" with PageLayout.CoverFacing.
        /// </summary>
        private void FacingCoverContinuous_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PageFacingCoverContinous();
                Config.PDFTronLayoutMode = "cover";
                ServiceManager.Instance.SetPDFTronUserConfig(LoginVM.Instance.JWTToken, PageLayout.Cover.ToString());
            }
        }

        private void FacingCover_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.PageFacingCover();
                Config.PDFTronLayoutMode = "coverfacing";
                ServiceManager.Instance.SetPDFTronUserConfig(LoginVM.Instance.JWTToken, PageLayout.CoverFacing.ToString());
            }
        }

        /// <summary>
        /// Asks for a printer and page range, builds the page set and print mode on the UI thread,
        /// then hands the actual print job to a background worker so the window stays responsive.
        /// </summary>
        private void btnPrint_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                PrintDialog printDlg = new PrintDialog();
                // Enabling the user page range lets the dialog return a from/to pair in PageRange.
                printDlg.UserPageRangeEnabled = true;

                if (printDlg.ShowDialog().Value)
                {
                    PrintQueue queue = printDlg.PrintQueue;
                    // The user's range is used as given, for example pages 2 to 5 give PageSet(2,
                    // 5).
                    PageSet pageSet = new PageSet(printDlg.PageRange.PageFrom, printDlg.PageRange.PageTo);
                    if (printDlg.PageRangeSelection == PageRangeSelection.AllPages)
                    {
                        // When All Pages is chosen the range is rebuilt from the document, so a
                        // 10-page document prints as PageSet(1, 10).
                        pageSet = new PageSet(1, current.GetPageCount());
                    }

                    PrinterMode mode = new PrinterMode();
                    // Pages larger than the printable area are scaled down to fit the output page.
                    mode.SetScaleType(PrinterMode.ScaleType.e_ScaleType_ReduceToOutputPage);
                    // A view rotated by 90 or 270 degrees prints in landscape; 0 and 180 print in
                    // portrait.
                    if ((current.GetRotation() == pdftron.PDF.Page.Rotate.e_90) || (current.GetRotation() == pdftron.PDF.Page.Rotate.e_270))
                    {
                        mode.SetOrientation(PrinterMode.Orientation.e_Orientation_Landscape);
                    }
                    else
                    {
                        mode.SetOrientation(PrinterMode.Orientation.e_Orientation_Portrait);
                    }

                    BackgroundWorker bgPrinter = new BackgroundWorker();
                    bgPrinter.DoWork += new DoWorkEventHandler(BackgroundPrintTask);
                    bgPrinter.RunWorkerCompleted += bgPrintWorker_RunWorkerCompleted;
                    // Everything the job needs, namely the document, printer name, file name, page
                    // set, mode and the current view's optional-content context, is packed into
                    // one PrinterArguments object because RunWorkerAsync takes a single argument.
                    bgPrinter.RunWorkerAsync(new PrinterArguments(current.GetPDFDoc(), queue.Name, current.GetPDFDoc().GetFileName(), pageSet, mode, current.Current_View.GetOCGContext()));
                }
            }
        }
        /// <summary>
        /// Runs after the print work ends and reports an error only if e.Error is set, which
        /// happens when BackgroundPrintTask ends with an unhandled exception.
        /// </summary>
        private void bgPrintWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The format repeats {0}, so two line breaks put a blank line between the heading
                // and the error message.
                MessageBox.Show(string.Format("Printing failed: {0}{0}{1}", Environment.NewLine, e.Error.Message));
            }
        }
        /// <summary>
        /// Runs on the worker thread: unpacks the arguments and starts the PDFNet print job for the
        /// chosen pages and printer.
        /// </summary>
        private void BackgroundPrintTask(object sender, DoWorkEventArgs e)
        {
            PrinterArguments p = (PrinterArguments)e.Argument;
            try
            {
                // A read lock is held on the document during printing so that changes made from
                // other threads wait until the job ends.
                p.DocToPrint.LockRead();
                Print.StartPrintJob(p.DocToPrint, p.PrinterName, p.DocToPrint.GetFileName(), "", p.PageSet, p.PrinterMode, p.OCG);
            }
            catch(Exception ex)
            {
                // Exceptions raised inside the try are logged to the configured log file and not
                // rethrown, so they do not reach the completion handler's e.Error.
                HandleException.ExceptionLogging(Config.LogFile, "PDFTronView.xaml.cs :: BackgroundPrintTask() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // The finally block releases the read lock on every path through the try.
                p.DocToPrint.UnlockRead();
            }
        }

        /// <summary>
        /// Closes the selected tab's document and removes the tab only if CloseFile returns true;
        /// when it returns false, the tab and its viewer stay open.
        /// </summary>
        private void btnClose_Clicked(object sender, RoutedEventArgs e)
        {
            TabItem currentTab = null;
            PDFViewViewer current = null;
            current = GetCurrentViewer();
            currentTab = GetCurrentTab();
            if (current != null && current.CloseFile())
            {
                if (currentTab != null)
                {
                    PDFTab.Items.Remove(currentTab);
                }
            }
        }

        /// <summary>
        /// Saves the current document to its existing file, or falls back to Save As when it has no
        /// file name yet.
        /// </summary>
        private void btnSave_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                PDFDoc doc = current.GetPDFDoc();
                if (doc != null)
                {
                    // A document without a file name has never been saved, so the Save As path
                    // lets the user choose one, and the return prevents a second save with an
                    // empty name.
                    if (String.IsNullOrEmpty(doc.GetFileName()))
                    {
                        //The document has not been saved give the user a chance to give it a name.
                        btnSaveAs_Clicked(sender, e);
                        return;
                    }
                    current.Save(doc.GetFileName(), false);
                }
            }
        }

        private void btnSaveAs_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.SaveAs();
            }
        }

        /// <summary>
        /// These forward navigation bar open and close requests to the current viewer, although
        /// their buttons are collapsed in EnableDisableFeatures.
        /// </summary>
        private void btnExpand_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.OpenNavibar();
            }
        }

        private void btnCollapsed_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.CloseNavibar();
            }
        }
        /// <summary>
        /// Select and deselect forward to the viewer; their menu entries are collapsed in
        /// EnableDisableFeatures.
        /// </summary>
        private void btnSelectAll_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.SelectAll();
            }
        }

        private void btnDeselectAll_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.DeselectAll();
            }
        }
        /// <summary>
        /// The pan, text-selection and annotation-edit tools are created with two arguments, while
        /// the annotation-drawing tools below pass an extra true.
        /// </summary>
        private void PanTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_pan, null);
            }
        }
        private void TextSelectStruct_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text_select_structure, null);
            }
        }
        private void TextSelectRect_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text_select_rectangle, null);
            }
        }
        private void AnnotationEditTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_annot_edit, null);
            }
        }
        /// <summary>
        /// From here on every drawing and markup tool uses the three-argument CreateTool with true
        /// as its last argument.
        /// </summary>
        private void LineTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_line, null, true);
            }
        }
        private void PolylineTool_Click(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_polyline, null, true);
            }
        }
        private void PolygonTool_Click(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_polygon, null, true);
            }
        }
        private void ArrowTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_arrow, null, true);
            }
        }
        /// <summary>
        /// The oval tool maps to the ellipse tool type.
        /// </summary>
        private void OvalTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_ellipse, null, true);
            }
        }
        private void RectangleTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_rect, null, true);
            }
        }
        private void InkTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_ink, null, true);
            }
        }
        private void HighlightTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text_highlight, null, true);
            }
        }
        private void UnderlineTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text_underline, null, true);
            }
        }
        private void StrikeoutTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text_strikeout, null, true);
            }
        }
        private void SquigglyTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text_squiggly, null, true);
            }
        }
        /// <summary>
        /// This handler creates the free text tool, and the callout handler below uses the e_text
        /// tool type instead.
        /// </summary>
        private void FreeTextToolTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_free_text, null, true);
            }
        }
        private void CalloutTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_text, null, true);
            }
        }
        /// <summary>
        /// The sticky note tool is created the same way as the other markup tools.
        /// </summary>
        private void StickyNoteTool_Clicked(object sender, RoutedEventArgs e)
        {
            PDFViewViewer current = GetCurrentViewer();
            if (current != null)
            {
                current.ToolManager.CreateTool(pdftron.PDF.Tools.ToolManager.ToolType.e_sticky_note, null, true);
            }
        }
    }
}
