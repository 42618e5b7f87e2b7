namespace evranex.com.magic.model
{
    /// <summary>
    /// Plain holder for one assignment attachment; its fields are copied into AttachmentDetails.
    /// </summary>
    public class AssignmentAttachment
    {
        public string URL { get; set; }
        /// <summary>
        /// InsertAttachmentData stores this inverted: true is written to the isDirty column as
        /// 'false'.
        /// </summary>
        public bool IsDirty { get; set; }
    }
}
