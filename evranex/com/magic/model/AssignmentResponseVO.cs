using System;
using System.Collections.Generic;

namespace evranex.com.magic.model
{
    /// <summary>
    /// The learner's response to an assignment (AssignmentDetailVO.Response).
    /// </summary>
    public class AssignmentResponseVO
    {
        public string Status { get; set; }
        public string ResponseText { get; set; }
        public string SubmittedDate { get; set; }
        /// <summary>
        /// Stored via ToString(), then overwritten in ISO form when TinCan data exists.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
        /// <summary>
        /// Must be non-null for InsertAssignmentDetails; an empty list adds no rows.
        /// </summary>
        public List<AssignmentAttachment> Attachments { get; set; }
    }
}
