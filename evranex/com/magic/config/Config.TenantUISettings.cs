/*
 * Loads tenant branding and sign-in settings from the JSON file at TenantUISettings into static
 * Config members: names, support email, legal page links, visibility flags and links for several
 * external login options, and a company config link. A missing or empty file, or JSON that parses
 * to null, leaves every value as it was.
 */
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.IO;

namespace evranex.com.magic.config
{
    public static partial class Config
    {
        public static void InitializeValuesFromJson()
        {
            try
            {
                if (File.Exists(TenantUISettings))
                {
                    string jsonContents = File.ReadAllText(TenantUISettings);
                    if (!string.IsNullOrEmpty(jsonContents))
                    {
                        // With no target type, Json.NET returns tokens, so each member lookup
                        // yields a token, or null when the key is absent, and .Value unwraps the
                        // primitive.
                        dynamic dynData = JsonConvert.DeserializeObject(jsonContents);
                        if (dynData != null)
                        {
                            // Assignments run in order, and a missing key makes .Value throw, so
                            // members set before it keep their new values while later ones stay
                            // unchanged.
                            CompanyName = dynData.companyName.Value;
                            SupportEmail = dynData.supportEmailId.Value;
                            Tenant = dynData.tenantName.Value;
                            CustomerName = dynData.customerName.Value;
                            AboutUsUrl = dynData.aboutUs.Link.Value;
                            PrivacyPolicyUrl = dynData.privacyPolicy.Link.Value;
                            TermsOfUseUrl = dynData.termsOfUse.Link.Value;
                            CopyrightUrl = dynData.copyright.Link.Value;
                            // The runtime converts the JSON value to the field's type here, and a
                            // type mismatch throws into the catch below.
                            _bGoogleLogInVisibility = dynData.googleClassRoomLogIn.Visibility.Value;
                            GoogleLoginURL = dynData.googleClassRoomLogIn.Link.Value;
                            _bCleverLogInVisibility = dynData.cleverLogIn.Visibility.Value;
                            CleverURL = dynData.cleverLogIn.Link.Value;
                            CleverRedirectURI = dynData.cleverLogIn.RedirectURI.Value;
                            _bClassLinkLogInVisibility = dynData.classLinkLogIn.Visibility.Value;
                            ClassLinkLogInURL = dynData.classLinkLogIn.Link.Value;
                            _bGG4LLogInVisibility = dynData.gg4lLogIn.Visibility.Value;
                            GG4LLogInURL = dynData.gg4lLogIn.Link.Value;
                            _bShowTermsOfUse = dynData.termsOfUse.Visibility.Value;
                            CompanyConfigURL = dynData.companyConfig.Link.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its stack trace and not rethrown, so callers cannot
                // tell whether loading succeeded.
                HandleException.ExceptionLogging(LogFile, "Config.cs :: InitializeValuesFromJson() " + ex.Message, ex.StackTrace, WriteLog);
            }
        }
    }
}
