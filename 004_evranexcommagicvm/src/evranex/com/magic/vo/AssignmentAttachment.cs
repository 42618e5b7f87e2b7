namespace evranex.com.magic.vo
{
    /// <summary>
    /// One attachment of a learner's assignment response.
    /// </summary>
    public class AssignmentAttachment
    {
        public string URL { get; set; }
        public bool IsDirty { get; set; }
    }
}
