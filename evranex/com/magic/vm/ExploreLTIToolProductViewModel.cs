/*
 * Presents a Product for exploring as already complete: extracted, downloaded, not archivable and
 * not downloading.
 */
using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    public class ExploreLTIToolProductViewModel : ExploreProductViewModel
    {
        public ExploreLTIToolProductViewModel(Product objProduct) : base(objProduct)
        {
            objProduct.IsProductExtracted = true;
            objProduct.IsArchivable = false;
            objProduct.DownloadedPercentage = 100;
            // The downloaded and total sizes are equal, matching the 100 percent set above.
            objProduct.DownloadedSize = 1d;
            objProduct.TotalSize = 1d;
            objProduct.IsDownloaded = true;
            objProduct.IsDownloading = false;
        }
    }
}
