/*
 * Renders one notification row in a notification list and turns a click, tap, Enter or Space on it
 * into navigation to the assignment, assessment, product or collaboration content the notification
 * refers to. When the control loads, it binds its text and visibility to a NotificationItemVM
 * taken from DataContext, styles the row as read or unread, and loads a thumbnail and a category
 * icon. OnItemClick first marks the item read. For actionable items it then closes the popup,
 * refreshes the counters and checks for pending content updates before branching on
 * NotificationCategory. Static events let outside listeners react to items without holding
 * references to them. A logout or unload detaches the handlers this control added.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using evranex.com.magic.converter;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;
using evranex.com.magic.events;

namespace evranex.com.magic.view
{
    public partial class NotificationItem : UserControl
    {
        #region Custom Events
        public static event EventHandler DisableMarkAllAsRead; // To disable mark all as read button once we cilck on any notification
        public static event EventHandler BacktoNoti; // back to Notification items
        /// <summary>
        /// Raised with a null sender and an ObjectDataEventArgs whose Data is the course's
        /// ProductViewModel, only from the Product branch when an undownloaded course is opened.
        /// Like the other two events it is static, so every subscriber hears every item.
        /// </summary>
        public static event EventHandler DisplayCourseToc;
        #endregion

        #region Declaration
        #endregion

        #region Constructor
        /// <summary>
        /// KeyUp is wired here rather than on load, so Escape handling exists from construction and
        /// is never detached by OnUserControlUnloaded.
        /// </summary>
        public NotificationItem()
        {
            InitializeComponent();
            this.KeyUp += HandleEsc;

            this.Init();
        }
        #endregion

        #region External methods
        private void Init()
        {
            // The subscription goes on the shared LoginVM singleton. Instance_OnLogout removes it
            // again along with the click handlers, so a logged-out item stops reacting to clicks.
            LoginVM.Instance.OnLogout += Instance_OnLogout;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Also called with null sender and args from the stylus and keyboard handlers; neither
        /// parameter is read. DataContext must be a NotificationItemVM or the cast throws.
        /// </summary>
        private void OnItemClick(object sender, MouseButtonEventArgs e)
        {
            NotificationItemVM objItem = (NotificationItemVM)DataContext;
            // Marking read happens before the ActionVisibility gate, so even non-actionable items
            // are restyled as read on click.
            UpdateReadLabel(objItem);

            // Only actionable items navigate; for the rest the click ends after the read label
            // update.
            if (objItem.ActionVisibility)
            {
                NotificationItemsVM.Instance.NotificationPopUpIsOpen = false;
                NotificationItemsVM.Instance.NotificationPopUpVisibility = false;

                //Update Counter
                UpdateCounter();

              // Evaluated before any category branch, so an optional or forced update prompt for
              // an assigned product can appear first. A true result only suppresses the final
              // PerformAction; the category branches still run.
              bool isContentUpdate = CheckContentUpdate(objItem);

            // Both assignment categories share one path. This branch has no final return, so after
            // it control continues to the later checks and can reach PerformAction.
            if (objItem.NotificationCategory == "Assignment" || objItem.NotificationCategory == "Assignmentv2")
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }
                else if (!ComponentVisibilityManager.Instance.AssignmentButtonVisibility)
                    return;

                // Hides the assessment, sync, assignment and notification controls while the
                // homework view takes over, and sets its localized header.
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.SyncVisibility = false;
                ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.NotificationVisibility = false;
                MainViewModel.Instance.HeaderTitle = CommonUtil.GetActualText("TAB_BAR_HOMEWORK_OPTION_TEXT");
                string assignmentId = objItem.NotificationSectionID;
                // "evaluate-assignment" opens the evaluated list for this id,
                // "feedback-assignment" loads feedback through the V2 or V1 API depending on
                // Config.AssignmentV2Enable, and any other type opens the assignment view with no
                // id or filter.
                if (objItem.NotificationType == "evaluate-assignment")
                {
                    MainViewModel.Instance.AssignmentsManager.AssignmentHeaderIconClicked(assignmentId, "evaluated");
                }
                else if (objItem.NotificationType == "feedback-assignment")
                {
                    if (Config.AssignmentV2Enable)
                    {
                        MainViewModel.Instance.AssignmentsManager.GetAssignmentV2Feedback(LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.JWTToken, assignmentId);
                    }
                    else
                    {
                        MainViewModel.Instance.AssignmentsManager.GetAssignmentV1Feedback(assignmentId);
                    }
                }
                else
                {
                  MainViewModel.Instance.AssignmentsManager.AssignmentHeaderIconClicked(null, null);
                }
            }

            // Unlike the assignment check, this one reads Config.AssessmentButtonVisibility rather
            // than the ComponentVisibilityManager flag.
            if (objItem.NotificationCategory == "Assessment")
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }
                else if (!Config.AssessmentButtonVisibility)
                    return;

                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.SyncVisibility = false;
                ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.NotificationVisibility = false;
                MainViewModel.Instance.HeaderTitle = CommonUtil.GetActualText("TAB_BAR_ASSESSMENT_OPTION_TEXT");
                // Only the V2 path distinguishes notification types; with V2 disabled every
                // assessment notification just opens the assessment view.
                if (Config.AssessmentV2Enable)
                {
                    // Indicates that we are entering into the Assessment View from Notification
                    Config.OnNotificationClicked = true;
                    if (objItem.NotificationType == "feedback-assessment" || objItem.NotificationType == "evaluate-assessment" || objItem.NotificationType == "assign-assessment")
                    {
                        string assessmentId = objItem.NotificationSectionID;
                        string userId = LoginVM.Instance.UserInfo.GUID;
                        evranex.com.magic.vm.AssessmentManager.Instance.GetAssessmentV2Feedback(LoginVM.Instance.JWTToken, assessmentId, userId);
                    }
                    else
                    {
                        evranex.com.magic.vm.AssessmentManager.Instance.OpenAssessment();
                    }
                }
                else
                {
                    evranex.com.magic.vm.AssessmentManager.Instance.OpenAssessment();
                }
                // Every path through this branch returns, so assessment notifications never reach
                // PerformAction.
                return;
            }

            if (objItem.NotificationCategory == "Product")
            {
                // Inside this branch ExploreViewVisibility is true, so the first clause of
                // IsLibraryProduct is false and only its library-tab test decides.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    if (IsExploreProduct(objItem))
                    {
                        ExploreProductViewModel objPVM = ExploreProductsViewModel.Instance.Products.ToList().Find(objTemp => objTemp.ID == objItem.EntityID);
                        if (objPVM != null)
                        {
                            // A product that is downloaded and extracted falls through with
                            // nothing shown here and is left to PerformAction. Only a missing
                            // download or extraction shows the explore book info screen.
                            if (!objPVM.IsDownloaded || !objPVM.IsProductExtracted)
                            {
                                ExploreProduct frmProduct = new ExploreProduct();
                                frmProduct.ShowBookInfo();
                                ExploreBookInfoViewModel.Instance.InitiateValues(objPVM);
                            }
                        }

                        // A product absent from the explore list shows a not-found message and
                        // raises BacktoNoti, but does not return.
                        if (objPVM == null)
                        {
                            CommonUtil.ShowMessage("'" + objItem.EntityTitle.ToString() + "'" + CommonUtil.GetActualText("PRODUCT_NOT_FOUND_ERROR"));
                            BacktoNoti?.Invoke(null, EventArgs.Empty);
                        }

                    }
                    else if (IsLibraryProduct(objItem))
                    {
                        ProductViewModel objPVM = ProductsViewModel.Instance.Products.ToList().Find(objTemp => objTemp.ID == objItem.EntityID);
                        if (objPVM != null)
                        {
                            if (!objPVM.IsDownloaded || !objPVM.IsProductExtracted)
                            {
                                // An undownloaded library product opens book info only if it is
                                // assigned, favourited, downloading or paused. Otherwise it is
                                // reported as not found and the click ends.
                                if (objPVM.Assigned || objPVM.Favourite || objPVM.IsDownloading || objPVM.IsPaused)
                                {
                                    Product frmProduct = new Product();
                                    frmProduct.ShowBookInfo();
                                }
                                else
                                {
                                    CommonUtil.ShowMessage("'" + objItem.EntityTitle.ToString() + "'" + CommonUtil.GetActualText("PRODUCT_NOT_FOUND_ERROR"));
                                    return;
                                }
                            }
                        }

                        if (objPVM == null)
                        {
                            CommonUtil.ShowMessage("'" + objItem.EntityTitle.ToString() + "'" + CommonUtil.GetActualText("PRODUCT_NOT_FOUND_ERROR"));
                            BacktoNoti?.Invoke(null, EventArgs.Empty);
                        }
                    }
                }
                else
                {
                    // With the explore view hidden, the lookup goes straight to the library
                    // collection by ID.
                    ProductViewModel objPVM = ProductsViewModel.Instance.Products.ToList().Find(objTemp => objTemp.ID == objItem.EntityID);
                    // When library optimization is on, a product missing from memory is rebuilt
                    // from the local database and added to the shared collection, so later lookups
                    // by ID find it.
                    if (Config.LibraryOptimizationEnable && objPVM == null)
                    {
                        objPVM = GetActualPVM(objItem);
                        if (objPVM != null)
                            ProductsViewModel.Instance.Products.Add(objPVM);
                    } 

                    if (objPVM != null)
                    {
                        if (!objPVM.IsDownloaded || !objPVM.IsProductExtracted)
                        {
                            // An undownloaded course opens its product and hands the view model to
                            // DisplayCourseToc listeners, then stops. Other types show the book
                            // info screen and continue.
                            if (objPVM.Type == ProductType.COURSE)
                            {
                                objPVM.OpenProduct();
                                ObjectDataEventArgs objEventArgs = new ObjectDataEventArgs();
                                objEventArgs.Data = objPVM;
                                DisplayCourseToc?.Invoke(null, objEventArgs);
                                return;
                            }
                            else
                            {
                                Product frmProduct = new Product();
                                frmProduct.ShowBookInfo();
                            }

                           
                        }                   
                    }

                    // Only this hidden-explore path returns after the not-found message. The
                    // explore-view paths above continue to PerformAction.
                    if (objPVM == null)
                    {
                        CommonUtil.ShowMessage("'" + objItem.EntityTitle.ToString() + "'" + CommonUtil.GetActualText("PRODUCT_NOT_FOUND_ERROR"));
                        BacktoNoti?.Invoke(null, EventArgs.Empty);
                        return;
                    }
                }
            }

                if (objItem.NotificationCategory == "Collaboration")
                {
                    // Collaboration matches the product by Name against EntityTitle, not by ID, so
                    // two products with the same name resolve to the first in the collection.
                    ProductViewModel objPVM = ProductsViewModel.Instance.Products.ToList().Find(objTemp => objTemp.Name == objItem.EntityTitle);
                    if (objPVM != null)
                    {
                        if (!objPVM.IsDownloaded || !objPVM.IsProductExtracted)
                        {
                            Product frmProduct = new Product();
                            frmProduct.ShowBookInfo();
                            BookInfoViewModel.Instance.InitiateValues(objPVM);
                            return;
                        }
                    }
                }

                // Any notification still here, including assignment and product cases that did not
                // return, is passed to ActionableObjectManager with all six identifying fields. A
                // pending content update prompt skips this call.
                if (!isContentUpdate)
                {
                    ActionableObjectManager.Instance.PerformAction(objItem.NotificationCategory, objItem.NotificationType, objItem.NotificationSectionID,
                                                                   objItem.EntityID, objItem.EntityTitle, objItem.ObjectID);
                }
            }

        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns null when EntityID is null or empty, when FetchProductInfo returns null, or when
        /// the "Products" table has no rows. Otherwise only the first row is converted, through
        /// ProductsViewModel, into a new view model.
        /// </summary>
        private ProductViewModel GetActualPVM(NotificationItemVM objItem)
        {
            ProductViewModel objPVM = null;
            if (!string.IsNullOrEmpty(objItem.EntityID))
            {
                DataSet objDataSet = DatabaseManager.Instance.FetchProductInfo(objItem.EntityID);
                if (objDataSet != null)
                {
                    DataRowCollection dataRows = objDataSet.Tables["Products"].Rows;
                    if (dataRows.Count > 0)
                    {
                        evranex.com.magic.vo.Product objProduct = ProductsViewModel.Instance.GetProductData(dataRows[0]);
                        objPVM = ProductsViewModel.Instance.GetProductViewModel(objProduct);
                    }
                }
            }

            return objPVM;
        }

        private bool IsLibraryProduct(NotificationItemVM objItem)
        {
            // True whenever the explore view is hidden. Otherwise it needs the current tab to be
            // "library" in any letter case and a product with the notification's EntityID in the
            // library collection.
            return !ComponentVisibilityManager.Instance.ExploreViewVisibility ||
                (Config.ExploreCurrentTab.ToLower() == "library"
                    && ProductsViewModel.Instance.Products.Count > 0
                    && ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == objItem.EntityID) != null);
        }

        private bool IsExploreProduct(NotificationItemVM objItem)
        {
            // The explore counterpart of IsLibraryProduct, with no visibility shortcut: the tab
            // must be "explore" in any letter case and the explore collection must hold the
            // EntityID.
            return (Config.ExploreCurrentTab.ToLower() == "explore"
                    && ExploreProductsViewModel.Instance.Products.Count > 0
                    && ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == objItem.EntityID) != null);
        }

        private void UpdateReadLabel(NotificationItemVM notificationItemVM)
        {
            // The Clicked command runs only on the first click of an unread item. The read
            // background and arrow cursor are applied every time.
            if (!notificationItemVM.Read)
            {
                notificationItemVM.Clicked.Execute(null);
            }
            BrdrItem.Background = CommonUtil.ConvertColorToBrush(Application.Current.FindResource("ReadNotificationBg").ToString()); ;
            ClickableArea.Cursor = Cursors.Arrow;
        }

        private bool CheckContentUpdate(NotificationItemVM item)
        {
            bool isContentUpdate = false;
            try
            {
                // Only "product-assign" notifications, in any letter case, are checked. An
                // optional update takes precedence over a forced one when a product has both flags
                // set.
                if (item.NotificationType.ToLower().Equals("product-assign"))
                {
                    ProductViewModel objProduct = ProductsViewModel.Instance.Products.ToList().Find(objTemp => objTemp.ID == item.EntityID);
                    if (objProduct != null)
                    {
                        if (objProduct.OptionalUpdate)
                        {
                            OptionalUpdate(objProduct);
                            // Set to true even when OptionalUpdate returns early for an archiving
                            // product, so PerformAction is skipped in that case too.
                            isContentUpdate = true;
                        }
                        else if (objProduct.ForceUpdate)
                        {
                            ForceUpdate(objProduct);
                            isContentUpdate = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a null NotificationType, are logged and the method reports
                // false, letting normal navigation go ahead.
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: CheckContentUpdate() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return isContentUpdate;
        }

        private void OptionalUpdate(ProductViewModel product)
        {
            try
            {
                // A product that is being archived gets no prompt.
                if (product.Archiving)
                {
                    product = null;
                    return;
                }

                // The Yes action upgrades the product if the network is available; offline it only
                // shows the internet message.
                Action okayAction = () =>
                {
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        product = null;
                        return;
                    }
                    product.UpgradeProduct.Execute(null);
                };

                // "Not now" opens the product's current content through SelectProduct instead of
                // upgrading.
                Action cancelAction = () => { product.SelectProduct.Execute(null); };

                // The prompt is skipped while the product shows its animation or when the library
                // is in Mobi mode.
                if (!product.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.Mobi)
                {
                    CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                    // Register is placed after the button texts are set and Unregister after the
                    // modal dialog closes, so the custom labels apply to this message box only.
                    MessageBoxManager.Register();
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, okayAction, cancelAction);
                    MessageBoxManager.Unregister();
                }
                product = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: OptionalUpdate() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        private void ForceUpdate(ProductViewModel product)
        {
            try
            {
                if (product.Archiving)
                {
                    product = null;
                    return;
                }

                // Unlike the optional path, accepting here selects the product rather than calling
                // UpgradeProduct, and Cancel has no action.
                Action okayAction = () =>
                {
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        product = null;
                        return;
                    }
                    product.SelectProduct.Execute(null);
                };

                // The same animation and Mobi-mode conditions as OptionalUpdate decide whether the
                // OK/Cancel prompt appears.
                if (!product.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.Mobi)
                {
                    CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
                    MessageBoxManager.Register();
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"),
                        MessageBoxButton.OKCancel, okayAction, null);
                    MessageBoxManager.Unregister();
                }
                product = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: ForceUpdate() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        #endregion

        #region Private Methods

        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Bindings are made in code against this DataContext on each load rather than
                // declared in XAML.
                NotificationItemVM notoficationItemVM = (NotificationItemVM)DataContext;

                txtTitle.SizeChanged += TxtTitle_SizeChanged;
                txtTitle.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("Title", notoficationItemVM, PropertyType.STRING));
                // Checked right after SetBinding, so an empty bound title collapses the title
                // block; a title that later becomes non-empty does not re-show it.
                if(string.IsNullOrEmpty(txtTitle.Text))
                {
                    txtTitle.Visibility = Visibility.Collapsed;
                }
                // One converter maps true to Visible and false to Collapsed for both the action
                // arrow and the date grid.
                BoolToVisibilityConverter boolToVisibilityConverter = new BoolToVisibilityConverter() { Value_False = Visibility.Collapsed, Value_True = Visibility.Visible };
                ImgAction.SetBinding(Image.VisibilityProperty, CommonUtil.GetBinding("ActionVisibility", boolToVisibilityConverter, notoficationItemVM, PropertyType.VISIBILITY));
                GrdDate.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DateVisibility", boolToVisibilityConverter, notoficationItemVM, PropertyType.VISIBILITY));

                txtMessage.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("Message", notoficationItemVM, PropertyType.STRING));
                txtDescription.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("Description", notoficationItemVM, PropertyType.STRING));

                // Both branches attach the same click and stylus handlers. The unread branch
                // differs by the hand cursor, the unread background and raising
                // DisableMarkAllAsRead.
                if (!notoficationItemVM.Read)
                {
                    ClickableArea.MouseUp += OnItemClick;
                    ClickableArea.StylusUp += ClickableArea_StylusUp; // For Touch Event...
                    ClickableArea.Cursor = Cursors.Hand;
                    BrdrItem.Background = CommonUtil.ConvertColorToBrush(Application.Current.FindResource("UnreadNotificationBg").ToString());
                    ClickableArea.Cursor = Cursors.Hand;
                    DisableMarkAllAsRead?.Invoke(null, EventArgs.Empty);
                }
                else
                {
                    ClickableArea.MouseUp += OnItemClick;
                    ClickableArea.StylusUp += ClickableArea_StylusUp; // For Touch Event..
                    BrdrItem.Background = CommonUtil.ConvertColorToBrush(Application.Current.FindResource("ReadNotificationBg").ToString()); ;
                    ClickableArea.Cursor = Cursors.Arrow;
                }

                LoadThumbnail(notoficationItemVM.ThumbnailPath);
                UpdateItemIcon(notoficationItemVM);

                // Subscribes to a static event on NotificationPopUp, so a mark-all-read there
                // restyles every loaded item.
                NotificationPopUp.MarkRead += NotificationPopUp_MarkRead;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: OnUserControlLoaded() " + ex.Message, ex.StackTrace, 
                    Config.WriteLog);
            }
        }

        private void ClickableArea_StylusUp(object sender, StylusEventArgs e)
        {
            // While NotificationItemsVM reports a manipulation in progress, lifting the stylus
            // does not count as a click.
            if (!NotificationItemsVM.Instance.NotificationManipulation)
            {
                OnItemClick(null, null);
            }
        }

        private void LoadThumbnail(string strFile)
        {
            try
            {
                // File.Exists returns false for a null or empty path, so these rows get no
                // thumbnail and keep their text widths.
                if (!File.Exists(strFile) || string.IsNullOrEmpty(strFile))
                {
                    GrdThumbnail.Visibility = Visibility.Collapsed;
                    return;
                }

                // Both text blocks lose 70 units of MaxWidth only when a thumbnail will be shown.
                txtMessage.MaxWidth -= 70;
                txtDescription.MaxWidth -= 70;
                BitmapImage objBitmapImage = new BitmapImage();
                using (FileStream objFileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    objBitmapImage.BeginInit();
                    // OnLoad makes the bitmap read the whole stream during EndInit, which lets the
                    // using block close the file straight after.
                    objBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    objBitmapImage.StreamSource = objFileStream;
                    objBitmapImage.EndInit();
                }

                ImgThumbNail.Source = objBitmapImage;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: LoadThumbnail() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        private void UpdateItemIcon(NotificationItemVM item)
        {
            try
            {
                // The icon is chosen from Title, not NotificationCategory, compared in lower case.
                // For example "Homework" and "Assignment" both get the homework icon, and any
                // unmatched title gets the update icon. A null Title throws, and the exception is
                // logged.
                if (item.Title.ToLower().Equals("assessment"))
                {
                    ImgItem.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/assessment_notification.png", UriKind.Absolute));
                }
                else if (item.Title.ToLower().Equals("assignment") || item.Title.ToLower().Equals("homework"))
                {
                    ImgItem.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/homework_notification.png", UriKind.Absolute));
                }
                else if (item.Title.ToLower().Equals("product") || item.Title.ToLower().Equals("content"))
                {
                    ImgItem.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/content_notification.png", UriKind.Absolute));
                }
                else if (item.Title.ToLower().Equals("collaboration"))
                {
                    ImgItem.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/collaboration_notification.png", UriKind.Absolute));
                }
                else if (item.Title.ToLower().Equals("blog"))
                {
                    ImgItem.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/blog_notification.png", UriKind.Absolute));
                }
                else
                {
                    ImgItem.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/update_notification.png", UriKind.Absolute));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: UpdateItemIcon() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void Instance_OnLogout(object sender, EventArgs e)
        {
            try
            {
                // Removes the logout subscription made in Init and both click handlers, so the
                // item stays on screen but no longer responds to mouse or stylus input.
                LoginVM.Instance.OnLogout -= Instance_OnLogout;
                ClickableArea.MouseUp -= OnItemClick;
                ClickableArea.StylusUp -= ClickableArea_StylusUp;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NofiticationItem.xaml.cs :: Instance_OnLogout() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        private void OnUserControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches this control's own Loaded and Unloaded handlers, so a control that is
            // unloaded and loaded again does not rerun OnUserControlLoaded.
            Loaded -= OnUserControlLoaded;
            Unloaded -= OnUserControlUnloaded;

            Keyboard.Focus(new NotificationIcon().lblNoticificationTitle); // previously Notification Label has focus, so when we dispose an item the focus was continuing..
                                                                           //when u press enter it will clicks on notification ball.

           
        }

        private void TxtTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs once, on the first size change: a title taller than 16 units, such as a wrapped
            // 32-unit one, is clipped to a single 16-unit line, and the handler then removes
            // itself.
            if (txtTitle.ActualHeight > 16)
            {
                txtTitle.Height = 16;
            }
            txtTitle.SizeChanged -= TxtTitle_SizeChanged;
        }

        private void NotificationPopUp_MarkRead(object sender, EventArgs e)
        {
            // Applies the same read background and arrow cursor as UpdateReadLabel, without
            // running the item's Clicked command.
            BrdrItem.Background = CommonUtil.ConvertColorToBrush(Application.Current.FindResource("ReadNotificationBg").ToString()); ;
            ClickableArea.Cursor = Cursors.Arrow;
        }


        private void GrdItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Space act as a click, under the same manipulation guard as the stylus
            // handler.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if(!NotificationItemsVM.Instance.NotificationManipulation)
                    OnItemClick(null, null);
            }
        }
       
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            // Wired to KeyUp in the constructor; only Escape sets IsOpen to false on a
            // NotificationPopup, and other keys are ignored.
            if (e.Key == Key.Escape)
            {
                new NotificationPopUp().NotificationPopup.IsOpen = false;
            }
        }


        /// <summary>
        /// If we click on notification from an Assignment or Assessment, the counter will be incremented, 
        /// since Assignment and Assessment view will be active while going to the target PDF.
        /// To avoid this, we have to set Assignment and Assessment view to false, then call ciount again!!
        /// </summary>
        private void UpdateCounter()
        {
            // At most one count is refreshed per call. If the assignment viewer is visible, both
            // flags are cleared and only the assignment count refreshes, because the second test
            // then sees the assessment flag as false. If only the assessment viewer is visible,
            // just its count refreshes.
            if (AssignmentsVM.Instance.AssignmentViewerVisible)
            {
                AssignmentsVM.Instance.AssignmentViewerVisible = false;
                AssessmentManager.Instance.AssessmentViewerVisible = false;
                AssignmentsVM.Instance.GetCount();
            }
            if (AssessmentManager.Instance.AssessmentViewerVisible)
            {
                AssessmentManager.Instance.AssessmentViewerVisible = false;
                AssignmentsVM.Instance.AssignmentViewerVisible = false;
                AssessmentManager.Instance.GetCount();
            }
        }

    }
    #endregion

}
