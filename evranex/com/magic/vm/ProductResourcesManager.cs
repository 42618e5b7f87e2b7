using System;
using System.Windows.Media;
using System.Speech.Synthesis;
using System.Collections;using System.Collections.Generic;using System.Linq;

using NAudio;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Microsoft.Win32;
using Ionic.Zip;
using Newtonsoft.Json;
using MessageBox = System.Windows.MessageBox;

using evranex.com.utils;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.config;
using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        #region Events
        /// <summary>
        /// Event sent to the Reader to communicate the response of GetProductResourcesData API
        /// </summary>
        public event EventHandler<ReaderResponseEventArgs> InvokeReaderMethodWithProductResourceData;

        /// <summary>
        /// Response to make the reader browser usable
        /// </summary>
        public event EventHandler<MReadBrowserEventArgs> UnblockUI;

        /// <summary>
        /// Fires to update the view for recording
        /// </summary>
        public event EventHandler UpdateRecordingView;
        #endregion Events

        #region Private Variables
        /// <summary>
        /// Stores the product id
        /// </summary>
        private string _strProductID = string.Empty;

        /// <summary>
        /// Stores the product resources data
        /// </summary>
        private string _strProductResourcesData = string.Empty;

        /// <summary>
        /// Stores the product resources teacher submission data
        /// </summary>
        private string _strProductResourcesTecherSubmissionData = string.Empty;

        /// <summary>
        /// Stores the method name
        /// </summary>
        private string _strGetProductResourcesDataResponseMethod = string.Empty;

        private List<KeyValuePair<string, ProductResource>> _objList = new List<KeyValuePair<string, ProductResource>>();
        #endregion Private Variables

        #region Private Properties
        /// <summary>
        /// Stores all product resources list
        /// </summary>
        private readonly List<KeyValuePair<string, ProductResource>> _objProductResourcesList = new List<KeyValuePair<string, ProductResource>>();

        /// <summary>
        /// Stores all product resources teacher submission list
        /// </summary>
        private readonly List<KeyValuePair<string, ProductResource>> _objProductResourcesTeacherSubmissionList = new List<KeyValuePair<string, ProductResource>>();
        #endregion Private Properties

        #region State Constants
        private Hashtable _objHashtableToUploadResources;
        #endregion State Constants

        #region Message String Constants
        private const string STR_STATUS_NOT_SUBMIT = "NOTSUBMIT";
        #endregion Message String Constants
        public string ProductResourcesTeacherSubmissionDataResponseMethod { get; set; } = string.Empty;
        #region Private Variables
        private bool _bProductResourcesDataSent;
        /// <summary>
        /// Set while the sync runs for a closing product (SyncProductResources without a view
        /// model), whose end closes the reader.
        /// </summary>
        private bool _bProductClosing;
        private int _iCount;
        /// <summary>
        /// Counts both uploads and deletions, since both report completion through
        /// OnProducteResourceDeletedOrUploaded.
        /// </summary>
        private int _iTotalProductResourcesUploaded;
        /// <summary>
        /// Expected number of uploads and deletions; compared for equality with the counter above.
        /// </summary>
        private int _iTotalProductResourcesToUpload;
        private int _iTotalFilesDownloaded;
        #endregion Private Variables

        #region Singleton
        private static ProductResourcesManager _objProductResourceManager;

        /// <summary>
        /// Throws if an instance already exists, so the service event subscriptions in init are
        /// made only once and replies are not handled twice.
        /// </summary>
        private ProductResourcesManager()
        {
            if (_objProductResourceManager != null)
            {
                throw new InvalidOperationException(
                    "ProductResourcesManager can be instantiated only once. Please use Instance getter for reference.");
            }

            init();
        }

        /// <summary>
        /// To get the uniquer ProductResourceManager instance
        /// </summary>
        public static ProductResourcesManager Instance
        {
            get
            {
                // The instance is created lazily on first access, which also subscribes to the
                // service events at that moment.
                if (_objProductResourceManager == null)
                {
                    _objProductResourceManager = new ProductResourcesManager();
                }
                return _objProductResourceManager;
            }
        }
        #endregion Singleton

        #region Public Properties
        /// <summary>
        /// To get the corresponding method to be called to send product resources data
        /// </summary>
        public string ProductResourcesDataResponseMethod
        {
            get
            {
                return _strGetProductResourcesDataResponseMethod;
            }
            private set
            {
                _strGetProductResourcesDataResponseMethod = value;
            }
        }
        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// to subscribe to the product resources service events
        /// </summary>
        private void init()
        {
            // These handlers drive the whole sync chain: saved resources first, then teacher
            // submissions, then download.
            ServiceManager.Instance.OnProductResourcesInfoReceived += OnProductResourcesInfoReceived;
            ServiceManager.Instance.OnProductResourcesSubmitToTeacherInfoReceived += OnProductResourcesTeacherSubmitionInfoReceived;
        }

        /// <summary>
        /// called once the API sends product resources data
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void OnProductResourcesInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            var proceedForUpdation = true;
            // While the Explore view is visible on the "explore" tab (compared
            // case-insensitively), the reply is ignored and the reader is neither refreshed nor
            // unblocked by this handler.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower() == "explore")
            {
                proceedForUpdation = false;
            }
            int code = 0;
            if (proceedForUpdation)
            {
                dynamic response = e.Response;
                try
                {
                    // A code that does not parse leaves code at 0, so it takes the default path
                    // just like any non-200 code. A reply without audio or code throws inside the
                    // dynamic access and is handled by the catch.
                    int.TryParse(response.audio.code.ToString(), out code);
                    if (code == 200)
                    {
                        CreateProductResourceList(response.audio.pageLevelResponseSOList);
                    }
                    else
                    {
                        CallDefaultCase();
                    }
                }
                catch (Exception)
                {
                    CallDefaultCase();
                }
            }
        }

        /// <summary>
        /// Default route when saved resource data is unusable: fetch teacher submissions first if
        /// that sync is on, otherwise go straight to downloading.
        /// </summary>
        private void CallDefaultCase()
        {
            if (Config.SyncProductResourcesTeacherSubmission)
            {
                ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token, LoginVM.Instance.UserName);
            }
            else
            {
                DownloadResources();
            }
        }
        /// <summary>
        /// called once the API sends product resources submisstion data
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void OnProductResourcesTeacherSubmitionInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            var proceedForUpdation = true;
            // Same Explore-tab guard as for saved resources, so this reply is dropped under the
            // same condition.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower() == "explore")
            {
                proceedForUpdation = false;
            }
            int code = 0;
            if (proceedForUpdation)
            {
                dynamic response = e.Response;
                try
                {
                    // As above, an unparsable code counts as 0 and leads to a plain download.
                    int.TryParse(response.audio.code.ToString(), out code);
                    if (code == 200)
                    {
                        CreateProductResourceTeacherSubmissionList(response.audio.pageLevelResponseSOList);
                    }
                    else
                    {
                        // On any non-200 or failing submission reply the chain still ends in
                        // DownloadResources, so the reader is not left waiting on submission data.
                        DownloadResources();
                    }
                }
                catch (Exception)
                {
                    DownloadResources();
                }
            }
        }
        #endregion Private Methods

        #region Event Handler Methods
        private ProductViewModel _objProductViewModel;
        /// <summary>
        /// called once a product resource has been deleted or uploaded
        /// </summary>
        private void OnProducteResourceDeletedOrUploaded()
        {
            _iTotalProductResourcesUploaded++;
            // Each finished upload or deletion bumps the counter, and follow-up work runs only on
            // the call where it equals the expected total. The branches are tried in order: a
            // closing product, or no product view model, only cleans up temp files and unblocks
            // (and so closes) the reader; otherwise refresh saved resources, then refresh teacher
            // submissions, then rebuild the JSON for the open product. If more calls arrive than
            // expected, the counts never match again and nothing further runs.
            if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && (_bProductClosing || _objProductViewModel == null))
            {
                DeleteTempFiles(_strProductID);
                UnblockReaderUI(true);
            }
            else if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && _objProductViewModel != null && Network.IsAvailable && Config.SyncProductResources)
            {
                ServiceManager.Instance.GetProductResourcesInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token);
            }
            else if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && _objProductViewModel != null && Network.IsAvailable && Config.SyncProductResourcesTeacherSubmission)
            {
                ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token, LoginVM.Instance.UserName);
            }
            else if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && _objProductViewModel != null)
            {
                PrepareJSON();
            }
        }
        #endregion Event Handler Methods

        #region Private State Variables
        /// <summary>
        /// To hold the current state
        /// </summary>
        private int _iPlayAudioResourceType;
        #endregion Private State Variables

        MediaPlayer objMediaPlayer;
        #region WasApi Rekorder

        WasapiCapture capture;
        private WaveFileWriter _objWaveFile;
        #endregion WasApi Rekorder
    }
}
