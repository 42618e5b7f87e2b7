using System.Collections.Generic;
using evranex.com.magic.enums;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// One entry of a course's table of contents, as CourseTocVM builds it from the course
    /// service's JSON. CourseTocs holds the children (null for none, at most two levels below a
    /// root), AssetCourse the attached asset (only the first one is used).
    /// </summary>
    public class CourseToc
    {
        public string Id { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedAt { get; set; }
        public string CreatedAt { get; set; }
        public string TenantId { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string DisplayTitle { get; set; }
        public string Body { get; set; }
        public string SortOrder { get; set; }
        public string Type { get; set; }
        public string MarkAsDone { get; set; }
        public string LikeDisLikestatus { get; set; }
        public string LinkURL { get; set; }
        public string AssessmentId { get; set; }
        public bool ArtifactLocked { get; set; }

        /// <summary>
        /// 0 for a root entry, 1 for its children, 2 for grandchildren.
        /// </summary>
        public int ContentLevel { get; set; }

        /// <summary>
        /// Position in CourseTocVM.NavigationList.
        /// </summary>
        public int ContentIndex { get; set; }

        public ProductType FeatureTypeId { get; set; }
        public List<CourseToc> CourseTocs { get; set; }
        public List<AssetCourse> AssetCourse { get; set; }
    }
}
