namespace evranex.com.magic.model
{
    /// <summary>
    /// A row of ProductInformation: one piece of a reader's saved data (note, bookmark, …).
    /// </summary>
    public class ProductData
    {
        public string TransactionID { get; set; }
        public string LoginID { get; set; }
        public string ProductID { get; set; }
        public string PageNum { get; set; }
        public string DataType { get; set; }
        public string Data { get; set; }
        public string CreatedData { get; set; }
        public string LastModifiedDate { get; set; }
        public string Action { get; set; }
        public string IsDirty { get; set; }
        public string ResponseFunction { get; set; }
    }
}
