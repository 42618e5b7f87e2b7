/*
 * Turns a parsed course-render response into a Course object and copies its render settings into
 * shared view-model fields. It then stores the whole response text in a course TOC table keyed by
 * course id. Any failure is logged and the caller gets the default Course.
 */
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using evranex.com.utils;
using evranex.com.magic.vm;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Security.Principal;
using System.Windows;
using System.Windows.Media.Imaging;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;

namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
        Course OnResponseReceived(dynamic dynObj, string courseTitle)
        {
            // Stays the default value unless both userCourseRender and course are present and the
            // build succeeds.
            var rtnCourseObject = default(Course);

            try
            {
                //get info about the course
                if (dynObj.data.userCourseRender != null && dynObj.data.userCourseRender.course != null)
                {
                    // Resets contentIndex before each course is built from a new response.
                    contentIndex = 0;
                    // The ?? fallbacks make absent or null JSON flags read as false and absent
                    // strings read as empty. isLocked stays local and only reaches
                    // GetCourseObject.
                    bool isLocked = dynObj.data.userCourseRender.locked ?? false;
                    isPrintable = dynObj.data.userCourseRender.isPrintable ?? false;
                    isDownloadable = dynObj.data.userCourseRender.isDownloadable ?? false;
                    cloudFrontKey = dynObj.data.userCourseRender.cloudFrontKey ?? String.Empty;
                    parentDomain = dynObj.data.userCourseRender.parentDomain ?? String.Empty;
                    pdftronAppUrl = dynObj.data.userCourseRender.pdftronAppUrl ?? String.Empty;
                    pdftronWebLicense = dynObj.data.userCourseRender.pdftronWebLicense ?? String.Empty;
                    cloudfrontDomain = dynObj.data.userCourseRender.cloudfrontDomain ?? String.Empty;
                    readSpeakerClientId = dynObj.data.userCourseRender.readSpeakerClientId ?? String.Empty;
                    readSpeakerSupportCourseHtmlContent = dynObj.data.userCourseRender.readSpeakerSupportCourseHtmlContent ?? false;
                    readSpeakerUrl = dynObj.data.userCourseRender.readSpeakerUrl ?? String.Empty;

                    //set course object
                    rtnCourseObject = GetCourseObject(dynObj.data.userCourseRender.course, courseTitle, isLocked);
                    // Must follow GetCourseObject, since the id comes from the built object.
                    courseId = rtnCourseObject.Id;

                    // The existence check decides between update and insert, so a course keeps one
                    // row and each new response overwrites it.
                    if (CourseExistInDB(rtnCourseObject.Id))
                    {
                        UpdateInfoInCourseTocTable(rtnCourseObject.Id, dynObj.ToString());
                    }
                    else
                    {
                        InsertInfoInCourseTocTable(rtnCourseObject.Id, dynObj.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed. Fields assigned before the failure keep their new
                // values.
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: OnResponseReceived() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            // Callers must handle the default result when render data is missing or an error
            // occurred.
            return rtnCourseObject;
        }
    }
}
