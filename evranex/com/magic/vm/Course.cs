using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// A course as CourseTocVM.GetCourseObject builds it from the course service's JSON, with its
    /// table of contents. Color (hex digits without '#') and ProductList (the products of each
    /// entry) are read by CourseTocView.
    /// </summary>
    public class Course
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Color { get; set; }
        public bool Locked { get; set; }
        public bool IsPrintable { get; set; }
        public bool IsDownloadable { get; set; }
        public List<CourseToc> CourseTocs { get; set; }
        public Dictionary<CourseToc, ObservableCollection<ProductViewModel>> ProductList { get; set; } = new Dictionary<CourseToc, ObservableCollection<ProductViewModel>>();
    }
}
