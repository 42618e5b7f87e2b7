/*
 * Fills a product's list image, download path and filter list from a dynamic data object. Each
 * helper checks for a field before reading it, so a missing field gives an empty or fallback value
 * rather than a read of an absent member.
 */
using System.Collections.Generic;
using evranex.com.utils;
using evranex.com.magic.vo;
using evranex.com.magic.config;
using evranex.com.magic.enums;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private void UpdateListImagePath(dynamic data, Product objProduct)
        {
            objProduct.ListImagePath = (HasProperty(data, "cartImage")) ? data.cartImage : string.Empty;

            // An empty or invalid cart image falls back to the grid image, so GridImagePath must
            // already be set on the product before this runs.
            if (string.IsNullOrEmpty(objProduct.ListImagePath) || !CommonUtil.IsValidUrl(objProduct.ListImagePath))
            {
                objProduct.ListImagePath = objProduct.GridImagePath;
            }
        }

        private void UpdateProductServerPath(Product objProduct, dynamic data)
        {
            if (objProduct.Type == ProductType.TEXTURE || objProduct.Type == ProductType.ENVIRONMENT_MAP || objProduct.Type == ProductType.TORRENT)
            {
                objProduct.ProductServerPath = objProduct.GridImagePath;
            }
            objProduct.ProductServerPath = (HasProperty(data, "downloadPath")) ? data.downloadPath : string.Empty;

            // OASIS and TORRENT products always end with an empty server path, even when a valid
            // downloadPath is supplied.
            if (string.IsNullOrEmpty(objProduct.ProductServerPath) || !CommonUtil.IsValidUrl(objProduct.ProductServerPath) || objProduct.Type == ProductType.OASIS || objProduct.Type == ProductType.TORRENT)
            {
                objProduct.ProductServerPath = string.Empty;
            }
            else
            {
                // The raw downloadPath is passed on with the product ID, this device's MAC address
                // and config values to build the final path.
                objProduct.ProductServerPath = CreateProductDownloadPath(objProduct.ID, Network.MACAddress, data.downloadPath, Config.AppID, Config.DeviceType, Config.Tenant, Config.DownloadPath);
            }
        }

        private void UpdateProductFiltersList(dynamic data, Product objProduct)
        {
            if (HasProperty(data, "filterList"))
            {
                // The list is rebuilt only when filterList exists; otherwise any existing filters
                // stay untouched.
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (var item in data.filterList)
                {
                    string key = item.name.Value.ToString();
                    string value = item.range.Value.ToString();
                    if (key == "popularcat" && string.IsNullOrEmpty(value))
                    {
                        // An empty popularcat takes the product type's enum name, e.g. TEXTURE
                        // becomes "TEXTURE".
                        value = objProduct.Type.ToString();
                    }
                    else if (key == "productmetalanguage" && string.IsNullOrEmpty(value))
                    {
                        value = "0";
                    }
                    ProductFilters productFilters = new ProductFilters(key, value);

                    // Every entry is appended in order, so duplicate keys are kept.
                    objProduct.ListProductFilters.Add(productFilters);
                }
            }
        }
    }
}
