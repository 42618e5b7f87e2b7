using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.view;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace evranex.com.magic.WindowFormAndBrowser
{
    public class MReadBrowser : BaseBrowser
    {
        #region Constructors
        /// <summary>
        /// Subscribes to events from singleton managers, view models and the static CourseTocView
        /// event. One InvokeReaderMethodWithResponseData handler serves text-to-speech and both
        /// resource managers. Three separate close events all route to
        /// Instance_CloseBrowserInstance.
        /// </summary>
        public MReadBrowser() : base()
        {
            _bDeleteLauncherAfterLaunching = true;
            AnnotationsManager.Instance.SendData += SendAnnotationData;
            TextToSpeech.Instance.InvokeReaderMethodWithResponseData += InvokeReaderMethodWithResponseData;
            
            ProductResourcesManager.Instance.InvokeReaderMethodWithProductResourceData += InvokeReaderMethodWithResponseData;
            ProductResourcesManager.Instance.UnblockUI += UnblockUI;

            LoginVM.Instance.OnTokenValidated += OnTokenValidated;
            ProductsViewModel.Instance.CloseBrowserInstance += Instance_CloseBrowserInstance;
            

            CourseTocView.CloseBrowserInstance += Instance_CloseBrowserInstance;
            ExploreProductResourcesManager.Instance.InvokeReaderMethodWithProductResourceData += InvokeReaderMethodWithResponseData;
            ExploreProductResourcesManager.Instance.UnblockUI += UnblockUI;

            ExploreProductsViewModel.Instance.CloseBrowserInstance += Instance_CloseBrowserInstance;
            
        }
        #endregion //Constructors

        #region Overriden Functions

        /// <summary>
        /// Chooses between the sync-first launch and a direct launch. An anonymous user, disabled
        /// offline reading or no network skips both server calls. Otherwise the chain is
        /// UpdateProductDataOnServer, OnSyncAtProductLaunchComplete, SyncProductDataWithServer,
        /// then OnGetProductDataForUserComplete. The bReadSessionData argument is not consulted.
        /// </summary>
        protected override void OpenFile(bool bReadSessionData)
        {
            if (LoginVM.Instance.UserInfo.Type != UserType.ANONYMOUS && Config.MReadOfflineEnabled && Network.IsAvailable)
            {
                var functionInvokeOnComplete = new Action(OnSyncAtProductLaunchComplete);
                AnnotationsManager.Instance.UpdateProductDataOnServer(_strID, functionInvokeOnComplete);
            }
            else
            {
                OnGetProductDataForUserComplete();
            }
        }

        /// <summary>
        /// Raises the data-saved-forcefully event from the completion callback, so listeners hear
        /// of it only once UpdateProductDataOnServer invokes that callback.
        /// </summary>
        protected override void SaveDataForcefully()
        {
            var functionInvokeOnComplete = new Action(() =>
            {
                SendDataSavedForceFullyEvent();
            });
            AnnotationsManager.Instance.UpdateProductDataOnServer(_strID, functionInvokeOnComplete);
        }

        /// <summary>
        /// Does not close the browser directly: it marks the page loaded and asks the resource
        /// manager for the visible tab to sync this product. The actual close happens in
        /// CloseBrowserOnSyncComplete when UnblockUI sees an event with CloseBrowser set. Setting
        /// _bLoaded true here lets that check pass even if the page never finished loading.
        /// </summary>
        public override void CloseBrowser()
        {
            _bLoaded = true;
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                // With the explore view shown, the tab name is compared case-insensitively.
                // "explore" uses ExploreProductResourcesManager, and any other tab falls back to
                // ProductResourcesManager, as the non-explore view does.
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.SyncProductResources(_strID, null);
                }
                else
                {
                    ProductResourcesManager.Instance.SyncProductResources(_strID, null);
                }
            }
            else
            {
                ProductResourcesManager.Instance.SyncProductResources(_strID, null);
            }
        }

        /// <summary>
        /// Guards CloseBrowserOnSyncComplete against re-entry while a close is in progress.
        /// </summary>
        private bool _bProductClosing;
        private void CloseBrowserOnSyncComplete()
        {
            // Resets the load and sync state before the guard, so the instance ends up unloaded
            // and unsynced even when the guard returns early.
            _bLoaded = false;
            _bSynced = false;
            if (_bProductClosing)
                return;
            _bProductClosing = true;
            var lstAppNames = new System.Collections.Generic.List<string>();
            if (lstAppNames.Count == 0)
            {
                // The flag is cleared before teardown so a later close request is not ignored.
                _bProductClosing = false;
                ClearProcessList();
                base.CloseBrowser();
                // Data is uploaded after the base close with no completion callback, so nothing
                // waits on the result.
                AnnotationsManager.Instance.UpdateProductDataOnServer(_strID, null);
            }
            else
            {
                Thread objCheckAppClosed = new Thread(() =>
                {

                    MainViewModel.Instance.ShowProductResourcesLockedMessage(lstAppNames);
                    _bProductClosing = false;
                });
                objCheckAppClosed.Start();
            }
        }

        /// <summary>
        /// Passes null sender and arguments to the base handler. It then marks the page loaded, so
        /// a close requested through UnblockUI can proceed, and releases the reader's blocked UI.
        /// </summary>
        protected override void OnDocumentComplete(object sender, EventArgs e)
        {
            base.OnDocumentComplete(null, null);
            _bLoaded = true;
            UnblockReaderUI();
        }

        /// <summary>
        /// Closes at once through the base class and skips the sync step that CloseBrowser
        /// performs. Any exception is logged instead of reaching the event source.
        /// </summary>
        private void Instance_CloseBrowserInstance(object sender, EventArgs e)
        {
            try
            {
                base.CloseBrowser();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MReadBrowser :: Instance_CloseBrowserInstance() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion //Overriden Functions

        /// <summary>
        /// Builds and runs a script call of the form responseFunction(argument); the argument
        /// format depends on DataType. A DataType not listed in the switch yields
        /// responseFunction(); with no argument.
        /// </summary>
        void SendAnnotationData(object sender, AnnotationResponseEventArgs e)
        {
            StringBuilder sbSriptToExecute = new StringBuilder();
            sbSriptToExecute.Append(e.ResponseFunction);
            sbSriptToExecute.Append("(");
            string prefix = "{\"annotations\": {\"object\":";
            string suffix = "}}";

            switch (e.DataType)
            {
                case JSPropertyType.STRING:
                    // Serialized as a JSON string literal, so quotes and backslashes are escaped;
                    // null Data becomes "".
                    sbSriptToExecute.Append(JsonConvert.SerializeObject(e.Data ?? string.Empty));
                    break;

                case JSPropertyType.ARRAY:
                    // Wraps the array text under annotations.object. For Data "[1,2]" the parsed
                    // text is {"annotations": {"object":[1,2]}}. Null or empty Data becomes
                    // object:null, which avoids parsing {"object":}. Data that is not valid JSON
                    // makes DeserializeObject throw, and no script runs. The parsed value is
                    // appended through its ToString, which renders it as JSON.
                    string data = e.Data;
                    if(data == string.Empty || data == null)
                    {
                        data = "null";
                    }
                    object Jdata = JsonConvert.DeserializeObject(prefix + data + suffix);
                    sbSriptToExecute.Append(Jdata);
                    break;

                case JSPropertyType.OBJECT:
                case JSPropertyType.NULL:
                    // Object and null data are inserted verbatim, so Data must already be valid
                    // script text for the call to parse.
                    sbSriptToExecute.Append(e.Data);
                    break;
            }
            sbSriptToExecute.Append(");");
            ExecuteScript(sbSriptToExecute.ToString());
        }

        /// <summary>
        /// Second step of the signed-in launch: once the upload completes, it pulls this product's
        /// data by ID, MBID and library type, then continues to the URL build.
        /// </summary>
        void OnSyncAtProductLaunchComplete()
        {
            var functionInvokeOnComplete = new Action(OnGetProductDataForUserComplete);
            AnnotationsManager.Instance.SyncProductDataWithServer(_strID, _strMBID, _strLibraryType, functionInvokeOnComplete);
        }

        /// <summary>
        /// Builds the reader URL from the local reader page path plus query parameters and opens it
        /// through the base class. Order matters in two places. The backslash replacement covers
        /// only the path and the first four parameters. AddObjectIdAndPageNoInfo reads the
        /// view-model ObjectID and PageNo before they are cleared.
        /// </summary>
        void OnGetProductDataForUserComplete()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            StringBuilder objLocation = new StringBuilder();
            objLocation.Append("file:///");

            objLocation.Append(Config.MReadPath);
            objLocation.Append("?id=" + _strID);
            objLocation.Append("&tenant=" + Config.Tenant);
            objLocation.Append("&protocol=" + Config.HttpStatus.Split(':')[0] + ":");
            objLocation.Append("&domain=" + Config.ServerURL.Replace("http://", "").Replace("https://", ""));
            objLocation = objLocation.Replace("\\", "/");

            AddUserRelatedDetails(objLocation);

            objLocation.Append("&isBackApp=true");
            objLocation.Append("&isReaderOfflineEnable=");
            objLocation.Append(Config.MReadOfflineEnabled.ToString().ToLower());
            objLocation.Append("&passKey=");
            objLocation.Append(_strKey);
            objLocation.Append("&productType=");
            objLocation.Append(_strType.Trim().ToLower());
            // The external link info is JSON-serialized, so it arrives wrapped in double quotes
            // with special characters escaped.
            if (string.IsNullOrEmpty(CommonUtil._strExternalLinkInfo) == false)
            {
                objLocation.Append("&externalLink=");
                objLocation.Append(JsonConvert.SerializeObject(CommonUtil._strExternalLinkInfo));
            }

            objLocation.Append("&compactVersion=");
            // Full four-part assembly version, e.g. 3.1.0.0.
            objLocation.Append(assembly.GetName().Version.ToString());

            objLocation.Append("&token=");
            objLocation.Append(LoginVM.Instance.Token);

            // Must run before the PageNo reset below, because it reads those same view-model
            // values.
            AddObjectIdAndPageNoInfo(objLocation);

            // The theme parameter is added only when the stylesheet exists in the folder for the
            // current theme ID. The path is built by plain concatenation, so ReaderThemePath must
            // end with a separator.
            if (File.Exists(Config.ReaderThemePath + _strReaderThemeID + "\\sapphire-0.3.9.css"))
            {
                objLocation.Append("&themeUrl=");
                objLocation.Append(@"file:///" + (Config.ReaderThemePath + _strReaderThemeID + "\\sapphire-0.3.9.css").Replace("\\", "/"));
            }

            // Falls back to en-US when no language is selected. Only the primary subtag is sent,
            // so fr-FR gives lang=fr.
            string strSelectedLanguage = MultiLanguageViewModel.Instance.GetLanguage();
            string strLangCode = "en-US";
            if (!string.IsNullOrEmpty(strSelectedLanguage))
                strLangCode = MultiLanguageViewModel.Instance.GetLanguageCode(strSelectedLanguage);

            objLocation.Append("&lang=");
            objLocation.Append(strLangCode.Split('-')[0]);

            // Page numbers are one-shot: clearing them means a later launch without a new
            // selection opens at the default page.
            ProductsViewModel.Instance.PageNo = "";
            ExploreProductsViewModel.Instance.PageNo = "";
            
            AddNucleiAndReaderInfo(objLocation);

            objLocation.Append("&productAbsPath=");
            objLocation.Append("file:///");
            objLocation.Append(Config.ProductLocalFilePath.Replace("\\", "/"));

            objLocation.Append("&webView=chromium");



            // Feature switches are sent as lowercase true or false.
            objLocation.Append("&ltGlossary=");
            objLocation.Append(Config.LTGlossaryEnable.ToString().ToLower());
            objLocation.Append("&ltFlipToShare=");
            objLocation.Append(Config.LTFlipToShareEnable.ToString().ToLower());
            objLocation.Append("&ltSelfAssessment=");
            objLocation.Append(Config.LTSelfAssessmentEnable.ToString().ToLower());
            objLocation.Append("&ltAssessment=");
            objLocation.Append(Config.LTAssessmentEnable.ToString().ToLower());
            objLocation.Append("&imageLibrary=");
            objLocation.Append(Config.LTImageLibrary.ToString().ToLower());
            objLocation.Append("&ltExploration=");
            objLocation.Append(Config.LTExplorationEnable.ToString().ToLower());

            objLocation.Append("&otherSystemUserId=");
            objLocation.Append(LoginVM.Instance.UserInfo.OtherSystemUserId);
            objLocation.Append("&otherSystemUserRole=");
            objLocation.Append(LoginVM.Instance.UserInfo.OtherSystemUserRole);

            objLocation.Append("&jwtToken=");
            objLocation.Append(LoginVM.Instance.JWTToken);
            objLocation.Append("&amzS3UrlPath=");
            objLocation.Append(Config.AmzS3UrlPath);
            objLocation.Append("&userToken=");
            objLocation.Append(LoginVM.Instance.Token);
            // Uses the same primary subtag, e.g.
            // <AmzS3UrlPath>/static/evranex/tresource/js/fr/localizationconfig.json.
            string strStudentLocalization = Config.AmzS3UrlPath + "/static/evranex/tresource/js/" + (strLangCode.Split('-')[0] + "/localizationconfig.json");
            objLocation.Append("&studentLocalization=");
            objLocation.Append(strStudentLocalization);
            
            //Teacher Hotspot Visibility
            objLocation.Append("&teacherHotspotVisibility=");
            // Uses default bool formatting, so this value is True or False and not lowercase. The
            // user list follows only when it is true.
            objLocation.Append(Config.TeacherHotspotVisibility);
            if (Config.TeacherHotspotVisibility)
            {
                objLocation.Append("&hotspotUserList=");
                objLocation.Append(Config.HotspotUserList);
            }

            // ObjectID is cleared after opening so the next launch does not jump to the same
            // object.
            base.OpenFileWithQueryString(objLocation.ToString(), null, false);

            ProductsViewModel.Instance.ObjectID = string.Empty;
            ExploreProductsViewModel.Instance.ObjectID = string.Empty;
        }

        /// <summary>
        /// Adds nucleiPath only when bundle download is allowed. readerConfigPath is always
        /// present. It is a file URL when ReaderConfig.json exists and dynamic config is allowed,
        /// otherwise the literal two double-quote characters.
        /// </summary>
        private void AddNucleiAndReaderInfo(StringBuilder sbProductPath)
        {
            if (Config.AllowNucleiBundleDownload)
            {
                sbProductPath.Append("&nucleiPath=" + "file:///" + Config.NucleiBundlePath.Replace("\\", "/"));
            }

            if (File.Exists(Config.ReaderConfigFilePath + "ReaderConfig.json") && Config.AllowDynamicReaderConfig)
            {
                sbProductPath.Append("&readerConfigPath=" + "file:///" + Config.ReaderConfigFilePath.Replace("\\", "/") + "ReaderConfig.json");
            }
            else
            {
                sbProductPath.Append("&readerConfigPath=\"\"");
            }
        }

        /// <summary>
        /// Reads ObjectID and PageNo from ExploreProductsViewModel only when the explore view is
        /// shown with the explore tab active, otherwise from ProductsViewModel. An empty ObjectID
        /// maps to "0", and "0" omits objectId. pageNo is added only when non-empty.
        /// </summary>
        private void AddObjectIdAndPageNoInfo(StringBuilder sbProductPath)
        {
            string objectId;
            string pageNo;
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                 if (Config.ExploreCurrentTab.ToLower() == "explore")
                 {
                        objectId = String.IsNullOrEmpty(ExploreProductsViewModel.Instance.ObjectID) ? "0" : ExploreProductsViewModel.Instance.ObjectID;
                        pageNo = ExploreProductsViewModel.Instance.PageNo;
                 }
                 else
                 {
                        objectId = String.IsNullOrEmpty(ProductsViewModel.Instance.ObjectID) ? "0" : ProductsViewModel.Instance.ObjectID;
                        pageNo = ProductsViewModel.Instance.PageNo;
                 }
            }
            else
            {
                objectId = String.IsNullOrEmpty(ProductsViewModel.Instance.ObjectID) ? "0" : ProductsViewModel.Instance.ObjectID;
                pageNo = ProductsViewModel.Instance.PageNo;
            }

            if (objectId != "0")
            {
                sbProductPath.Append("&objectId=");
                sbProductPath.Append(objectId);
            }

            if (!string.IsNullOrEmpty(pageNo))
            {
                sbProductPath.Append("&pageNo=" + pageNo);
            }
        }

        /// <summary>
        /// Signed-in users get login ID, GUID and an encoded user type. Anonymous users get
        /// placeholders, with username sent as bare null and guid and userType as quoted "null".
        /// </summary>
        private void AddUserRelatedDetails(StringBuilder sbProductPath)
        {
            if (LoginVM.Instance.UserInfo.Type != UserType.ANONYMOUS)
            {
                sbProductPath.Append("&username=");
                sbProductPath.Append(LoginVM.Instance.UserInfo.LoginID);
                sbProductPath.Append("&guid=");
                sbProductPath.Append(LoginVM.Instance.UserInfo.GUID);
                sbProductPath.Append("&userType=");
                // The user-type JSON is uppercased and encoded, and every '=' is then removed from
                // the encoded text.
                sbProductPath.Append(CommonUtil.Base64Encode(LoginVM.Instance.UserTypeInJSON.ToString().ToUpper()).Replace("=", ""));
            }
            else
            {
                sbProductPath.Append("&username=null");
                sbProductPath.Append("&guid=\"null\"");
                sbProductPath.Append("&userType=\"null\"");
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread and marks the product synced. If the event asks to close
        /// and _bLoaded is set, it tears down the browser and releases the shared manager's reader
        /// UI; otherwise it releases only this browser's reader UI. Exceptions, including those
        /// from the dispatcher call, are logged.
        /// </summary>
        void UnblockUI(object sender, MReadBrowserEventArgs e)
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _bSynced = true;
                    if (e.CloseBrowser && _bLoaded)
                    {
                        CloseBrowserOnSyncComplete();
                        MReadManager.Instance.UnblockReaderUI();
                    }
                    else
                    {
                        UnblockReaderUI();
                    }
                }));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MReadBrowser :: UnblockUI() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Calls the named page function with Data serialized to JSON, so ResponseFunction "onData"
        /// with Data "abc" runs onData("abc"). Dispatcher.Invoke blocks the raising thread until
        /// the script has run on the UI thread.
        /// </summary>
        void InvokeReaderMethodWithResponseData(object sender, ReaderResponseEventArgs e)
        {
            StringBuilder sbScriptToExecute = new StringBuilder();
            sbScriptToExecute.Append(e.ResponseFunction);
            sbScriptToExecute.Append("(");
            sbScriptToExecute.Append(JsonConvert.SerializeObject(e.Data));
            sbScriptToExecute.Append(")");
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                ExecuteScript(sbScriptToExecute.ToString());
            }));
        }

        private string _responseFunction;
        /// <summary>
        /// Passes the current login token to the stored page callback as a double-quoted string
        /// argument on the UI thread, then clears the stored callback name.
        /// </summary>
        void OnTokenValidated(object sender, EventArgs e)
        {
            StringBuilder objStringBuilder = new StringBuilder();
            objStringBuilder.Append(_responseFunction + "(\"" + LoginVM.Instance.Token + "\")");

            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                ExecuteScript(objStringBuilder.ToString());
            }));
            _responseFunction = string.Empty;
        }
    }
}
