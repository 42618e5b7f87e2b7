/*
 * Holds one shared set of course table-of-contents state: product view models, navigation entries,
 * and settings for PDF viewing, SCORM and activity launches, CloudFront and read-aloud. Callers
 * reach it only through Instance, and no public member can be reassigned from outside the class.
 */
using System;
using System.Collections.Generic;
using MvvmFoundation.Wpf;

using evranex.com.magic.model;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
        public List<ProductViewModel> PVM { get; private set; } = new List<ProductViewModel>();

        private static CourseTocVM _objCourseTocVM;
        
        private int contentIndex;
        /// <summary>
        /// Each entry pairs a CourseToc with a string, and the list starts empty rather than null.
        /// </summary>
        public List<Tuple<CourseToc, string>> NavigationList { get; private set; } = new List<Tuple<CourseToc, string>>();

        // Pdf tron
        private JObject pdftronParams;

        // SCORM and activity
        private JObject scormAndActivityParams;

        private bool isPrintable;
        private bool isDownloadable;
        private string cloudFrontKey;
        private string parentDomain;
        private string pdftronAppUrl;
        private string pdftronWebLicense;
        private string cloudfrontDomain;
        private string courseId;
        private string readSpeakerClientId;
        private bool readSpeakerSupportCourseHtmlContent;
        private string readSpeakerUrl;
        /// <summary>
        /// Starts true, unlike the other flags, which default to false, so HideDownloadAllButton
        /// reports true until this field is changed.
        /// </summary>
        private bool hideDownloadAllButton = true;

        /// <summary>
        /// Private so that Instance is the only way to obtain an object.
        /// </summary>
        private CourseTocVM()
        {
        }

        public static CourseTocVM Instance
        {
            get
            {
                // The object is created on the first read, and that same object is returned on
                // every later read.
                if (_objCourseTocVM == null)
                {
                    _objCourseTocVM = new CourseTocVM();
                }
                return _objCourseTocVM;
            }
        }

        public JObject ScormAndActivityParams
        {
            get
            {
                return this.scormAndActivityParams;
            }
        }

        public string CloudFrontKey
        {
            get
            {
                return this.cloudFrontKey;
            }
        }

        public string CloudFrontDomain
        {
            get
            {
                return this.cloudfrontDomain;
            }
        }

        public string ParentDomain
        {
            get
            {
                return this.parentDomain;
            }
        }

        public bool HideDownloadAllButton
        {
            get
            {
                return this.hideDownloadAllButton;
            }
        }

        /// <summary>
        /// These auto-properties can be assigned only from within the class and stay null until
        /// then.
        /// </summary>
        public string LinkURL { get; private set; }

        public string ScormAndActivityLaunchURL { get; private set; }

        public string PdftronAppUrl { get; private set; }

        public string CourseId { get; private set; }

        public string TocId { get; private set; }
    }
}
