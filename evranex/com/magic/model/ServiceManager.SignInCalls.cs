/*
 * Builds and sends the sign-in, token, configuration, localization and product-activation requests
 * to the REST services, and routes each reply through OnResponseReceived into the matching event
 * handler. GetToken encrypts the credentials with a fresh key and IV, then picks one JSON body
 * from the SSO arguments. Every request goes through GetResponseFromRESTServices or
 * GetResponseFromRESTServicesWithPostData with a handler wrapped by OnResponseReceived, so replies
 * come back as RestServiceResponseEventArgs. The two product methods share
 * ClearDataBeforeFetchingProducts and route on ComponentVisibilityManager flags, and both record
 * the user name in _strUserName before anything else.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Reflection;
using evranex.com.magic.events;
using evranex.com.magic.enums;
using csecure.com.security;
using evranex.com.utils;
using evranex.com.magic.config;
using Newtonsoft.Json;

namespace evranex.com.magic.model {
    public partial class ServiceManager {

        /// <summary>
        /// Response Handler for rest service
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        private Action<Object> OnResponseReceived(EventHandler<RestServiceResponseEventArgs> handle, Delegate OnCompleteHandler = null) {
            // The returned delegate takes its argument as dynamic, so the member lookups below are
            // resolved at run time against whatever payload the REST call delivers.
            return delegate (dynamic dynObj) {
                try {
                    // A payload whose Length reads as null and that has an "object" entry is
                    // replaced by that entry, so handlers receive the inner value of an {"object":
                    // ...} envelope. A string payload has an integer Length, so the test fails and
                    // the string passes through unchanged.
                    if (dynObj != null && dynObj.Length == null && dynObj["object"] != null) {
                        dynObj = dynObj["object"];
                    }
                } catch (Exception error) {
                    // Any exception while probing the payload, such as a run-time binding failure,
                    // replaces it with an empty string instead of passing the failure on.
                    dynObj = string.Empty;

                } finally {
                    // This runs in the finally block, so the handler is invoked on success and
                    // after a caught exception alike. The OnCompleteHandler given to
                    // OnResponseReceived travels with the event args.
                    if (handle != null) {
                        var args = new RestServiceResponseEventArgs() { Response = dynObj, OnCompleteHandler = OnCompleteHandler };
                        handle(this, args);
                    }
                }
            };
        }

        /// <summary>
        /// Returns the JSON-escaped form of a value without its surrounding quotes, so it can be
        /// placed between quotes in a hand-built body. For example, a"b becomes "a\"b" from
        /// JsonConvert.ToString and then a\"b after trimming. Null is treated as empty, giving an
        /// empty result.
        /// </summary>
        private static string EscapeJsonValue(string value) {
            string quoted = JsonConvert.ToString(value ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Returns the cached _strSysDate as it stands, with no request made.
        /// </summary>
        public string GetServerDate() {
            return _strSysDate;
        }

        public void SetContentSecurer(SecurityManager objContentSecurer) {
            this._objContentSecurer = objContentSecurer;
        }

        public void SetUserType(UserType objUserType) {
            this._objUserType = objUserType;
        }

        /// <summary>
        /// Returns without sending a request or raising any event when the network is unavailable.
        /// </summary>
        public void GetTenantDomainConfigInfo(string strCompanyName) {
            if (!Network.IsAvailable) {
                return;
            }

            string strURL;
            // With no company name the query identifies the app by Config.AppID. Otherwise it
            // sends the device type and the company name as given.
            if (string.IsNullOrEmpty(strCompanyName)) {
                strURL = Config.DomainURL + "services/configuration/getDeviceConfigInfo.json" + "?appId=" + Config.AppID;
            }
            else {
                strURL = Config.DomainURL + "services/configuration/getDeviceConfigInfo.json" + "?deviceType=" + Config.DeviceType + "&companyName=" + strCompanyName;
            }

            GetResponseFromRESTServices(strURL, OnResponseReceived(OnTenantDomainConfigInfoReceived), null);
        }

        public void GetTenantModuleConfigInfo() {
            // Substitutes Config.AppID for the [APP_ID] placeholder in the configured tenant URL.
            GetResponseFromRESTServices(Config.TenantConfigURL.Replace("[APP_ID]", Config.AppID), OnResponseReceived(OnTenantModuleConfigInfoReceived), null);
        }

        /// <summary>
        /// Get User credentials and fetch tokens for user.
        /// </summary>
        public void GetToken(string strUserName, string strPassword, string strClever = "", string strSalesForceSSO = "", string strDRAROVOClever = "", string strCampion = "", string strGoogle = "", string strClassLink = "", string strTallySSO = "", string strSAMLSSO = "", string strLTISSO = ""
          , string strGG4L = "", string strPlural = "") {
            try {

                // A new IV is made on every call and the key is derived from it by SHA-256, so the
                // same password encrypts differently on each sign-in. Both are stored on Config,
                // where they outlast this call.
                string strIV = CommonUtil.GenerateReandomIV(16);
                string strKey = CommonUtil.GenerateHashSha256(strIV, 32);
                Config.strIV = strIV;
                Config.strKey = strKey;
                string strEncryptedUserName = CommonUtil.EncryptString(strUserName, strKey, strIV);
                string strEncryptedPassword = CommonUtil.EncryptString(strPassword, strKey, strIV);

                StringBuilder sbToken = new StringBuilder();

                // The default body is {"object": {userName, password, tenant, key, device ...}}.
                // The key field carries the IV, not the derived key. The string is left open after
                // the device value so that exactly one branch below can close it.
                sbToken.Append("{\"object\": {\"userName\":\"");
                sbToken.Append(strEncryptedUserName);
                sbToken.Append("\",\"password\":\"");
                sbToken.Append(strEncryptedPassword);
                sbToken.Append("\",\"tenant\":\"");
                sbToken.Append(Config.Tenant);
                sbToken.Append("\",\"key\":\"");
                sbToken.Append(strIV);
                sbToken.Append("\",\"device\":\"");
                sbToken.Append(Config.DeviceType);

                // Only the first non-empty SSO argument, in this order, shapes the body. The
                // Clever, SalesForce and DRAROVOClever values are appended as raw JSON members
                // after a comma, so each must already be a well-formed member list. The Google,
                // ClassLink, GG4L and Plural values are escaped and wrapped in a named object.
                if (!string.IsNullOrEmpty(strClever)) {
                    sbToken.Append("\","+strClever+"}}");
                }
                else if (!string.IsNullOrEmpty(strGoogle)) {
                    sbToken.Append("\",\"googleClassroomSO\": {\"accessToken\":\"" + EscapeJsonValue(strGoogle) + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strClassLink)) {
                    sbToken.Append("\",\"classLinkSO\": {\"code\":\"" + EscapeJsonValue(strClassLink) + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strSalesForceSSO)) {
                    sbToken.Append("\","+strSalesForceSSO+"}}");
                }
                else if (!string.IsNullOrEmpty(strDRAROVOClever)) {
                    sbToken.Append("\","+strDRAROVOClever+"}}");
                }
                else if(!string.IsNullOrEmpty(strGG4L)) {
                    sbToken.Append("\",\"gg4lSo\": {\"code\":\"" + EscapeJsonValue(strGG4L) + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strPlural)) {
                    sbToken.Append("\",\"ssoDeviceSO\": {\"code\":\"" + EscapeJsonValue(strPlural) + "\"}}}");
                } else if(Config.KnimbusLtiSSOLogInVisibility && string.IsNullOrEmpty(strPassword)){
                    Guid guid = Guid.NewGuid();
                    sbToken.Append("\",\"appLinkSO\": {\"code\":\"lti-device-token-" + guid.ToString() + "\"}}}");
                }
                else {
                    // With no SSO argument this simply closes the device string and both objects.
                    sbToken.Append("\"}}");
                }

                //Call Campion SSO 
                if (!string.IsNullOrEmpty(strCampion)) {
                    StringBuilder sbCampion = new StringBuilder();
                    sbCampion.Append("{\"object\": {\"userName\":\"");
                    sbCampion.Append("<SSO_SERVICE_CREDENTIAL>");
                    sbCampion.Append("\",\"password\":\"");
                    sbCampion.Append("<SSO_SERVICE_CREDENTIAL>");
                    sbCampion.Append("\",\"device\":\"");
                    sbCampion.Append(Config.DeviceType);
                    sbCampion.Append("\",\"tenant\":\"");
                    sbCampion.Append(Config.Tenant);
                    sbCampion.Append("\",\"campionSO\": {\"accessToken\":\"");
                    sbCampion.Append(EscapeJsonValue(strCampion));
                    sbCampion.Append("\"}}}");
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbCampion.ToString(), OnResponseReceived(OnGetTokenResponseReceived), null);
                }
                else if (!string.IsNullOrEmpty(strTallySSO)) {
                    // The Tally body repeats the encrypted credentials inside tallySO. Its key
                    // field carries the derived strKey, not the IV, and it has no device field.
                    StringBuilder sbTallySSO = new StringBuilder();
                    sbTallySSO.Append("{\"object\": {\"userName\":\"");
                    sbTallySSO.Append(strEncryptedUserName);
                    sbTallySSO.Append("\",\"password\":\"");
                    sbTallySSO.Append(strEncryptedPassword);
                    sbTallySSO.Append("\",\"tallySO\": {\"userName\":\""+ strEncryptedUserName + "\",\"password\":\"" + strEncryptedPassword + "\"}");
                    sbTallySSO.Append(",\"tenant\":\"");
                    sbTallySSO.Append(Config.Tenant);
                    sbTallySSO.Append("\",\"key\":\"");
                    sbTallySSO.Append(strKey);
                    sbTallySSO.Append("\"}}");
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbTallySSO.ToString(), OnResponseReceived(OnGetTokenResponseReceived), null);
                }
                else if (!string.IsNullOrEmpty(strSAMLSSO)) {
                    // The SAML body sends the user name and the SAML code escaped but not
                    // encrypted, puts the code in both samlSO.code and password, fixes the device
                    // to "desktop", and leaves key empty.
                    StringBuilder sbSAMLSSO = new StringBuilder();
                    sbSAMLSSO.Append("{\"object\": {\"samlSO\": {\"code\":\"" + EscapeJsonValue(strSAMLSSO) + "\"}");
                    sbSAMLSSO.Append(",\"device\":\"desktop\"");
                    sbSAMLSSO.Append(",\"userName\":\"" + EscapeJsonValue(strUserName) + "\",\"password\":\"" + EscapeJsonValue(strSAMLSSO) + "\"");
                    sbSAMLSSO.Append(",\"tenant\":\"");
                    sbSAMLSSO.Append(Config.Tenant);
                    sbSAMLSSO.Append("\",\"key\":\"");
                    sbSAMLSSO.Append("");
                    sbSAMLSSO.Append("\"}}");
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbSAMLSSO.ToString(), OnResponseReceived(OnGetTokenResponseReceived), null);
                }
                else if (!string.IsNullOrEmpty(strLTISSO)) {
                    // The LTI code is sent under the same samlSO member as SAML, with the code
                    // also as password and no key field.
                    StringBuilder sbLTISSO = new StringBuilder();
                    sbLTISSO.Append("{\"object\": {\"samlSO\": {\"code\":\"" + EscapeJsonValue(strLTISSO) + "\"}");
                    sbLTISSO.Append(",\"device\":\"desktop\"");
                    sbLTISSO.Append(",\"userName\":\"" + EscapeJsonValue(strUserName) + "\",\"password\":\"" + EscapeJsonValue(strLTISSO) + "\"");
                    sbLTISSO.Append(",\"tenant\":\"");
                    sbLTISSO.Append(Config.Tenant);
                    sbLTISSO.Append("\"}}");
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbLTISSO.ToString(), OnResponseReceived(OnGetTokenResponseReceived), null);
                }
                else {
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbToken.ToString(), OnResponseReceived(OnGetTokenResponseReceived), null);
                }

            } catch (Exception exp) {
                // Any failure while building or sending is logged and reported as a RUNTIME_ERROR
                // with the COD105 prefix. The token handler is not called in that case.
                HandleException.ExceptionLogging(Config.LogFile, "GetToken() " + exp.Message, exp.StackTrace, Config.WriteLog);
                SendServiceError((int)ServiceErrorCode.RUNTIME_ERROR, "COD105: ", true);
            }
        }

        public void ValidateToken(string strToken) {
            try {

                // Replaces the [TOKEN] placeholder with the token as given. Exceptions here are
                // only logged, with no service error raised, unlike GetToken.
                GetResponseFromRESTServices(Config.ValidateTokenURL.Replace("[TOKEN]", strToken), OnResponseReceived(OnValidateTokenResponseReceived), null);

            } catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: ValidateToken() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ValidateJWTToken(string strToken) {
            try {
                // The URL is the concatenation of Config.HttpStatus, Config.AuthServer and the JWT
                // validation path, so the first two must join into a valid scheme and host.
                string urlToValidateToken = Config.HttpStatus + Config.AuthServer + Config.JWTValidateTokenURL;

                GetResponseFromRESTServices(urlToValidateToken.Replace("[TOKEN]", strToken), OnResponseReceived(OnValidateJWTTokenResponseReceived), null);

            } catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: ValidateJWTToken() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void GetJWTToken(string strParams) {
            try {
                string urlToGetJWTToken = Config.HttpStatus + Config.AuthServer + Config.JWTTokenURL;

                // strParams is posted unchanged as the request body.
                GetResponseFromRESTServicesWithPostData(urlToGetJWTToken, strParams, OnResponseReceived(OnGetJWTTokenResponseReceived), null);

            } catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetJWTToken() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to get localization for the given tenant
        /// </summary>
        /// <param name="jwtToken">JWT Token</param>
        /// <param name="tenantID">tenant ID</param>
        public void GetLocalization(string jwtToken, string tenantID) {
            try {
                // Returns silently when offline or when no JWT is supplied, so
                // OnLozalizationResponseReceived is not raised in those cases.
                if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) {
                    return;
                }
                string urlToGetLocalization = Config.HttpStatus + Config.AuthServer + Config.LocalizationURL.Replace("[TENANT_ID]", tenantID);
                WebHeaderCollection webHeader = new WebHeaderCollection();
                // The tenant ID goes into both the URL placeholder and the X-TENANT-ID header. The
                // JWT is sent unchanged as the Authorization header.
                webHeader.Add("X-TENANT-ID", tenantID);
                webHeader.Add("Authorization", jwtToken);

                GetResponseFromRESTServices(urlToGetLocalization, OnResponseReceived(OnLozalizationResponseReceived), webHeader);
            } catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetLocalization() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Method to fetch External Link List from server
        /// </summary>
        /// <param name="strToken">User Token</param>
        public void FetchExternalLinkInfoFromServer(string strToken) {
            try {

                // Replaces the [TOKEN] placeholder in the external-link URL with the user token.
                GetResponseFromRESTServices(Config.ExternalLinkURL.Replace("[TOKEN]", strToken), OnResponseReceived(OnExternalLinkResponseReceived), null);

            } catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchExternalLinkInfoFromServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ActivateTeacherProducts(string strUserName, string strToken, string strReaderVersion) {
            try {
                // The user name is recorded before the network check, so it is set even when no
                // request goes out.
                _strUserName = strUserName;
                if (!Network.IsAvailable) {
                    // When offline, the synchronize-complete event is sent before the connection
                    // error, so listeners waiting for a sync are released and then told why.
                    SendSynchronizeCompleteEvent();
                    SendServiceError((int)ServiceErrorCode.CONNECTION_ERROR);
                    return;
                }

                var assembly = Assembly.GetExecutingAssembly();
                StringBuilder sbActivation = new StringBuilder();

                // The activation body identifies the device by MAC address, assembly version, OS
                // version with spaces turned into underscores, and machine name. It ends with
                // "version":1.0, which the learner body does not send.
                sbActivation.Append("{activation:{\"deviceType\" :\"" + Config.DeviceType + "\",");
                sbActivation.Append("\"uuid\" :\"" + Network.MACAddress + "\",");
                sbActivation.Append("\"appVersion\" :\"" + assembly.GetName().Version.ToString() + "\",");
                sbActivation.Append("\"osVersion\" :\"" + Environment.OSVersion.ToString().Replace(" ", "_") + "\",");
                sbActivation.Append("\"tenant\" :\"" + Config.Tenant + "\",");
                sbActivation.Append("\"appId\" :\"" + Config.AppID + "\",");
                sbActivation.Append("\"deviceName\" :\"" + Environment.MachineName + "\",");
                sbActivation.Append("\"userName\" :\"" + EscapeJsonValue(strUserName) + "\",");
                sbActivation.Append("\"readerVersion\" :\"" + EscapeJsonValue(strReaderVersion) + "\", \"version\":1.0}}");

                // Cached products are cleared before any branch runs, including the branch that
                // sends nothing.
                ClearDataBeforeFetchingProducts();
                // When neither MyResource nor ExploreView is visible, activation is posted only if
                // class or teacher resources are visible. Otherwise no request or event follows.
                // ExploreView wins whenever it is visible, whatever the MyResource flag says.
                if (!ComponentVisibilityManager.Instance.MyResourceVisibility && !ComponentVisibilityManager.Instance.ExploreViewVisibility) {
                    if (ComponentVisibilityManager.Instance.ClassResourceVisibility || ComponentVisibilityManager.Instance.TeacherResourceVisibility)
                        GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, sbActivation.ToString(), OnTeacherProductActivationResponse(strUserName, strToken), null);
                }
                else if (ComponentVisibilityManager.Instance.MyResourceVisibility && !ComponentVisibilityManager.Instance.ExploreViewVisibility) {
                    GetMyResourceData(strToken, sbActivation.ToString(), strUserName);
                }
                else if (ComponentVisibilityManager.Instance.ExploreViewVisibility) {
                    CallExploreViewMethods(strUserName, strToken);
                }
            } catch (Exception exp) {
                HandleException.ExceptionLogging(Config.LogFile, "ActivateTeacherProducts() " + exp.Message, exp.StackTrace, Config.WriteLog);
                SendServiceError((int)ServiceErrorCode.RUNTIME_ERROR, "COD105: ", true);
            }
        }

        private void ClearDataBeforeFetchingProducts() {
            // Resets myResourcesDict to null and the shared product string to empty, so the fetch
            // that follows starts with no cached product data.
            myResourcesDict = null;
            CommonUtil._strProducts = string.Empty;
        }

        public void GetLearnerProducts(string strUserName, string strToken, string strReaderVersion) {
            try {
                _strUserName = strUserName;
                if (!Network.IsAvailable) {
                    // When offline, the learner handler still receives a response. The empty
                    // string passes the Length test unchanged in OnResponseReceived, so
                    // LearnerProductsResponseReceived gets an empty payload before the connection
                    // error is sent.
                    OnResponseReceived(LearnerProductsResponseReceived).DynamicInvoke(string.Empty);
                    SendServiceError((int)ServiceErrorCode.CONNECTION_ERROR);
                    return;
                }

                var assembly = Assembly.GetExecutingAssembly();
                StringBuilder sbActivation = new StringBuilder();

                sbActivation.Append("{activation:{\"deviceType\" :\"" + Config.DeviceType + "\",");
                sbActivation.Append("\"uuid\" :\"" + Network.MACAddress + "\",");
                sbActivation.Append("\"appVersion\" :\"" + assembly.GetName().Version.ToString() + "\",");
                sbActivation.Append("\"osVersion\" :\"" + Environment.OSVersion.ToString().Replace(" ", "_") + "\",");
                sbActivation.Append("\"tenant\" :\"" + Config.Tenant + "\",");
                sbActivation.Append("\"appId\" :\"" + Config.AppID + "\",");
                sbActivation.Append("\"deviceName\" :\"" + Environment.MachineName + "\",");
                sbActivation.Append("\"userName\" :\"" + EscapeJsonValue(strUserName) + "\",");
                sbActivation.Append("\"readerVersion\" :\"" + EscapeJsonValue(strReaderVersion) + "\"}}");


                ClearDataBeforeFetchingProducts();
                // Unlike the teacher path, activation is posted here whenever neither MyResource
                // nor ExploreView is visible, with no check of class or teacher visibility. The
                // reply goes to the same teacher activation handler.
                if (!ComponentVisibilityManager.Instance.MyResourceVisibility && !ComponentVisibilityManager.Instance.ExploreViewVisibility) {
                    GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, sbActivation.ToString(), OnTeacherProductActivationResponse(strUserName, strToken), null);
                }
                else if (ComponentVisibilityManager.Instance.MyResourceVisibility && !ComponentVisibilityManager.Instance.ExploreViewVisibility) {
                    GetMyResourceData(strToken, sbActivation.ToString(), strUserName);
                }
                else if (ComponentVisibilityManager.Instance.ExploreViewVisibility) {
                    CallExploreViewMethods(strUserName, strToken);
                }
            } catch (Exception exp) {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager::GetLearnerProducts() " + exp.Message, exp.StackTrace, Config.WriteLog);
                SendServiceError((int)ServiceErrorCode.RUNTIME_ERROR, "COD105: ", true);
            }
        }
    }
}
