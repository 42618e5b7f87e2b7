namespace evranex.com.magic.vo
{
    /// <summary>
    /// One analytics (TinCan) statement waiting to be sent: a row of ProductTinCanInformation.
    /// </summary>
    public class TinCanTransaction
    {
        public string ID { get; set; }
        public string Data { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
