/*
 * Builds the book-details panel of the Explore section and keeps it in step with the shared
 * book-info view model. The constructor hooks the view model's style events and fills localized
 * captions, and the Loaded handler subscribes to ExploreSection.SetBookInfoBindings, whose handler
 * sets the DataContext and wires visibility and progress bindings. Button, key and mouse handlers
 * funnel into a few routines: reading, which checks download and theme state and then routes to a
 * forced or optional update or opens the book; archiving, gated by user-type permissions; toggling
 * favourites, which writes to the library list and the database; and choosing focus. Handlers that
 * restyle controls marshal onto the UI dispatcher.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using evranex.com.magic.vo;
using System.Windows.Threading;
using evranex.com.magic.enums;
using System.Windows.Automation;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ExploreBookInfo.xaml
    /// </summary>
    public partial class ExploreBookInfo : UserControl
    {
        /// <summary>
        /// Static, so any listener hears from every instance; it is raised with a null sender and
        /// the host hides this panel on it.
        /// </summary>
        public static event EventHandler HideBookInfo;
        /// <summary>
        /// Raised with a null sender after a favourite toggle has been stored, so other views can
        /// refresh their favourite state.
        /// </summary>
        public static event EventHandler UpdateFavourite;

        /// <summary>
        /// Gates every text-to-speech call in the mouse enter and leave handlers; speech only
        /// happens while this is true.
        /// </summary>
        private bool _read;

        #region Constructor
        /// <summary>
        /// Subscribes to the singleton view model's style events so Read, Archive and Favourite are
        /// restyled when the product's state changes, then fills the static captions and tooltips
        /// from localized text.
        /// </summary>
        public ExploreBookInfo()
        {
            this.InitializeComponent();

            // Moves focus to the Back button each time the panel becomes visible.
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.LoginControl_IsVisibleChanged);
            ExploreBookInfoViewModel.Instance.ApplyEnabledtStyle += new EventHandler(EnableStyle);
            ExploreBookInfoViewModel.Instance.ApplyDisabledStyle += new EventHandler(DisableStyle);
            ExploreBookInfoViewModel.Instance.ApplyFavoritedStyle += new EventHandler(FavouriteStyle);
            ExploreBookInfoViewModel.Instance.ApplyUnFavoritedStyle += new EventHandler(UnFavouriteStyle);
            BtnArchive.Content = CommonUtil.GetActualText("ARCHIVE_TEXT");
            BtnBack.ToolTip = CommonUtil.GetActualText("PRESS_BUTTON_BACK_TO_LIBRARY_PAGE_TOOLTIP");
            LblAssignedProduct.Content = CommonUtil.GetActualText("PRODUCT_DETAIL_ASSIGNED_LABEL_TEXT");
            TxtBookInfo.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_BOOK_DETAILS_HEADER_TEXT");
            bookmarksTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_BOOKMARKS_TEXT");
            highlightsTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_HIGHLIGHTS_TEXT");
            notesTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_NOTES_TEXT");
            timeSpentTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_DETAIL_TIME_SPENT_ON_BOOK_TITLE_TEXT");
            Download.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            ResumeDownload.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            BtnRead.Content = CommonUtil.GetActualText("READ_TEXT");
            Btnupdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT");
        }
        #endregion

        #region FStyles
        /// <summary>
        /// Makes the Read button non-focusable and reapplies ReadButtonStyle on the UI thread;
        /// ClearValue drops any local style first, so the resource style takes over.
        /// </summary>
        private void StyleForceUpdate(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.BtnRead.Focusable = false;
                this.BtnRead.ClearValue(FrameworkElement.StyleProperty);
                this.BtnRead.Style = this.FindResource("ReadButtonStyle") as Style;

            }));

        }

        #endregion

        #region Button BACK Clicked
        /// <summary>
        /// Mouse click on Back; unlike the key path it does not touch the privacy-policy visibility
        /// flag.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// Only Enter and Space count as activation; the privacy-policy view is hidden before the
        /// panel is left.
        /// </summary>
        private void BtnBack_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
                GoBack();
            }
        }
        /// <summary>
        /// Shared exit path for the Back button; other code can call it, since it is public.
        /// </summary>
        public void GoBack()
        {
            // The dynamic metadata labels are cleared only when the Explore view is showing, so
            // ShowContentMetaFilter starts empty next time.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                ContentMetaFilterAttributes.Children.Clear();
            }
            HideBookInfo?.Invoke(null, EventArgs.Empty);
        }
        #endregion

        #region Page Loaded

        /// <summary>
        /// Runs when the control is loaded: sets upper-cased update captions and subscribes to the
        /// Explore section's binding request.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LblForceUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT").ToUpper();
            LblOptionalUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT").ToUpper();
            ExploreSection.SetBookInfoBindings += new System.EventHandler(ExploreSection_SetBookInfoBindings);
            // In force-update mode the Update button is shown with the disabled-looking read style
            // yet stays focusable; otherwise Update is hidden and Read is shown.
            if (ExploreBookInfoViewModel.Instance.ForceUpdate == true)
            {
                Btnupdate.Visibility = Visibility.Visible;
                Btnupdate.Style = this.FindResource("ReadDisableButtonStyle") as Style;
                Btnupdate.Focusable = true;

            }
            else
            {
                Btnupdate.Visibility = Visibility.Collapsed;
                BtnRead.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region MetaData

        /// <summary>
        /// Rebuilds the metadata strip on the UI thread. Enabled filters, ordered by Sequence, each
        /// add a name label ("Name:") and a value label, with "|" separators between them. It also
        /// builds the spoken summary kept in ContentMetaAttributes. Nothing happens when the shared
        /// filter list is null.
        /// </summary>
        public void ShowContentMetaFilter()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (CommonUtil.ContentMetaFilterList != null)
                {
                    // Earlier labels are removed first, so repeated calls do not pile up
                    // duplicates.
                    ContentMetaFilterAttributes.Children.Clear();
                    List<ContentMetaFilterVO> tempContentMetaFilterList = CommonUtil.ContentMetaFilterList.OrderBy(o => o.Sequence).ToList();
                    // One-based position in the sorted list; it advances for disabled items too,
                    // so separator placement follows list position, not the count of visible
                    // items.
                    var i = 1;
                    var tempContentMetaData = string.Empty;
                    // Reset before the loop, so the summary stays empty when no filter is enabled
                    // or the list is empty.
                    ExploreBookInfoViewModel.Instance.ContentMetaAttributes = string.Empty;
                    foreach (var item in tempContentMetaFilterList)
                    {
                        if (item.Enabled == true)
                        {
                            // The control name is the filter's Name plus "Label"; the tooltip
                            // repeats the display name for text that is cut off.
                            var LabelDisplayName = new Label
                            {
                                Name = item.Name + "Label",
                                Content = item.DisplayName + ":",
                                ToolTip = item.DisplayName
                            };
                            ContentMetaFilterAttributes.Children.Add(LabelDisplayName);



                            var LabelDisplayValue = new Label();
                            // The value comes from the view model by filter name; an empty or null
                            // value shows "-" on screen and "Not Applicable" in the tooltip and
                            // summary.
                            var parseContentMetaData = ExploreBookInfoViewModel.Instance.GetDataForMeta(item.Name);
                            LabelDisplayValue.Content = GetLabelContent(parseContentMetaData);
                            parseContentMetaData = GetUpdatedMetaData(parseContentMetaData);
                            LabelDisplayValue.ToolTip = parseContentMetaData;
                            LabelDisplayValue.Padding = new Thickness(0, 5, 0, 0);
                            LabelDisplayValue.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#065B89"));
                            // Each enabled item appends " DisplayName value"; for example, Author
                            // "Smith" and an empty Edition give " Author Smith Edition Not
                            // Applicable".
                            tempContentMetaData = tempContentMetaData + " " + item.DisplayName + " " + parseContentMetaData;
                            ContentMetaFilterAttributes.Children.Add(LabelDisplayValue);
                            // With three sorted items all enabled, separators follow positions 1
                            // and 2 but not 3; if item 3 is disabled, a separator still follows
                            // item 2.
                            AddSeparatorLabel(i, tempContentMetaFilterList);
                        }
                        i++;
                    }
                    if (!string.IsNullOrEmpty(tempContentMetaData))
                    {
                        ExploreBookInfoViewModel.Instance.ContentMetaAttributes = tempContentMetaData;
                    }
                }
            }));
        }

        /// <summary>
        /// Text used for the tooltip and the spoken summary: null or empty becomes "Not
        /// Applicable", anything else is returned unchanged.
        /// </summary>
        private string GetUpdatedMetaData(string metaData)
        {
            if (string.IsNullOrEmpty(metaData)) return "Not Applicable";
            return metaData;
        }

        /// <summary>
        /// Text shown on screen: null or empty becomes "-", anything else is returned unchanged.
        /// </summary>
        private string GetLabelContent(string metaData)
        {
            if (string.IsNullOrEmpty(metaData)) return "-";
            return metaData;
        }

        /// <summary>
        /// Adds a "|" label only when position i is before the last item of the sorted list, so no
        /// separator follows the final position.
        /// </summary>
        private void AddSeparatorLabel(int i, List<ContentMetaFilterVO> sortedList)
        {
            if (i < sortedList.Count)
            {
                var labelSeparator = new Label
                {
                    Content = "|"
                };
                ContentMetaFilterAttributes.Children.Add(labelSeparator);
            }
        }
        #endregion

        #region E$D$F$UF Style

        /// <summary>
        /// Handles the view model's enabled-style event. With a forced update pending, Update
        /// replaces Read as the visible, focusable action. Otherwise Read returns with its normal
        /// style, and it takes keyboard focus only when the product is downloaded. Any failure is
        /// logged instead of thrown.
        /// </summary>
        private void EnableStyle(object sender, EventArgs e)
        {
            try
            {
                if (ExploreBookInfoViewModel.Instance.ForceUpdate == true)
                {
                    // Invoke is synchronous, so the style change has finished before the handler
                    // returns, whichever thread raised the event.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                    BtnRead.Visibility = Visibility.Collapsed;
                    Btnupdate.Visibility = Visibility.Visible;
                    Btnupdate.Focusable = true;
                    BtnArchive.Focusable = true;
                    BtnArchive.Style = this.FindResource("ArchivesButtonStyle") as Style;
                    BtnRead.Focusable = false;
                    Btnupdate.Style = this.FindResource("ReadButtonStyle") as Style;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        BtnRead.Visibility = Visibility.Visible;
                        Btnupdate.Visibility = Visibility.Collapsed;
                        BtnRead.Focusable = true;
                        BtnArchive.Focusable = true;
                        // Local style values are cleared before the resource styles are set, so
                        // earlier disabled styles do not linger.
                        BtnRead.ClearValue(FrameworkElement.StyleProperty);
                        BtnArchive.ClearValue(FrameworkElement.StyleProperty);
                        BtnRead.Style = this.FindResource("ReadButtonStyle") as Style;
                        BtnArchive.Style = this.FindResource("ArchivesButtonStyle") as Style;

                        if (ExploreBookInfoViewModel.Instance.Downloaded == true)
                        {
                            Keyboard.Focus(BtnRead);
                        }
                    }));
                }
            }
            catch (Exception er)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfo :: EnableStyle() " + er.Message, er.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Shows Read (hiding Update) but with disabled styles and no focus for Read or Archive; a
        /// style is set to null first, then the disabled resource style is applied.
        /// </summary>
        private void DisableStyle(object sender, EventArgs e)
        {

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Btnupdate.Visibility = Visibility.Collapsed;
                BtnRead.Visibility = Visibility.Visible;
                BtnRead.Focusable = false;
                BtnArchive.Focusable = false;
                BtnRead.Style = null;
                BtnArchive.Style = null;
                BtnRead.Style = this.FindResource("ReadDisableButtonStyle") as Style;
                BtnArchive.Style = this.FindResource("ArchivesButtonDisableStyle") as Style;
            }));
        }

        /// <summary>
        /// Applies the marked-favourite style; the view model raises this, while
        /// AddUpdateFavaourite sets the style itself after a toggle.
        /// </summary>
        private void FavouriteStyle(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.BtnFavorite.Style = null;
                this.BtnFavorite.Style = this.FindResource("FavoriteButtonsStyle") as Style;
            }));
        }

        /// <summary>
        /// Applies the book-detail unmarked style, which differs from the UnFavoriteButtonsStyle
        /// used after a toggle in AddUpdateFavaourite.
        /// </summary>
        private void UnFavouriteStyle(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.BtnFavorite.Style = null;
                this.BtnFavorite.Style = this.FindResource("BookDetailFavoriteButtonsStyle") as Style;
            }));

        }

        #endregion
        #region Bind xaml Elements

        /// <summary>
        /// Connects the panel to the main book-info view model. If no product is selected and
        /// Explore has products, the first product is chosen. DataContext is set only once a
        /// product exists. Each binding names the view model as its source, so it works before the
        /// DataContext is set.
        /// </summary>
        private void ExploreSection_SetBookInfoBindings(object sender, EventArgs e)
        {
            var boolToVisibilityConverter = new BoolToVisibilityConverter();
            var inverseBoolToVisibilityConverter = new InverseBoolToVisibilityConverter();
            // This converter shows the element for true and collapses it for false; a second
            // converter with the same settings is built below for the Explore-specific bindings.
            boolToVisibilityConverter.Value_False = Visibility.Collapsed;
            boolToVisibilityConverter.Value_True = Visibility.Visible;
            if (ExploreProductsViewModel.Instance.Products.Count > 0 && MainViewModel.Instance.ExploreBookInfoVM.ProductVM == null)
            {
                MainViewModel.Instance.ExploreBookInfoVM.ProductVM = ExploreProductsViewModel.Instance.Products[0];
            }
            if (MainViewModel.Instance.ExploreBookInfoVM.ProductVM != null)
            {
                this.DataContext = MainViewModel.Instance.ExploreBookInfoVM;
            }
            BoolToVisibilityConverter boolToVisibilityConverterExploreProduct = new BoolToVisibilityConverter();
            boolToVisibilityConverterExploreProduct.Value_True = Visibility.Visible;
            boolToVisibilityConverterExploreProduct.Value_False = Visibility.Collapsed;
            // DownloadedPercentage, Downloading and Downloaded feed one multi-binding, and
            // DownloadInfoConverter turns the three into the percentage label's content.
            List<KeyValuePair<string, IValueConverter>> bindableElementsBookInfo = new List<KeyValuePair<string, IValueConverter>>
            {
                new KeyValuePair<string, IValueConverter>("DownloadedPercentage", null),
                new KeyValuePair<string, IValueConverter>("Downloading", null),
                new KeyValuePair<string, IValueConverter>("Downloaded", null)
            };
            LblPercentage.SetBinding(ContentControl.ContentProperty, CommonUtil.GetMultiBinding(bindableElementsBookInfo, this.Resources["DownloadInfoConverter"] as DownloadInfoConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            viewAnimation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("ShowAnimation", boolToVisibilityConverterExploreProduct, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            ProductCircularProgressbar.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("Downloading", boolToVisibilityConverterExploreProduct, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            GrdOptionalUpdate.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("OptionalUpdate ", boolToVisibilityConverterExploreProduct, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            GrdForceUpdate.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("ForceUpdate ", boolToVisibilityConverterExploreProduct, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            GrdAssignedProduct.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("Assigned ", boolToVisibilityConverterExploreProduct, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            // Download and ResumeDownload both follow DownloadedPercentage through two differently
            // configured converters, so which one shows depends on the current percentage.
            IntValueToVisibilityConverter intValueToVisibilityConverter = new IntValueToVisibilityConverter();
            intValueToVisibilityConverter.SetValues("-1", true);
            Download.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", intValueToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));

            IntValueToVisibilityConverter intValueToVisibilityConverter2 = new IntValueToVisibilityConverter();
            intValueToVisibilityConverter2.SetValues("-1,100", false);
            ResumeDownload.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", intValueToVisibilityConverter2, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));

            // The three annotation animations use the inverse converter, so they show while the
            // counts are hidden and collapse once BookInfoAnnotationVisbility turns true.
            BookmarksAnimation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", inverseBoolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            HighlightsAnimation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", inverseBoolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            NotesAnimation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", inverseBoolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));

            // The count texts and the annotation grid use the normal converter, the opposite of
            // the animations above, so one of the two is visible at a time.
            txtBookmarksValue.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", boolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            txtHighlightsValue.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", boolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            txtNotesValue.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", boolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            GrdAnnotation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnnotationVisbility", boolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            GrdAnalytics.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnalyticsVisbility", boolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));
            ReadStatus.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoAnalyticsVisbility", boolToVisibilityConverter, MainViewModel.Instance.ExploreBookInfoVM, PropertyType.OBJECT));

            // After this subscription, the view model's request to repopulate the metadata strip
            // runs ShowContentMetaFilter.
            ExploreBookInfoViewModel.Instance.PopulateWrapPanelDynamically += PopulateWrapPanelDynamically;
            // The thumbnail tooltip is copied from the current title at binding time; later title
            // changes do not update it here.
            ExploreBookInfoViewModel.Instance.ThumbnailTitleTooltip = ExploreBookInfoViewModel.Instance.Title;
            ExploreBookInfoViewModel.Instance.DownloadToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");


        }

        /// <summary>
        /// Bridges the view model event to ShowContentMetaFilter, which does its own dispatching.
        /// </summary>
        private void PopulateWrapPanelDynamically(object sender, EventArgs e)
        {
            this.ShowContentMetaFilter();
        }
        #endregion
        #region Update
        private void GrdOptionalUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.OptionalUpdate();
        }
        /// <summary>
        /// Offers an optional update for the current product, and does nothing while it is
        /// archiving. Yes checks the network and runs UpgradeProduct; No opens the current version
        /// through SelectProduct. With no animation running and Explore not in Upgrade mode, a
        /// Yes/No prompt is shown; in Upgrade mode the product is opened at once.
        /// </summary>
        private void OptionalUpdate()
        {
            try
            {
                ExploreProductViewModel objProductViewModel = ExploreBookInfoViewModel.Instance.ProductVM;
                if (objProductViewModel.Archiving) { objProductViewModel = null; return; }

                Action yesAction = () =>
                {
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        objProductViewModel = null;
                        return;
                    }

                    objProductViewModel.UpgradeProduct.Execute(null);

                };
                Action noAction = () =>
                {
                    objProductViewModel.SelectProduct.Execute(null);

                };

                if (objProductViewModel.ShowAnimation == false && ExploreProductsViewModel.Instance.Mode != ProductMode.Upgrade)
                {
                    // The Yes/No captions are set first and the dialog is shown between Register
                    // and Unregister, so those captions apply to this prompt.
                    CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                    System.Windows.Forms.MessageBoxManager.Register();
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, yesAction, noAction);
                    System.Windows.Forms.MessageBoxManager.Unregister();
                }
                else if (ExploreProductsViewModel.Instance.Mode == ProductMode.Upgrade)
                {
                    objProductViewModel.SelectProduct.Execute(null);
                }
                objProductViewModel = null;
            }
            catch (Exception er)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfo :: OptionalUpdate() " + er.Message, er.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Marked handled so the mouse-up does not bubble to parent elements, such as the thumbnail
        /// with its read handler.
        /// </summary>
        private void GrdForceUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ForceUpdate();
            e.Handled = true;
        }
        /// <summary>
        /// Handles a required update. A product that is archiving is ignored. When the product
        /// needs a forced update, Update becomes the focusable action in the read style. With no
        /// animation running and Explore not in Upgrade mode, an OK/Cancel prompt appears whose OK
        /// checks the network before SelectProduct; in Upgrade mode SelectProduct runs at once.
        /// </summary>
        private void ForceUpdate()
        {
            try
            {
                ExploreProductViewModel objProductViewModel = ExploreBookInfoViewModel.Instance.ProductVM;
                if (objProductViewModel.Archiving) { objProductViewModel = null; return; }
                if (objProductViewModel.ForceUpdate == true)
                {
                    Btnupdate.Visibility = Visibility.Visible;
                    Btnupdate.Focusable = true;
                    BtnRead.Focusable = false;
                    BtnRead.Style = null;
                    Btnupdate.Style = this.FindResource("ReadButtonStyle") as Style;
                }

                Action yesAction = () =>
                {
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        objProductViewModel = null;
                        return;
                    }
                    objProductViewModel.SelectProduct.Execute(null);
                };

                if (objProductViewModel.ShowAnimation == false && ExploreProductsViewModel.Instance.Mode != ProductMode.Upgrade)
                {
                    CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
                    System.Windows.Forms.MessageBoxManager.Register();
                    // Cancel has no action, so dismissing leaves the product untouched; OK carries
                    // the "Update" caption set just above.
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.OKCancel, yesAction, null);
                    System.Windows.Forms.MessageBoxManager.Unregister();
                }
                else if (ExploreProductsViewModel.Instance.Mode == ProductMode.Upgrade)
                {
                    objProductViewModel.SelectProduct.Execute(null);
                }

                objProductViewModel = null;
            }
            catch (Exception er)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfo :: ForceUpdate() " + er.Message, er.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region Thumbnail Clicked

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            ThumbnailClicked();
        }

        private void ResumeDownload_Click(object sender, RoutedEventArgs e)
        {
            ThumbnailClicked();
        }

        private void Download_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ThumbnailClicked();
        }

        /// <summary>
        /// Sets focus first and then asks the view model to act, so focus lands on the element
        /// matching the state before the click: the Download control while downloading, the
        /// progress ring while paused, or the thumbnail otherwise.
        /// </summary>
        private void ThumbnailClicked()
        {

            if (ExploreBookInfoViewModel.Instance.Downloading == true)
            {
                Keyboard.Focus(Download);
            }
            else if (ExploreBookInfoViewModel.Instance.IsPaused == true)
            {
                Keyboard.Focus(ProductCircularProgressbar);
            }
            else
            {
                Keyboard.Focus(ImgGridThumbNail);
            }

            ExploreBookInfoViewModel.Instance.ThumnnailClicked();

        }

        /// <summary>
        /// Reads the description aloud while the pointer is over it; leaving stops speech.
        /// </summary>
        private void TxtDescription_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_read)
            {
                TextToSpeech.Instance.ReadText(TxtDescription.Text);
            }
        }

        private void TxtDescription_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_read)
            {
                TextToSpeech.Instance.StopReading();
            }
        }

        /// <summary>
        /// Reads the title, and adds "Written By" and the author when an author is set; an empty
        /// author reads the title alone.
        /// </summary>
        private void GridThumbnailBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_read)
            {
                if (string.IsNullOrEmpty(TxtAuthor.Text))
                {
                    TextToSpeech.Instance.ReadText(TxtTitle.Text);
                }
                else
                {
                    TextToSpeech.Instance.ReadText(TxtTitle.Text + "    Written By  " + TxtAuthor.Text);
                }
            }
        }

        private void GridThumbnailBorder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_read)
            {
                TextToSpeech.Instance.StopReading();
            }
        }
        #endregion

        #region Launch
        /// <summary>
        /// Opens the selected product, or routes to an update first. It returns at once while the
        /// product is preprocessing or not downloaded. Failures in the theme check are logged, and
        /// the update routing below still runs. A forced update wins over an optional one; with
        /// neither, a downloaded product is opened and the panels are switched.
        /// </summary>
        private void ReadButtonClicked()
        {
            // The body is a bare return, so this runs at most once and acts as a guard, not a
            // wait.
            while (ExploreBookInfoViewModel.Instance.ProductVM.IsPreProcessing || !ExploreBookInfoViewModel.Instance.ProductVM.IsDownloaded)
            {
                return;
            }
            try
            {
                if (!ExploreBookInfoViewModel.Instance.ProductVM.IsDownloaded)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_PRODUCT_NOT_YET_DOWNLOADED_MSG"));
                    return;
                }

                // A BOOK whose ProductPath is not "themed" (compared without case) needs a
                // reader theme, and opening stops with an alert when CheckTheme fails.
                if (ExploreBookInfoViewModel.Instance.ProductVM.Type.Equals(ProductType.BOOK) && !ExploreBookInfoViewModel.Instance.ProductVM.ProductPath.ToLower().Equals("themed"))
                {
                    if (!ExploreBookInfoViewModel.Instance.ProductVM.CheckTheme())
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_READER_THEME_NOT_FOUND_MSG"));
                        return;
                    }
                    else
                    {
                        ExploreBookInfoViewModel.Instance.ProductVM.UpdateThemeDownloadCompleteStatus();
                    }
                }
            }
            catch (Exception er)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfo :: ReadButtonClicked() " + er.Message, er.StackTrace, Config.WriteLog);
            }

            if (ExploreBookInfoViewModel.Instance.ProductVM.ForceUpdate)
            {
                ForceUpdate();
            }
            else if (ExploreBookInfoViewModel.Instance.ProductVM.OptionalUpdate)
            {
                OptionalUpdate();
            }
            else if (ExploreBookInfoViewModel.Instance.Downloaded)
            {
                ExploreBookInfoViewModel.Instance.ProductVM.SelectProduct.Execute(null);

                // Marks the Explore book-info view visible and hides the plain book-info view
                // after the product is selected.
                ComponentVisibilityManager.Instance.ExploreBookInfoVisibility = true;
                ComponentVisibilityManager.Instance.BookInfoVisibility = false;
            }
        }

       /// <summary>
       /// Mouse click, thumbnail mouse-up and access key all share ReadButtonClicked, so they
       /// follow the same checks.
       /// </summary>
       private void BtnRead_Click(object sender, RoutedEventArgs e)
        {            
            ReadButtonClicked();
        }
        private void ImgContainer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ReadButtonClicked();
        }
        #endregion

        /// <summary>
        /// Builds the text, for example "Downloading: 45%", for both the screen-reader name and the
        /// tooltip; it casts the DataContext, which SetBookInfoBindings assigns.
        /// </summary>
        private void LblPercentage_MouseEnter(object sender, MouseEventArgs e)
        {
            ExploreBookInfoViewModel ExploreBookInfoVM = (ExploreBookInfoViewModel)this.DataContext;
            AutomationProperties.SetName(LblPercentage, CommonUtil.GetActualText("DOWNLOADING_TEXT") + ": " + ExploreBookInfoVM.DownloadedPercentage.ToString() + "%");
            LblPercentage.ToolTip = CommonUtil.GetActualText("DOWNLOADING_TEXT") + ": " + ExploreBookInfoVM.DownloadedPercentage.ToString() + "%";

        }

        private void BtnRead_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            ReadButtonClicked();
        }
        private void BtnArchive_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
        }

        /// <summary>
        /// Enter or Space on the force-update grid runs ForceUpdate when the view model requires
        /// one, and otherwise behaves like a thumbnail click.
        /// </summary>
        private void GrdForceUpdate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (ExploreBookInfoViewModel.Instance.ForceUpdate == true)
                {
                    ForceUpdate();
                }
                else
                {
                    ThumbnailClicked();
                }
            }
        }

        /// <summary>
        /// Focusing is deferred to ContextIdle so it runs after layout, once the Back button can
        /// take focus in the newly shown panel.
        /// </summary>
        public void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate
                {
                    this.BtnBack.Focus();
                }));
            }
        }

        private void BtnArchive_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ArchiveProduct();
                // Enter and Space archive through ArchiveProduct, with the click's checks, and are
                // marked handled so they do not bubble further. Other keys are left unhandled for
                // normal navigation.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }

        }

        /// <summary>
        /// Public entry used when the panel is launched; it gives Back tab index 1 and keyboard
        /// focus, so tabbing starts from it.
        /// </summary>
        public void Launch_Bookinfo()
        {
            KeyboardNavigation.SetTabIndex(BtnBack, 1);
            Keyboard.Focus(BtnBack);
        }

        /// <summary>
        /// The tooltip is the count followed by localized text, for example "3" and the bookmarks
        /// text; highlight and note tooltips below follow the same pattern.
        /// </summary>
        private void Bookmarks_grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ExploreBookInfoViewModel ExploreBookInfoVM = (ExploreBookInfoViewModel)this.DataContext;
            bookmarks_grid.ToolTip = ExploreBookInfoVM.BookmarksCreated + " " + CommonUtil.GetActualText("BOOKMARKS_NUMBER_TOOLTIP");
        }

        private void Highlight_grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ExploreBookInfoViewModel ExploreBookInfoVM = (ExploreBookInfoViewModel)this.DataContext;
            highlight_grid.ToolTip = ExploreBookInfoVM.HighlightsCreated + " " + CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_HIGHLIGHTS_TEXT");
        }

        private void Notes_grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ExploreBookInfoViewModel ExploreBookInfoVM = (ExploreBookInfoViewModel)this.DataContext;
            notes_grid.ToolTip = ExploreBookInfoVM.NotesCreated + " " + CommonUtil.GetActualText("PRODUCT_DETAIL_CONTENT_DESCRIPTION_NOTES_TEXT");
        }

        #region Archive
        private void BtnArchive_Click(object sender, RoutedEventArgs e)
        {
            ArchiveProduct();
        }
        /// <summary>
        /// Archives the product only once it is downloaded and not preprocessing. Each of LEARNER,
        /// IND_LEARNER and IND_USER is blocked with a permission message when its config flag is
        /// off. Other user types pass this check, and focus then moves to the thumbnail.
        /// </summary>
        private void ArchiveProduct()
        {

            if ((!ExploreBookInfoViewModel.Instance.ProductVM.IsDownloaded) || ExploreBookInfoViewModel.Instance.ProductVM.IsPreProcessing) return;
            if (((!Config.AllowLearnerToArchive) && (LoginVM.Instance.UserTypeInJSON.Equals("LEARNER"))) || ((!Config.AllowIndLearnerToArchive) && (LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER"))) || ((!Config.AllowIndUserToArchive) && (LoginVM.Instance.UserTypeInJSON.Equals("IND_USER"))))
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ARCHIVE_PERMISSION_MSG"));
                return;
            }
            ExploreBookInfoViewModel.Instance.Archive.Execute(null);
            Keyboard.Focus(ImgGridThumbNail);
        }
        #endregion
        private void Btnupdate_Click(object sender, RoutedEventArgs e)
        {
            ForceUpdate();
        }
        private void BtnFavorite_Click(object sender, RoutedEventArgs e)
        {
            AddRemoveFavourite();
        }
        /// <summary>
        /// Runs the toggle through the UI dispatcher so control styles and focus change on the UI
        /// thread.
        /// </summary>
        private void AddRemoveFavourite()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.AddUpdateFavaourite();
            }));
        }
        /// <summary>
        /// Flips the product's favourite flag and stores it through AddUpdateFavorite. It then
        /// updates the button style, caption and tooltip, syncs the library list, writes the
        /// product info to the database and raises UpdateFavourite. Nothing happens when there is
        /// no DataContext or product, and failures are logged.
        /// </summary>
        private void AddUpdateFavaourite()
        {
            BtnFavorite.Focus();
            Keyboard.Focus(BtnFavorite);
            try
            {
                ExploreBookInfoViewModel bookInfoVM = (ExploreBookInfoViewModel)this.DataContext;
                if (bookInfoVM != null)
                {
                    var objProductViewModel = bookInfoVM.ProductVM;
                    if (objProductViewModel != null)
                    {
                        var productId = objProductViewModel.ID;
                        // The flag is flipped once, and the new value then drives the style, text
                        // and persistence calls below.
                        objProductViewModel.Favourite = !objProductViewModel.Favourite;
                        bookInfoVM.ProductVM.Favourite = objProductViewModel.Favourite;
                        objProductViewModel.AddUpdateFavorite(objProductViewModel.ID, objProductViewModel.Favourite);
                        if (objProductViewModel.Favourite)
                        {
                            this.BtnFavorite.Style = (Style)this.FindResource("FavoriteButtonsStyle");
                            ExploreBookInfoViewModel.Instance.FavouriteText = CommonUtil.GetActualText("OPTION_FAVORITE_LABEL");
                            ExploreBookInfoViewModel.Instance.FavouriteToolTip = CommonUtil.GetActualText("SELECT_TO_UNMARK_AS_FAVORITE_TOOLTIP");
                            // When marking, a product already in the library has its flag updated;
                            // a product not yet there is stored in the library database and added
                            // to the library list.
                            if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == productId) != null)
                            {
                                ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == productId).Favourite = objProductViewModel.Favourite;
                            }
                            else
                            {
                                objProductViewModel.AddProductDetailsForLibraryInDB(objProductViewModel.Product);
                                ProductsViewModel.Instance.AddProduct(objProductViewModel.Product);
                            }
                        }
                        else
                        {
                            this.BtnFavorite.Style = (Style)this.FindResource("UnFavoriteButtonsStyle");
                            ExploreBookInfoViewModel.Instance.FavouriteText = CommonUtil.GetActualText("PRODUCT_DETAIL_MARK_AS_FAVORITE_TEXT");
                            ExploreBookInfoViewModel.Instance.FavouriteToolTip = CommonUtil.GetActualText("SELECT_TO_MARK_AS_FAVORITE_TOOLTIP");
                            // When unmarking, only an existing library entry is updated; nothing
                            // is added or removed from the library list here.
                            var libraryProduct = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == productId);
                            if (libraryProduct != null)
                            {
                                libraryProduct.Favourite = objProductViewModel.Favourite;
                            }
                        }
                        objProductViewModel.AddUpdateExploreUserProductInfo(objProductViewModel.Product);
                        objProductViewModel.AddUpdateProductFavouriteInfoInProductsInDB(objProductViewModel.Product);
                        UpdateFavourite?.Invoke(null, EventArgs.Empty);
                        // Runs after every toggle, whether marking or unmarking.
                        RemoveProducts(objProductViewModel);
                    }
                }
            }
            catch (Exception er)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Bookinfo.xaml :: AddUpdateFavaourite() " + er.Message, er.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// On the favourites sub-tab (compared without case) the product is removed from the
        /// Explore list by ID after a toggle; other sub-tabs keep it.
        /// </summary>
        private void RemoveProducts(ExploreProductViewModel prodVM)
        {
            if (Config.SubTab.ToLower() == "favourite")
            {
                ExploreProductsViewModel.Instance.RemoveProducts(prodVM.ID);
            }
        }

        /// <summary>
        /// These tooltip strings are fixed English text, not taken from the localized resources
        /// used elsewhere in this control.
        /// </summary>
        private void TxtBookInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            this.TxtBookInfo.ToolTip = "Book details page";
        }

        private void TxtBookInfo_MouseLeave(object sender, MouseEventArgs e)
        {
            this.TxtBookInfo.ToolTip = "page";
        }
    }
}
