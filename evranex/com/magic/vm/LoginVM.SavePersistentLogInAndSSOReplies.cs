/*
 * Builds the persistent-login record as hand-assembled XML text and, when
 * CommonUtil._bSavePersistentLogInInfo is set, passes it to CreateUpdatedPersistentLogInFile. Most
 * values come from static CommonUtil fields, Config settings and this view model. The
 * single-sign-on callbacks below store each provider's reply in those CommonUtil fields, so a
 * later save writes them out through AppendThirdPartyResponseData. Each callback first calls
 * HideCleverLogInScreen to return to the login view, then clears AllowLogin and continues with
 * GetTenantModuleConfigInfo. A reply is written only if its callback ran before
 * SavePersistenLogInData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.events;
using evranex.com.magic.enums;
using evranex.com.magic.vm.externalComponents;
using FocusVMLib;
using evranex.com.utils;
using System.Timers;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using System.Net.Security;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject , IFocusMover
    {
        /// <summary>
        /// Appends one element per value in a fixed order. For several fields an empty value is
        /// swapped for a default JSON stub, and that stub is stored back into the CommonUtil field.
        /// This happens even when the save flag is off, in which case the built text is simply
        /// discarded.
        /// </summary>
        public void SavePersistenLogInData()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>"+"\n");
            sb.Append("<services version=\"1.0\">");
            sb.Append("\n\t" + "<Accessibility>");
            sb.Append(ComponentVisibilityManager.Instance.Accessibility);
            sb.Append("\n\t" + "</Accessibility>");

            #region Appending Device Config Info
            sb.Append("\n\t" + "<DeviceConfigInfo>");
            // A null or empty device config becomes {"code": 0}, so the element is never empty and
            // later readers of the field see the stub too.
            CommonUtil._strDeviceConfigInfo = string.IsNullOrEmpty(CommonUtil._strDeviceConfigInfo) ? "{\"code\": 0}" : CommonUtil._strDeviceConfigInfo;
            sb.Append(this.EscapeXML(CommonUtil._strDeviceConfigInfo));
            sb.Append("\n\t" + "</DeviceConfigInfo>");
            #endregion

            #region Appending Tenant Config Info
            sb.Append("\n\t" + "<TenantConfigInfo>");
            CommonUtil._strTenantConfigInfo = string.IsNullOrEmpty(CommonUtil._strTenantConfigInfo) ? "{\"code\": 0}" : CommonUtil._strTenantConfigInfo;
            sb.Append(this.EscapeXML(CommonUtil._strTenantConfigInfo));
            sb.Append("\n\t" + "</TenantConfigInfo>");
            #endregion

            sb.Append("\n\t" + "<UserName>");
            // EscapeXML calls Replace on its argument, so a null UserName or Password throws a
            // NullReferenceException and stops the save.
            sb.Append(this.EscapeXML(LoginVM.Instance.UserName)+"</UserName>" + "\n\t" + "<Password>");
            sb.Append(this.EscapeXML(LoginVM.Instance.Password) + "</Password>");
            sb.Append("\n\t" + "<UserDetails>");
            CommonUtil._strUserDetails = string.IsNullOrEmpty(CommonUtil._strUserDetails) ? "{\"code\": 0}" : CommonUtil._strUserDetails;
            sb.Append(this.EscapeXML(CommonUtil._strUserDetails) + "</UserDetails>");
            sb.Append("\n\t" + "<ExternalLinkInfo>");
            // Unlike its neighbours, this field defaults to an empty string, so a missing value
            // produces an empty ExternalLinkInfo element.
            CommonUtil._strExternalLinkInfo = string.IsNullOrEmpty(CommonUtil._strExternalLinkInfo) ? "" : CommonUtil._strExternalLinkInfo;
            sb.Append(this.EscapeXML(CommonUtil._strExternalLinkInfo) + "</ExternalLinkInfo>");
            sb.Append("\n\t" + "<ProductList>");
            // The product list is appended without EscapeXML, so its text goes into the document
            // as it is. A null value appends nothing before the closing tag.
            sb.Append(CommonUtil._strProducts +"</ProductList>");
            sb.Append("\n\t" + "<Notifications>");
            CommonUtil._strNotificationsResponse = string.IsNullOrEmpty(CommonUtil._strNotificationsResponse) ? "{\"code\": 0}" : CommonUtil._strNotificationsResponse;
            // This escaping is done inline, and unlike EscapeXML it leaves double quotes as they
            // are. Ampersands are replaced first so the entities added afterwards are not escaped
            // a second time.
            sb.Append(CommonUtil._strNotificationsResponse.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;")  + "</Notifications>");
            // The count elements sit between Notifications and UserSelectedFilters, and only
            // certain users get them.
            AppendAssessmentAssignmentCount(sb);
            // The filters element is left out entirely when the collection is null or empty, so a
            // reader must treat it as optional.
            if (CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0)
            {
                // The filters are serialized to JSON first and then escaped, because JSON quotes
                // would otherwise appear raw in the element text.
                string userSelectdFilters = JsonConvert.SerializeObject(CommonUtil.UserSelectedFilters);
                sb.Append("\n\t" + "<UserSelectedFilters>" + this.EscapeXML(userSelectdFilters) + "</UserSelectedFilters>");
            }
           
            AppendThirdPartyResponseData(sb);
            // JWTToken is written only when a token is present.
            if (!string.IsNullOrEmpty(this.JWTToken))
            {
                sb.Append("\n\t" + "<JWTToken>" + this.JWTToken + "</JWTToken>");
            }
            // bool.ToString yields "True" or "False" with a capital letter, and these flag
            // elements store exactly that text.
            sb.Append("\n\t<LTFlipToShare>" + Config.LTFlipToShareEnable.ToString() + "</LTFlipToShare>");
            sb.Append("\n\t<LTSelfAssessment>" + Config.LTSelfAssessmentEnable.ToString() + "</LTSelfAssessment>");
            sb.Append("\n\t<LTGlossary>" + Config.LTGlossaryEnable.ToString() + "</LTGlossary>");
            sb.Append("\n\t<LTExploration>" + Config.LTExplorationEnable.ToString() + "</LTExploration>");
            sb.Append("\n\t<LTAssessment>" + Config.LTAssessmentEnable.ToString() + "</LTAssessment>");
            sb.Append("\n\t<LTImageLibrary>" + Config.LTImageLibrary.ToString() + "</LTImageLibrary>");
            sb.Append("\n\t<GdprPopupAccepted>" + Config.GdprPopupAccepted.ToString() + "</GdprPopupAccepted>");
            sb.Append("\n\t<GdprEnabled>" + Config.GdprEnabled.ToString() + "</GdprEnabled>");
            sb.Append("\n\t<StrIV>" + Config.strIV + "</StrIV>");
            sb.Append("\n\t<StrKey>" + Config.strKey + "</StrKey>");
            sb.Append("\n\t<PDFTronLicenseKey>" + Config.PDFTronLicenseKey + "</PDFTronLicenseKey>");
            sb.Append("\n\t<LibraryOptimizationEnable>" + Config.LibraryOptimizationEnable.ToString() + "</LibraryOptimizationEnable>");
            sb.Append("\n\t<ProcessingNormalLogin>" + this.ProcessingNormalLogIn.ToString() + "</ProcessingNormalLogin>");
            // This response has no default, so a null value throws inside EscapeXML.
            sb.Append("\n\t<ValidationServiceResponse>" + this.EscapeXML(CommonUtil._strValidationServiceResponse) + "</ValidationServiceResponse>");

            // Store Online Library Content List in PersistentLogin xml file
            if (Config.LibraryOptimizationEnable)
            {
                // The entries are joined with commas: a list of "a" and "b" is written as "a,b",
                // and an empty list gives an empty element.
                sb.Append("\n\t<OfflineStoredContentList>" + string.Join(",", _objServiceManager.OfflineContentList) + "</OfflineStoredContentList>");
            }

            // Store PDF-TRON Feature Info in PersistentLogin xml file
            if (!string.IsNullOrEmpty(CommonUtil._strPdfTronFeatureInfo))
            {
                sb.Append("\n\t<PdfTronFeatureInfo>" + this.EscapeXML(CommonUtil._strPdfTronFeatureInfo) + "</PdfTronFeatureInfo>");
            }

            // Store PDF-TRON pdf layout mode in PersistentLogin xml file
            if (!string.IsNullOrEmpty(Config.PDFTronLayoutMode))
            {
                sb.Append("\n\t<PDFTronLayoutMode>" + Config.PDFTronLayoutMode + "</PDFTronLayoutMode>");
            }

            sb.Append("\n" + "</services>");
            // The flag controls only the file write. All the defaults above have already been
            // written back by this point.
            if (CommonUtil._bSavePersistentLogInInfo)
            {
                CreateUpdatedPersistentLogInFile(sb);
            }
            
        }

        /// <summary>
        /// Emits one element for each provider reply that is non-empty, in a fixed order. The tag
        /// names do not always match the field names: _strGarletixResponseData is written as
        /// CampionData. _strTCMCleverResponseData, set by OnTCMCleverResponseReceived, is not
        /// emitted here.
        /// </summary>
        private void AppendThirdPartyResponseData(StringBuilder objStringBuilder)
        {
            if (!string.IsNullOrEmpty(CommonUtil._strGG4LResponseData))
            {
                objStringBuilder.Append("\n\t" + "<GG4LData>" + this.EscapeXML(CommonUtil._strGG4LResponseData) + "</GG4LData>");
            }

            if (!string.IsNullOrEmpty(CommonUtil._strPluralResponseData))
            {
                objStringBuilder.Append("\n\t" + "<PluralData>" + this.EscapeXML(CommonUtil._strPluralResponseData) + "</PluralData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strCleverResponseData))
            {
                objStringBuilder.Append("\n\t" + "<CleverData>" + this.EscapeXML(CommonUtil._strCleverResponseData) + "</CleverData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strGarletixResponseData))
            {
                objStringBuilder.Append("\n\t" + "<CampionData>" + this.EscapeXML(CommonUtil._strGarletixResponseData) + "</CampionData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strGoogleResponseData))
            {
                objStringBuilder.Append("\n\t" + "<GoogleData>" + this.EscapeXML(CommonUtil._strGoogleResponseData) + "</GoogleData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strSAMLResponseData))
            {
                objStringBuilder.Append("\n\t" + "<SAMLData>" + this.EscapeXML(CommonUtil._strSAMLResponseData) + "</SAMLData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strLTIResponseData))
            {
                objStringBuilder.Append("\n\t" + "<LTIData>" + this.EscapeXML(CommonUtil._strLTIResponseData) + "</LTIData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strClassLinkResponseData))
            {
                objStringBuilder.Append("\n\t" + "<ClassLinkData>" + this.EscapeXML(CommonUtil._strClassLinkResponseData) + "</ClassLinkData>");
            }
            if (!string.IsNullOrEmpty(CommonUtil._strSalesForceSSOResponseData))
            {
                objStringBuilder.Append("\n\t" + "<SalesForceData>" + this.EscapeXML(CommonUtil._strSalesForceSSOResponseData) + "</SalesForceData>");
            }

            if (!string.IsNullOrEmpty(CommonUtil._strTallySSOResponseData))
            {
                objStringBuilder.Append("\n\t" + "<TallyData>" + this.EscapeXML(CommonUtil._strTallySSOResponseData) + "</TallyData>");
            }
        }

        /// <summary>
        /// Runs only when the user type is LEARNER or UserTypeInJSON equals "IND_USER". It writes
        /// three count elements, and each empty response is first replaced by a stub with zero
        /// counts that is stored back into CommonUtil.
        /// </summary>
        private void AppendAssessmentAssignmentCount(StringBuilder objStringBuilder)
        {
            if (LoginVM.Instance.UserInfo.Type == UserType.LEARNER || LoginVM.Instance.UserTypeInJSON == "IND_USER")
            {
                objStringBuilder.Append("\n\t" + "<AssessmentAssignmentCount>");
                // Example: an empty response becomes {"notificationcount":
                // 0,"pendingAssessmentCount": 0,"pendingAssignmentCount": 0}.
                CommonUtil._strAssessmentAssignmentCountResponse = string.IsNullOrEmpty(CommonUtil._strAssessmentAssignmentCountResponse) ? "{\"notificationcount\": 0,\"pendingAssessmentCount\": 0,\"pendingAssignmentCount\": 0}" : CommonUtil._strAssessmentAssignmentCountResponse;
                objStringBuilder.Append(CommonUtil._strAssessmentAssignmentCountResponse.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;") + "</" + "AssessmentAssignmentCount" + ">");
                
                objStringBuilder.Append("\n\t" + "<AssignmentV2Count>");
                CommonUtil._strAssignmentV2CountResponse = string.IsNullOrEmpty(CommonUtil._strAssignmentV2CountResponse) ? "{\"pendingCount\": 0}" : CommonUtil._strAssignmentV2CountResponse;
                objStringBuilder.Append(CommonUtil._strAssignmentV2CountResponse.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;") + "</" + "AssignmentV2Count" + ">");

                objStringBuilder.Append("\n\t" + "<AssessmentV2Count>");
                CommonUtil._strAssessmentV2CountResponse = string.IsNullOrEmpty(CommonUtil._strAssessmentV2CountResponse) ? "{\"pendingAssessmentCount\": 0}" : CommonUtil._strAssessmentV2CountResponse;
                objStringBuilder.Append(CommonUtil._strAssessmentV2CountResponse.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;") + "</" + "AssessmentV2Count" + ">");
               
            }
        }

        /// <summary>
        /// Ampersand must be replaced first. For "a&lt;b&amp;c" this order gives
        /// "a&amp;lt;b&amp;amp;c", whereas replacing it last would turn "&amp;lt;" into
        /// "&amp;amp;lt;". A null argument throws a NullReferenceException.
        /// </summary>
        private string EscapeXML(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// Wraps the received code in a JSON fragment. For code xyz, the stored value becomes
        /// "cleverinstantlogin":{"code":"xyz"}. The code is inserted between the quotes without
        /// escaping. The raw code is also kept in CleverAccessCode.
        /// </summary>
        public void OnCleverResponseReceived(string strResponse)
        {
            HideCleverLogInScreen();
            StringBuilder parsDataLogin = new StringBuilder();
            parsDataLogin.Append("\"cleverinstantlogin\":{\"code\":\"");
            parsDataLogin.Append(strResponse + "\"}");
            CleverAccessCode = strResponse;
            CommonUtil._strCleverResponseData = parsDataLogin.ToString();
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// The reply is stored unchanged and is later written as GG4LData.
        /// </summary>
        public void OnGG4LResponseReceived(string strResponse)
        {
            HideCleverLogInScreen();
            CommonUtil._strGG4LResponseData = strResponse;
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// The reply is stored unchanged and is later written as PluralData.
        /// </summary>
        public void OnPluralResponseReceived(string strResponse)
        {
            HideCleverLogInScreen();
            CommonUtil._strPluralResponseData = strResponse;
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// The same string is kept both as ClassLinkAccessCode and as the reply that is saved as
        /// ClassLinkData.
        /// </summary>
        public void OnClassLinkResponseReceived(string strResponse)
        {
            HideCleverLogInScreen();
            ClassLinkAccessCode = strResponse;
            CommonUtil._strClassLinkResponseData = strResponse;
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// Builds the same fragment as OnCleverResponseReceived and also overwrites
        /// CleverAccessCode, but stores the result in the TCM field instead.
        /// </summary>
        public void OnTCMCleverResponseReceived(string strResponse)
        {
            HideCleverLogInScreen();
            StringBuilder parsDataLogin = new StringBuilder();
            parsDataLogin.Append("\"cleverinstantlogin\":{\"code\":\"");
            parsDataLogin.Append(strResponse + "\"}");
            CleverAccessCode = strResponse;
            CommonUtil._strTCMCleverResponseData = parsDataLogin.ToString();
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// The code goes into GarletixAccessCode and is saved under the CampionData tag.
        /// </summary>
        public void OnCampionCodeReceived(string strResponse)
        {
            HideCleverLogInScreen();
            GarletixAccessCode = strResponse;
            CommonUtil._strGarletixResponseData = strResponse;
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        public void OnGoogleCodeReceived(string strResponse)
        {

            HideCleverLogInScreen();
            GoogleClassroomAccessCode = strResponse;
            CommonUtil._strGoogleResponseData = strResponse;
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }



        /// <summary>
        /// Treats the sign-in as successful only when both arguments are non-empty and the response
        /// is not the literal "11002". Otherwise it re-enables login, clears the stored name and
        /// code, and shows the session-ending message. On that failure path
        /// CommonUtil._strSAMLResponseData keeps its previous value.
        /// </summary>
        public void OnSAMLCodeReceived(string userName, string strResponse)
        {
            HideCleverLogInScreen();
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(strResponse) && strResponse != "11002")
            {
                AllowLogin = false;
                SAMLUserName = userName;
                
                // Setting the singleton's UserName means a later save writes this SSO name in the
                // UserName element.
                LoginVM.Instance.UserName = userName;
                SAMLAccessCode = strResponse;
                CommonUtil._strSAMLResponseData = strResponse;
                GetTenantModuleConfigInfo();
            }
            else
            {
                AllowLogin = true;
                SAMLUserName = "";
                SAMLAccessCode = "";
                CommonUtil.ShowMessage(CommonUtil.GetActualText("SAML_SESSION_ENDING_MSG"), MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Follows the same success and failure rules as OnSAMLCodeReceived, using the LTI fields
        /// and message.
        /// </summary>
        public void OnLTICodeReceived(string userName, string strResponse)
        {
            HideCleverLogInScreen();
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(strResponse) && strResponse != "11002")
            {
                AllowLogin = false;
                LTIUserName = userName;

                LoginVM.Instance.UserName = userName;
                LTIAccessCode = strResponse;
                CommonUtil._strLTIResponseData = strResponse;
                GetTenantModuleConfigInfo();
            }
            else
            {
                AllowLogin = true;
                LTIUserName = "";
                LTIAccessCode = "";
                CommonUtil.ShowMessage(CommonUtil.GetActualText("LTI_SESSION_ENDING_MSG"), MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Takes the first entry containing "code=" and removes every occurrence of that text, not
        /// only a leading one. It then URL-unescapes the rest. For example, "code=ab%2Bc" becomes
        /// ab+c and then "idsaSO":{"access_token":"ab+c"}. If no entry matches, the fragment stays
        /// empty, so SalesForceData is not saved, and CleverAccessCode becomes null. A null list
        /// entry throws inside Contains.
        /// </summary>
        public void OnSalesForceSSOResponseReceived(List<string> strResponses)
        {
            string parsedString = "";
            HideCleverLogInScreen();
            string strResponse = strResponses.Find(response =>
            {
                return response.Contains("code=");
            });
            strResponse = strResponse?.Replace("code=", "");
            if (!String.IsNullOrEmpty(strResponse))
            {
                strResponse = Uri.UnescapeDataString(strResponse);
                parsedString = "\"idsaSO\":{\"access_token\":\"" + strResponse + "\"}";
            }
            AllowLogin = false;
            // This handler writes CleverAccessCode, the same property that the Clever handlers
            // set, so the last handler to run determines its value.
            CleverAccessCode = strResponse;
            CommonUtil._strSalesForceSSOResponseData = parsedString;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// Like OnCampionCodeReceived, this writes GarletixAccessCode, so whichever of the two runs
        /// last wins. The reply itself is saved as TallyData.
        /// </summary>
        public void OnTallyCodeReceived(string strResponse)
        {
            HideCleverLogInScreen();
            GarletixAccessCode = strResponse;
            CommonUtil._strTallySSOResponseData = strResponse;
            AllowLogin = false;
            GetTenantModuleConfigInfo();
        }

        /// <summary>
        /// Makes the screen visible again, blanks the embedded browser by navigating to
        /// about:blank, and shows the LOGIN component. Every SSO handler above calls this before
        /// checking its input.
        /// </summary>
        public void HideCleverLogInScreen()
        {
            ScreenVisibility = Visibility.Visible;
            InternalBrowserManager.Instance.NavigateToURL("about:blank");
            ComponentViewManager.ShowComponent(Component.LOGIN);
        }

        /// <summary>
        /// Restores title and author visibility from Config and hides the filter views before
        /// calling DisposeResources on the filter view model.
        /// </summary>
        private void ClearFilters()
        {
            ProductsViewModel.Instance.TitleAuthorVisibility = Config.TitleAuthorVisbility;
            FiltersViewModel.Instance.FilterViewVisibility = false;
            FiltersViewModel.Instance.ClearAllVisibility = false;
            FiltersViewModel.Instance.DisposeResources();
        }
    }
}
