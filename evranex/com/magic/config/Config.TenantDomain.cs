/*
 * Holds tenant-specific settings on the static Config class. UpdateTenantDomainConfigInfo builds
 * base URLs from host names by adding a protocol prefix and a trailing slash, stores keys and
 * tokens, and passes filter, tenant and service-URL data to helper setters before running
 * application and student-portal configuration. HttpStatus is assigned first because the server
 * and API URLs are built from it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace evranex.com.magic.config
{
	public static partial class Config
	{
		public static void Load()
		{
			SetApplicationConfiguration();
		}

        public static void UpdateSyncProductResourcesStatus(bool bFlag)
        {
            // A single flag drives both sync settings, so they cannot be set to different values
            // here.
            SyncProductResources = bFlag;
            SyncProductResourcesTeacherSubmission = bFlag;
        }

    public static void UpdateTenantDomainConfigInfo(string strServerURL, string strAssignmentImageURL, string strConsumerKey, string strTenant, string strNuclieServerURL, bool httpsEnabled, bool studentPortalV2Enabled, dynamic contentMetaFilterList, string apiHostName, string apiAccessToken, dynamic keaTenantConfig, dynamic serviceUrls, string amzS3UrlPath, bool autoAssignWithMeta, string pdfTronLicenseKey, string hexEncodedAesKey)
		{
            HttpStatus = httpsEnabled ? "https://" : "http://";
            ServerURL = _strServer = HttpStatus + strServerURL + "/";
			DomainURL = ServerURL;
            AmzS3UrlPath = amzS3UrlPath;
			// The assignment image URL always uses https, whatever httpsEnabled says.
			AssignmentsImageURL = _strStaticContentServer = "https://" + strAssignmentImageURL + "/";
			ConsumerKey = _strConsumerKey = strConsumerKey;
			Tenant = strTenant;
			NucleiServerURL = _strNucleiServer = strNuclieServerURL;
			_strExploreServicePrimaryDomain = HttpStatus + apiHostName + "/";
			ApiAccessToken = apiAccessToken;
			SetContentMetaFilters(contentMetaFilterList);
            SetKeaTenantConfig(keaTenantConfig);
            SetServiceUrls(serviceUrls);
			SetApplicationConfiguration();
			ConfigureStudentPortal(studentPortalV2Enabled);
			AutoAssignWithMeta = autoAssignWithMeta;
			PDFTronLicenseKey = pdfTronLicenseKey;
            HexEncodedAesKey = hexEncodedAesKey;
		}

        /// <summary>
        /// A null argument changes nothing; unknown keys are ignored, and a repeated key lets the
        /// later entry win.
        /// </summary>
        private static void SetServiceUrls(dynamic serviceUrls)
        {
            if (serviceUrls != null)
            {
                foreach (var service in serviceUrls)
                {
                    if (service.key == "course-service")
                    {
                        // Unlike the other two services, the course domain is stored without an
                        // added trailing slash.
                        CoursePrimaryDomain = service.value;
                    }
                    else if (service.key == "auth-server")
                    {
                        AuthServer = string.Concat(service.value, "/");
                    }
                    else if (service.key == "assignment-service")
                    {
                        AssignmentV2ServiceDomain = string.Concat(service.value, "/");
                    }
                }
            }
        }
	}
}
