/*
 * Turns one node of a dynamic course table-of-contents structure into a CourseToc, and recursively
 * does the same for its permitted children. Most fields are read as strings and passed through
 * GetValue; the title and link use their own helpers. The node goes to
 * AddItemToNavigationListAndProductsTable before its children are visited, so each parent is
 * registered before its descendants. Depth is capped by contentLevel, and children are built only
 * while the next level is at most 2.
 */
namespace evranex.com.magic.vm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using Ionic.Zip;
    using MvvmFoundation.Wpf;
    using Newtonsoft.Json;

    public partial class CourseTocVM : ObservableObject
    {
        /// <summary>
        /// Get Course TOCs - This will iterate and get all the TOCs from the incoming DS
        /// </summary>
        private CourseToc GetCourseToc(dynamic courseToc,
                                       int contentLevel,
                                       bool isPrintable,
                                       bool isDownloadable)
        {
            CourseToc tablecontent = new CourseToc();

            string value = Convert.ToString(courseToc._id);

            // A node without an id yields null, and none of its other fields or children are read.
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            tablecontent.Id = value;

            value = Convert.ToString(courseToc.createdBy);
            tablecontent.CreatedBy = GetValue(value);

            value = Convert.ToString(courseToc.updatedBy);
            tablecontent.UpdatedBy = GetValue(value);

            value = Convert.ToString(courseToc.updatedAt);
            tablecontent.UpdatedAt = GetValue(value);

            value = Convert.ToString(courseToc.createdAt);
            tablecontent.CreatedAt = GetValue(value);

            value = Convert.ToString(courseToc.tenantId);
            tablecontent.TenantId = GetValue(value);

            value = Convert.ToString(courseToc.status);
            tablecontent.Status = GetValue(value);

            value = Convert.ToString(courseToc.title);
            tablecontent.Title = GetTocTitle(value);

            value = Convert.ToString(courseToc.displayTitle);
            tablecontent.DisplayTitle = GetValue(value);

            value = Convert.ToString(courseToc.body);
            tablecontent.Body = GetValue(value);

            value = Convert.ToString(courseToc.sortOrder);
            tablecontent.SortOrder = GetValue(value);

            value = Convert.ToString(courseToc.type);
            tablecontent.Type = GetValue(value);

            value = Convert.ToString(courseToc.markAsDone);
            tablecontent.MarkAsDone = GetValue(value);

            value = Convert.ToString(courseToc.likeDisLikestatus);
            tablecontent.LikeDisLikestatus = GetValue(value);

            // Set before the increment below, so the node keeps the level it was called with and
            // only its children get one more.
            tablecontent.ContentLevel = contentLevel;

            // Locked unless the source marks the artifact as assigned by an admin.
            tablecontent.ArtifactLocked = !Convert.ToBoolean(courseToc.artifactAssignedByAdmin);

            value = Convert.ToString(courseToc.properties);
            tablecontent.LinkURL = GetTocLinkURL(value, courseToc);

            // value still holds the properties string read just above, so the link helper and this
            // check see the same text.
            if (VerifyAssessmentConditions(value, courseToc))
            {
                tablecontent.AssessmentId = courseToc.learnerAssignmentId.assessment.properties;
            }

            AddItemToNavigationListAndProductsTable(courseToc, tablecontent, isPrintable, isDownloadable);

            if (courseToc.courseTocs != null)
            {
                // Starting at 0, levels 0, 1 and 2 are built. A level-2 node computes 3 here, so
                // its children are skipped and its CourseTocs is never assigned.
                contentLevel++;
                if (contentLevel <= 2)
                {
                    tablecontent.CourseTocs = new List<CourseToc>();

                    // Recursively call the method
                    foreach (var course in courseToc.courseTocs)
                    {
                        // Children rejected by CanAddTOC are dropped, so the list can be shorter
                        // than the source array.
                        if (CanAddTOC(course))
                        {
                            tablecontent.CourseTocs.Add(GetCourseToc(course, contentLevel, isPrintable, isDownloadable));
                        }
                    }
                }
            }

            return tablecontent;
        }
    }
}
