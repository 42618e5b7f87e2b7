
/*
 * Maps one dynamic JSON item into a new MyResource. Each field is copied only when HasJsonProperty
 * reports that key; otherwise a default is used: an empty string, 0, null or false.
 */
namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// The boolean fields use &amp;&amp; short-circuiting, so .Value is read only when the key
        /// exists. The parent value comes from GetParentValue rather than a direct lookup.
        /// </summary>
        private MyResource AddMyResourceProduct(dynamic item)
        {
            // Read once and reused, so the thumbnail, cart and cover images always share one
            // value. All three are empty when the key is absent.
            string thumnailImage = HasJsonProperty(item, "thumnailImage") ? item.thumnailImage : string.Empty;
            MyResource MyResource = new MyResource
            {
                productId = HasJsonProperty(item, "productId") ? item.productId : string.Empty,
                productType = HasJsonProperty(item, "productType") ? item.productType : string.Empty,
                title = HasJsonProperty(item, "title") ? item.title : string.Empty,
                thumnailImage = thumnailImage,
                cartImage = thumnailImage,
                coverImage = thumnailImage,
                thumbnailVersion = HasJsonProperty(item, "thumbnailVersion") ? item.thumbnailVersion : 0,
                parent = GetParentValue(item),
                folder = HasJsonProperty(item, "folder") && item.folder.Value,
                filterList = HasJsonProperty(item, "filterList") ? item.filterList : null,
                downloadPath = HasJsonProperty(item, "downloadPath") ? item.downloadPath : "",
                contentAesKey = HasJsonProperty(item, "contentAesKey") ? item.contentAesKey : "",
                contentVersion = HasJsonProperty(item, "contentVersion") ? item.contentVersion : "",
                forceUpdate = HasJsonProperty(item, "forceUpdate") && item.forceUpdate.Value,
                createdBy = HasJsonProperty(item, "createdBy") ? item.createdBy : "",
                lastModified = HasJsonProperty(item, "lastModified") ? item.lastModified : "",
            };
            // Each call returns a fresh instance.
            return MyResource;
        }
    }
}
