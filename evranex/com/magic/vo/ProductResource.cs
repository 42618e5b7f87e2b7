namespace evranex.com.magic.vo
{
    /// <summary>
    /// A user's resource of a product (an audio recording) as the product-resources replies and
    /// the ProductResource table give it. ResourceType is "1" for a page recording and "2" for a
    /// hotspot recording; ActionType is the pending action ("INSERT", "DELETE", …).
    /// </summary>
    public class ProductResource
    {
        public string ProductID { get; set; }
        public string UserID { get; set; }
        public string ObjectID { get; set; }
        public string HotSpotID { get; set; }
        public string PageTitle { get; set; }
        public string ResourceType { get; set; }
        public string ActionType { get; set; }
        public string Status { get; set; }
        public string FileDownloadPath { get; set; }
        public string FileLocalPath { get; set; }
        public string FileCheckSum { get; set; }
    }
}
