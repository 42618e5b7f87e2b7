/*
 * Turns course table-of-contents data into Product objects and prepares the launch settings used
 * to open course items. GetCourse loads a course's contents, from the server when the network is
 * available and otherwise from the local course table, and hands the parsed JSON to
 * OnResponseReceived. ConvertJsonToProduct builds a Product from either an AssetCourse record or a
 * bare CourseToc, filling every field it does not read with a fixed default. The Set*Params
 * methods read the first AssetCourse of a CourseToc into shared view-model state (pdftronParams,
 * scormAndActivityParams, LinkURL, PdftronAppUrl, TocId), which later getters such as
 * GetPdfTronParams read back, so a Set call must come before its getter.
 */
using evranex.com.magic.downloader;
using evranex.com.magic.vo;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.utils;
using HtmlAgilityPack;
using System.Security.Policy;
using System.Net;
using System.Diagnostics;

namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
        #region Methods
        /// <summary>
        /// Reads properties.linkURL from a dynamic JSON course entry and returns an empty string,
        /// not null, when either properties or linkURL is missing.
        /// </summary>
        private string GetAssetCourseLinkURL(dynamic assetCourse)
        {
            string assetCourseLinkURL = string.Empty;
            if (assetCourse.properties != null && assetCourse.properties.linkURL != null)
            {
                assetCourseLinkURL = (string)assetCourse.properties.linkURL;
            }
            return assetCourseLinkURL;
        }

        /// <summary>
        /// Takes the data branch when an AssetCourse is given, reading ID, theme, key and version
        /// from it and the name and TOC id from toc; when data is null, toc must be a CourseToc,
        /// which supplies ID, name and type. Fields after the if/else are set the same way in both
        /// branches.
        /// </summary>
        private Product ConvertJsonToProduct(AssetCourse data, dynamic toc)
        {
            Product product = new Product();
            string tmpValue = string.Empty;

            if (data != null)
            {
                // The comparison is case-insensitive, so "MB_Library" also matches. In that branch
                // the product ID comes from ProductId and LibraryType is left unset; any other
                // library type uses Id and is tagged "kea_library".
                if(data.LibraryTypeEnum.ToLower().Equals("mb_library"))
                {
                    tmpValue = data.ProductId;
                }
                else
                {
                    tmpValue = data.Id;
                    product.LibraryType = "kea_library";
                    // GetMBID writes MBID onto the product itself and returns it, so this
                    // assignment stores the same value again.
                    product.MBID = GetMBID(data, product);
                }

                product.ID = GetValue(tmpValue);

                product.TocID = toc._id;

                tmpValue = toc.title;
                product.Name = GetValue(tmpValue);

                tmpValue = data.AssetType;
                product.Type = GetProductType(tmpValue);

                tmpValue = data.Description;
                product.Description = GetValue(tmpValue);

                tmpValue = data.ReaderThemeID;
                // An empty or null theme ID becomes "0"; for example, a ReaderThemeID of "" is
                // stored as "0". The theme version and thumbnail version below follow the same
                // rule.
                product.ReaderThemeID = string.IsNullOrEmpty(tmpValue) ? "0" : tmpValue;

                tmpValue = data.ReaderThemeVersion;
                product.ReaderThemeVersion = string.IsNullOrEmpty(tmpValue) ? "0" : tmpValue;

                tmpValue = data.ThumbnailVersion;
                product.ThumbnailVersion = string.IsNullOrEmpty(tmpValue) ? "0" : tmpValue;

                tmpValue = data.ContentAesKey;
                product.Key = GetValue(tmpValue);

                product.ProductServerPath = string.Empty;
                product.Version = data.ContentVersion;
                product.ForceUpdate = data.ForceUpdate;
                product.IsPrintable = data.IsPrintable;
                product.IsDownloadable = data.IsDownloadable;
            }
            else
            {
                // With no AssetCourse there is no version, key or description, so these get empty
                // or "0" defaults, and the server path comes from the TOC item according to its
                // type.
                CourseToc item = toc as CourseToc;

                tmpValue = item.Id;
                product.ID = GetValue(tmpValue);

                product.TocID = item.Id;

                tmpValue = item.Title;
                product.Name = GetValue(tmpValue);

                tmpValue = item.Type;
                product.Type = GetProductType(tmpValue);

                product.Description = string.Empty;
                // GetProductServerPath needs product.Type, so it has to run after Type is set
                // above.
                product.ProductServerPath = GetProductServerPath(product, item);
                product.Version = string.Empty;
                product.ForceUpdate = false;
                product.ReaderThemeID = "0";
                product.ReaderThemeVersion = "0";
                product.Key = string.Empty;
                product.ThumbnailVersion = "0";
            }

            product.Author = string.Empty;
            product.ListImagePath = string.Empty;
            product.GridImagePath = string.Empty;
            product.ThumbnailHeight = 0;
            product.ThumbnailWidth = 0;
            product.ISBN10 = string.Empty;
            product.ISBN13 = string.Empty;
            product.LaunchToolId = "0";
            product.LaunchToolType = string.Empty;
            // LaunchToolType was set to an empty string on the line above, so this flag is true
            // exactly when the product type is SSO_APP.
            product.PssUpdatePswdVisibility = product.Type.Equals(ProductType.SSO_APP) &&
                                                       !product.LaunchToolType.ToLower().Equals("sso tile");
            product.ReadingLevel = string.Empty;
            // ReadingLevel has just been set to an empty string, so ShowReadingLevelInfo is always
            // false here.
            product.ShowReadingLevelInfo = (product.ReadingLevel != null && product.ReadingLevel.Trim() != string.Empty) ?
                true : false;
            product.UDID = Network.MACAddress;
            product.IsProductExtracted = false;
            product.IsArchivable = true;
            product.ManageSessionData = true;
            product.CollectionChangable = true;
            product.RenderMetadata = string.Empty;
            product.SysDate = string.Empty;
            product.SubStartDate = string.Empty;
            product.SubExpiryDate = string.Empty;
            product.ProductOrder = "0";
            product.OptionalUpdate = false;
            // The analytics and annotation flags are true only for BOOK products, and then only
            // when ComponentVisibilityManager enables the matching component.
            product.BookInfoAnalyticsVisbility = product.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;
            product.BookInfoAnnotationVisbility = product.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility;
            product.UpdateType = ContentUpdateType.AWS3;
            product.KeyWords = string.Empty;
            product.ResourceType = ResourceType.Product;
            product.Folder = false;
            product.Parent = "";
            product.Favourite = false;
            product.Assigned = false;
            product.Genre = string.Empty;
            product.LexileLevel = string.Empty;
            product.DraReadingLevel = string.Empty;
            product.GuidedReadingLevel = string.Empty;
            product.Language = string.Empty;
            product.GradeFrom = string.Empty;
            product.GradeTo = string.Empty;
            product.GradeLevel = string.Empty;
            product.BookType = string.Empty;
            product.Publisher = string.Empty;
            product.ReadingEarly = string.Empty;
            product.TCMReadingLevel = string.Empty;
            product.Subject = string.Empty;
            product.Subject2 = string.Empty;
            product.AgeFrom = string.Empty;
            product.AgeTo = string.Empty;
            product.Visible = Visibility.Collapsed;
            // Links the product to the course most recently loaded through GetCourse, which sets
            // CourseId.
            product.CourseId = CourseId;
            return product;
        }

        /// <summary>
        /// Overwrites MBID only when ProductId is not null; otherwise it returns whatever MBID the
        /// product already held.
        /// </summary>
        private string GetMBID(AssetCourse data, Product objProduct)
        {
            if(data.ProductId != null)
            {
                objProduct.MBID = data.ProductId;
            }
            return objProduct.MBID;
        }

        /// <summary>
        /// Sets the path on the product as well as returning it. LINK and BrightcoveVideo use the
        /// TOC item's LinkURL, ASSESSMENT builds a path from Config, and every other type gets an
        /// empty string.
        /// </summary>
        private string GetProductServerPath(Product objProduct, CourseToc item)
        {
            if (objProduct.Type == ProductType.LINK ||
                objProduct.Type == ProductType.BrightcoveVideo)
            {
                objProduct.ProductServerPath = item.LinkURL;
            }
            else if (objProduct.Type == ProductType.ASSESSMENT)
            {
                // When ServerURL is empty, an assessment's path is not assigned here, and the
                // product's current value is returned.
                if (!string.IsNullOrEmpty(Config.ServerURL))
                {
                    Uri TenantDomain = new Uri(Config.ServerURL);

                    if (Config.AssessmentV2Enable)
                    {
                        // With assessment V2 enabled, only the assessment ID is stored, not a full
                        // URL.
                        objProduct.ProductServerPath = item.AssessmentId;
                    }
                    else
                    {
                        objProduct.ProductServerPath = "" + Config.ServerURL + "/static/assessment/rendering/index.html?lsType=web&domain=" + TenantDomain.Host + "/&domainprotocol=" + TenantDomain.Scheme + "&tenant=" + Config.Tenant + "&assignmentID=" + item.AssessmentId + "&username=" + LoginVM.Instance.UserName + "&ws=true&integrated=true&lang=en&showHeader=false";
                    }
                }
            }
            else
            {
                objProduct.ProductServerPath = string.Empty;
            }
            return objProduct.ProductServerPath;
        }

        /// <summary>
        /// Returns null when the download or parsing throws, or when offline with no stored copy of
        /// the course. CourseId is set first so later product conversions are tagged with this
        /// course even when loading fails.
        /// </summary>
        public Course GetCourse(string courseID, string courseTitle)
        {
            Course courseItem = null;
            CourseId = courseID;
            if (Network.IsAvailable)
            {
                // The configured CourseURL template holds {course-id} and [TOKEN] placeholders,
                // which are replaced with the course ID and the login token.
                string reqUrl = Config.HttpStatus + Config.CoursePrimaryDomain + "/" + Config.CourseURL.Replace("{course-id}", courseID).Replace("[TOKEN]", LoginVM.Instance.Token);
                try
                {
                    WebHeaderCollection webHeaderCollection = new WebHeaderCollection();
                    // The JWT and tenant headers are sent with the request along with the token in
                    // the URL.
                    webHeaderCollection.Add("Authorization", LoginVM.Instance.JWTToken);
                    webHeaderCollection.Add("X-TENANT-ID", Config.KeaTenantID);
                    using (var client = new WebClientWithTimeout())
                    {
                        client.Headers = webHeaderCollection;
                        // A null proxy means the request goes straight to the server, without a
                        // system proxy.
                        client.Proxy = null;
                        var response = client.DownloadData(reqUrl);
                        // Decodes the response bytes with the client's Encoding setting rather
                        // than a charset from the response.
                        string jsonResponse = client.Encoding.GetString(response);
                        courseItem = OnResponseReceived(JsonConvert.DeserializeObject(jsonResponse), courseTitle);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged; courseItem stays null and is returned to the caller.
                    HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: GetCourse() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
            else if (CourseExistInDB(courseID))
            {
                // Offline fallback: the course JSON stored in the local table is parsed by the
                // same OnResponseReceived path as a live response.
                string result = FetchInfoFromCourseTocTable(courseID);
                courseItem = OnResponseReceived(JsonConvert.DeserializeObject(result), courseTitle);
            }
            return courseItem;
        }

        /// <summary>
        /// Serializes pdftronParams to JSON text and Base64-encodes it, so it shows the values from
        /// the last SetPDFTronParams call that passed its type check.
        /// </summary>
        public string GetPdfTronParams()
        {
            return CommonUtil.Base64Encode(pdftronParams.ToString());
        }

        public void SetPDFTronParams(CourseToc toc, ProductType type)
        {
            // Only Document, Media, PDF and IMAGE items are handled, and only while the PDFTron
            // web viewer is enabled; otherwise pdftronParams and PdftronAppUrl keep their previous
            // values.
            if ((type == ProductType.Document || type == ProductType.Media || type == ProductType.PDF || type == ProductType.IMAGE) && Config.PDFTRONWebViewerEnabled)
            {
                // Uses only the first AssetCourse entry, so toc.AssetCourse must have at least one
                // element.
                AssetCourse linkData = toc.AssetCourse[0];

                pdftronParams = new JObject();
                pdftronParams.Add("hostName", Config.AuthServer);
                pdftronParams.Add("jwtToken", LoginVM.Instance.JWTToken);
                pdftronParams.Add("courseId", courseId);
                // The document URL is the asset's Path joined directly to its Filename, with no
                // separator added.
                pdftronParams.Add("pdfUrl", linkData.Path + linkData.Filename);
                pdftronParams.Add("isDownloadable", isDownloadable);
                pdftronParams.Add("isPrintable", isPrintable);
                pdftronParams.Add("isPasswordProtected", true);
                pdftronParams.Add("aesKey", linkData.AesKey);
                pdftronParams.Add("fileExtension", "pdf");
                pdftronParams.Add("tenantUrl", Config.ServerURL);
                pdftronParams.Add("tenantId", Config.KeaTenantID);
                pdftronParams.Add("title", System.Web.HttpUtility.UrlEncode(linkData.Title));
                pdftronParams.Add("serialKey", pdftronWebLicense);
                pdftronParams.Add("originalContentUrl", linkData.OriginalFileDownloadPath);

                // Case-insensitive check. An "mb_library" asset is identified by its product ID,
                // with documentSource "product"; any other asset by its content ID, with
                // documentSource "course". The viewer URL's id parameter follows the same split,
                // using the product ID or the TOC id.
                if (linkData.LibraryTypeEnum.ToLower().Equals("mb_library"))
                {
                    pdftronParams.Add("productId", linkData.ProductId);
                    pdftronParams.Add("documentSource", "product");
                    PdftronAppUrl = (pdftronAppUrl + "?id=" + linkData.ProductId);
                }
                else
                {
                    pdftronParams.Add("contentId", linkData.Id);
                    pdftronParams.Add("documentSource", "course");
                    PdftronAppUrl = (pdftronAppUrl + "?id=" + toc.Id);
                }
            }
        }
        /// <summary>
        /// LinkURL is cleared on every call, so it is empty afterwards unless a matching type has a
        /// non-empty link.
        /// </summary>
        public void SetScormAndActivityTemplateParams(CourseToc toc, ProductType type)
        {
            LinkURL = string.Empty;
            // SCORM, ACTIVITY, Swf and SwfScorm items read the first AssetCourse entry, so
            // AssetCourse must not be empty for these types.
            if ((type == ProductType.SCORM || type == ProductType.ACTIVITY || type == ProductType.Swf || type == ProductType.SwfScorm))
            {
                AssetCourse linkData = toc.AssetCourse[0];
                if (!string.IsNullOrEmpty(linkData.LinkURL))
                {
                    LinkURL = linkData.LinkURL;
                    // Swf items only record the TOC id and build no launch parameters.
                    if (type == ProductType.Swf)
                    {
                        TocId = toc.Id;
                    }
                    else
                    {
                        Uri cloudFrontUrl = new Uri(cloudfrontDomain);

                        // The player URL uses the CloudFront host with the configured scheme, and
                        // a new GUID is added as sapphireVersion each time, so every call gives a
                        // different URL.
                        ScormAndActivityLaunchURL = Config.HttpStatus + cloudFrontUrl.Host +
                                     "/static/scormplayer/SCORM-player.html?deviceType=android&version=234567&sapphireVersion="
                                     + Guid.NewGuid().ToString();

                        scormAndActivityParams = new JObject();
                        scormAndActivityParams.Add("appUrl", Config.ServerURL + "assessment-app/");
                        scormAndActivityParams.Add("courseId", CourseId);
                        scormAndActivityParams.Add("courseUrl", LinkURL);
                        scormAndActivityParams.Add("iframeJwtToken", LoginVM.Instance.JWTToken);
                        scormAndActivityParams.Add("productId", toc.Id);
                        scormAndActivityParams.Add("scormUrl", ScormAndActivityLaunchURL);
                        string domainUrl = Config.DomainURL.Substring(0, Config.DomainURL.LastIndexOf('/'));
                        scormAndActivityParams.Add("courseAppUrl", domainUrl);
                        scormAndActivityParams.Add("coursePlayerThemingUrl", "playerTheme");

                        scormAndActivityParams.Add("readSpeaker", readSpeakerSupportCourseHtmlContent);
                        scormAndActivityParams.Add("readSpeakerClientId", readSpeakerClientId);
                        scormAndActivityParams.Add("readSpeakerUrl", readSpeakerUrl);
                    }
                }
            }
        }

        /// <summary>
        /// Sets only LinkURL, and only for Swf items whose first AssetCourse has a non-empty link;
        /// for any other type LinkURL is left empty.
        /// </summary>
        public void SetTemplateParams(CourseToc toc, ProductType type)
        {
            LinkURL = string.Empty;
            if ((type == ProductType.Swf))
            {
                AssetCourse linkData = toc.AssetCourse[0];
                if (!string.IsNullOrEmpty(linkData.LinkURL))
                {
                    LinkURL = linkData.LinkURL;
                }
            }
        }
        #endregion
    }
}
