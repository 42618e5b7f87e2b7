/*
 * Tracks one product's download state and copies each change onto the product with the same Id in
 * one of two singleton product collections. Each state property's setter stores the value in its
 * backing field, then calls its Set helper. The helper tries IsLibraryProduct first and
 * IsExploreProduct only if that fails, finds the product whose ID equals Id, and assigns the field
 * to it. Id should be assigned before the other properties, since every helper matches on it. Some
 * setters chain: TotalSize can set DownLoadedPercentage, IsPaused writes IsDownloading on the
 * product, and a "themed" ProductPath sets the extracted and downloaded flags.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using model.com.magic.model;
using System;
using System.Linq;
using evranex.com.magic.interfaces;
using System.Windows;

namespace evranex.com.magic.vm
{
    public class DownloadInfo
    {
        /// <summary>
        /// -1 means no percentage has been reported yet; SetTotalSize replaces it with a computed
        /// value once a positive total is set.
        /// </summary>
        int _downloadedPercentage = -1;
        /// <summary>
        /// Both sizes start at -1, meaning not yet known.
        /// </summary>
        double _downloadedSize = -1, _totalSize = -1;
        /// <summary>
        /// Each flag is copied to the matching product by the Set helper that its property setter
        /// calls.
        /// </summary>
        bool _productMenuVisibility, _showAnimation, _isDownloading,
            _isPreProcessing, _isReaderThemeDownloading, _isPaused,
            _isProductExtracted, _isDownloaded, _optionalUpdate, _forceUpdate;
        string _preProcessingMsg, _productPath;
        string _sourceFilePath;
        /// <summary>
        /// Stored here and handed on to the matching product by SetDownloadFileAsync.
        /// </summary>
        DownloadFileAsyncExtended _objDownloadClient;

        /// <summary>
        /// Key every helper uses to find the product; assigning it copies nothing to the product
        /// itself.
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// Unlike the other properties, this value stays local and is never copied to a product.
        /// </summary>
        public String SourceFilePath
        {
            get { return _sourceFilePath; }
            set { _sourceFilePath = value; }
        }

        public int DownLoadedPercentage
        {
            get { return _downloadedPercentage; }
            set { _downloadedPercentage = value; SetDownloadPercentage(); }
        }

        public double DownloadedSize
        {
            get { return _downloadedSize; }
            set { _downloadedSize = value; SetDownloadedSize(); }
        }

        /// <summary>
        /// Assigning a positive total also recomputes the percentage from the current
        /// DownloadedSize, so DownloadedSize should be set first for that percentage to be current.
        /// </summary>
        public double TotalSize
        {
            get { return _totalSize; }
            set { _totalSize = value; SetTotalSize(value); }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { _isDownloading = value; SetIsDownloading(); }
        }

        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set { _isDownloaded = value; SetIsDownloaded(); }
        }

        /// <summary>
        /// Setting this to true also clears the local downloading flag directly, bypassing the
        /// IsDownloading setter.
        /// </summary>
        public bool IsPaused
        {
            get { return _isPaused; }
            set { _isPaused = value; SetIsPaused(); }
        }

        public bool IsPreProcessing
        {
            get { return _isPreProcessing; }
            set { _isPreProcessing = value; SetIsPreProcessing(); }
        }

        public string PreProcessingMsg
        {
            get { return _preProcessingMsg; }
            set { _preProcessingMsg = value; SetPreProcessingMsg(); }
        }

        public bool IsProductExtracted
        {
            get { return _isProductExtracted; }
            set { _isProductExtracted = value; SetIsProductExtracted(); }
        }

        public bool IsReaderThemeDownloading
        {
            get { return _isReaderThemeDownloading; }
            set { _isReaderThemeDownloading = value; SetIsReaderThemeDownloading(); }
        }

        public bool ProductMenuVisibility
        {
            get { return _productMenuVisibility; }
            set { _productMenuVisibility = value; SetProductMenuVisibility(); }
        }

        public bool ShowAnimation
        {
            get { return _showAnimation; }
            set { _showAnimation = value; SetShowAnimation(); }
        }

        /// <summary>
        /// A path of "themed", in any letter case, also marks the product as extracted and
        /// downloaded.
        /// </summary>
        public string ProductPath
        {
            get { return _productPath; }
            set { _productPath = value; SetProductPath(); }
        }

        /// <summary>
        /// The client is only stored and passed on; nothing in this class starts or stops it.
        /// </summary>
        public DownloadFileAsyncExtended DownloadClient
        {
            get { return _objDownloadClient; }
            set { _objDownloadClient = value; SetDownloadFileAsync(); }
        }

        public bool OptionalUpdate
        {
            get { return _optionalUpdate; }
            set { _optionalUpdate = value; SetOptionalUpdate(); }
        }

        public bool ForceUpdate
        {
            get { return _forceUpdate; }
            set { _forceUpdate = value; SetForceUpdate(); }
        }

        /// <summary>
        /// True whenever ExploreViewVisibility is false, whatever the Id, or when the current tab
        /// is "library" in any case and ProductsViewModel holds a product with this Id. Because of
        /// the first clause, true does not prove the product exists, so each helper repeats the
        /// lookup and null check before assigning.
        /// </summary>
        private bool IsLibraryProduct()
        {
            var visibility = (ComponentVisibilityManager.Instance.ExploreViewVisibility == false ||
                              (Config.ExploreCurrentTab.ToLower() == "library" &&
                               ProductsViewModel.Instance.Products.Count > 0 &&
                               ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null));

            return visibility;
        }

        /// <summary>
        /// True only on the "explore" tab when ExploreProductsViewModel holds a product with this
        /// Id; helpers consult it only after IsLibraryProduct has returned false.
        /// </summary>
        private bool IsExploreProduct()
        {
            return Config.ExploreCurrentTab.ToLower() == "explore" &&
                   ExploreProductsViewModel.Instance.Products.Count > 0 &&
                   ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null;
        }

        /// <summary>
        /// The library branch wins: with the explore view hidden and the tab set to "explore", only
        /// ProductsViewModel is searched, and the explore copy is never updated. Every helper below
        /// follows this same shape.
        /// </summary>
        private void SetDownloadPercentage()
        {
            if (IsLibraryProduct())
            {
                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).DownloadedPercentage =
                        _downloadedPercentage;
                }
            }
            else if (IsExploreProduct())
            {
                // No null check is needed here, because IsExploreProduct has just found this
                // product.
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).DownloadedPercentage =
                    _downloadedPercentage;
            }
        }

        /// <summary>
        /// Copies the downloaded size in the same library-then-explore order; it does not recompute
        /// the percentage, which happens only when TotalSize is set.
        /// </summary>
        private void SetDownloadedSize()
        {
            if (IsLibraryProduct())
            {
                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).DownloadedSize =
                        _downloadedSize;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).DownloadedSize =
                    _downloadedSize;
            }
        }

        /// <summary>
        /// Example: downloaded 50 and total 200 give 25, which is set through DownLoadedPercentage
        /// and so copied to the product as well. A total of zero or less skips everything,
        /// including copying TotalSize, which also avoids dividing by zero.
        /// </summary>
        private void SetTotalSize(double value)
        {
            if (_totalSize > 0)
            {
                // Convert.ToInt32 rounds half to even, so 99.5 becomes 100, and 2.5 becomes 2.
                var prgPercentage = Convert.ToInt32(_downloadedSize / value * 100);
                // A result of exactly 100 is not written, so the earlier percentage stays in
                // place.
                if (prgPercentage != 100)
                {
                    DownLoadedPercentage = prgPercentage;
                }

                if (IsLibraryProduct())
                {
                    if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                    {
                        ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).TotalSize = _totalSize;
                    }
                }
                else if (IsExploreProduct())
                {
                    ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).TotalSize = _totalSize;
                }
            }
        }

        /// <summary>
        /// Copies the downloading flag; SetIsPaused also writes this product property, so the most
        /// recent of the two setters decides what the product shows.
        /// </summary>
        private void SetIsDownloading()
        {
            if (IsLibraryProduct())
            {
                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsDownloading = _isDownloading;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsDownloading = _isDownloading;
            }
        }

        private void SetIsDownloaded()
        {
            if (IsLibraryProduct())
            {
                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsDownloaded = _isDownloaded;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsDownloaded = _isDownloaded;
            }
        }

        /// <summary>
        /// Pausing clears the local downloading field without calling SetIsDownloading, which is
        /// why the product's IsDownloading is written here too. Unpausing also writes false to the
        /// product, while the local field keeps its earlier value.
        /// </summary>
        private void SetIsPaused()
        {
            if (_isPaused) _isDownloading = false;

            if (IsLibraryProduct())
            {
                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsPaused = _isPaused;
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsDownloading = false;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsPaused = _isPaused;
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsDownloading = false;
            }
        }

        /// <summary>
        /// Copies the optional-update flag; it is independent of ForceUpdate, and neither setter
        /// changes the other.
        /// </summary>
        private void SetOptionalUpdate()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).OptionalUpdate = _optionalUpdate;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).OptionalUpdate =
                    _optionalUpdate;
            }
        }

        private void SetForceUpdate()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ForceUpdate = _forceUpdate;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ForceUpdate =
                    _forceUpdate;
            }
        }

        private void SetIsPreProcessing()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsPreProcessing =
                        _isPreProcessing;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsPreProcessing =
                    _isPreProcessing;
            }
        }

        private void SetPreProcessingMsg()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).PreProcessingMsg =
                        _preProcessingMsg;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).PreProcessingMsg =
                    _preProcessingMsg;
            }
        }

        private void SetIsProductExtracted()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsProductExtracted =
                        _isProductExtracted;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsProductExtracted =
                    _isProductExtracted;
            }
        }

        private void SetIsReaderThemeDownloading()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsReaderThemeDownloading =
                        _isReaderThemeDownloading;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).IsReaderThemeDownloading =
                    _isReaderThemeDownloading;
            }
        }

        private void SetProductMenuVisibility()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ProductMenuVisibility =
                        _productMenuVisibility;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ProductMenuVisibility =
                    _productMenuVisibility;
            }
        }

        private void SetShowAnimation()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ShowAnimation = _showAnimation;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ShowAnimation =
                    _showAnimation;
            }
        }

        /// <summary>
        /// Copies the path first; the check for "themed" follows in every case, including when no
        /// product matched.
        /// </summary>
        private void SetProductPath()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ProductPath = _productPath;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).ProductPath = _productPath;
            }

            // Through their setters, IsProductExtracted and then IsDownloaded are each copied to
            // the product by their own helpers, in the same library-then-explore order.
            if (_productPath.ToLower() == "themed")
            {
                IsProductExtracted = true;
                IsDownloaded = true;
            }
        }

        /// <summary>
        /// Copies the client onto the product in the same library-then-explore order; if neither
        /// list holds this Id, the client stays only here.
        /// </summary>
        private void SetDownloadFileAsync()
        {
            if (IsLibraryProduct())
            {

                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id) != null)
                {
                    ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).DownloadClient =
                        _objDownloadClient;
                }
            }
            else if (IsExploreProduct())
            {
                ExploreProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == Id).DownloadClient =
                    _objDownloadClient;
            }
        }
    }
}
