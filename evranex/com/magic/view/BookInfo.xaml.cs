/*
 * Drives a book detail panel: it fills localized captions, then swaps button styles and visibility
 * when the shared BookInfoViewModel singleton raises its style events. When LibrarySection raises
 * SetBookInfoBindings, it picks the product to show and builds the panel's bindings in code. These
 * cover download progress, update banners and the annotation and analytics sections. It also
 * subscribes to the event that rebuilds the metadata label row. Read, download, archive, update
 * and favourite actions all go through a few shared methods. These check the current
 * ProductViewModel's download, preprocessing, archiving and update flags before running its
 * commands.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.magic.vo;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for BookInfo.xaml
    /// </summary>
    public partial class BookInfo : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Wires the four style events of BookInfoViewModel.Instance to this control. The events
        /// live on a singleton, so each BookInfo that is constructed adds its own set of handlers
        /// to it.
        /// </summary>
        public BookInfo()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(LoginControl_IsVisibleChanged);
            BookInfoViewModel.Instance.ApplyEnabledtStyle += new EventHandler(EnableStyle);
            BookInfoViewModel.Instance.ApplyDisabledStyle += new EventHandler(DisableStyle);
            BookInfoViewModel.Instance.ApplyFavoritedStyle += new EventHandler(FavouriteStyle);
            BookInfoViewModel.Instance.ApplyUnFavoritedStyle += new EventHandler(UnFavouriteStyle);

            // Captions come from CommonUtil.GetActualText by key. Where a control shows the same
            // key as both tooltip and text, the two always match.
            BtnArchive.ToolTip = CommonUtil.GetActualText("ARCHIVE_TEXT");
            txtBlockArchive.Text = CommonUtil.GetActualText("ARCHIVE_TEXT");
            BtnBack.ToolTip = CommonUtil.GetActualText("BACK_TO_LIBRARY_TOOLTIP");
            LblAssignedProduct.Content = CommonUtil.GetActualText("PRODUCT_DETAIL_ASSIGNED_LABEL_TEXT");
            TxtBookInfo.ToolTip = CommonUtil.GetActualText("PRODUCT_DETAIL_BOOK_DETAILS_HEADER_TEXT");
            TxtBookInfo.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_BOOK_DETAILS_HEADER_TEXT");
            bookmarksTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_BOOKMARKS_TEXT");
            highlightsTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_HIGHLIGHTS_TEXT");
            notesTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_NOTES_TEXT");
            timeSpentTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_TIME_SPENT_ON_BOOK_TITLE_TEXT");
            Download.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            ResumeDownload.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            downloadImage.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            circularBarDownloadImage.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            Btnupdate.ToolTip = CommonUtil.GetActualText("READ_TEXT");
            Btnupdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT");


        }

        #region To set the ReadButton style
        /// <summary>
        /// Makes the read button unfocusable and reapplies ReadButtonStyle on the UI thread.
        /// FindResource throws when the key is not found. The "as Style" cast gives null instead
        /// when the resource is another type.
        /// </summary>
        private void StyleForceUpdate(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                BtnRead.Focusable = false;
                BtnRead.ClearValue(Button.StyleProperty);
                BtnRead.Style = FindResource("ReadButtonStyle") as Style;
            }));
        }
        #endregion

        /// <summary>
        /// While true, the hover handlers below speak the description or the title through
        /// TextToSpeech. While false they do nothing.
        /// </summary>
        private bool _read;

        /// <summary>
        /// Static, so one subscriber list is shared by every BookInfo instance. GoBack raises it
        /// with a null sender.
        /// </summary>
        public static event EventHandler HideBookInfo;

        /// <summary>
        /// Clears the metadata labels only when the explore view is showing, so
        /// ShowContentMetaFilter rebuilds them on the next visit. It then raises HideBookInfo. The
        /// null check keeps it from throwing when nothing is subscribed.
        /// </summary>
        public void GoBack()
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                this.ContentMetaFilterAttributes.Children.Clear();
            }
            if (HideBookInfo != null)
            {
                HideBookInfo(null, EventArgs.Empty);
            }
        }

        #region Events
        #region User control loaded
        /// <summary>
        /// Each time the control loads, it subscribes to LibrarySection's binding event, shows the
        /// favourite button only in the explore view, and chooses between the update and read
        /// buttons from the singleton's ForceUpdate flag.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LblForceUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT");
            LblOptionalUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT");
            LibrarySection.SetBookInfoBindings += new EventHandler(LibrarySection_SetBookInfoBindings);
            Favourite.Visibility = ComponentVisibilityManager.Instance.ExploreViewVisibility ? Visibility.Visible : Visibility.Collapsed;
            // With a pending required update at load time, the update button is shown in the
            // disabled read style but left focusable. Otherwise it is collapsed and the read
            // button is shown.
            if (BookInfoViewModel.Instance.ForceUpdate)
            {
                Btnupdate.Visibility = Visibility.Visible;
                Btnupdate.Style = FindResource("ReadDisableButtonStyle") as Style;
                Btnupdate.Focusable = true;
            }
            else
            {
                Btnupdate.Visibility = Visibility.Collapsed;
                BtnRead.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, which blocks the caller until the
        /// change is applied. With a required update, the update button replaces the read button.
        /// The hidden read button is made unfocusable so Tab does not land on it.
        /// </summary>
        private void EnableStyle(object sender, EventArgs e)
        {
            if (BookInfoViewModel.Instance.ForceUpdate)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                BtnRead.Visibility = Visibility.Collapsed;
                Btnupdate.Visibility = Visibility.Visible;
                Btnupdate.Focusable = true;
                BtnArchive.Focusable = true;
                BtnArchive.Style = FindResource("ArchivesButtonStyle") as Style;
                BtnRead.Focusable = false;
                Btnupdate.Style = FindResource("ReadButtonStyle") as Style;
                }));
            }
            else{
            // Without a required update, the read and archive buttons are shown and focusable.
            // Their local styles are cleared before the resource styles are reassigned.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                BtnRead.Visibility = Visibility.Visible;
                Btnupdate.Visibility = Visibility.Collapsed;
                BtnRead.Focusable = true;
                BtnArchive.Focusable = true;
                BtnRead.ClearValue(Button.StyleProperty);
                BtnArchive.ClearValue(Button.StyleProperty);
                BtnRead.Style = FindResource("ReadButtonStyle") as Style;
                BtnArchive.Style = FindResource("ArchivesButtonStyle") as Style;
            }));
        }
        }

        /// <summary>
        /// Shows the read button but makes the archive button unfocusable and gives it the disabled
        /// archive style. The update button is collapsed whatever the ForceUpdate flag says.
        /// </summary>
        private void DisableStyle(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Btnupdate.Visibility = Visibility.Collapsed;
                BtnRead.Visibility = Visibility.Visible;
                BtnRead.Focusable = true;
                BtnArchive.Focusable = false;
                BtnArchive.Style = null;
                BtnRead.Style = FindResource("ReadButtonStyle") as Style;
                BtnArchive.Style = FindResource("ArchivesButtonDisableStyle") as Style;
            }));
        }

        /// <summary>
        /// Resets BtnFavorite.Style to null before assigning, so the new style is applied as a
        /// fresh value.
        /// </summary>
        private void FavouriteStyle(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                BtnFavorite.Style = null;
                BtnFavorite.Style = FindResource("FavoriteButtonsStyle") as Style;
            }));
        }

        /// <summary>
        /// Same reset-then-assign pattern as FavouriteStyle, using the detail-view favourite style.
        /// </summary>
        private void UnFavouriteStyle(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                BtnFavorite.Style = null;
                BtnFavorite.Style = FindResource("BookDetailFavoriteButtonsStyle") as Style;
            }));
        }

        /// <summary>
        /// Runs on this control's dispatcher. It picks the product to show, sets DataContext,
        /// builds every code-side binding against MainViewModel.Instance.BookInfoVM, and finally
        /// subscribes to the metadata-row rebuild event.
        /// </summary>
        void LibrarySection_SetBookInfoBindings(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                BoolToVisibilityConverter conv = new BoolToVisibilityConverter();
                InverseBoolToVisibilityConverter invBoolToVisibilityConverter = new InverseBoolToVisibilityConverter();

                // Both conv and BoolConv map true to Visible and false to Collapsed. The only
                // difference is which controls each one serves.
                conv.Value_False = Visibility.Collapsed;
                conv.Value_True = Visibility.Visible;
                // When no product is selected yet and the list is not empty, the first listed
                // product becomes the default. For example, with three products and a null
                // ProductVM, Products[0] is chosen.
                if (ProductsViewModel.Instance.Products.Count > 0 && MainViewModel.Instance.BookInfoVM.ProductVM == null)
                {
                    MainViewModel.Instance.BookInfoVM.ProductVM = ProductsViewModel.Instance.Products[0];
                }
                // DataContext changes only when a product exists. With an empty list and no
                // product, the previous DataContext stays in place.
                if (MainViewModel.Instance.BookInfoVM.ProductVM != null)
                {
                    DataContext = MainViewModel.Instance.BookInfoVM;
                }

                BoolToVisibilityConverter BoolConv = new BoolToVisibilityConverter();
                BoolConv.Value_True = Visibility.Visible;
                BoolConv.Value_False = Visibility.Collapsed;

                // These three property paths carry no per-path converter. DownloadInfoConverter
                // from the control's resources combines them into the percentage label's content.
                List<KeyValuePair<string, IValueConverter>> lstPercentage = new List<KeyValuePair<string, IValueConverter>>()
                {
                    new KeyValuePair<string, IValueConverter>("DownloadedPercentage", null),
                    new KeyValuePair<string, IValueConverter>("Downloading", null),
                    new KeyValuePair<string, IValueConverter>("Downloaded", null)
                };

                LblPercentage.SetBinding(Label.ContentProperty, CommonUtil.GetMultiBinding(lstPercentage, Resources["DownloadInfoConverter"] as DownloadInfoConverter, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                viewAnimation.SetBinding(Viewbox.VisibilityProperty, CommonUtil.GetBinding("ShowAnimation", BoolConv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                ProductCircularProgressbar.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("Downloading", BoolConv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                GrdOptionalUpdate.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("OptionalUpdate ", BoolConv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                GrdForceUpdate.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("ForceUpdate ", BoolConv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                GrdAssignedProduct.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("Assigned ", BoolConv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                IntValueToVisibilityConverter downloadVisibility = new IntValueToVisibilityConverter();

                // Download and ResumeDownload both bind DownloadedPercentage. Each uses its own
                // IntValueToVisibilityConverter, configured with a different value list and flag.
                downloadVisibility.SetValues("-1", true);
                Download.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", downloadVisibility, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                IntValueToVisibilityConverter circularBarVisibility = new IntValueToVisibilityConverter();

                circularBarVisibility.SetValues("-1,100", false);
                ResumeDownload.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", circularBarVisibility, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));

                // The three annotation animations use the inverse converter, so they show while
                // BookInfoAnnotationVisbility is false. The value text blocks below show while it
                // is true.
                BookmarksAnimation.SetBinding(Viewbox.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", invBoolToVisibilityConverter, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                HighlightsAnimation.SetBinding(Viewbox.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", invBoolToVisibilityConverter, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                NotesAnimation.SetBinding(Viewbox.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", invBoolToVisibilityConverter, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));

                txtBookmarksValue.SetBinding(TextBlock.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", conv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                txtHighlightsValue.SetBinding(TextBlock.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", conv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                txtNotesValue.SetBinding(TextBlock.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", conv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));

                GrdAnnotation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", conv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                GrdAnalytics.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnalyticsVisbility", conv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                ReadStatus.SetBinding(Label.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnalyticsVisbility", conv, MainViewModel.Instance.BookInfoVM, PropertyType.OBJECT));
                // Subscribed each time this method runs. Every raise of
                // PopulateWrapPanelDynamically then rebuilds the metadata row through
                // ShowContentMetaFilter.
                BookInfoViewModel.Instance.PopulateWrapPanelDynamically += new EventHandler(PopulateWrapPanelDynamically);
            }));
        }

        private void PopulateWrapPanelDynamically(object sender, EventArgs e)
        {
            ShowContentMetaFilter();
        }

        /// <summary>
        /// Rebuilds the metadata row on the UI thread from CommonUtil.ContentMetaFilterList,
        /// ordered by Sequence. A null list leaves the existing labels untouched. Each enabled
        /// entry adds a name label, a value label, and possibly a separator.
        /// </summary>
        public void ShowContentMetaFilter()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (CommonUtil.ContentMetaFilterList != null)
                {
                    ContentMetaFilterAttributes.Children.Clear();
                    List<ContentMetaFilterVO> sortedList = CommonUtil.ContentMetaFilterList.OrderBy(o => o.Sequence).ToList();
                    // i counts every entry in the sorted list, disabled ones included, so it is
                    // the 1-based position passed to AddSeparatorLabel. With three enabled
                    // entries, separators follow positions 1 and 2 but not 3.
                    int i = 1;
                    foreach (ContentMetaFilterVO item in sortedList)
                    {
                        if (item.Enabled)
                        {
                            Label lblName = new Label() { Name = item.Name + "Label", Content = item.DisplayName + ":", ToolTip = item.DisplayName };
                            ContentMetaFilterAttributes.Children.Add(lblName);

                            Label lblData = new Label();
                            lblData.Name = item.Name + "DataLabel";
                            string getData = BookInfoViewModel.Instance.GetDataForMeta(item.Name);
                            // An empty or null value is shown as "-", while the tooltip gets the
                            // raw value. The negative left margin pulls the value up against its
                            // name label.
                            lblData.Content = string.IsNullOrEmpty(getData) ? "-" : getData;
                            lblData.ToolTip = getData;
                            lblData.Margin = new Thickness(-4, 0, 0, 0);
                            // The direct cast to SolidColorBrush throws when the
                            // BookAttributeColor resource is missing or is another brush type.
                            lblData.Foreground = (SolidColorBrush)FindResource("BookAttributeColor");
                            ContentMetaFilterAttributes.Children.Add(lblData);
                            AddSeparatorLabel(i, sortedList);
                        }
                        i++;
                    }
                }
            }));
        }

        /// <summary>
        /// Adds a "|" label after the current entry unless i is the last 1-based position. For a
        /// four-entry list, positions 1 to 3 get one and position 4 does not.
        /// </summary>
        private void AddSeparatorLabel(int i, List<ContentMetaFilterVO> sortedList)
        {
            if (i < sortedList.Count)
            {
                Label lblSeparator = new Label() { Content = "|" };
                ContentMetaFilterAttributes.Children.Add(lblSeparator);
            }
        }
        #endregion


        #region Optional Update Clicked
        private void GrdOptionalUpdate_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OptionalUpdate();
        }

        /// <summary>
        /// Offers an optional update for the current product. It returns early while the product is
        /// archiving. A null ProductVM throws inside the try, and the exception is logged rather
        /// than rethrown.
        /// </summary>
        private void OptionalUpdate()
        {
            try
            {

                ProductViewModel objProductViewModel = BookInfoViewModel.Instance.ProductVM;
                if (objProductViewModel.Archiving)
                {
                    objProductViewModel = null;
                    return;
                }
                // Yes checks the network first: offline, it shows the unavailable message and
                // skips UpgradeProduct. No opens the product as it is through SelectProduct.
                Action yesAction = new Action(() =>
                               {
                                   if (!Network.IsAvailable)
                                   {
                                       CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                                       objProductViewModel = null;
                                       return;
                                   }
                                   objProductViewModel.UpgradeProduct.Execute(null);
                               });
                Action noAction = new Action(() =>
                                {
                                    objProductViewModel.SelectProduct.Execute(null);
                                });

                // The dialog appears only when no download animation is running and the mode is
                // not MyDownloads. In MyDownloads the product opens directly. Outside it, nothing
                // happens while the animation runs.
                if (!objProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.MyDownloads)
                {
                    // The custom Yes/No captions are set before Register. Unregister follows the
                    // one ShowMessage call, so the captions cover just this dialog.
                    CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                    MessageBoxManager.Register();

                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, yesAction, noAction);
                    MessageBoxManager.Unregister();
                }
                else if (ProductsViewModel.Instance.Mode == ProductMode.MyDownloads)
                {
                    objProductViewModel.SelectProduct.Execute(null);
                }

                objProductViewModel = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "BookInfo :: OptionalUpdate() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        #region Force Update Clicked
        /// <summary>
        /// Marking the event handled stops the mouse-up from bubbling further once the update has
        /// been started.
        /// </summary>
        private void GrdForceUpdate_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ForceUpdate();
            e.Handled = true;
        }

        /// <summary>
        /// Handles a required update. Unlike OptionalUpdate, its accept action opens the product
        /// through SelectProduct rather than UpgradeProduct. Its dialog is OK/Cancel with no cancel
        /// action. The archiving check, mode gating and exception logging match OptionalUpdate.
        /// </summary>
        private void ForceUpdate()
        {
            try
            {
                ProductViewModel objProductViewModel = BookInfoViewModel.Instance.ProductVM;
                if (objProductViewModel.Archiving)
                {
                    objProductViewModel = null;
                    return;
                }
                // When the product needs an update, the update button takes over from the read
                // button. BtnRead loses focusability and its style.
                if (objProductViewModel.ForceUpdate)
                {
                    Btnupdate.Visibility = Visibility.Visible;
                    Btnupdate.Focusable = true;
                    BtnRead.Focusable = false;
                    BtnRead.Style = null;
                    Btnupdate.Style = FindResource("ReadButtonStyle") as Style;
                }
                Action yesAction = new Action(() =>
                {
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        objProductViewModel = null;
                        return;
                    }
                    objProductViewModel.SelectProduct.Execute(null);
                });

                if (!objProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.MyDownloads)
                {
                    CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
                    MessageBoxManager.Register();
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.OKCancel, yesAction, null);
                    MessageBoxManager.Unregister();
                }
                else if (ProductsViewModel.Instance.Mode == ProductMode.MyDownloads)
                {
                    objProductViewModel.SelectProduct.Execute(null);
                }
                objProductViewModel = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "BookInfo :: ForceUpdate() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        #region Downloads
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            ThumbnailClicked();
        }

        private void ResumeDownload_Click(object sender, RoutedEventArgs e)
        {
            ThumbnailClicked();
        }

        private void Download_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ThumbnailClicked();
        }

        /// <summary>
        /// Shared entry point for the download button, the resume button and the thumbnail. Web
        /// links show a feature message and stop here, before any download logic runs.
        /// </summary>
        private void ThumbnailClicked()
        {
            if (BookInfoViewModel.Instance.Type == ProductType.WEB_LINK)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("FEATURE_AVAILABILITY_TEXT"));
                return;
            }
            // In the explore view, keyboard focus moves to the control that matches the download
            // state: Download while downloading, the circular bar while paused, otherwise the
            // thumbnail.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (ExploreBookInfoViewModel.Instance.Downloading)
                {
                    Keyboard.Focus(Download);
                }
                else if (ExploreBookInfoViewModel.Instance.IsPaused)
                {
                    Keyboard.Focus(ProductCircularProgressbar);
                }
                else
                {
                    Keyboard.Focus(ImgGridThumbNail);
                }
            }
            BookInfoViewModel.Instance.ThumnnailClicked();
            // ReadBtnText is read after ThumnnailClicked has run. If that call leaves
            // IsDownloading true, the text becomes the cancel caption; otherwise it becomes the
            // download caption.
            BookInfoViewModel.Instance.ReadBtnText = BookInfoViewModel.Instance.ProductVM.IsDownloading ? CommonUtil.GetActualText("PRODUCT_DOWNLOAD_CANCEL_TEXT") : CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
        }
        #endregion

        #region To Read the Book info content
        private void TxtDescription_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_read == true)
            {
                TextToSpeech.Instance.ReadText(TxtDescription.Text);
            }
        }

        private void TxtDescription_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_read == true)
            {
                TextToSpeech.Instance.StopReading();
            }
        }

        /// <summary>
        /// With no author, only the title is spoken. Otherwise the title, the phrase "Written By"
        /// and the author are joined with extra spaces, so speech pauses between them.
        /// </summary>
        private void GridThumbnailBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_read == true)
            {
                if (String.IsNullOrEmpty(TxtAuthor.Text))
                {
                    TextToSpeech.Instance.ReadText(TxtTitle.Text);
                }
                else
                {
                    TextToSpeech.Instance.ReadText(TxtTitle.Text + "    Written By  " + TxtAuthor.Text);
                }
            }
        }

        private void GridThumbnailBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_read == true)
            {
                TextToSpeech.Instance.StopReading();
            }
        }
        #endregion

        /// <summary>
        /// Shared by the read button click, its access key and the thumbnail image click. A book
        /// that is not downloaded is handed to ThumbnailClicked, which starts or controls the
        /// download.
        /// </summary>
        private void ReadButtonClicked()
        {
            if (!BookInfoViewModel.Instance.ProductVM.IsDownloaded)
            {
                ThumbnailClicked();
                return;
            }
            if (BookInfoViewModel.Instance.ProductVM.IsPreProcessing)
            {
                return;
            }

            // The steps run in this order: a book that is not downloaded goes to the download
            // path, a preprocessing book is ignored, EVRANEX content needs its theme, and then a
            // required update wins over an optional one. Only a downloaded book with neither
            // update pending is opened.
            try
            {
                if (!BookInfoViewModel.Instance.ProductVM.IsDownloaded)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_PRODUCT_NOT_YET_DOWNLOADED_MSG"));
                    return;
                }
                // The "themed" path is compared case-insensitively. Only EVRANEX products on any
                // other path need the reader theme to be present.
                if (BookInfoViewModel.Instance.ProductVM.Type == ProductType.BOOK && !BookInfoViewModel.Instance.ProductVM.ProductPath.ToLower().Equals("themed"))
                {
                    if (!BookInfoViewModel.Instance.ProductVM.CheckTheme())
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_READER_THEME_NOT_FOUND_MSG"));
                        return;
                    }
                    BookInfoViewModel.Instance.ProductVM.UpdateThemeDownloadCompleteStatus();
                }
             }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "BookInfo :: ReadButtonClicked() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            // Reached even when the theme check threw, because the catch only logs. A required
            // update then takes priority over an optional one.
            if (BookInfoViewModel.Instance.ProductVM.ForceUpdate)
            {
                ForceUpdate();
                return;
            }
            if (BookInfoViewModel.Instance.ProductVM.OptionalUpdate)
            {
                OptionalUpdate();
                return;
            }
            // Opening uses the singleton's Downloaded flag, not ProductVM.IsDownloaded. After
            // SelectProduct, BookInfoVisibility is set to true.
            if (BookInfoViewModel.Instance.Downloaded)
            {
                BookInfoViewModel.Instance.ProductVM.SelectProduct.Execute(null);
                ComponentVisibilityManager.Instance.BookInfoVisibility = true;
            }
        }
        private void BtnRead_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReadButtonClicked();
        }
        private void ImgContainer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ReadButtonClicked();
        }

        /// <summary>
        /// Builds the same string for the screen-reader name and the tooltip. A
        /// DownloadedPercentage of 45 gives the DOWNLOADING_TEXT caption followed by ": 45%". The
        /// cast assumes DataContext is the BookInfoViewModel set during binding.
        /// </summary>
        private void LblPercentage_MouseEnter(object sender, MouseEventArgs e)
        {
            BookInfoViewModel objVM = (BookInfoViewModel)DataContext;
            AutomationProperties.SetName(this.LblPercentage, CommonUtil.GetActualText("DOWNLOADING_TEXT") + ": " + objVM.DownloadedPercentage.ToString() + "%");
            LblPercentage.ToolTip = CommonUtil.GetActualText("DOWNLOADING_TEXT") + ": " + objVM.DownloadedPercentage.ToString() + "%";
        }

        private void BtnRead_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            ReadButtonClicked();
        }

        private void BtnArchive_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
        }

        /// <summary>
        /// Return and Space act like a click on the update grid. The singleton's ForceUpdate flag
        /// decides between ForceUpdate and the download path.
        /// </summary>
        private void GrdForceUpdate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (BookInfoViewModel.Instance.ForceUpdate)
                {
                    ForceUpdate();
                }
                else
                    ThumbnailClicked();
            }
        }

        /// <summary>
        /// Focus is queued at ContextIdle priority, after layout and rendering have run, so the
        /// back button is ready to take focus once the panel becomes visible. BeginInvoke returns
        /// without waiting.
        /// </summary>
        public void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    BtnBack.Focus();
                }));
            }
        }


        private void BtnArchive_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Space archive through ArchiveProduct, so the download, preprocessing and
            // permission checks also run on this path.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ArchiveProduct();
                e.Handled = true;
            }
            else
            {
                // Other keys are left unhandled so they keep routing, for example for Tab
                // navigation.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Puts the back button at tab index 11 and gives it keyboard focus when the panel is
        /// launched.
        /// </summary>
        public void Launch_Bookinfo()
        {
            KeyboardNavigation.SetTabIndex(BtnBack, 11);
            Keyboard.Focus(BtnBack);
        }

        /// <summary>
        /// The tooltip is built when the mouse enters, so it shows the current count. Three
        /// bookmarks give "3" followed by the bookmarks tooltip text.
        /// </summary>
        private void Bookmarks_grid_MouseEnter(object sender, MouseEventArgs e)
        {
            BookInfoViewModel objVM = (BookInfoViewModel)DataContext;
            bookmarks_grid.ToolTip = objVM.BookmarksCreated + " " + CommonUtil.GetActualText("BOOKMARKS_NUMBER_TOOLTIP");
        }

        private void Highlight_grid_MouseEnter(object sender, MouseEventArgs e)
        {
            BookInfoViewModel objVM = (BookInfoViewModel)DataContext;
            highlight_grid.ToolTip = objVM.HighlightsCreated + " " + CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_HIGHLIGHTS_TEXT");
        }

        private void Notes_grid_MouseEnter(object sender, MouseEventArgs e)
        {
            BookInfoViewModel objVM = (BookInfoViewModel)DataContext;
            notes_grid.ToolTip = objVM.NotesCreated + " " + CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_NOTES_TEXT");
        }

        private void BtnArchive_Click(object sender, RoutedEventArgs e)
        {
            ArchiveProduct();
        }

        /// <summary>
        /// Leaves silently when the product is not downloaded or is still preprocessing. It then
        /// checks the archive permission for the user type before running the Archive command.
        /// </summary>
        private void ArchiveProduct()
        {
            if (!BookInfoViewModel.Instance.ProductVM.IsDownloaded || BookInfoViewModel.Instance.ProductVM.IsPreProcessing)
            {
                return;
            }

            // Each of the three user types is blocked only when its own Config flag is false. Any
            // other user type passes straight to Archive. The type strings are compared
            // case-sensitively.
            if ((!Config.AllowLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("LEARNER")) || (!Config.AllowIndLearnerToArchive
&& LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER")) || (!Config.AllowIndUserToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_USER")))
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ARCHIVE_PERMISSION_MSG"));
                return;
            }
            else
            {
                BookInfoViewModel.Instance.Archive.Execute(null);
            }
            // Reached only after the Archive command runs. The permission-denied path returns
            // before focus moves to the Download button.
            Keyboard.Focus(Download);
        }

        private void Btnupdate_Click(object sender, RoutedEventArgs e)
        {
            ForceUpdate();
        }

        private void BtnFavorite_Click(object sender, RoutedEventArgs e)
        {
            AddRemoveFavourite();
        }

        /// <summary>
        /// Runs the favourite toggle through the application dispatcher, so the style and
        /// view-model changes happen on the UI thread.
        /// </summary>
        private void AddRemoveFavourite()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AddUpdateFavaourite();
            }));
        }

        /// <summary>
        /// Toggles the favourite flag of the bound product and saves it. A null DataContext, a null
        /// ProductVM or an empty ID does nothing. Any exception is logged and not rethrown.
        /// </summary>
        private void AddUpdateFavaourite()
        {
            try
            {
                BookInfoViewModel objBookInfoViewModel = (BookInfoViewModel)DataContext;
                if (objBookInfoViewModel != null)
                {
                    ProductViewModel objProductViewModel = objBookInfoViewModel.ProductVM;
                    if (objProductViewModel != null)
                    {
                        if (!String.IsNullOrEmpty(objProductViewModel.ID))
                        {
                            // The new value is written to the bound view model and to the matching
                            // entry in Products when one is present, so the detail panel and the
                            // shelf agree.
                            bool favourite = !objProductViewModel.Favourite;
                            objProductViewModel.Favourite = favourite;
                            objBookInfoViewModel.ProductVM.Favourite = favourite;
                            ProductViewModel listedProduct = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == objProductViewModel.ID);
                            if (listedProduct != null)
                            {
                                listedProduct.Favourite = favourite;
                            }

                            // Saves the toggled value through AddUpdateFavorite. The style is then
                            // refreshed and the product is written to the explore user info and to
                            // the products store.
                            objProductViewModel.AddUpdateFavorite(objProductViewModel.ID, objProductViewModel.Favourite);

                            UpdateBtnFavoriteStyle(objProductViewModel);
                            objProductViewModel.AddUpdateExploreUserProductInfo(objProductViewModel.Product);
                            objProductViewModel.AddUpdateProductFavouriteInfoInProductsInDB(objProductViewModel.Product);
                            // On the favourite sub-tab the favourites list is refreshed, so a
                            // product that was just unmarked drops out of it. The comparison
                            // lowercases Config.SubTab first.
                            if (Config.SubTab.ToLower() == "favourite")
                            {
                                ProductsViewModel.Instance.FavoriteProduct();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Bookinfo.xaml :: AddUpdateFavaourite() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Update the Button style depending on the Favorite status
        /// </summary>
        private void UpdateBtnFavoriteStyle(ProductViewModel prodVM)
        {
            // Sets the button style and the caption and tooltip on the singleton view model, so
            // the favourite text bound elsewhere matches the button.
            if (prodVM.Favourite)
            {
                BtnFavorite.Style = (Style)FindResource("FavoriteButtonsStyle");
                BookInfoViewModel.Instance.FavouriteText = CommonUtil.GetActualText("OPTION_FAVORITE_LABEL");
                BookInfoViewModel.Instance.FavouriteToolTip = CommonUtil.GetActualText("SELECT_TO_UNMARK_AS_FAVORITE_TOOLTIP");
            }
            else
            {
                BtnFavorite.Style = (Style)FindResource("UnFavoriteButtonsStyle");
                BookInfoViewModel.Instance.FavouriteText = CommonUtil.GetActualText("PRODUCT_DETAIL_MARK_AS_FAVORITE_TEXT");
                BookInfoViewModel.Instance.FavouriteToolTip = CommonUtil.GetActualText("SELECT_TO_MARK_AS_FAVORITE_TOOLTIP");
                // Removal happens only when the product has no local state at all: not paused,
                // downloading, downloaded, assigned, preprocessing or extracted.
                if (!prodVM.IsPaused && !prodVM.IsDownloading && !prodVM.IsDownloaded && !prodVM.Assigned && !prodVM.IsPreProcessing && !prodVM.IsProductExtracted)
                {
                    /*Remove the product from Favorite Sub tabs - As Favorites don't have any time restriction,
                    the content which is not downloaded should be removed from favorites */
                    ProductsViewModel.Instance.RemoveProducts(prodVM.ID);
                }
            }
        }

        /// <summary>
        /// The tunneling preview event fires on mouse-up before any handler on child elements.
        /// Going back therefore does not wait for the button's Click.
        /// </summary>
        private void BtnBack_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            GoBack();
        }
        #endregion
    }
}
