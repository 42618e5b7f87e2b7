/*
 * Builds a Product from one dynamic JSON product record and merges in what the local database
 * already holds for the same product ID. It returns null when the record has no productId, when
 * its cart or thumbnail image is not a valid URL, or when a downloadable type has no valid
 * download path. Most missing string fields become empty or "0" rather than null. The stored row
 * decides the content key, the stored version and the optional or forced update flags. As a side
 * effect, each call overwrites the manager's serverDate and _strSysDate fields.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using evranex.com.utils;
namespace evranex.com.magic.model
{
	public partial class ServiceManager
	{
		/// <summary>
		/// bUpdateKey lets the record's contentAesKey replace the key, but only while Syncing is
		/// false; otherwise the stored key is used, or an empty one when no usable row exists.
		/// </summary>
		private Product ConvertJsonToProduct(dynamic data, bool bUpdateKey)
		{
			Product product = new Product();
			// productId is the only required text field, and the product is dropped without it.
			string text = data.productId;
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			product.ID = text;
			text = data.title;
			product.Name = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.author;
			product.Author = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.cartImage;
			// A missing or invalid cart image URL discards the whole product, not just the image.
			if (string.IsNullOrEmpty(text) || !CommonUtil.IsValidUrl(text))
			{
				return null;
			}
			product.ListImagePath = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.thumnailImage;
			if (string.IsNullOrEmpty(text) || !CommonUtil.IsValidUrl(text))
			{
				return null;
			}
			product.GridImagePath = (string.IsNullOrEmpty(text) ? string.Empty : text);
			// Missing thumbnail dimensions become 0.
			product.ThumbnailHeight = (int)(data.thumbnailImgHgt ?? 0);
			product.ThumbnailWidth = (int)(data.thumbnailImgWdt ?? 0);
			text = data.description;
			product.Description = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.isbn10;
			product.ISBN10 = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.isbn13;
			product.ISBN13 = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.productType;
			product.Type = this.GetProductType(text);
			text = data.launchToolId;
			product.LaunchToolId = (string.IsNullOrEmpty(text) ? "0" : text);
			text = data.launchToolType;
			product.LaunchToolType = (string.IsNullOrEmpty(text) ? "" : text);
			// The password-update option shows only for SSO_APP products whose launch tool type is
			// not "sso tile", compared without regard to case.
			product.PssUpdatePswdVisibility = (product.Type.Equals(ProductType.SSO_APP) && !product.LaunchToolType.ToLower().Equals("sso tile"));
			text = data.readingLevel;
			product.ReadingLevel = (string.IsNullOrEmpty(text) ? string.Empty : text);
			// Whitespace-only reading levels count as absent, so the info is hidden.
			product.ShowReadingLevelInfo = (product.ReadingLevel != null && product.ReadingLevel.Trim() != string.Empty);
			product.UDID = Network.MACAddress;
			// downloadPath is read as a token's Value; an absent token gives empty text.
			text = ((data.downloadPath != null) ? data.downloadPath.Value : string.Empty);
			// These types never get a server path.
			if (product.Type == ProductType.SSO_APP || product.Type == ProductType.StudyTrail || product.Type == ProductType.Archive || product.Type == ProductType.Media)
			{
				product.ProductServerPath = string.Empty;
			}
			else if (product.Type == ProductType.WEB_LINK)
			{
				// A WEB_LINK without webLinkProduct leaves ProductServerPath at its default.
				if (data.webLinkProduct != null)
				{
					string text2 = data.webLinkProduct.weblinkUrl ?? string.Empty;
					product.ProductServerPath = (string.IsNullOrEmpty(text2) ? string.Empty : text2);
				}
			}
			else
			{
				// Any other type must carry a valid download URL or the product is dropped.
				if (string.IsNullOrEmpty(text) || !CommonUtil.IsValidUrl(text))
				{
					return null;
				}
				// The final path combines the product ID, the MAC address and several Config
				// values through CreateProductDownloadPath.
				product.ProductServerPath = (!string.IsNullOrEmpty(data.downloadPath.Value) ? this.CreateProductDownloadPath(product.ID, Network.MACAddress, data.downloadPath.Value, Config.AppID, Config.DeviceType, Config.Tenant, Config.DownloadPath) : string.Empty);
			}
			product.IsProductExtracted = false;
			product.IsArchivable = true;
			product.ManageSessionData = true;
			product.CollectionChangable = true;
			text = data.renderMetadata;
			product.RenderMetadata = string.IsNullOrEmpty(text) ? string.Empty : text;
			if (data.sysDate != null)
			{
				// The server date is shared state: the last converted product's sysDate, or the
				// current time if absent, wins.
				DateTime datetime = this.serverDate = data.sysDate;
				product.SysDate = (string.IsNullOrEmpty(datetime.ToString()) ? string.Empty : this.GetFormatedDateTimeString(datetime));
				this._strSysDate = product.SysDate;
			}
			else
			{
				DateTime datetime = this.serverDate = DateTime.Now;
				product.SysDate = this.GetFormatedDateTimeString(datetime);
				this._strSysDate = product.SysDate;
			}
			if (data.subStartDate != null)
			{
				DateTime datetime = data.subStartDate;
				product.SubStartDate = (string.IsNullOrEmpty(datetime.ToString()) ? string.Empty : this.GetFormatedDateTimeString(datetime));
			}
			if (data.subExpiryDate != null)
			{
				DateTime datetime = data.subExpiryDate;
				product.SubExpiryDate = (string.IsNullOrEmpty(datetime.ToString()) ? string.Empty : this.GetFormatedDateTimeString(datetime));
			}
			text = data.productOrder;
			// An empty or zero order becomes the largest short value, so "0" yields "32767".
			// Non-numeric text makes Convert.ToInt32 throw.
			product.ProductOrder = ((!string.IsNullOrEmpty(text) && Convert.ToInt32(text) != 0) ? text : short.MaxValue.ToString());
			// Presence is detected by searching the serialized record's text for the property
			// name.
			if (data.ToString().Contains("filterList"))
			{
				product.ListProductFilters = new List<ProductFilters>();
				foreach (dynamic obj in data.filterList)
				{
					ProductFilters item = new ProductFilters(obj.name.Value.ToString(), obj.range.Value.ToString());
					product.ListProductFilters.Add(item);
				}
			}
			bool flag = false;
			bool flag2 = false;
			text = data.contentVersion;
			text = (string.IsNullOrEmpty(text) ? "" : text);
			// Only the first row of the Products table for this ID is used.
			DataSet dataSet = DatabaseManager.Instance.FetchProductInfo(product.ID);
			DataTable dataTable = dataSet.Tables["Products"];
			string text3 = data.contentAesKey;
			string text4;
			// With no row or an empty stored Version, the stored version is treated as empty.
			if ((dataTable.Rows.Count == 0) || string.IsNullOrEmpty(dataTable.Rows[0]["Version"].ToString()))
			{
				text4 = "";
				product.Key = (!string.IsNullOrEmpty(text3) && !this.Syncing && bUpdateKey) ? text3 : string.Empty;
			}
			else
			{
				text4 = dataSet.Tables["Products"].Rows[0]["Version"].ToString().Trim();
				// If the JSON key is not allowed or is missing, the stored ProductAuth is decoded
				// and used instead.
				product.Key = ((!string.IsNullOrEmpty(text3) && !this.Syncing && bUpdateKey) ? text3 : this.DecodeData(dataSet.Tables["Products"].Rows[0]["ProductAuth"].ToString().Trim()));
			}
			if (dataTable.Rows.Count > 0)
			{
				if (dataTable.Rows.Count != 0 && !string.IsNullOrEmpty(dataTable.Rows[0]["OptionalUpdate"].ToString()))
				{
					// Stored flags are encoded strings that must decode to "True" or "False" for
					// Convert.ToBoolean.
					flag = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(dataSet.Tables["Products"].Rows[0]["OptionalUpdate"].ToString()));
				}
				if (dataTable.Rows.Count != 0 && !string.IsNullOrEmpty(dataTable.Rows[0]["ForceUpdate"].ToString()))
				{
					flag2 = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(dataSet.Tables["Products"].Rows[0]["ForceUpdate"].ToString()));
				}
			}
			// No update flags apply when the product is not stored, not downloaded, or content
			// update notifications are off.
			if (dataSet.Tables["Products"].Rows.Count == 0 || dataTable.Rows[0]["IsProductDownloaded"].ToString().Trim().ToUpper().Equals("NO") || !Config.ContentUpdateNotification)
			{
				product.OptionalUpdate = false;
				product.ForceUpdate = false;
				product.Version = "";
			}
			else if (text4.Equals(text) && !flag && !flag2)
			{
				// Same version as stored and no pending stored flags means no update is offered.
				product.OptionalUpdate = false;
				product.ForceUpdate = false;
				product.Version = text4;
			}
			else
			{
				// A different version or a pending stored flag defers to the record's forceUpdate.
				// "false" or blank makes the update optional, "true" (trimmed, any case) forces
				// it, and any other value sets neither flag.
				product.Version = text;
				text = data.forceUpdate;
				text = (string.IsNullOrEmpty(text) ? "" : text);
				if (text.ToLower().Trim().Equals("false") || string.IsNullOrEmpty(text.Trim()))
				{
					product.OptionalUpdate = true;
					product.ForceUpdate = false;
				}
				else if (text.ToLower().Trim().Equals("true"))
				{
					product.OptionalUpdate = false;
					product.ForceUpdate = true;
				}
				else
				{
					product.OptionalUpdate = false;
					product.ForceUpdate = false;
				}
			}
			if (dataSet.Tables["Products"].Rows.Count > 0)
			{
				// Download state is compared case-insensitively to "yes".
				product.IsDownloaded = (dataSet.Tables["Products"].Rows[0]["isProductDownloaded"].ToString().ToLower() == "yes");
				product.ModifiedDate = dataSet.Tables["Products"].Rows[0]["modified_date"].ToString();
			}
			product.BookInfoAnalyticsVisbility = (product.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility);
			product.BookInfoAnnotationVisbility = (product.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility);
			product.UpdateType = ContentUpdateType.FILEREFRESH;
			text = data.contentVersion;
			text = (string.IsNullOrEmpty(text) ? string.Empty : text);
			// Version is set again from contentVersion, replacing whatever the update branches
			// above assigned.
			product.Version = text;
			text = string.Empty;
			// Each tag has CRLF pairs removed and is followed by "|", so ["a","b"] becomes "a|b|".
			if (data.ToString().Contains("listTagName"))
			{
				dynamic listTagName = data.listTagName;
				StringBuilder stringBuilder = new StringBuilder();
				foreach (dynamic dynamic3 in listTagName)
				{
					string text5 = dynamic3.Value.ToString();
					stringBuilder.Append(text5.Replace("\r\n", "") + "|");
				}
				text = stringBuilder.ToString();
			}
			product.KeyWords = (string.IsNullOrEmpty(text) ? string.Empty : text);
			text = data.readerThemeId;
			product.ReaderThemeID = (string.IsNullOrEmpty(text) ? "0" : text);
			text = data.readerThemeVersion;
			product.ReaderThemeVersion = (string.IsNullOrEmpty(text) ? "0" : text);
			// Only "1" or "true" in any case marks a teacher resource; anything else, including
			// absence, gives a class resource.
			text = data.isAvlToTeachers;
			if (string.IsNullOrEmpty(text))
			{
				product.ResourceType = ResourceType.CLASS_RESOURCE;
			}
			else if (text.Equals("1") || text.ToLower().Equals("true"))
			{
				product.ResourceType = ResourceType.TEACHER_RESOURCE;
			}
			else
			{
				product.ResourceType = ResourceType.CLASS_RESOURCE;
			}
			text = data.thumbnailVersion;
			product.ThumbnailVersion = (string.IsNullOrEmpty(text) ? "0" : text);
			product.Folder = false;
			product.Parent = "";
			// Favourite and assigned state are derived from the same record by helper methods.
			product.Favourite = this.IsFavourite(data);
			product.Assigned = this.IsAssigned(data);
			text = (this.HasJsonProperty(data, "genreNames") ? this.GetGenreNames(data) : string.Empty);
			product.Genre = text;
			// LexileLevel reads the same readingLevel property used for ReadingLevel above.
			text = (this.HasJsonProperty(data, "readingLevel") ? data.readingLevel : string.Empty);
			product.LexileLevel = text;
			text = (this.HasJsonProperty(data, "draLevelDisplayName") ? data.draLevelDisplayName : string.Empty);
			product.DraReadingLevel = text;
			text = (this.HasJsonProperty(data, "guidedReadingLevelTitle") ? data.guidedReadingLevelTitle : string.Empty);
			product.GuidedReadingLevel = text;
			text = (this.HasJsonProperty(data, "languageTitle") ? data.languageTitle : string.Empty);
			product.Language = text;
			text = (this.HasJsonProperty(data, "gradeFromName") ? data.gradeFromName : string.Empty);
			product.GradeFrom = text;
			text = (this.HasJsonProperty(data, "gradeToName") ? data.gradeToName : string.Empty);
			product.GradeTo = text;
			text = (this.HasJsonProperty(data, "gradeLevel") ? data.gradeLevel : string.Empty);
			product.GradeLevel = text;
			text = (this.HasJsonProperty(data, "bookType") ? data.bookType : string.Empty);
			product.BookType = text;
			text = (this.HasJsonProperty(data, "publisherTitle") ? data.publisherTitle : string.Empty);
			product.Publisher = text;
			text = (this.HasJsonProperty(data, "earlyInterventionLevelTitle") ? data.earlyInterventionLevelTitle : string.Empty);
			product.ReadingEarly = text;
			text = (this.HasJsonProperty(data, "tcmReadingLevel") ? data.tcmReadingLevel : string.Empty);
			product.TCMReadingLevel = text;
			text = (this.HasJsonProperty(data, "subject") ? data.subject : string.Empty);
			product.Subject = text;
			text = (this.HasJsonProperty(data, "subject2") ? data.subject2 : string.Empty);
			product.Subject2 = text;
			text = (this.HasJsonProperty(data, "ageFrom") ? data.ageFrom : string.Empty);
			product.AgeFrom = text;
			text = (this.HasJsonProperty(data, "ageTo") ? data.ageTo : string.Empty);
			product.AgeTo = text;
			text = (this.HasJsonProperty(data, "courseId") ? data.courseId : string.Empty);
			product.CourseId = text;
			// Absent flags are false. A present flag reads its token's boolean Value.
			product.IsPrintable = (this.HasJsonProperty(data, "isPrintable") && data.isPrintable.Value);
			product.IsDownloadable = (this.HasJsonProperty(data, "isDownloadable") && data.isDownloadable.Value);
			return product;
		}
	}
}
