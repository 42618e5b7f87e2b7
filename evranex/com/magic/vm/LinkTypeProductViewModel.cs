using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// ViewModel for Link Type product
    /// </summary>
    public class LinkTypeProductViewModel : ProductViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinkTypeProductViewModel" /> class.
        /// </summary>
        /// <param name="objProduct">The obj product.</param>
        public LinkTypeProductViewModel(Product objProduct) : base(objProduct)
        {
            // Link products have no archive to fetch, so they start out marked as downloaded,
            // extracted and not archivable.
            objProduct.IsProductExtracted = true;
            objProduct.IsArchivable = false;
            objProduct.DownloadedPercentage = 100;
            // A size of 1 of 1 keeps the sizes in step with the 100 percent shown above.
            objProduct.DownloadedSize = 1;
            objProduct.TotalSize = 1;
            objProduct.IsDownloaded = true;
            objProduct.IsDownloading = false;
        }

    }
}
