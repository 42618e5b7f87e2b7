using System.Collections.Generic;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Shared list for all callers. It stays null until something assigns it.
    /// </summary>
    public static class ProductsDownloadManager
    {
        /// <summary>
        /// Gets or sets the products.
        /// </summary>
        /// <value>
        /// The products.
        /// </value>
        public static List<DownloadInfo> Products { get; set; }
    }
}
