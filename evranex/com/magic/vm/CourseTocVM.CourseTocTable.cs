/*
 * Decides whether a learner sees a course artifact as locked, maps product-type strings to the
 * ProductType enum, and reads, checks and writes a course's table-of-contents JSON through the
 * DatabaseManager singleton. The database helpers look rows up by course id in the "CourseTOC"
 * table of the DataSet that FetchCourseToc returns. The read and write helpers catch every
 * exception, log it with the method name through HandleException, and carry on. As a result, a
 * failed read looks to the caller like an empty string, and a failed write is never reported to
 * the caller.
 */
using System;
using System.Data;
using evranex.com.magic.enums;
using MvvmFoundation.Wpf;
using evranex.com.magic.model;
using evranex.com.magic.config;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
        #region Public Methods
        /// <summary>
        /// GetLockStatus
        /// </summary>
        /// <param name="courseToc"></param>
        /// <param name="isCourseLocked"></param>
        /// <returns></returns>
        public bool GetLockStatus(CourseToc courseToc, Boolean isCourseLocked)
        {
            // A lock applies only when both the course and this artifact are locked; for example,
            // a locked course with ArtifactLocked false gives false.
            Boolean isLocked = false;
            if (isCourseLocked == true)
            {
                if (courseToc.ArtifactLocked)
                    isLocked = true;
                else
                    isLocked = false;
            }
            else
                isLocked = false;
            // This check runs last, so it overrides the result above: any user whose type is not
            // LEARNER always gets false, even when both flags are set.
            if (LoginVM.Instance.UserInfo.Type != UserType.LEARNER)
                isLocked = false; // teacher/other should not be able to have locks
            return isLocked;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Any row returned for the id counts as existing. The whole DataSet is fetched just to
        /// count rows.
        /// </summary>
        private bool CourseExistInDB(string courseId)
        {
            DataSet rowCount = DatabaseManager.Instance.FetchCourseToc(courseId);
            return rowCount.Tables["CourseTOC"].Rows.Count > 0;
        }

        private string FetchInfoFromCourseTocTable(string courseID)
        {
            string courseJson = string.Empty;
            // If no row matches, Rows[0] throws; the error is logged, and courseJson stays empty.
            // Callers therefore cannot tell a missing course from an empty stored value.
            try
            {
                courseJson = DatabaseManager.Instance.FetchCourseToc(courseID).Tables["CourseTOC"].Rows[0]["CourseTocJson"].ToString();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: FetchInfoFromCourseTocTable() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return courseJson;
        }

        private ProductType GetProductType(string strProductType)
        {
            // Matching ignores case, because the input is lowered first; for example, "PPTX"
            // becomes "pptx" and maps to PPT. Several spellings can share one value, such as doc,
            // docx and word.
            switch (strProductType.ToLower())
            {
                case "books":
                case "ebook":
                case "epub":
                    return ProductType.BOOK;

                case "audio":
                    return ProductType.AUDIO;

                case "video":
                    return ProductType.VIDEO;

                case "game":
                    return ProductType.GAME;

                case "simulation":
                    return ProductType.SIMULATION;

                case "scorm":
                    return ProductType.SCORM;

                case "pdf":
                    return ProductType.PDF;
                case "scorm_course":
                    return ProductType.SCORM_COURSE;
                case "ext_resource":
                    return ProductType.EXT_RESOURCE;
                case "doc":
                case "docx":
                case "word":
                    return ProductType.WORD;
                case "xls":
                case "xlsx":
                case "excel":
                    return ProductType.EXCEL;
                case "ppt":
                case "pptx":
                case "power_point":
                    return ProductType.PPT;
                case "course":
                    return ProductType.COURSE;
                case "assessment":
                    return ProductType.ASSESSMENT;
                case "folder":
                    return ProductType.FOLDER;
                case "link":
                    return ProductType.LINK;
                case "lti_tool":
                    return ProductType.LTI_TOOL;
                case "kea_course":
                    return ProductType.KEA_COURSE;
                case "image":
                    return ProductType.IMAGE;
                case "template":
                    return ProductType.TEMPLATE;
                case "activity":
                    return ProductType.ACTIVITY;
                case "web_link":
                    return ProductType.WEB_LINK;
                // Any string not listed, including an empty one, maps to INVALID rather than
                // throwing.
                default:
                    return ProductType.INVALID;
            }
        }

        /// <summary>
        /// Any exception from the insert is logged and swallowed, so the caller cannot tell whether
        /// the row was stored.
        /// </summary>
        private void InsertInfoInCourseTocTable(string courseId, string courseJson)
        {
            try
            {
                DatabaseManager.Instance.AddCourseTocProducts(courseId, courseJson);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: InsertInfoInCourseTocTable() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// As with the insert, failures are only logged, and the method returns normally either
        /// way.
        /// </summary>
        private void UpdateInfoInCourseTocTable(string courseId, string courseJson)
        {
            try
            {
                DatabaseManager.Instance.UpdateCourseTocProducts(courseId, courseJson);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: UpdateInfoInCourseTocTable() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion Private Methods
    }
}
