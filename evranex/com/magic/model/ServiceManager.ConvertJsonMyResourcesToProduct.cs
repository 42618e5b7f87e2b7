/*
 * Maps one dynamic JSON entry for a user's resource into a Product marked as MY_RESOURCE, or
 * returns null when the entry has no product id or no valid thumbnail URL. Each field the JSON may
 * supply is read only after a HasProperty check and otherwise gets an empty or fixed default,
 * while most other fields are set to empty, zero or false. Helper methods on the same class fill
 * the list image path, server path, filters and update settings from the same data.
 */
using System;
using evranex.com.magic.enums;
using evranex.com.magic.vo;
using evranex.com.utils;

namespace evranex.com.magic.model
{
	public partial class ServiceManager
	{
		private Product ConvertJsonMyResourcesToProduct(dynamic data)
		{
			Product product = new Product();
			// Convert.ToString turns a numeric productId into text, so both numbers and strings
			// pass the emptiness test below.
			string text = HasProperty(data, "productId") ? Convert.ToString(data.productId) : string.Empty;
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			product.ID = text;
			product.Name = HasProperty(data, "title") ? data.title : string.Empty;
			product.Author = string.Empty;
			text = HasProperty(data, "productType") ? data.productType : string.Empty;
			product.Type = GetProductType(text);
			// Folder is true only when the lowercased type name equals "folder"; both branches set
			// the same extraction and archive flags.
			if (product.Type.ToString().ToLower() == "folder")
			{
				product.Folder = true;
				product.IsProductExtracted = false;
				product.IsArchivable = true;
			}
			else
			{
				product.Folder = false;
				product.IsProductExtracted = false;
				product.IsArchivable = true;
			}
			text = HasProperty(data, "thumnailImage") ? data.thumnailImage : string.Empty;
			if (string.IsNullOrEmpty(text) || !CommonUtil.IsValidUrl(text))
			{
				// An entry with a missing thumbnail, or one CommonUtil rejects as a URL, is
				// dropped even though its id was valid.
				return null;
			}
			product.GridImagePath = text;
			UpdateListImagePath(data, product);
			product.ThumbnailHeight = 0;
			product.ThumbnailWidth = 0;
			product.Description = string.Empty;
			product.ISBN10 = string.Empty;
			product.ISBN13 = string.Empty;
			product.LaunchToolId = "0";
			product.LaunchToolType = "";
			product.PssUpdatePswdVisibility = false;
			product.ReadingLevel = string.Empty;
			product.ShowReadingLevelInfo = false;
			product.UDID = Network.MACAddress;
			UpdateProductServerPath(product, data);
			product.ManageSessionData = true;
			product.CollectionChangable = true;
			product.RenderMetadata = string.Empty;
			product.SysDate = string.Empty;
			product.SubStartDate = string.Empty;
			product.SubExpiryDate = string.Empty;
			// Sorts as "32767", the largest short value.
			product.ProductOrder = short.MaxValue.ToString();
			UpdateProductFiltersList(data, product);
			product.ResourceType = ResourceType.MY_RESOURCE;
			product.Parent = HasProperty(data, "parent") ? data.parent : string.Empty;
			product.OptionalUpdate = false;
			product.UpdateType = ContentUpdateType.OFF;
			// A missing contentVersion counts as version "1".
			product.Version = HasProperty(data, "contentVersion") ? data.contentVersion : "1";
			// The OFF and false defaults above are set before this call, which receives the same
			// data and product.
			UpdateOptionalAndForceUpdate(product, data);
			product.KeyWords = string.Empty;
			product.ThumbnailVersion = HasProperty(data, "thumbnailVersion") ? Convert.ToString(data.thumbnailVersion) : string.Empty;
			product.ReaderThemeID = "0";
			product.ReaderThemeVersion = "0";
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
			product.CourseId = string.Empty;
			product.IsPrintable = false;
			product.IsDownloadable = false;
			return product;
		}
	}
}
