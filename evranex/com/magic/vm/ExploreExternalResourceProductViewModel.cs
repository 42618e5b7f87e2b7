/*
 * Presents a Product for exploring as already downloaded and extracted, needing no download or
 * archiving.
 */
using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    public class ExploreExternalResourceProductViewModel : ExploreProductViewModel
    {
        public ExploreExternalResourceProductViewModel(Product objProduct) : base(objProduct)
        {
            // These run after the base constructor, so the base sees the Product's earlier flag
            // values.
            objProduct.IsProductExtracted = true;
            objProduct.IsArchivable = false;
            objProduct.DownloadedPercentage = 100;
            objProduct.DownloadedSize = 1d;
            objProduct.TotalSize = 1d;
            objProduct.IsDownloaded = true;
            objProduct.IsDownloading = false;
        }
    }
}
