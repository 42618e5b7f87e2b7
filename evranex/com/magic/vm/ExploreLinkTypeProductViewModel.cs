/*
 * Presents a Product for exploring with its download state set to finished and extracted, and
 * archiving turned off.
 */
using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    public class ExploreLinkTypeProductViewModel : ExploreProductViewModel
    {
        public ExploreLinkTypeProductViewModel(Product objProduct) : base(objProduct)
        {
            objProduct.IsProductExtracted = true;
            objProduct.IsArchivable = false;
            objProduct.DownloadedPercentage = 100;
            objProduct.DownloadedSize = 1d;
            objProduct.TotalSize = 1d;
            // Marked as downloaded, with no download still running.
            objProduct.IsDownloaded = true;
            objProduct.IsDownloading = false;
        }
    }
}
