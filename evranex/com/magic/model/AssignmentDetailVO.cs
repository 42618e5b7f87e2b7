using evranex.com.magic.vo;

namespace evranex.com.magic.model
{
    /// <summary>
    /// An assignment as the AssignmentDetails table stores it.
    /// </summary>
    public class AssignmentDetailVO
    {
        public string ID { get; set; }
        public string ProductID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DueOn { get; set; }
        public string DueStatus { get; set; }
        public string StatusValue { get; set; }
        public string TeacherProfileImagePath { get; set; }
        public bool TeacherProfilepictureAdded { get; set; }
        public string TeacherFirstName { get; set; }
        public string TeacherUserName { get; set; }
        /// <summary>
        /// Must not be null when passed to InsertAssignmentDetails, which reads its status, text,
        /// dates and attachments.
        /// </summary>
        public AssignmentResponseVO Response { get; set; }
        /// <summary>
        /// Null means InsertAssignmentDetails writes no TinCan data.
        /// </summary>
        public TinCanTransaction TinCanTransactionInfo { get; set; }
    }
}
