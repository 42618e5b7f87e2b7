/*
 * Builds request URLs for product, resource, filter, analytics, class-code, version, configuration
 * and account calls, mostly by substituting bracketed placeholders in Config templates. Each URL
 * then goes to GetResponseFromRESTServices or, for calls that send a body,
 * GetResponseFromRESTServicesWithPostData, together with a callback for the reply. Some methods
 * pass a member handler wrapped by OnResponseReceived(...), while others forward the caller's
 * Action<dynamic> unchanged. Every public method catches its exceptions and logs them through
 * HandleException.ExceptionLogging with Config.LogFile and Config.WriteLog instead of throwing.
 * Several methods first check Network.IsAvailable and return silently when it is false.
 */
using System;
using System.Net;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.utils;


namespace evranex.com.magic.model
{
	public partial class ServiceManager
	{
		/// <summary>
		/// Turns the raw reply into a Product before handing it to the caller, so
		/// OnResponseReceived receives a typed object rather than the dynamic reply.
		/// </summary>
		public void GetProductData(string strProductID, string token, string strUserName, Action<Product> OnResponseReceived)
		{
			try 
			{
				Action<dynamic> OnProductResponseReceived = delegate(dynamic dynObj)
				{
					try
					{
						// An empty or null reply ends here without calling OnResponseReceived, so
						// the caller gets no callback at all in that case.
						if( dynObj == null || (dynObj != null && Convert.ToString(dynObj) == ""))
							return;
			
						// Only the first entry of the productdetail array is used. A missing
						// property or an empty array throws here, and the outer catch below logs
						// it.
						dynamic responseObject = dynObj.productdetail[0];
						Product productData = null;
						// This inner try covers both the conversion and the caller's callback, so
						// an exception thrown inside the caller's own handler is also caught and
						// logged here.
						try
						{
							productData = GetProductMetadata(responseObject);
							OnResponseReceived(productData);
						}catch(Exception ex){
							HandleException.ExceptionLogging(Config.LogFile, "GetProductData() " + ex.Message, ex.StackTrace, Config.WriteLog);
						}
					}
					catch(Exception e){
						HandleException.ExceptionLogging(Config.LogFile, "GetProductData() " + e.Message, e.StackTrace, Config.WriteLog);
					}
				};

				// String.Replace is case-sensitive, so the template must spell "[productids]" in
				// lower case exactly, unlike "[PRODUCTID]" in the resource templates. A null
				// argument makes Replace remove its placeholder, and values are inserted without
				// URL encoding.
				string strURL = Config.ProductDetailURL
					.Replace("[productids]", strProductID)
					.Replace("[tenant]", Config.Tenant)
					.Replace("[USERNAME]", strUserName)
					.Replace("[TOKEN]", token);

				// The reply is handled by the local delegate above, not by OnResponseReceived
				// directly.
				GetResponseFromRESTServices(strURL, OnProductResponseReceived);

			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetProductData() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void GetProductResourcesInfo(string strID, string strToken)
		{
			try
			{
				string strURL = Config.ProductResourcesURL
					.Replace("[PRODUCTID]", strID)
					.Replace("[TOKEN]", strToken);

				// The reply is routed to OnProductResourcesInfoReceived through the wrapper that
				// OnResponseReceived returns.
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnProductResourcesInfoReceived));
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetProductResourcesInfo() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetProductResourcesSubmitToTeacherInfo(string strID, string strToken, string strUserName)
		{
			try
			{
				string strURL = Config.ProductResourcesSubmitToTeacherURL
					.Replace("[PRODUCTID]", strID)
					.Replace("[TOKEN]", strToken)
					.Replace("[USERNAME]", strUserName);

				// Failures here are logged under the same "GetProductResourcesInfo()" prefix as
				// the method above, so log lines from the two methods look alike.
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnProductResourcesSubmitToTeacherInfoReceived));
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetProductResourcesInfo() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		/// <summary>
		/// OnCompleteHandler comes back in the reply's event arguments, so the caller can tell its
		/// own reply from the others.
		/// </summary>
		public void DeleteProductResourceFromServer(string strURL, Delegate OnCompleteHandler = null)
		{
			try
			{
				// OnCompleteHandler is handed to the wrapper together with the delete handler. It
				// defaults to null when the caller does not need to match its reply.
				Action<dynamic> dlgDeleteProductResourceResponse = OnResponseReceived(OnProducteResoureceDelete, OnCompleteHandler);
				// The caller supplies the complete URL, and the request is posted with an empty
				// body.
				GetResponseFromRESTServicesWithPostData(strURL,"", dlgDeleteProductResourceResponse);
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: DeleteProductResourceFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetFilterInfoFromServer(string strToken)
		{
			try
			{
				string strURL = Config.FilterURL.Replace("[TOKEN]", strToken);
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnFilterInfoFetched));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetFilterInfoFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetUserFilterFromServer(string strToken)
		{
			try
			{
				
				// The caller's token fills "[USERTOKEN]", while "[TOKEN]" always gets the
				// application-wide Config.ApiAccessToken.
				string strURL = Config.GetUserFilterURL
					.Replace("[USERTOKEN]", strToken)
					.Replace("[TOKEN]", Config.ApiAccessToken);
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnUserFilterInfoFetched));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetFilterInfoFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// These four analytics methods take a ready-made URL from the caller and differ only in
		/// which member handler receives the reply.
		/// </summary>
		public void GetAnalyticsBookReadStatusFromServer(string strURL)
		{
			try
			{
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnAnalyticsBookReadStatusReceived));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetAnalyticsBookReadStatusFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetExploreAnalyticsBookReadStatusFromServer(string strURL)
		{
			try
			{
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnExploreAnalyticsBookReadStatusReceived));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetExploreAnalyticsBookReadStatusFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void GetAnalyticsDetailsFromServer(string strURL)
		{
			try
			{
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnAnalyticsDetailsReceived));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetAnalyticsDetailsFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetExploreAnalyticsDetailsFromServer(string strURL)
		{
			try
			{
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnExploreAnalyticsDetailsReceived));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetExploreAnalyticsDetailsFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
	
		public void GetRedeemCodeInfoFromServer(string accessCode, string token)
		{
			try
			{
				// With no token or no network, this returns before building a URL, and nothing is
				// sent, logged or called back.
				if(string.IsNullOrEmpty(token) || !Network.IsAvailable)
					return;

				// Replace runs on Config.RedeemCodeURL before the concatenation, so that template
				// is relative and Config.DomainURL is prefixed afterwards. Config.JoinClassURL
				// below is used without a prefix.
				string strURL = Config.DomainURL + Config.RedeemCodeURL
					.Replace("[ACCESS_CODE]", accessCode)
					.Replace("[TOKEN]", token);

				GetResponseFromRESTServicesWithPostData(strURL,"", OnResponseReceived(OnRedeemCodeResponseReceived));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetRedeemCodeInfoFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetJoinClassInfoFromServer(string accessCode, string token)
		{
			try
			{
				if(string.IsNullOrEmpty(token) || !Network.IsAvailable)
					return;

				string strURL = Config.JoinClassURL
					.Replace("[ACCESS_CODE]", accessCode)
					.Replace("[TOKEN]", token);

				GetResponseFromRESTServicesWithPostData(strURL,"", OnResponseReceived(OnJoinClassResponseReceived));
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetJoinClassInfoFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
	
		/// <summary>
		/// The parameter named OnResponseReceived hides the member OnResponseReceived method inside
		/// this method, so the caller's callback is passed straight through.
		/// </summary>
		public void ValidateLatestAppVersionFromServer(string strVersion, Action<dynamic> OnResponseReceived)
		{
			try
			{
				if(!Network.IsAvailable)
					return;

				// Config.AppID fills "[APPID]" and the caller's version string fills "[VERSION]",
				// so the server receives the version being checked.
				string strURL = Config.AppUpgradeURL
					.Replace("[APPID]", Config.AppID)
					.Replace("[VERSION]", strVersion);
				GetResponseFromRESTServices(strURL, OnResponseReceived);
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ValidateLatestAppVersionFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetNucleiInfoFromServer(Action<dynamic> OnResponseReceived)
		{
			try
			{
				if(!Network.IsAvailable)
					return;

				// Config.NucleiInfoURL is used exactly as configured, with no substitution.
				GetResponseFromRESTServices(Config.NucleiInfoURL, OnResponseReceived);
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetNucleiInfoFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void FetchReaderConfigJSON(string strToken, Action<dynamic> OnResponseReceived)
		{
			try
			{
				// When offline, nothing is sent and OnResponseReceived is never called, so the
				// caller must not wait on it.
				if (Network.IsAvailable)
				{
					string strReaderConfigURL = Config.ReaderConfigURL
						.Replace("[DEVICE_TYPE]", Config.DeviceType)
						.Replace("[TOKEN]", strToken);
					GetResponseFromRESTServices(strReaderConfigURL, OnResponseReceived);
				}
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchReaderConfigJSON() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void FetchNucleiConfigJSON(string strUsername, string token, Action<dynamic> OnResponseReceived)
		{
			try
			{
				if (Network.IsAvailable)
				{
					// The username and token are appended to the query string as given, with no
					// URL encoding.
					string strNucleiConfigURL = Config.DomainURL 
						+ "services/configuration/getSchoolConfig.json?userName=" + strUsername 
						+ "&token=" + token;

					GetResponseFromRESTServices(strNucleiConfigURL, OnResponseReceived);
				}
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchNucleiConfigJSON() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void FetchLRSDetailsJSON(string strUserToken, Action<dynamic> OnResponseReceived)
		{
			try
			{
				if (Network.IsAvailable)
				{
					// Only the user token is passed. The endpoint path is fixed here rather than
					// read from Config.
					string strURL = Config.DomainURL 
						+ "/api/admin/scrom/getLRSDetails.json?userToken=" + strUserToken;
					
					GetResponseFromRESTServices(strURL, OnResponseReceived);
				}
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchLRSDetailsJSON() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void FetchCourseLRSDetailsJSON(WebHeaderCollection headers ,Action<dynamic> OnResponseReceived)
		{
			try
			{
				if (Network.IsAvailable)
				{
					// Here the tenant URL and Config.CourseLRSDetailsURL are joined with "/", and
					// the caller's headers are sent through the overload that accepts a
					// WebHeaderCollection.
					string strURL = Config.KeaTenantUrl
						+"/" + Config.CourseLRSDetailsURL;
					GetResponseFromRESTServices(strURL, OnResponseReceived,headers);
				}
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchCourseLRSDetailsJSON() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}	

		public void SavePssUserNamePassword(string strURL, string strJSON, Action<dynamic> OnResponseReceived)
		{
			try
			{
				// The caller's JSON string is posted unchanged as the request body to the URL the
				// caller supplies.
				GetResponseFromRESTServicesWithPostData(strURL, strJSON, OnResponseReceived);
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: SavePssUserNamePassword() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void GetuserProviderInfo(string strURL, Action<dynamic> OnUserProviderInfoReceived)
		{
			try
			{
				// This is a plain pass-through: the reply goes to the caller's delegate with no
				// parsing.
				GetResponseFromRESTServices(strURL, OnUserProviderInfoReceived);
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetuserProviderInfo() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void ValidatePssToolID(string strURL, Action<dynamic> OnResponseReceived)
		{
			try
			{
				GetResponseFromRESTServices(strURL, OnResponseReceived);
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: ValidatePssToolID() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		public void UpdateServerOnDownloadComplete(string strURL, string strPostData)
		{
			try
			{
				// The empty callback drops the reply, so callers learn nothing about success.
				// Failures thrown before or during sending are still logged below.
				Action<dynamic> OnResponseReceived = delegate(dynamic dynObj)
				{
					
				};
				GetResponseFromRESTServicesWithPostData(strURL, strPostData, OnResponseReceived);
			}
			catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: UpdateServerOnDownloadComplete() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void GetMyResourceData(string strToken, string postData, string strUserName)
		{
			try
			{
				if (Network.IsAvailable)
				{
					string strURL = Config.MyResourceURL.Replace("[TOKEN]", strToken);
					// postData is not sent with this request. It is captured in the callback along
					// with the token and username so the reply handler receives them.
					GetResponseFromRESTServices(strURL, OnMyResourcesResponseReceived(strToken, postData, strUserName));
				}
			}catch (Exception e) 
			{
				HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetMyResourceData() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}
		
		/// <summary>
		/// Each call returns a new delegate that closes over the three arguments, so concurrent
		/// requests keep their own context. The delegate forwards the reply and that context to
		/// OnMyResourcesResponse.
		/// </summary>
		Action<dynamic> OnMyResourcesResponseReceived(string strToken, string postData, string strUserName)
		{
			Action<dynamic> OnMyResourcesResponseReceived = delegate(dynamic dynObj)
			{
				OnMyResourcesResponse(dynObj, strToken, postData, strUserName);
			};

			return OnMyResourcesResponseReceived;

		}	

	}
	
}
