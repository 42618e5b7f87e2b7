using System;
using System.Collections.Generic;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// An assignment and the learner's response as DatabaseManager stores them in
    /// AssignmentDetails.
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
        public TinCanTransaction TinCanTransactionInfo { get; set; }
        public AssignmentResponseVO Response { get; set; }
    }

    /// <summary>
    /// The learner's response to an assignment.
    /// </summary>
    public class AssignmentResponseVO
    {
        public string Status { get; set; }
        public string ResponseText { get; set; }
        public string SubmittedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public List<AssignmentAttachment> Attachments { get; set; }
    }
}
