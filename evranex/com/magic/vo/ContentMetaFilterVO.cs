namespace evranex.com.magic.vo
{
    /// <summary>
    /// One content meta filter of the tenant domain config (contentMetaFilterList).
    /// </summary>
    public class ContentMetaFilterVO
    {
        public string DisplayName { get; set; }
        public bool Enabled { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public int Sequence { get; set; }
    }
}
