/*
 * Fetches a product's resource data and its teacher submission data, then decides what runs next.
 * One lazily created instance subscribes in init to two ServiceManager response events. Each
 * handler acts only while the explore view is visible on a tab other than "library". A response
 * whose audio code is 200 passes its pageLevelResponseSOList to a list builder. Any other code, or
 * any exception, goes on to the teacher submission request or straight to DownloadResources. A
 * completion counter for deletes and uploads picks a single follow-up step once every expected
 * item has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Net.Cache;
using Microsoft.Win32;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;

using model.com.magic.model;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.vm;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using System.Xml.Schema;
using Ionic.Zip;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace evranex.com.magic.vm
{
	public partial class ExploreProductResourcesManager
	{
        #region Variable
        public event EventHandler<ReaderResponseEventArgs> InvokeReaderMethodWithProductResourceData;
        public event EventHandler<MReadBrowserEventArgs> UnblockUI;
        private string _strProductID = string.Empty;
        private readonly List<DownloadFileAsyncExtended> _objWebClients = new List<DownloadFileAsyncExtended>();
        private string _strProductResourcesData = string.Empty;
        private string _strProductResourcesTecherSubmissionData = string.Empty;
        private string _strGetProductResourcesDataResponseMethod = string.Empty;
        public string ProductResourcesTeacherSubmissionDataResponseMethod { get; set; } = string.Empty;
        private List<KeyValuePair<string, ProductResource>> _objList = new List<KeyValuePair<string, ProductResource>>();
        private readonly List<KeyValuePair<string, ProductResource>> _objProductResourcesList = new List<KeyValuePair<string, ProductResource>>();
        private readonly List<KeyValuePair<string, ProductResource>> _objProductResourcesTeacherSubmissionList = new List<KeyValuePair<string, ProductResource>>();
        private Hashtable _objHashtableToUploadResources;
        private bool _bProductResourcesDataSent = false;
		private int _iCount;
        /// <summary>
        /// Compared for equality with _iTotalProductResourcesToUpload, so the follow-up step runs
        /// only on the completion that makes the two counts match exactly.
        /// </summary>
        private int _iTotalProductResourcesUploaded;
        private int _iTotalProductResourcesToUpload;
        private int _iTotalFilesDownloaded;
        private int _iPlayAudioResourceType;
        MediaPlayer objMediaPlayer;
        private const string STR_STATUS_NOT_SUBMIT = "NOTSUBMIT";
        private WasapiCapture capture;
        private WaveFileWriter _objWaveFile;
        #endregion

        /// <summary>
        /// Backing field for Instance, assigned only after the private constructor returns.
        /// </summary>
        private static ExploreProductResourcesManager _objProductResourceManager;
		private ExploreProductViewModel _objExploreProductViewModel;

        #region Constructors
        /// <summary>
        /// It should not be accessible outside in any case.
        /// </summary>
        private ExploreProductResourcesManager()
		{
			// The field is still null during the first construction, so this throws only if the
			// constructor runs again after an instance already exists.
			if (_objProductResourceManager != null)
			{
				throw new InvalidOperationException("ExploreProductResourcesManager can be instantiated only once. Please use Instance getter for reference.");
			}
			init();
		}

		#endregion

		#region Static Functions

		/// <summary>
		/// The first access builds the instance, which subscribes it to the ServiceManager events
		/// through init. Later accesses return that same object, so the handlers are registered
		/// once.
		/// </summary>
		public static ExploreProductResourcesManager Instance
		{
			get
			{
				if (_objProductResourceManager == null)
				{
					_objProductResourceManager = new ExploreProductResourcesManager();
				}
				return _objProductResourceManager;
			}
		}
        #endregion

        #region Other Functions
        /// <summary>
        /// Readable from outside but assignable only inside this class.
        /// </summary>
        public String ProductResourcesDataResponseMethod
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

        /// <summary>
        /// Must run once per instance, because each extra call would add the handlers again and
        /// every response would then be handled twice.
        /// </summary>
        private void init()
		{
			ServiceManager.Instance.OnProductResourcesInfoReceived += OnProductResourcesInfoReceived;
            ServiceManager.Instance.OnProductResourcesSubmitToTeacherInfoReceived += OnProductResourcesTeacherSubmitionInfoReceived;
        }
        private void OnProductResourcesInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            if (IsLaunchedFromExplore())
            {
                // Member access on a dynamic value is resolved at run time, so a response without
                // audio or code throws and is handled by the catch below.
                dynamic objDynamic = e.Response;

                try
                {
                    int iCode;
                    // A failed parse leaves iCode at 0, so a code of "abc" is treated the same as
                    // a code of "404" and takes the else branch.
                    int.TryParse(objDynamic.audio.code.ToString(), out iCode);
                    if (iCode == 200)
                    {
                        CreateProductResourceList(objDynamic.audio.pageLevelResponseSOList);
                    }
                    else
                    {
                        // When teacher submission sync is enabled, the teacher submission request
                        // runs first; its handler later leads to DownloadResources.
                        if (Config.SyncProductResourcesTeacherSubmission)
                        {
                            ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token, LoginVM.Instance.UserName);
                        }
                        else
                        {
                            DownloadResources();
                        }
                    }
                }
                catch (Exception)
                {
                    if (Config.SyncProductResourcesTeacherSubmission)
                    {
                        ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token, LoginVM.Instance.UserName);
                    }
                    else
                    {
                        DownloadResources();
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only when the explore view is visible and the current tab is not "library"
        /// in any letter case. A hidden view gives false, "Library" gives false and "store" gives
        /// true.
        /// </summary>
        private Boolean IsLaunchedFromExplore()
        {
            Boolean flag = true;
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility == true)
            {
                if (Config.ExploreCurrentTab.ToLower() == "library")
                {
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Ends the chain started by the resources handler: a 200 response builds the submission
        /// list, and every other outcome goes directly to DownloadResources with no further
        /// request.
        /// </summary>
        private void OnProductResourcesTeacherSubmitionInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            if (IsLaunchedFromExplore())
            {
                dynamic objDynamic = e.Response;
                try
                {
                    int iCode;
                    int.TryParse(objDynamic.audio.code.ToString(), out iCode);
                    if (iCode == 200)
                    {
                        CreateProductResourceTeacherSubmissionList(objDynamic.audio.pageLevelResponseSOList);
                    }
                    else
                    {
                        DownloadResources();
                    }
                }
                catch (Exception)
                {
                    DownloadResources();
                }

            }
        }


        #endregion

        #region UploadResult
        /// <summary>
        /// Called once for each finished delete or upload, and acts only when the finished count
        /// equals the expected total.
        /// </summary>
        private void OnProducteResourceDeletedOrUploaded()
        {
            _iTotalProductResourcesUploaded++;
            // The branches are checked in order, so when SyncProductResources and
            // SyncProductResourcesTeacherSubmission are both set, only the resources info is
            // fetched again.
            if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && _objExploreProductViewModel != null && Network.IsAvailable && Config.SyncProductResources)
            {
                ServiceManager.Instance.GetProductResourcesInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token);
            }
            else if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && _objExploreProductViewModel != null && Network.IsAvailable && Config.SyncProductResourcesTeacherSubmission)
            {
                ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token, LoginVM.Instance.UserName);
            }
            else if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded && _objExploreProductViewModel != null)
            {
                PrepareJSON();
            }
            else if (_iTotalProductResourcesToUpload == _iTotalProductResourcesUploaded)
            {
                DeleteTempFiles(_strProductID);
                UnblockReaderUI(true);
            }
        }
        #endregion

    }
}
