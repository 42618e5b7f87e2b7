/*
 * Handles a successful token response held in a dynamic payload that carries the token, an
 * optional keaTokenVO and the user details. When the assessment viewer is showing, it only reopens
 * the assessment. Otherwise it runs the post-login setup in order: module config during sync,
 * sync-file saving, stored access tokens, a whitelist request, a user-detail update and a JWT
 * check. It then either prepares the explore view or hands off to PostGetTokentSuccess.
 */
#region NameSpaces
using Ionic.Zip;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using FocusVMLib;
#endregion NameSpaces

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        #region private
       private void OnGetTokenSuccess(dynamic dynObj)
        {
            Token = dynObj.token;
            // None of the login setup below runs in this branch; only the loading popup is hidden
            // before the assessment opens.
            if (AssessmentManager.Instance.AssessmentViewerVisible)
            {
                ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = false;
                AssessmentManager.Instance.OpenAssessment(null, null);

            }
            else
            {
                if (SyncVM.Instance.SyncFlag)
                {
                    PopulateTenantModuleConfigInfo();
                }
                SyncVM.Instance.SaveSyncFile = true;

                // Both tokens are overwritten only when the payload includes keaTokenVO, so
                // earlier values stay otherwise.
                if (dynObj.keaTokenVO != null)
                {
                    KeaAccessToken = dynObj.keaTokenVO.accessToken;
                    RefreshToken = dynObj.keaTokenVO.refreshToken;
                }

	            if (Config.AllowGetWhiteListURLS)
		        {
                    WhiteListURLVO whitelisturlVO = GetWhiteListURL();
		            // When no stored versions come back, the whitelist request is skipped.
		            if (whitelisturlVO!=null)
		            {
		                _objServiceManager.GetWhiteListURL(_objInstance.Token, whitelisturlVO.tenantVersion, whitelisturlVO.schoolVersion);
		            }               
		        }
				
                bool isUserDetailUpdated = this.UpdateUserDetails(dynObj.userdetail);
                // An existing JWT is validated; an empty one triggers a fresh request.
                if (!string.IsNullOrEmpty(JWTToken))
                {
                    ValidateJWTToken();
                }
                else
                {
                    GetJWTToken();
                }
                // This return comes after the JWT step, so updated user details skip the screen
                // type, external links and view setup.
                if (isUserDetailUpdated)
                {
                    return;
                }
                ScreenType = dynObj.userdetail.userAttribute.deviceViewName;
                if (!CommonUtil._bPersistentLogIn)
                {
                    FetchExternalLinkInfoFromServer();
                }
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    ExploreProductsViewModel.Instance.ClearAllProducts();
                    ProductsViewModel.Instance.ClearAllProducts();
                    FiltersViewModel.Instance.GetUserFilters();
                    FiltersViewModel.Instance.OnUserFilterReceived += this.OnUserFilterReceived;

                    // Tabs reset to explore and all only outside a sync.
                    if (!SyncVM.Instance.SyncFlag)
                    {
                        Config.ExploreCurrentTab = "explore";
                        Config.SubTab = "all";
                    }

                }
                else
                {
                    PostGetTokentSuccess();
                }
            }
        }
        #endregion private
    }
}
