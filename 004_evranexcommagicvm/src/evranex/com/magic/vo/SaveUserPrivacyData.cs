namespace evranex.com.magic.vo
{
    /// <summary>
    /// Body of the save-user-privacy request; the lower-case names are the JSON keys.
    /// </summary>
    public class SaveUserPrivacyData
    {
        public string tenantId { get; set; }
        public bool accept { get; set; }
        public string privacyType { get; set; }
    }
}
