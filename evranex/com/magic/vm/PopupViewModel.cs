/*
 * Singleton view model that holds the bindable state for the application's popups: the message
 * popup, the splash-screen message, the loading popup, two progress bars, the background opacity,
 * an animation flag and the collection popup. Each setter stores its value and raises a change
 * notification so bound views update. HidePopUpMessage checks readiness flags on several other
 * singleton view models and dismisses the message popup only when all agree. It then raises
 * UpdateLayOut. The timer tick handler dismisses the popup unconditionally and raises the same
 * event.
 */
using evranex.com.magic.config;
using evranex.com.magic.commands;
using MvvmFoundation.Wpf;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public class PopupViewModel : ObservableObject
    {
        /// <summary>
        /// Raised after the message popup is dismissed, so subscribers can refresh their layout.
        /// </summary>
        public event EventHandler UpdateLayOut;
        /// <summary>
        /// Backing field for the lazily created single instance handed out by Instance.
        /// </summary>
        private static PopupViewModel _objInstance;
        private string _strPopUpMessage;
        private string _strSplashScreenPopUpMessage;
        private bool _bDisplayMessagePopup;
        private bool _bDisplaySplashScreenMessagePopup;
        private double _dPopupBgOpacity;
        private bool _bDisplayLoadingPopup;
        private int _iProgressBarValue;
        private bool _bProgressBarVisibility;
        private int _iSplashScreenProgressBarValue;
        private bool _bSplashScreenProgressBarVisibility;
        private bool _bShowAnimation;
        private DispatcherTimer _objUpdateLayOutTimer;
        private bool _bDisplayCollectionPopup;
        private ICommand _cmdCollection;
        
        /// <summary>
        /// Private so that instances come only from Instance. A second construction after the first
        /// throws.
        /// </summary>
        private PopupViewModel()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ProductsViewModel can only be instantiated once");
            }
        }

        /// <summary>
        /// Creates the instance on first access and returns that same object on every later access.
        /// </summary>
        public static PopupViewModel Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new PopupViewModel();
                }
                return _objInstance;
            }
        }
        
        public bool DisplayMessagePopup
        {
            get { return _bDisplayMessagePopup; }
            // Unlike the other setters, this one raises a notification only when the value
            // actually changes. Setting false twice notifies once.
            set
            {
                if (_bDisplayMessagePopup != value)
                {
                    _bDisplayMessagePopup = value;
                    RaisePropertyChanged("DisplayMessagePopup");
                }
            }
        }
        
        public bool DisplaySplashScreenMessagePopup
        {
            get { return _bDisplaySplashScreenMessagePopup; }
            set
            {
                _bDisplaySplashScreenMessagePopup = value;
                RaisePropertyChanged("DisplaySplashScreenMessagePopup");
            }
        }
        
        public string PopupMessage
        {
            get
            {
                return _strPopUpMessage;
            }
            set
            {
                _strPopUpMessage = value;
                RaisePropertyChanged("PopupMessage");
            }
        }

        public string SplashScreenPopupMessage
        {
            get
            {
                return _strSplashScreenPopUpMessage;
            }
            set
            {
                _strSplashScreenPopUpMessage = value;
                RaisePropertyChanged("SplashScreenPopupMessage");
            }
        }

        public double PopupOpacity
        {
            get
            {
                return _dPopupBgOpacity;
            }
            set
            {
                _dPopupBgOpacity = value;
                RaisePropertyChanged("PopupOpacity");
            }
        }

        public bool DisplayLoadingPopup
        {
            get { return _bDisplayLoadingPopup; }
            set
            {
                _bDisplayLoadingPopup = value;
                RaisePropertyChanged("DisplayLoadingPopup");
            }
        }

        public bool ShowAnimation
        {
            get { return _bShowAnimation; }
            set
            {
                _bShowAnimation = value;
                RaisePropertyChanged("ShowAnimation");
            }
        }

        public bool ProgressBarVisibility
        {
            get { return _bProgressBarVisibility; }
            set
            {
                _bProgressBarVisibility = value;
                RaisePropertyChanged("ProgressBarVisibility");
            }
        }
        
        public int ProgressBarValue
        {
            get { return _iProgressBarValue; }
            set
            {
                _iProgressBarValue = value;
                RaisePropertyChanged("ProgressBarValue");
            }
        }

        public bool SplashScreenProgressBarVisibility
        {
            get { return _bSplashScreenProgressBarVisibility; }
            set
            {
                _bSplashScreenProgressBarVisibility = value;
                RaisePropertyChanged("SplashScreenProgressBarVisibility");
            }
        }

        public int SplashScreenProgressBarValue
        {
            get { return _iSplashScreenProgressBarValue; }
            set
            {
                _iSplashScreenProgressBarValue = value;
                RaisePropertyChanged("SplashScreenProgressBarValue");
            }
        }

        /// <summary>
        /// The command is created on first access and then reused. Its can-execute delegate always
        /// returns true, so the command is always enabled.
        /// </summary>
        public ICommand CollectionClick
        {
            get
            {
                if (_cmdCollection == null)
                {
                    _cmdCollection = new DelegateCommand(OnCollectionClick, () => true);
                }
                return _cmdCollection;
            }
        }

        /// <summary>
        /// Only opens the collection popup. Nothing in this class sets ShowHideCollectionPopup back
        /// to false.
        /// </summary>
        private void OnCollectionClick()
        {
            ShowHideCollectionPopup = true;
        }

        public bool ShowHideCollectionPopup
        {
            get { return _bDisplayCollectionPopup; }
            set
            {
                _bDisplayCollectionPopup = value;
                RaisePropertyChanged("ShowHideCollectionPopup");
            }
        }

        public void HidePopUpMessage()
        {
            // Does nothing while no tenant configuration is loaded, or while it matches this exact
            // string. The comparison is ordinal, so a reply with different spacing would not
            // match.
            if (string.IsNullOrEmpty(CommonUtil._strTenantConfigInfo) || CommonUtil._strTenantConfigInfo.Equals("{\"code\": 0}"))
            {
                return;
            }

            // All five conditions must hold: reader update done, user synchronization done, no
            // sync running, filter view loaded and a JWT token present. Otherwise the popup stays
            // and no event is raised.
            if (ReaderUpdater.Instance.ReaderUpdateProcessCompleted && BaseUserVM.SynchronizeComplete && !SyncVM.Instance.SyncFlag && FiltersViewModel.Instance.FilterViewLoaded && !string.IsNullOrEmpty(LoginVM.Instance.JWTToken))
            {
                // With bundle access enabled, the popup is dismissed only after the bundle
                // download has finished. If it has not finished, nothing is dismissed, but
                // UpdateLayOut below is still raised.
                if (Config.NucleiBundleAccess)
                {
                    if (NucleiBundleVM.Instance.NucleiBundleDownloadProcessComplete)
                    {
                        // Dispatcher.Invoke runs synchronously on the UI thread. The popup is
                        // therefore hidden and auto-sync checked before UpdateLayOut fires.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            PopupViewModel.Instance.DisplayMessagePopup = false;
                            SyncVM.Instance.CheckForAutoSync();
                        }));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        PopupViewModel.Instance.DisplayMessagePopup = false;
                        // Only the path without bundle access recounts the visible products on the
                        // shelf before the auto-sync check.
                        ProductsViewModel.Instance.TotalVisibleProductsOnShelf();
                        SyncVM.Instance.CheckForAutoSync();
                    }));
                }
                UpdateLayOut?.Invoke(this, new EventArgs());
            }
        }

        public bool IsPopupClosed()
        {
            // Returns true only when the message, loading and splash-screen popups are all hidden
            // and the shelf view has loaded. The collection popup flag is not considered.
            if(!DisplayMessagePopup && !DisplayLoadingPopup && !DisplaySplashScreenMessagePopup && LoginVM.Instance.ShelfViewLoaded)
                return true;
            return false;
        }

        private void UpdateLayOut_Tick(object sender, EventArgs e)
        {
            // Unsubscribes, stops and clears the timer first, so it fires this handler once. A
            // later tick finds the field null and skips this block.
            if (_objUpdateLayOutTimer != null)
            {
                _objUpdateLayOutTimer.Tick -= UpdateLayOut_Tick;
                _objUpdateLayOutTimer.Stop();
                _objUpdateLayOutTimer = null;
            }
            // Unlike HidePopUpMessage, this dismisses the message popup without checking any
            // readiness condition.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
            }));

            UpdateLayOut?.Invoke(this, new EventArgs());
        }
    }
}
