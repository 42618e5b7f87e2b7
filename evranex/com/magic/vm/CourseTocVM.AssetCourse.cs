/*
 * Builds one AssetCourse from a dynamically typed asset record, copying each field as a string
 * through GetValue. It defaults the reader theme values, chooses the printable and downloadable
 * flags by library type, and asks GetAssetCourseLinkURL for the link. As a side effect, each call
 * can clear the shared hideDownloadAllButton field, so the result of that flag depends on every
 * asset processed so far.
 */
using MvvmFoundation.Wpf;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Speech.Synthesis;
using System.Speech.Synthesis.TtsEngine;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Web;
using FocusVMLib;
using NAudio.Wave;
using Ionic.Zip;
using Newtonsoft.Json;
using System.ComponentModel;


namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
        private AssetCourse GetAssetCourse(dynamic assetCourse, bool isPrintable, bool isDownlodable)
        {
            // A new object is made on every call, so nothing carries over between assets except
            // the hideDownloadAllButton field.
            AssetCourse assetCoursee = new AssetCourse();
            String value = String.Empty;
            assetCoursee.Id = GetValue((string)Convert.ToString(assetCourse._id));
            assetCoursee.CreatedBy = GetValue((string)Convert.ToString(assetCourse.createdBy));
            assetCoursee.UpdatedBy = GetValue((string)Convert.ToString(assetCourse.updatedBy));

            assetCoursee.UpdatedAt = GetValue((string)Convert.ToString(assetCourse.updatedAt));
            assetCoursee.CreatedAt = GetValue((string)Convert.ToString(assetCourse.createdAt));
            assetCoursee.TenantId = GetValue((string)Convert.ToString(assetCourse.tenantId));
            assetCoursee.Version = GetValue((string)Convert.ToString(assetCourse.version));
            assetCoursee.Status = GetValue((string)Convert.ToString(assetCourse.status));
            // The asset type is stored upper-cased, so later checks must not compare it against
            // lower-case literals without converting it first.
            assetCoursee.AssetType = GetValue((string)Convert.ToString(assetCourse.assetType)).ToUpper();
            assetCoursee.Size = GetValue((string)Convert.ToString(assetCourse.size));
            assetCoursee.MimeType = GetValue((string)Convert.ToString(assetCourse.mimeType));
            assetCoursee.Path = GetValue((string)Convert.ToString(assetCourse.path));
            assetCoursee.Filename = GetValue((string)Convert.ToString(assetCourse.filename));
            assetCoursee.OriginalFileName = GetValue((string)Convert.ToString(assetCourse.originalFileName));
            // The coalesce substitutes an empty string when the record's value is null, before
            // conversion.
            assetCoursee.OriginalFileDownloadPath = GetValue((string)Convert.ToString(assetCourse.originalFileDownloadPath ?? string.Empty));
            assetCoursee.UploadStatusEnum = GetValue((string)Convert.ToString(assetCourse.uploadStatusEnum));
            assetCoursee.LikeCount = GetValue((string)Convert.ToString(assetCourse.likeCount));
            assetCoursee.PageNumberCount = GetValue((string)Convert.ToString(assetCourse.pageNumberCount));
            assetCoursee.OriginalAssetType = GetValue((string)Convert.ToString(assetCourse.originalAssetType));
            assetCoursee.OriginalMimeType = GetValue((string)Convert.ToString(assetCourse.originalMimeType));
            assetCoursee.WebSteamingPath = GetValue((string)Convert.ToString(assetCourse.webSteamingPath));
            assetCoursee.Title = GetValue((string)Convert.ToString(assetCourse.title));
            assetCoursee.Description = GetValue((string)Convert.ToString(assetCourse.description));
            assetCoursee.LibraryTypeEnum = GetValue((string)Convert.ToString(assetCourse.libraryTypeEnum));
            assetCoursee.ProductId = GetValue((string)Convert.ToString(assetCourse.productId));
            assetCoursee.ContentVersion = GetValue((string)Convert.ToString(assetCourse.contentVersion));


            // The reader theme values come from the mac desktop fields of the record and bypass
            // GetValue.
            value = Convert.ToString(assetCourse.readerThemeMacDesktopId);
            // A null or empty theme id becomes "0", so a record without readerThemeMacDesktopId
            // yields ReaderThemeID "0", never empty.
            assetCoursee.ReaderThemeID = string.IsNullOrEmpty(value) ? "0" : value;
            value = Convert.ToString(assetCourse.readerThemeMacDesktopVersion);
            assetCoursee.ReaderThemeVersion = string.IsNullOrEmpty(value) ? "0" : value;
            assetCoursee.ContentAesKey = GetValue((string)Convert.ToString(assetCourse.contentAesKey));
            assetCoursee.AesKey = GetValue((string)Convert.ToString(assetCourse.aesKey ?? string.Empty));
            assetCoursee.ThumbnailVersion = GetValue((string)Convert.ToString(assetCourse.thumbnailVersion));
            // Unlike the string fields, this is converted straight to a boolean without GetValue.
            assetCoursee.ForceUpdate = Convert.ToBoolean((assetCourse.forceUpdate));

            // The comparison lower-cases the library type first, so "MB_LIBRARY" and "mb_library"
            // both match.
            if (assetCoursee.LibraryTypeEnum.ToLower().Equals("mb_library"))
            {
                // For this library type, the record's own flags win and the method's arguments are
                // ignored.
                assetCoursee.IsPrintable = Convert.ToBoolean((assetCourse.isPrintable));
                assetCoursee.IsDownloadable = Convert.ToBoolean((assetCourse.isDownloadable));
            }
            else
            {
                // For every other library type, the caller's values are used as given.
                assetCoursee.IsPrintable = isPrintable;
                assetCoursee.IsDownloadable = isDownlodable;
            }
            // The raw record is passed, not the filled object, so the link is derived from the
            // source data.
            assetCoursee.LinkURL = GetAssetCourseLinkURL(assetCourse);

            // AssetType was upper-cased earlier, so it is lower-cased again here to match these
            // four literals.
            if (assetCoursee.AssetType.ToLower() == "scorm" || assetCoursee.AssetType.ToLower() == "scorm_course" || assetCoursee.AssetType.ToLower() == "activity" || assetCoursee.AssetType.ToLower() == "template")
            {
                // The flag is only ever lowered here, never raised, so once it is false it stays
                // false for later assets.
                if (hideDownloadAllButton)
                {
                    // Take three assets of type scorm processed in turn, with links "a", then
                    // empty, then "b". The first keeps the flag true, the second clears it, and
                    // the third leaves it false because this branch is skipped.
                    hideDownloadAllButton = !String.IsNullOrEmpty(assetCoursee.LinkURL);
                }
            }

            return assetCoursee;
        }
    }
}
