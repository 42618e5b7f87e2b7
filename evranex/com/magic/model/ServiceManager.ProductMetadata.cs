/*
 * Turns one dynamic product record into a Product by copying its text fields and thumbnail size,
 * stamping the device's MAC address as UDID, and building a download path for file-backed types.
 * It returns null when the record has no productId or when a non-media product lacks a valid
 * download URL. Date, content, grade and subject fields are then filled by helper calls on the
 * same partly built product.
 */
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private Product GetProductMetadata(dynamic data)
        {
            Product product = new Product();
            string productId = data.productId;
            // A missing or empty productId rejects the whole record before any other field is
            // read.
            if (string.IsNullOrEmpty(productId)) return null;
            product.ID = productId;
            string title = data.title;
            product.Name = GetValue(title);
            string author = data.author;
            product.Author = GetValue(author);
            // Absent thumbnail dimensions default to 0.
            product.ThumbnailHeight = data.thumbnailImgHgt ?? 0;
            product.ThumbnailWidth = data.thumbnailImgWdt ?? 0;
            string description = data.description;
            product.Description = GetValue(description);
            string isbn10 = data.isbn10;
            product.ISBN10 = GetValue(isbn10);
            string isbn13 = data.isbn13;
            product.ISBN13 = GetValue(isbn13);
            string readingLevel = data.readingLevel;
            product.ReadingLevel = GetValue(readingLevel);
            product.UDID = Network.MACAddress;
            string productType = data.productType;
            product.Type = GetProductType(GetValue(productType));
            string filePath = data.downloadPath != null ? data.downloadPath.Value : string.Empty;
            // These three media types get no server path, so their path stays empty and the URL
            // check below is skipped.
            if (product.Type == ProductType.GeneralProduct || product.Type == ProductType.ComponentMediaProduct || product.Type == ProductType.AppMediaProduct)
            {
                product.ProductServerPath = string.Empty;
            }
            else
            {
                // Any other type needs a non-empty, valid URL; otherwise the record is dropped.
                if (string.IsNullOrEmpty(filePath) || !CommonUtil.IsValidUrl(filePath))
                    return null;
                product.ProductServerPath = string.IsNullOrEmpty(data.downloadPath.Value) ? string.Empty : CreateProductDownloadPath(product.ID, Network.MACAddress, data.downloadPath.Value, Config.AppID, Config.DeviceType, Config.Tenant, Config.DownloadPath);
            }
            string renderMetadata = data.renderMetadata;
            product.RenderMetadata = GetValue(renderMetadata);
            UpdateDateTime(product, data);
            UpdateContentProperties(product, data);
            UpdateGradeAndSubjectProperties(product, data);
            return product;
        }
    }
}
