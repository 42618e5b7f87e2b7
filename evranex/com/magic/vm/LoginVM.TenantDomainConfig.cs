/*
 * Stores the fields of a dynamic tenant domain configuration payload in Config, then either
 * requests the tenant module configuration or, for a non-persistent login, starts the app upgrade
 * check or marks it finished and downloads the latest reader.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using FocusVMLib;
using MvvmFoundation.Wpf;
using System;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void ProcessTenantDomainConfigInfo(dynamic objDynamic)
        {
            // A null payload, or one whose string form is empty, is ignored and Config stays
            // unchanged.
            if (objDynamic != null && !string.IsNullOrEmpty(Convert.ToString(objDynamic)))
            {
                // Scalar fields are read through ?.Value with an empty-string or false default, so
                // missing keys do not throw; the list and object fields pass through as raw
                // dynamic values and may be null.
                Config.UpdateTenantDomainConfigInfo(objDynamic?.tenantPrimaryDomain?.Value ?? string.Empty,
                    objDynamic?.homeWorkS3Path?.Value ?? string.Empty, objDynamic?.consumerKey?.Value ?? string.Empty, objDynamic?.tenatName?.Value ?? string.Empty,
                    objDynamic?.nucleiDomain?.Value ?? string.Empty, objDynamic?.httpsEnabled?.Value ?? false, objDynamic?.studentPortalV2Enabled?.Value ?? false,
                    objDynamic?.contentMetaFilterList, objDynamic?.apiHostName?.Value ?? string.Empty, objDynamic?.apiAccessToken?.Value ?? string.Empty,
                    objDynamic?.keaTenantConfig, objDynamic?.serviceUrls, objDynamic?.amzS3UrlPath?.Value ?? string.Empty, 
                    objDynamic?.autoAssignWithMeta?.Value ?? false, objDynamic?.pdftronLicenseKey?.Value ?? null, objDynamic?.hexEncodedAesKey?.Value ?? string.Empty);

                // Either flag leads only to the module config request, with no upgrade or reader
                // work on this path.
                if (SyncVM.Instance.SyncFlag || displayDomainConfigError)
                {
                    ServiceManager.Instance.GetTenantModuleConfigInfo();
                    return;
                }

                if (!CommonUtil._bPersistentLogIn)
                {
                    if (Config.AppUpgradeAvailable && Network.IsAvailable)
                    {
                        AppUpgrade.Instance.CheckForAppUpgrade();
                    }
                    else
                    {
                        // When no upgrade can be checked, the upgrade step is marked complete here
                        // before the reader download starts.
                        AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
                        //If login is succeess, then hide the splash screen message popup
                        PopupViewModel.Instance.DisplaySplashScreenMessagePopup = false;
                        ReaderUpdater.Instance.DownloadLatestReader();
                    }
                }
            }
        }
    }
}
