/*
 * Presents a product as fully downloaded and extracted. The base constructor runs first with the
 * product as given. The flags are then set, and the sizes become 1.0 of 1.0 at 100 percent, not
 * archivable.
 */
using evranex.com.magic.vm;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.magic.config;

namespace evranex.com.magic.vm
{
    public class ExternalResourceProductViewModel : ProductViewModel
    {
        public ExternalResourceProductViewModel(Product objProduct) : base(objProduct)
        {
            objProduct.IsProductExtracted = true;
            objProduct.IsArchivable = false;
            objProduct.DownloadedPercentage = 100;
            objProduct.DownloadedSize = 1.0;
            objProduct.TotalSize = 1.0;
            objProduct.IsDownloaded = true;
            objProduct.IsDownloading = false;
        }
    }
}
