namespace evranex.com.magic.model
{
    /// <summary>
    /// A row of ExploreProductInfo: one user's state of one explore-library product.
    /// </summary>
    public class ExploreUserProductInfo
    {
        /// <summary>
        /// Takes every field in declaration order and stores it as given. FavouriteModifiedTime
        /// stays a string and is never parsed here, so its format is whatever the caller supplies.
        /// </summary>
        public ExploreUserProductInfo(string strUserId, string strProductId, bool bIsDownloaded, bool bIsAssigned, bool bIsSynced, bool bIsFavourite, string strFavouriteModifiedTime)
        {
            UserId = strUserId;
            ProductId = strProductId;
            IsDownloaded = bIsDownloaded;
            IsAssigned = bIsAssigned;
            IsSynced = bIsSynced;
            IsFavourite = bIsFavourite;
            FavouriteModifiedTime = strFavouriteModifiedTime;
        }

        public string UserId { get; set; }
        public string ProductId { get; set; }
        public bool IsDownloaded { get; set; }
        public bool IsAssigned { get; set; }
        public bool IsSynced { get; set; }
        public bool IsFavourite { get; set; }
        public string FavouriteModifiedTime { get; set; }
    }
}
