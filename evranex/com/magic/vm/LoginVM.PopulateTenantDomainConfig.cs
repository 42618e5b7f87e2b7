/*
 * Reads the cached device configuration JSON, copies its tenant fields into Config, then picks the
 * next startup step. When a sync is flagged or a domain-config error is to be shown, it requests
 * the tenant module config and stops. Otherwise, for non-persistent logins, it either starts an
 * upgrade check or marks the upgrade complete, hides the splash popup and downloads the latest
 * reader. Exceptions are logged, not rethrown.
 */
using System;
using Newtonsoft.Json;
using evranex.com.magic.config;
using evranex.com.magic.model;
using FocusVMLib;
using MvvmFoundation.Wpf;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        public void PopulateTenantDomainConfigInfo()
        {
            try
            {

                // An empty string or the literal {"code": 0} response means no usable config, so
                // Config is left unchanged and every later step is skipped.
                if (string.IsNullOrEmpty(CommonUtil._strDeviceConfigInfo) || CommonUtil._strDeviceConfigInfo.Equals("{\"code\": 0}"))
                {
                    return;
                }

                // Parsed as dynamic so any key may be absent: ?.Value gives null for a missing
                // key, and ?? then substitutes an empty string or false.
                dynamic devConfigInfo = JsonConvert.DeserializeObject(CommonUtil._strDeviceConfigInfo);

                // contentMetaFilterList, keaTenantConfig and serviceUrls are passed as raw tokens,
                // possibly null. A missing pdftronLicenseKey keeps the current
                // Config.PDFTronLicenseKey.
                Config.UpdateTenantDomainConfigInfo(
                    devConfigInfo.tenantPrimaryDomain?.Value ?? string.Empty,
                    devConfigInfo.homeWorkS3Path?.Value ?? string.Empty,
                    devConfigInfo.consumerKey?.Value ?? string.Empty,
                    devConfigInfo.tenatName?.Value ?? string.Empty,
                    devConfigInfo.nucleiDomain?.Value ?? string.Empty,
                    devConfigInfo.httpsEnabled?.Value ?? false,
                    devConfigInfo.studentPortalV2Enabled?.Value ?? false,
                    devConfigInfo.contentMetaFilterList,
                    devConfigInfo.apiHostName?.Value ?? string.Empty,
                    devConfigInfo.apiAccessToken?.Value ?? string.Empty,
                    devConfigInfo.keaTenantConfig,
                    devConfigInfo.serviceUrls,
                    devConfigInfo.amzS3UrlPath?.Value ?? string.Empty,
                    devConfigInfo.autoAssignWithMeta?.Value ?? false,
                    devConfigInfo.pdftronLicenseKey?.Value ?? Config.PDFTronLicenseKey,
                    devConfigInfo.hexEncodedAesKey?.Value ?? string.Empty
                    );


                if (SyncVM.Instance.SyncFlag || displayDomainConfigError)
                {

                    ServiceManager.Instance.GetTenantModuleConfigInfo();

                    return;
                }

                // Persistent logins skip both the upgrade and the reader steps here.
                if (!CommonUtil._bPersistentLogIn)
                {
                    if (Config.AppUpgradeAvailable && Network.IsAvailable)
                    {
                        AppUpgrade.Instance.CheckForAppUpgrade();
                    }
                    else
                    {
                        // Reached when no upgrade is available or the network is down, so upgrade
                        // completion is set directly.
                        AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
                        PopupViewModel.Instance.DisplaySplashScreenMessagePopup = false;

                        ReaderUpdater.Instance.DownloadLatestReader();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches parse errors and failures from any call above; the method then returns
                // normally.
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM :: PopulateTenantDomainConfigInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
    }
}
