namespace evranex.com.magic.model
{
    /// <summary>
    /// The body of the save-user-privacy request, serialised as JSON with these names.
    /// </summary>
    public class SaveUserPrivacyData
    {
        public string tenantId { get; set; }
        public bool accept { get; set; }
        public string privacyType { get; set; }
    }
}
