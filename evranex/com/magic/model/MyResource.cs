namespace evranex.com.magic.model
{
    /// <summary>
    /// One of the user's uploads from the my-resources reply; the names are the reply's field names.
    /// </summary>
    public class MyResource
    {
        public string productId { get; set; }
        public string productType { get; set; }
        public string title { get; set; }
        public string thumnailImage { get; set; }
        public string cartImage { get; set; }
        public string coverImage { get; set; }
        public int thumbnailVersion { get; set; }
        public string parent { get; set; }
        public bool folder { get; set; }
        public dynamic filterList { get; set; }
        public string downloadPath { get; set; }
        public string contentAesKey { get; set; }
        public string contentVersion { get; set; }
        public bool forceUpdate { get; set; }
        public string createdBy { get; set; }
        public string lastModified { get; set; }
    }
}
