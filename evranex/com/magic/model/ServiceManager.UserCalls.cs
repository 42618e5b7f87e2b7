/*
 * Builds and sends the user-level REST calls of ServiceManager: notifications, assessment and
 * assignment counts and feedback, privacy, profile, PDFTron annotations and settings, password
 * reset, annotation sync, profile image, reader download and master key. Most public methods
 * return at once when Network.IsAvailable is false. Otherwise they fill placeholders in a Config
 * URL template, may add a JSON body and auth headers, and pass everything to
 * GetResponseFromRESTServices or its post-data variant. Results come back through the handler
 * wrapped by OnResponseReceived, not as return values. Exceptions raised while building or sending
 * are logged through HandleException, and the notification and reader calls also report them
 * through SendServiceError.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.Collections.Generic;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.utils;

namespace evranex.com.magic.model
{
	public partial class ServiceManager
	{
		#region Private Functions

		/// <summary>
		/// Must run on a thread that pumps a dispatcher loop, normally the UI thread, because
		/// Dispatcher.CurrentDispatcher returns or creates the calling thread's dispatcher and
		/// queued work runs only when that thread pumps. Both loads are queued, so the method
		/// returns at once. The Normal-priority library load is processed before the
		/// Background-priority explore search, which waits until higher-priority work is drained.
		/// </summary>
		private void CallExploreViewMethods(string strUserName, string strToken)
		{
			Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
			{
				// The argument order is token first, then user name, which is the reverse of this
				// method's parameters.
				GetExploreLibraryProducts(strToken, strUserName);

			}), DispatcherPriority.Normal);

			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
			{
				//Get Explore Contents from Server
				var ufList = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ?
														CommonUtil.UserSelectedFilters.ToArray() : null;
				GetExploreProducts(0, CommonUtil.ExploreProductsPaginationCount, CommonUtil.SearchText, "explore", Config.SubTab, strToken, ufList, "title", null, false, strUserName);

			}));
		}

		#endregion Private Functions

		#region Public Functions

		#region Notification

		public void GetNotifications(string strUserName, string strToken)
		{
			try
			{
				// When offline, nothing is sent, no handler runs and no error is reported, so the
				// caller gets no signal at all.
				if (!Network.IsAvailable) { return; }

				// Placeholders are filled with plain String.Replace, so values go in exactly as
				// given; a null value removes the placeholder instead of throwing.
				string strURL = Config.NotificationsURL.Replace("[USERNAME]", strUserName).Replace("[TOKEN]", strToken);
				// The notifications arrive later in NotificationsResponseReceived through the
				// OnResponseReceived wrapper.
				GetResponseFromRESTServices(strURL, OnResponseReceived(NotificationsResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetNotifications() " + e.Message, e.StackTrace, Config.WriteLog);
				// Unlike the count and feedback calls, a notification failure is also reported as
				// a service error, not just logged.
				SendServiceError(Errors.SOME_ERROR_OCCURRED, "COD105: ", true); //Notification Error
			}
		}
		#endregion Notification

		#region Assessment And Assessment V2 And Assignment V1 Info & Feedback

		/// <summary>
		/// Gets the assignments count for "ASSESSMENT"(V1)  type and "Assign" type
		/// </summary>
		/// <param name="strToken"></param>
		public void GetAssessmentAssignmentCount(string strToken)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// Only the token is substituted, and no headers are sent.
				string strURL = Config.GetAssessmentAssignmentCount.Replace("[TOKEN]", strToken);
				GetResponseFromRESTServices(strURL, OnResponseReceived(GetAssessmentAssignmentCountResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAssessmentAssignmentCount() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// Gets the assignment v2 Count
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="tenant"></param>
		/// <param name="jwtToken"></param>
		public void GetAssignmentV2Count(string userName, string tenant,string jwtToken)
		{
			try
			{
				// Calls that need a JWT are skipped entirely when the token is null or empty, just
				// like being offline.
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				// The template is appended to Config.HttpStatus, so it holds only the part after
				// that prefix; the V1 and assessment templates are used as complete URLs.
				string strURL = Config.HttpStatus + Config.AssignmentV2CountURL.Replace("[USERNAME]", userName)
															   .Replace("[TENANT]", tenant);
				var headerCollection = new WebHeaderCollection();
				// The JWT is the raw Authorization value with no "Bearer " prefix, unlike the
				// profile calls further down.
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServices(strURL, OnResponseReceived(GetAssignmentV2CountResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAssignmentV2Count() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// Gets assessment V2 Count
		/// </summary>
		/// <param name="jwtToken"></param>
		public void GetAssessmentV2Count(string jwtToken)
		{
			try
			{
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				// For assessment V2 the JWT goes in the URL rather than in a header.
				string strURL = Config.AssessmentV2CountURL.Replace("[JWTTOKEN]", jwtToken);

				// Sent as a POST with an empty body, because only the post-data variant is used
				// for this endpoint.
				GetResponseFromRESTServicesWithPostData(strURL, "", OnResponseReceived(GetAssessmentV2CountResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAssessmentV2Count() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// Gets assignment V2  feedback
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="tenant"></param>
		/// <param name="jwtToken"></param>
		/// <param name="assignmentId"></param>
		public void GetAssignmentV2Feedback(string userName, string tenant, string jwtToken, string assignmentId)
		{
			try
			{
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				// The three placeholders are distinct, so the order of the Replace calls does not
				// change the result.
				string strURL = Config.HttpStatus + Config.AssignmentV2FeedbackURL
													.Replace("[ASSIGNMENTID]", assignmentId)
													.Replace("[USERNAME]", userName)
													.Replace("[TENANT]", tenant);

				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServices(strURL, OnResponseReceived(OnAssignmentV2FeedbackResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAssignmentV2Feedback() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// Gets assignment V1 feedback
		/// </summary>
		/// <param name="token"></param>
		/// <param name="tenant"></param>
		/// <param name="jwtToken"></param>
		/// <param name="assignmentId"></param>
		public void GetAssignmentV1Feedback(string token, string tenant, string jwtToken, string assignmentId)
		{
			try
			{
				// The guard tests jwtToken, which only feeds the header, while the URL is built
				// from token.
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				string strURL = Config.AssignmentV1FeedbackURL.Replace("[TOKEN]", token)
														.Replace("[ASSIGNMENTID]", assignmentId)
														.Replace("[TENANT]", tenant);
				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServices(strURL, OnResponseReceived(OnAssignmentV1FeedbackResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAssignmentV1Feedback() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// Gets assessment V2 feedback
		/// </summary>
		/// <param name="jwtToken"></param>
		/// <param name="assessmentId"></param>
		/// <param name="userGuid"></param>
		public void GetAssessmentV2Feedback(string jwtToken, string assessmentId, string userGuid)
		{
			try
			{
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				// As with the V2 count, the JWT is placed in the URL, and the body carries the
				// identifiers.
				string strURL = Config.AssessmentV2FeedbackURL.Replace("[JWTTOKEN]", jwtToken);

				var sb = new System.Text.StringBuilder();
				// The JSON is written by hand, the assessment id goes under the key
				// "assignmentId", and the tenant comes from Config.Tenant. For example, ids "A1"
				// and "g1" with tenant "t" give {"object":
				// {"assignmentId":"A1","tenant":"t","userGuid":"g1"}}.
				sb.Append("{\"object\": {\"assignmentId\":\"");
				sb.Append(assessmentId);
				sb.Append("\",\"tenant\":\"");
				sb.Append(Config.Tenant);
				sb.Append("\",\"userGuid\":\"");
				sb.Append(userGuid);
				sb.Append("\"}}");

				GetResponseFromRESTServicesWithPostData(strURL, sb.ToString(), OnResponseReceived(OnAssessmentV2FeedbackResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAssessmentV2Feedback() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// Save Assessment Order
		/// </summary>
		/// <param name="token"></param>
		/// <param name="assessmentId"></param>
		/// <param name="userName"></param>
		public void SaveAssessmentOrderForUser(string token, string assessmentId, string userName)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				string strURL = Config.SaveAssessmentOrderURL.Replace("[TOKEN]", token);

				var saveAssessment = new System.Text.StringBuilder();
				saveAssessment.Append("{\"object\": {\"assignmentId\":\"");
				saveAssessment.Append(assessmentId);
				saveAssessment.Append("\",\"userName\":\"");
				saveAssessment.Append(userName);
				saveAssessment.Append("\",\"status\":\"");
				// The status is fixed at IN_PROGRESS, so this call can only mark an assessment as
				// started.
				saveAssessment.Append("IN_PROGRESS");
				saveAssessment.Append("\"}}");

				GetResponseFromRESTServicesWithPostData(strURL, saveAssessment.ToString(), OnResponseReceived(OnSaveAssessmentOrderForUserResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "SaveAssessmentOrderForUser() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		#endregion Assessment And Assessment V2 And Assignment V1 Info & Feedback

		#region Privacy

		public void GetUserPrivacy(string token)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				string strURL = Config.GetUserPrivacyURL.Replace("[TOKEN]", token);
				GetResponseFromRESTServices(strURL, OnResponseReceived(GetUserPrivacyResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetUserPrivacy() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void SaveUserPrivacy(string tenantId, string token)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// The object is serialized with Json.NET, and accept is always true, so this call
				// can only record acceptance, never withdrawal.
				var saveUserPrivacy = new SaveUserPrivacyData();
				saveUserPrivacy.tenantId = tenantId;
				saveUserPrivacy.accept = true;
				saveUserPrivacy.privacyType = "privacy";

				string strURL = Config.SaveUserPrivacyURL.Replace("[TOKEN]", token);
				var jsonInput = JsonConvert.SerializeObject(saveUserPrivacy);
				GetResponseFromRESTServicesWithPostData(strURL, jsonInput, OnResponseReceived(SaveUserPrivacyResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "SaveUserPrivacy() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		#endregion Privacy

		#region Profile

		public void GetProfileData(string guid, string keaTenantId, string keaToken)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// Profile calls send the tenant in an X-TENANT-ID header and the token with a
				// "Bearer " prefix.
				string strURL = Config.GetProfileDataURL.Replace("[GUID]", guid);
				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("X-TENANT-ID", keaTenantId);
				headerCollection.Add("Authorization", "Bearer " + keaToken);

				GetResponseFromRESTServices(strURL, OnResponseReceived(OnProfileDataResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetProfileData() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void UpdateProfileData(string guid, string keaTenantId, string keaToken,
			List<int> gradeIds, List<int> subjectIds, List<int> languageIds, string firstName, string lastName)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				string strURL = Config.UpdateProfileDataURL.Replace("[GUID]", guid);

				// A null list leaves its key out, and an empty list sends []. For example, "Ann",
				// "Lee", grades [1,2], subjects null and languages empty give
				// {"firstName":"Ann","lastName":"Lee","userGrade":[1,2],"userLanguage":[],"userGuid":"<guid>"}.
				var sb = new System.Text.StringBuilder();
				sb.Append("{\"firstName\":\"");
				sb.Append(firstName);
				sb.Append("\",\"lastName\":\"");
				sb.Append(lastName);
				sb.Append("\"");

				if (gradeIds != null)
				{
					// Each id is written with ToString, so the array holds bare JSON numbers.
					string strGrades = string.Join(",", gradeIds.Select(n => n.ToString()).ToArray());
					sb.Append(",\"userGrade\":");
					sb.Append("[" + strGrades + "]");
				}

				if (subjectIds != null)
				{
					string strSubjects = string.Join(",", subjectIds.Select(n => n.ToString()).ToArray());
					sb.Append(",\"userSubject\":");
					sb.Append("[" + strSubjects + "]");
				}

				if (languageIds != null)
				{
					string strLanguages = string.Join(",", languageIds.Select(n => n.ToString()).ToArray());
					sb.Append(",\"userLanguage\":");
					sb.Append("[" + strLanguages + "]");
				}

				sb.Append(",\"userGuid\":\"");

				sb.Append(guid);
				sb.Append("\"}");

				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("X-TENANT-ID", keaTenantId);
				headerCollection.Add("Authorization", "Bearer " + keaToken);

				GetResponseFromRESTServicesWithPostData(strURL, sb.ToString(), OnResponseReceived(OnProfileUpdateResponseReceived),
					headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "UpdateProfileData() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void ChangeProfilePassword(string currentPassword, string newPassword, string userGuid, string key,
			string keaTenantId, string keaToken)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// The URL is fixed, and the user is identified only by userGuid and key in the
				// body.
				string strURL = Config.ChangeProfilePasswordURL;

				var sb = new System.Text.StringBuilder();
				sb.Append("{\"currentPassword\":\"");
				sb.Append(currentPassword);
				sb.Append("\",\"newPassword\":\"");
				sb.Append(newPassword);
				sb.Append("\",\"userGuid\":\"");
				sb.Append(userGuid);
				sb.Append("\",\"key\":\"");
				sb.Append(key);
				sb.Append("\"}");

				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("X-TENANT-ID", keaTenantId);
				headerCollection.Add("Authorization", "Bearer " + keaToken);

				GetResponseFromRESTServicesWithPostData(strURL, sb.ToString(),
					OnResponseReceived(OnProfileChangePasswordResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "ChangeProfilePassword() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		#endregion Profile

		#region PDFTron

		public void GetAnnotationsPDFTron(string jwtToken, string productID, string courseID = "", string artifactID = "", string libraryType = "")
		{
			try
			{
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				// Extra parameters are appended starting with "&", so they only form a valid query
				// if the configured path already contains "?".
				string strURL = Config.HttpStatus + Config.AuthServer + Config.GetAnnotationsPDFTronURL;
				// Course and artifact ids are used only when the course TOC is open and
				// libraryType equals "kea_library" exactly (case-sensitive); every other case,
				// including the default "", sends productId. A null libraryType throws here and is
				// caught and logged.
				if (Config.IsCourseTocOpen)
				{
					if (libraryType.Equals("kea_library"))
					{
						strURL = strURL + "&courseId=" + courseID + "&courseArtifactId=" + artifactID;
					}
					else
					{
						strURL = strURL + "&productId=" + productID;
					}
				}
				else
				{
					strURL = strURL + "&productId=" + productID;
				}

				var headerCollection = new WebHeaderCollection();
				// The tenant header comes from Config.KeaTenantID, not from a parameter, and the
				// JWT is sent without a prefix.
				headerCollection.Add("X-TENANT-ID", Config.KeaTenantID);
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServices(strURL, OnResponseReceived(OnPDFTronAnnotationsResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetAnnotationsPDFTron() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void SyncAnnotationsPDFTron(string jwtToken, string parmas)
		{
			try
			{
				// Unlike the other PDFTron calls, there is no token check, and the caller's parmas
				// string is posted unchanged as the body.
				if (!Network.IsAvailable) { return; }

				string strURL = Config.HttpStatus + Config.AuthServer + Config.SyncAnnotationsPDFTronURL;

				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("X-TENANT-ID", Config.KeaTenantID);
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServicesWithPostData(strURL, parmas, OnResponseReceived(OnPDFTronSyncAnnotationsResponseReceived),
					headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "SyncAnnotationsPDFTron() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void GetPDFTronUserConfig(string jwtToken)
		{
			try
			{
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				// Get and Set use the same URL; only the request kind (plain request versus
				// post-data) tells them apart.
				string strURL = Config.HttpStatus + Config.AuthServer + Config.PDFTronUserConfigURL;

				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("X-TENANT-ID", Config.KeaTenantID);
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServices(strURL, OnResponseReceived(OnPDFTronUserConfigResponseReceived), headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetPDFTronUserConfig() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void SetPDFTronUserConfig(string jwtToken, string layoutMode)
		{
			try
			{
				if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken)) { return; }

				string strURL = Config.HttpStatus + Config.AuthServer + Config.PDFTronUserConfigURL;

				var configs = new global::model.com.magic.model.Configs();
				configs.LayoutMode = layoutMode;

				var userConfigData = new global::model.com.magic.model.PDFTronUserConfig();
				// Serialized twice: the Configs object becomes a JSON string held in
				// UserConfiguration, then the whole wrapper is serialized, so the configuration
				// appears as an escaped string inside the outer JSON.
				userConfigData.UserConfiguration = JsonConvert.SerializeObject(configs);
				var userConfig = JsonConvert.SerializeObject(userConfigData);

				var headerCollection = new WebHeaderCollection();
				headerCollection.Add("X-TENANT-ID", Config.KeaTenantID);
				headerCollection.Add("Authorization", jwtToken);

				GetResponseFromRESTServicesWithPostData(strURL, userConfig, OnResponseReceived(OnPDFTronSaveUserConfigResponseReceived),
					headerCollection);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "SetPDFTronUserConfig() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void GetPDFTronFeatures(string tenantId)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// Only the tenant id is substituted, and no auth headers are sent.
				string strURL = Config.PDFTronFeaturesURL.Replace("[TENANT_ID]", tenantId);
				GetResponseFromRESTServices(strURL, OnResponseReceived(OnPDFTronFeaturesResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "GetPDFTronFeatures() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		#endregion PDFTron

		/// <summary>
		/// Forget Password request sent to server
		/// </summary>
		/// <param name="strUserNameEmailId"></param>
		/// <param name="strTenant"></param>
		public void SendForgetPasswordRequest(string strUserNameEmailId, string strTenant)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// Either a user name or an email can fill the same [USERNAME] placeholder.
				string strURL = Config.ForgetPasswordURL.Replace("[USERNAME]", strUserNameEmailId).Replace("[TENANT]", strTenant);
				GetResponseFromRESTServices(strURL, OnResponseReceived(ForgetPasswordResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "SendForgetPasswordRequest() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void UpdateNotificationItemReadStatus(string strUserName, string strToken, string strID, bool bRead)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				var sb = new System.Text.StringBuilder();
				sb.Append("{\"object\": {\"userName\":\"");
				sb.Append(strUserName);
				sb.Append("\",\"notificationId\":\"");
				sb.Append(strID);
				sb.Append("\",\"isRead\":\"");
				// The bool becomes "true" or "false" in lower case, but it is sent as a quoted
				// JSON string, not as a JSON boolean.
				sb.Append(bRead.ToString().ToLower());
				sb.Append("\"}}");

				// The token is added as a query parameter rather than through a template
				// placeholder.
				GetResponseFromRESTServicesWithPostData(Config.NotificationsReadStatusUpdateURL + "?token=" + strToken, sb.ToString(),
					OnResponseReceived(NotificationReadStatusUpdatedResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "UpdateNotificationItemReadStatus() " + e.Message, e.StackTrace, Config.WriteLog);
				SendServiceError(Errors.SOME_ERROR_OCCURRED, "COD105: ", true); //Notification Error
			}
		}

		public void UpdateNotificationMarkasAllReadStatus(string strUserName, string strToken)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				// Replace is case-sensitive, so the template must contain exactly "[TOKEN]" and
				// "[userName]". The body is empty, and the shared read-status handler receives the
				// response.
				GetResponseFromRESTServicesWithPostData(Config.NotificationreadAllUnreadNotifications
					.Replace("[TOKEN]", strToken)
					.Replace("[userName]", strUserName), "",
					OnResponseReceived(NotificationReadStatusUpdatedResponseReceived));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "UpdateNotificationMarkasallReadStatus() " + e.Message, e.StackTrace, Config.WriteLog);
				SendServiceError(Errors.SOME_ERROR_OCCURRED, "COD105: ", true); //Notification Error
			}
		}

		public void UpdateProductDataOnServer(string strData, string token, string tenant, Delegate OnCompleteHandler)
		{
			try
			{
				// When offline, the completion handler still runs with no arguments so that
				// callers waiting on it can go on. A handler that needs parameters makes
				// DynamicInvoke throw, and that exception is caught and logged below.
				if (!Network.IsAvailable)
				{
					if (OnCompleteHandler != null)
						OnCompleteHandler.DynamicInvoke();

					return;
				}

				string strURL = Config.AnnotationSyncURL.Replace("[TOKEN]", token).Replace("[TENANT]", tenant); ;
				// The caller's handler is passed to OnResponseReceived along with
				// UpdateProductDataResponseRecieved.
				GetResponseFromRESTServicesWithPostData(strURL, strData, OnResponseReceived(UpdateProductDataResponseRecieved,
																							OnCompleteHandler));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "UpdateProductDataOnServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void SyncProductDataWithServer(string strUserName, string strContentId, string token, Delegate OnCompleteHandler)
		{
			try
			{
				// Same offline rule as UpdateProductDataOnServer: the completion handler is
				// invoked directly and no request is made.
				if (!Network.IsAvailable)
				{
					if (OnCompleteHandler != null)
						OnCompleteHandler.DynamicInvoke();
					return;
				}

				// The tenant is taken from Config.Tenant rather than from a parameter.
				string strURL = Config.AnnotationGetURL.Replace("[CONTENTID]", strContentId).Replace("[USERNAME]", strUserName).Replace("[TOKEN]", token)
																		.Replace("[TENANT]", Config.Tenant);
				GetResponseFromRESTServices(strURL, OnResponseReceived(SyncProductDataWithServerResponseRecieved,
																			OnCompleteHandler));
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "SyncProductDataWithServer() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		public void FetchProfileImage(string strTenant, string strWidth, string strHeight, string strUserName)
		{
			try
			{
				// Creates the user resource folder first so the later download has a target
				// directory; this method does not check Network.IsAvailable.
				if (!Directory.Exists(Config.UserResourcePath))
				{
					Directory.CreateDirectory(Config.UserResourcePath);
				}

				// For example, tenant "t", width "80", height "80" and user "u" give
				// ProfileURL?tenant=t&wd=80&ht=80&userName=u, with values inserted unencoded.
				var sb = new System.Text.StringBuilder();
				sb.Append(Config.ProfileURL);
				sb.Append("?");
				sb.Append("tenant=");
				sb.Append(strTenant);
				sb.Append("&");
				sb.Append("wd=");
				sb.Append(strWidth);
				sb.Append("&");
				sb.Append("ht=");
				sb.Append(strHeight);
				sb.Append("&");
				sb.Append("userName=");
				sb.Append(strUserName);

				// The same URL is used twice: once as a REST request with content type
				// application/json for FetchProfileImageResponseReceived, and once as a file
				// download to Config.ProfileImagePath.
				GetResponseFromRESTServices(sb.ToString(), OnResponseReceived(FetchProfileImageResponseReceived), "application/json");

				//Download profile image
				StartAsynchronousDownload(sb.ToString(), Config.ProfileImagePath, "ProfileImage", false);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "FetchProfileImage() " + e.Message, e.StackTrace, Config.WriteLog);
			}
		}

		/// <summary>
		/// The parameter named OnResponseReceived hides the method of that name inside this body,
		/// so the caller's action is passed through directly instead of being wrapped.
		/// </summary>
		public void DownloadLatestReader(string strReaderName, string strVersion, Action<object> OnResponseReceived)
		{
			try
			{
				if (!Network.IsAvailable) { return; }

				var sb = new System.Text.StringBuilder();
				sb.Append("{\"downloadSrvArg\":{\"readerVersion\":\"");
				sb.Append(strVersion);
				// deviceVersion is always "desktop" and version is always "1"; only the reader
				// type, reader version and Config.Tenant vary.
				sb.Append("\",\"deviceVersion\":\"desktop");
				sb.Append("\",\"readerType\":\"");
				sb.Append(strReaderName);
				sb.Append("\",\"tenant\":\"");
				sb.Append(Config.Tenant);
				sb.Append("\",\"version\":\"1");
				sb.Append("\"}}");

				GetResponseFromRESTServicesWithPostData(Config.ReaderURL, sb.ToString(), OnResponseReceived);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(Config.LogFile, "DownloadLatestReader() " + e.Message, e.StackTrace, Config.WriteLog);
				// Passes false where the notification errors pass true.
				SendServiceError(Errors.SOME_ERROR_OCCURRED, "COD105: ", false);
			}
		}

		/// <summary>
		/// To activate learner's products
		/// </summary>
		/// <param name="dynObj"></param>
		/// <param name="strUserName"></param>
		/// <param name="token"></param>
		public void ActivateLearnerProducts(dynamic dynObj, string strUserName, string token)
		{
			// Forwards to OnProductActivationResponse with no network check and no request built
			// here.
			OnProductActivationResponse(dynObj, strUserName, token);
		}

		public void GetMasterKey()
		{
			// The device is identified by Network.MACAddress. There is no network check and no
			// try/catch, so any exception reaches the caller.
			string strURL = Config.KeyServer.Replace("[DEVICETYPE]", Config.DeviceType).Replace("[UUID]", evranex.com.utils.Network.MACAddress)
											.Replace("[TENANT]", Config.Tenant).Replace("[APPID]", evranex.com.magic.config.Config.AppID);
			GetResponseFromRESTServices(strURL, OnResponseReceived(OnMasterKeyReceived));
		}

		#endregion Public Functions
	}
}
