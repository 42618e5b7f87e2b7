/*
 * Hosts a tabbed PDF viewer: it initializes the PDF library, opens each document in a tab, and
 * keeps the zoom, page, layout and toolbar controls in step with whichever tab is selected.
 * OpenDoc is the entry point. It records the product, course and artifact identifiers that later
 * go into every stored annotation, loads the viewer, and then either talks to the remote service
 * (online) or uses cached feature data and local annotations (offline). Annotation edits reported
 * by the annotations control are written to the local database as they happen. SyncAnnotations,
 * run on close or when the products view model asks, pushes them to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using evranex.com.utils;
using pdftron.PDF;
using pdftron;
using System.Data;
using Newtonsoft.Json;
using evranex.com.magic.config;
using evranex.com.magic.model;
using model.com.magic.model;
using pdftron.SDF;
using evranex.com.magic.vm;
using System.Reflection;
using System.Diagnostics;
using evranex.com.magic.view.PDFTron.Controls;
using evranex.com.magic.events;

namespace evranex.com.magic.view.PDFTron
{
    /// <summary>
    /// Interaction logic for PDFTronView.xaml
    /// </summary>
    public partial class PDFTronView : UserControl
    {
        /// <summary>
        /// Identifiers of the currently opened document, assigned in OpenDoc and copied into every
        /// annotation record and database query; ProductID is null for the "kea_library" library
        /// type.
        /// </summary>
        string ProductID = null, CourseID = null, ArtifactID = null, LibraryType = null;
        /// <summary>
        /// Feature flags, one property per feature, overwritten by UpdateVisibilityOfFeatures from
        /// the enabledElements list of the feature JSON.
        /// </summary>
        PDFTronFeatures features;

        /// <summary>
        /// Viewer that was last activated by PDFTab_SelectionChanged; the annotation handler reads
        /// its current page number, so it must be set before annotations arrive.
        /// </summary>
        PDFViewViewer _currentViewer = null;

        /// <summary>
        /// Tab found by the most recent GetCurrentViewer call; PDFTab_SelectionChanged uses it to
        /// collapse the tab header indicator.
        /// </summary>
        TabItem _currentTab = null;

        /// <summary>
        /// Cleared by SetZoomValue while it moves the slider, so slider_zoom_ValueChanged does not
        /// write the same zoom back to the viewer.
        /// </summary>
        bool _sliderShouldForwardValue = true;
        bool isViewClosing = false;

        /// <summary>
        /// Initialize PDFNet and Initialize components, Load PDFViewer contoller and register for pdftron annotation events
        /// </summary>
        public PDFTronView()
        {
            // The PDF library must be initialized before InitializeComponent creates any viewer
            // controls. A failure is only shown in a message box, and construction then continues.
            try
            {
                PDFNet.Initialize(GetPdfTronLicenseKey());
                PDFNet.EnableJavaScript(true);
                // The cache size argument 1048576000 equals 1000 × 1024 × 1024.
                PDFNet.SetViewerCache(1048576000, true);
                features = new PDFTronFeatures();
                // Each response handler is attached once per constructed view; the service manager
                // is a shared instance, so every live view receives every response.
                ServiceManager.Instance.OnPDFTronAnnotationsResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnPDFTronAnnotationsResponseReceived);
                ServiceManager.Instance.OnPDFTronSyncAnnotationsResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnPDFTronSyncAnnotationsResponseReceived);
                ServiceManager.Instance.OnPDFTronFeaturesResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnPDFTronFeaturesResponseReceived);
                ServiceManager.Instance.OnPDFTronUserConfigResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnPDFTronUserConfigResponseReceived);
                ServiceManager.Instance.OnPDFTronSaveUserConfigResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnPDFTronSaveUserConfigResponseReceived);
                // Both of these are subscriptions to static events, so every annotation change and
                // every sync request reaches each constructed view.
                AnnotationsControl.SendAnnotation += AnnotationsControl_SendAnnotation;
                ProductsViewModel.SyncPDFTronAnnotations += ProductsViewModel_SyncPDFTronAnnotations;
            }
            catch (pdftron.Common.PDFNetException ex)
            {
                string sdkError = ex.GetMessage();
                System.Windows.MessageBox.Show(sdkError, "Licensing Error");
            }
            catch (Exception ex)
            {
                string sdkError = ex.Message;
                System.Windows.MessageBox.Show(sdkError, "Licensing Error");
            }

            // UI element fields are only usable after this point, which is why the zoom and
            // page-number handlers are wired below it.
            InitializeComponent();

            this.TxtMessage.Text = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            this.slider_zoom.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.slider_zoom_ValueChanged);
            this.txtbox_zoom.KeyDown += new System.Windows.Input.KeyEventHandler(this.txtbox_zoom_KeyDown);
            this.txtbox_pagenum.KeyDown += new System.Windows.Input.KeyEventHandler(this.txtbox_pagenum_KeyDown);
        }

        /// <summary>
        /// Get the PDF Tron license key
        /// </summary>
        /// <returns></returns>
        private string GetPdfTronLicenseKey()
        {
            string strLicenseKey;
            // The stored key is decrypted only when both the encrypted key and the hex AES key are
            // present; if either is missing, a fixed literal is passed to PDFNet.Initialize
            // instead.
            if (Config.PDFTronLicenseKey != null && !string.IsNullOrEmpty(Config.HexEncodedAesKey))
            {
                strLicenseKey = CommonUtil.DecryptAESEncryptedKey(Config.PDFTronLicenseKey, Config.HexEncodedAesKey);
            }
            else
            {
                strLicenseKey = "YOUR_PDFTRON_LICENSE_KEY";
            }
            return strLicenseKey;
        }

        /// <summary>
        /// Syncs the pdftron annotation database table to the services
        /// </summary>
        private void ProductsViewModel_SyncPDFTronAnnotations(object sender, EventArgs e)
        {
            // Runs the same upload that CloseViewer performs, so pending local annotation changes
            // reach the service whenever the products view model raises the sync event.
            SyncAnnotations();
        }

        /// <summary>
        /// Event listener triggerd on all pdftron annotation activity
        /// </summary>
        private void AnnotationsControl_SendAnnotation(object sender, EventArgs e)
        {
            // The event args are cast to CustomDataEventArgs without a check; Data holds the
            // annotation markup and Command holds the action, for example "ADD".
            string annot = (e as CustomDataEventArgs).Data;
            string cmd = (e as CustomDataEventArgs).Command;

            // Builds one database row per annotation change. It is tagged with the open document's
            // identifiers, the current user and the current page of _currentViewer.
            PDFTronData annotationData = new PDFTronData();
            annotationData.AnnotationId = GetAnnotationId(annot);
            annotationData.AnnotationType = "annotation";
            annotationData.DocumentSource = GetDocumentSource();
            annotationData.PageNumber = _currentViewer.GetCurrentPageNumber().ToString();
            annotationData.PdftronAnnotation = annot;
            annotationData.ProductId = this.ProductID;
            annotationData.CourseId = this.CourseID;
            annotationData.CourseArtifactId = this.ArtifactID;
            annotationData.Action = cmd;
            annotationData.LoginId = LoginVM.Instance.UserName;
            annotationData.IsDirty = "False";
            // "ADD" inserts a new row whose CreatedAt and ModifiedAt are identical. Any other
            // command updates the existing row and refreshes only ModifiedAt. Both timestamps are
            // UTC with a trailing Z, formatted with the invariant culture.
            if (cmd.Equals("ADD"))
            {
                annotationData.CreatedAt = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
                annotationData.ModifiedAt = annotationData.CreatedAt;
                DatabaseManager.Instance.AddPDFTronAnnotation(annotationData);
            }
            else
            {
                annotationData.ModifiedAt = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
                DatabaseManager.Instance.UpdatePDFTronAnnotation(annotationData);
            }
        }

        /// <summary>
        /// Returns "course" only when the course table of contents is open and the library type is
        /// "kea_library"; every other combination returns "product".
        /// </summary>
        private string GetDocumentSource()
        {
            string documentSource = string.Empty;
            if (Config.IsCourseTocOpen)
            {
                if (LibraryType.Equals("kea_library"))
                {
                    documentSource = "course";
                }
                else
                {
                    documentSource = "product";
                }
            }
            else
            {
                documentSource = "product";
            }

            return documentSource;
        }

        /// <summary>
        /// Splits the annotation markup on spaces and takes the first token that contains "name".
        /// The value between its first pair of double quotes becomes the id, so the token
        /// name="abc" yields abc. If no token matches, the result is an empty string.
        /// </summary>
        private string GetAnnotationId(string annotationData)
        {
            string[] attributes = annotationData.Split(' ');
            string annotationId = string.Empty;
            foreach (string attribute in attributes)
            {
                if (attribute.Contains("name"))
                {
                    annotationId = attribute.Split('"')[1];
                    break;
                }
            }
            return annotationId;
        }

        ///<summary>
        /// get currently active viewer
        ///</summary>
        public PDFViewViewer GetCurrentViewer()
        {
            PDFViewViewer curr_viewer = null;
            for (int i = 0; i < this.PDFTab.Items.Count; i++)
            {
                TabItem tabItem = (TabItem)this.PDFTab.Items.GetItemAt(i);
                if (tabItem.IsSelected)
                {
                    (tabItem.Header as StackPanel).Children[1].Visibility = System.Windows.Visibility.Visible;
                    Grid grid = (Grid)tabItem.Content;
                    curr_viewer = (PDFViewViewer)grid.Children[0];
                    _currentTab = tabItem;
                    break;
                }
            }
            return curr_viewer;
        }

        ///<summary>
        /// get viewer for specific tab
        ///</summary>
        public PDFViewViewer GetViewerForTab(TabItem tab)
        {
            // Relies on the same tab layout as GetCurrentViewer, a Grid whose first child is the
            // viewer, but changes no header state or fields.
            Grid grid = (Grid)tab.Content;
            return (PDFViewViewer)grid.Children[0];
        }

        private TabItem GetCurrentTab()
        {
            TabItem selectedTab = null;
            for (int i = 0; i < this.PDFTab.Items.Count; i++)
            {
                selectedTab = (TabItem)this.PDFTab.Items.GetItemAt(i);
                if (selectedTab.IsSelected)
                    break;
            }

            return selectedTab;
        }

        /// <summary>
        /// Searches only the selected tab's viewer; with no selected tab, the call does nothing.
        /// </summary>
        public void FindText(String str, bool match_case, bool match_whole_word, bool search_up, bool reg_exp)
        {
            PDFViewViewer viewer = GetCurrentViewer();
            if (viewer != null)
            {
                viewer.FindText(str, match_case, match_whole_word, search_up, reg_exp);
            }
        }

        /// <summary>
        /// Enables collapse once the navigation pane is wider than 10 and enables expand while it
        /// is narrower than 200 (500 − 300). For example, width 150 enables both buttons and width
        /// 250 enables only collapse.
        /// </summary>
        public void UpdateSidewindowButtons()
        {
            PDFViewViewer viewer = GetCurrentViewer();
            if (viewer == null) return;
            var width = viewer.NaviWidth;
            var max_width = 500;
            var min_width = 0;

            if (width > min_width + 10)
            {
                this.btn_collapse.IsEnabled = true;
            }
            else
            {
                this.btn_collapse.IsEnabled = false;
            }

            if (width < max_width - 300)
            {
                this.btn_expand.IsEnabled = true;
            }
            else
            {
                this.btn_expand.IsEnabled = false;
            }
        }

        public void UpdateZoomState()
        {
            PDFViewViewer viewer = GetCurrentViewer();
            if (viewer == null) return;
            // ZoomLevel is a scale factor; SetZoomValue turns it into the percentage shown in the
            // text box.
            double zoom = viewer.ZoomLevel;
            SetZoomValue(zoom);
        }

        public void CloseViewer()
        {
            // Annotations are synced before the file is closed, so pending local changes are sent
            // while the document identifiers are still set.
            SyncAnnotations();
            PDFViewViewer viewer = null;
            TabItem currenttab = null;
            viewer = GetCurrentViewer();
            currenttab = GetCurrentTab();
            if (viewer != null)
            {
                // The tab is removed only when CloseFile reports success, so a close that returns
                // false leaves the tab in place.
                if (viewer.CloseFile())
                {
                    if (currenttab != null)
                        this.PDFTab.Items.Remove(currenttab);
                }
            }
        }

        /// <summary>
        /// Finds the tab whose Grid contains this viewer. The tab's content is cleared before
        /// removal, which detaches the viewer from the tab; nothing happens if no tab holds it.
        /// </summary>
        public void CloseViewer(PDFViewViewer viewer)
        {
            TabItem tabToRemove = null;
            foreach (TabItem tab in this.PDFTab.Items)
            {
                if (tab.Content is Grid grid && grid.Children.Contains(viewer))
                {
                    tabToRemove = tab;
                    break;
                }
            }
            if (tabToRemove != null)
            {
                tabToRemove.Content = null;
                this.PDFTab.Items.Remove(tabToRemove);
            }
        }

        public void SetZoomValue(double zoom)
        {
            // The flag brackets the slider update so the ValueChanged handler skips forwarding
            // this programmatic change back to the viewer.
            _sliderShouldForwardValue = false;
            this.slider_zoom.Value = zoom;
            _sliderShouldForwardValue = true;
            // Shows zoom as a percentage with at most one decimal place: 1.25 becomes "125" and
            // 0.3333 becomes "33.3".
            this.txtbox_zoom.Text = String.Format("{0:0.#}", zoom * 100);
        }

        public void FindTextFinishedHandler(PDFViewWPF viewer, bool found, PDFViewWPF.Selection selection)
        {
        }

        ///<summary>
        /// Updates state variables for currently edited document.
        /// </summary>
        private void PDFTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PDFViewViewer viewer = GetCurrentViewer();
            // Reselecting the tab that is already current does nothing, so the viewer is not
            // deactivated and reactivated needlessly.
            if (_currentViewer == viewer) return;

            if (_currentViewer != null)
            {
                // The outgoing viewer loses its search highlight and is deactivated before the new
                // one is looked up.
                _currentViewer.ClearSearchSelection(true);
                _currentViewer.Deactivate();
            }
            if (_currentTab != null)
            {
                (_currentTab.Header as StackPanel).Children[1].Visibility = System.Windows.Visibility.Collapsed;
            }

            // This second GetCurrentViewer call repeats the header visibility update and the
            // _currentTab assignment for the selected tab.
            _currentViewer = GetCurrentViewer();

            // Controls are enabled and synced only when the selected viewer has a loaded document;
            // otherwise every toolbar is disabled and every layout and tool check mark is cleared.
            if (_currentViewer != null && _currentViewer.GetPDFDoc() != null)
            {
                this.toolbar_footer.IsEnabled = true;
                this.toolbar_header2.IsEnabled = true;
                this.toolbar_header3.IsEnabled = true;
                this.btn_save.IsEnabled = true;
                this.btn_print.IsEnabled = true;

                this.txt_pagecount.Content = " / " + _currentViewer.GetPageCount().ToString();
                this.txtbox_pagenum.Text = _currentViewer.GetCurrentPageNumber().ToString();
                _currentViewer.UpdateToolButtonStates();
                _currentViewer.UpdatePresentationModeButtonStates();
                UpdateSidewindowButtons();
                UpdateZoomState();

                // Activation comes last, after the page count, page number, tool states, side
                // window buttons and zoom have been copied from the viewer.
                _currentViewer.Activate();
            }
            else
            {
                // Resetting the slider here is not wrapped in the forwarding guard, but with no
                // current viewer the ValueChanged handler has nothing to update.
                this.slider_zoom.Value = this.slider_zoom.Minimum;
                this.txtbox_zoom.Text = "";
                this.txtbox_pagenum.Text = "";
                this.txt_pagecount.Content = "";

                this.toolbar_footer.IsEnabled = false;
                this.toolbar_header2.IsEnabled = false;
                this.toolbar_header3.IsEnabled = false;
                this.btn_save.IsEnabled = false;
                this.btn_print.IsEnabled = false;

                this.SinglePageButton.IsChecked = false;
                this.SingleContinuousButton.IsChecked = false;
                this.FacingButton.IsChecked = false;
                this.FacingContinuousButton.IsChecked = false;
                this.FacingCoverButton.IsChecked = false;
                this.FacingCoverContinuousButton.IsChecked = false;

                this.t_pan.IsChecked = false;
                this.PanToolMenuItem.IsChecked = false;
                this.t_annot_edit.IsChecked = false;
                this.AnnotationEditToolMenuItem.IsChecked = false;
                this.t_text_rect.IsChecked = false;
                this.t_text_struct.IsChecked = false;

                this.LineToolMenuItem.IsChecked = false;
                this.ArrowToolMenuItem.IsChecked = false;
                this.RectangleToolMenuItem.IsChecked = false;
                this.OvalToolMenuItem.IsChecked = false;
                this.InkToolMenuItem.IsChecked = false;
                this.TextBoxToolMenuItem.IsChecked = false;
                this.CalloutToolMenuItem.IsChecked = false;
                this.StickyNoteToolMenuItem.IsChecked = false;
                this.HighlightToolMenuItem.IsChecked = false;
                this.UnderlineToolMenuItem.IsChecked = false;
                this.StrikeoutToolMenuItem.IsChecked = false;
                this.SquigglyToolMenuItem.IsChecked = false;
            }
        }
        private void slider_zoom_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Only user-driven slider moves reach the viewer; SetZoomValue clears the flag for
            // programmatic updates.
            if (_sliderShouldForwardValue)
            {
                PDFViewViewer viewer = GetCurrentViewer();
                if (viewer != null)
                {
                    viewer.ZoomLevel = this.slider_zoom.Value;
                }
            }
        }

        private void txtbox_pagenum_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Acts only on Return with non-blank text. Input that is not an integer is ignored,
            // and a valid number is passed to the viewer without a range check here.
            if (e.Key == System.Windows.Input.Key.Return && !string.IsNullOrWhiteSpace(this.txtbox_pagenum.Text))
            {
                int num;
                string text = this.txtbox_pagenum.Text;
                if (Int32.TryParse(text, out num))
                {
                    PDFViewViewer viewer = GetCurrentViewer();
                    if (viewer != null)
                    {
                        viewer.SetCurrentPage(num);
                    }
                }
            }
        }

        private void txtbox_zoom_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The text box holds a percentage, so 150 becomes a ZoomLevel of 1.5. Text that does
            // not parse as a double is ignored.
            if (e.Key == System.Windows.Input.Key.Return && !string.IsNullOrWhiteSpace(this.txtbox_zoom.Text))
            {
                double zoom;
                string text = this.txtbox_zoom.Text;
                if (double.TryParse(text, out zoom))
                {
                    PDFViewViewer viewer = GetCurrentViewer();
                    if (viewer != null)
                    {
                        viewer.ZoomLevel = zoom / 100.0;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a document viewer in a new tab in PDFTron.
        /// </summary>
        public void OpenDoc(String fileName, string title, string productID, string courseId, string artifactId, bool isPrintable, bool isDownloadable, string libraryType)
        {
            // ProductID is stored as null for "kea_library" documents, and that null reaches
            // annotation records, database queries and service calls. libraryType must not be
            // null, because Equals is called on it.
            this.ProductID = (libraryType.Equals("kea_library")) ? null : productID;
            this.CourseID = courseId;
            this.ArtifactID = artifactId;
            this.LibraryType = libraryType;
            this.btn_print.Visibility = isPrintable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.fileMenu.Visibility = this.btnSaveAs.Visibility = isDownloadable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.isViewClosing = false;

            //Closing active PDFViewer
            this.btnClose_Clicked(null, null);

            PDFViewViewer viewer = new PDFViewViewer(this);
            // Everything below runs only if the file opened; otherwise no tab is added and no
            // service request is made.
            if (viewer.OpenPDF(fileName))
            {
                LoadViewer(viewer, title);
                SetLayoutModeOnDocLoad();
                // Online, the feature list is requested from the service. If there are unsynced
                // local annotations, they are uploaded; otherwise the server's annotations are
                // requested. Only one of the two annotation calls is made per open.
                if (Network.IsAvailable)
                {
                    this.MessagePopUp.Visibility = System.Windows.Visibility.Visible;
                    ServiceManager.Instance.GetPDFTronFeatures(Config.KeaTenantID);

                    PDFTronAnnotations annot = FetchOutOfSyncPDFTronAnnotationsFromDB();
                    if (annot.annotationsList.Any())
                    {
                        string jsonPDFTronAnnotations = JsonConvert.SerializeObject(annot);
                        ServiceManager.Instance.SyncAnnotationsPDFTron(LoginVM.Instance.JWTToken, jsonPDFTronAnnotations);
                    }
                    else
                    {
                        ServiceManager.Instance.GetAnnotationsPDFTron(LoginVM.Instance.JWTToken, ProductID, CourseID, ArtifactID, LibraryType);
                    }
                }
                else
                {
                    // Offline, features come from the cached feature JSON and annotations are
                    // rendered from local storage.
                    UpdateVisibilityOfFeatures();
                    FetchAndRenderAnnotations();
                }
                // The user configuration request is sent whether or not the network check passed.
                ServiceManager.Instance.GetPDFTronUserConfig(LoginVM.Instance.JWTToken);
            }
        }

        private void UpdateVisibilityOfFeatures()
        {
            try
            {
                // When the cached feature string is empty, the flags keep their previous values
                // and only EnableDisableFeatures runs.
                if (!string.IsNullOrEmpty(CommonUtil._strPdfTronFeatureInfo))
                {
                    dynamic array = JsonConvert.DeserializeObject(CommonUtil._strPdfTronFeatureInfo);
                    var enabledElements = ((String[])array.enabledElements.ToObject<string[]>());
                    // Each property of PDFTronFeatures is set to whether its name appears in
                    // enabledElements. For example, ["Print"] sets Print to true and every other
                    // property to false, so the properties must be bool.
                    foreach (PropertyInfo propertyInfo in typeof(PDFTronFeatures).GetProperties())
                    {
                        propertyInfo.SetValue(features, enabledElements.Contains(propertyInfo.Name));
                    }
                }
                EnableDisableFeatures();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PDFTronView :: UpdateVisibilityOfFeatures() " + ex.Message, ex.StackTrace, Config.WriteLog);
                // On a parse or reflection failure the error is logged and the controls are still
                // updated, using whatever flag values were already set.
                EnableDisableFeatures();
            }
        }

        /// <summary>
        /// Reads the rows the database returns for this document and user from the "PDFTronData"
        /// table into a payload. A null data set gives an empty list, which makes OpenDoc fetch
        /// server annotations instead of uploading. LoginId and IsDirty are not copied into the
        /// payload.
        /// </summary>
        private PDFTronAnnotations FetchOutOfSyncPDFTronAnnotationsFromDB()
        {
            DataSet dsPDFTronAnnots = DatabaseManager.Instance.FetchOutOfSyncPDFTronAnnotations(ProductID, CourseID, ArtifactID, LibraryType, LoginVM.Instance.UserName);
            PDFTronAnnotations pdfTronAnnotations = new PDFTronAnnotations();

            if (dsPDFTronAnnots != null)
            {
                DataRowCollection Rows = dsPDFTronAnnots.Tables["PDFTronData"].Rows;
                if (Rows.Count > 0)
                {
                    foreach (DataRow dataRow in Rows)
                    {
                        PDFTronData tData = new PDFTronData();
                        tData.AnnotationId = dataRow["AnnotationId"].ToString();
                        tData.AnnotationType = dataRow["AnnotationType"].ToString();
                        tData.DocumentSource = dataRow["DocumentSource"].ToString();
                        tData.PageNumber = dataRow["PageNumber"].ToString();
                        tData.PdftronAnnotation = dataRow["PdftronAnnotation"].ToString();
                        tData.ProductId = dataRow["ProductId"].ToString();
                        tData.CourseId = dataRow["CourseId"].ToString();
                        tData.CourseArtifactId = dataRow["CourseArtifactId"].ToString();
                        tData.Action = dataRow["Action"].ToString();
                        tData.CreatedAt = dataRow["CreatedAt"].ToString();
                        tData.ModifiedAt = dataRow["ModifiedAt"].ToString();
                        pdfTronAnnotations.annotationsList.Add(tData);
                    }
                }
            }
            return pdfTronAnnotations;
        }

        private void SetLayoutMode()
        {
            // The match is case-insensitive through ToLower. "coverfacing" selects facing-cover,
            // "cover" selects facing-cover-continuous, and an unknown value leaves the layout
            // unchanged. It goes through the layout button click handlers with null arguments.
            switch (Config.PDFTronLayoutMode.ToLower())
            {
                case "single":
                    this.SinglePage_Clicked(null, null);
                    break;
                case "facing":
                    this.Facing_Clicked(null, null);
                    break;
                case "coverfacing":
                    this.FacingCover_Clicked(null, null);
                    break;
                case "continuous":
                    this.SingleContinuous_Clicked(null, null);
                    break;
                case "facingcontinuous":
                    this.FacingContinuous_Clicked(null, null);
                    break;
                case "cover":
                    this.FacingCoverContinuous_Clicked(null, null);
                    break;
                default: break;
            }
        }

        private void SetLayoutModeOnDocLoad()
        {
            // Uses the same mode mapping as SetLayoutMode but calls the viewer directly instead of
            // the click handlers. It does nothing when no tab is selected, and
            // Config.PDFTronLayoutMode must not be null.
            PDFViewViewer viewer = GetCurrentViewer();
            if (viewer != null)
            {
                switch (Config.PDFTronLayoutMode.ToLower())
                {
                    case "single":
                        viewer.PageSingle();
                        break;
                    case "facing":
                        viewer.PageFacing();
                        break;
                    case "coverfacing":
                        viewer.PageFacingCover();
                        break;
                    case "continuous":
                        viewer.PageSingleContinuous();
                        break;
                    case "facingcontinuous":
                        viewer.PageFacingContinuous();
                        break;
                    case "cover":
                        viewer.PageFacingCoverContinous();
                        break;
                    default: break;
                }
            }
        }
    }
}
