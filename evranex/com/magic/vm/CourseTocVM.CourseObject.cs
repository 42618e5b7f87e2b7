/*
 * Builds a Course from dynamic course data, copying its fields, adding each accepted TOC entry,
 * then linking the navigation entries recorded during that pass to their products. Returns null
 * when the data converts to an empty string.
 */
using MvvmFoundation.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using evranex.com.magic.vm;
using Ionic.Zip;
using System.Windows;

namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
        private Course GetCourseObject(dynamic courseData, string courseTitle, bool isCourseLocked)
        {
            // Stays null, and is returned as such, when courseData converts to null or an empty
            // string.
            Course cou = null;
            if (!string.IsNullOrEmpty(Convert.ToString(courseData)))
            {
                cou = new Course();
                cou.Id = courseData._id.ToString();
                // A missing or empty title falls back to the caller's courseTitle.
                if (string.IsNullOrEmpty(courseData.title?.ToString()))
                {
                    cou.Title = courseTitle;
                }
                else
                {
                    cou.Title = GetUTF8Text(courseData.title.ToString());
                }
                cou.CourseTocs = new List<CourseToc>();
                cou.Body = GetUTF8Text(courseData.body.ToString());
                cou.Locked = isCourseLocked;
                cou.IsPrintable = Convert.ToBoolean(courseData.isPrintable);
                cou.IsDownloadable = Convert.ToBoolean(courseData.isDownloadable);
                cou.Color = Convert.ToString(courseData.color);
                // Marks where this course's navigation entries start, so the later loop touches
                // only entries appended while these TOCs are built, not those left by earlier
                // courses.
                int iFirstEntry = NavigationList.Count;
                foreach (var itemToc in courseData.courseTocs)
                {
                    // Entries rejected by CanAddTOC, or for which GetCourseToc returns null, are
                    // skipped.
                    if (CanAddTOC(itemToc))
                    {
                        int tocIndex = 0;
                        CourseToc toc = GetCourseToc(itemToc, tocIndex, cou.IsPrintable, cou.IsDownloadable);
                        if (toc != null)
                        {
                            cou.CourseTocs.Add(toc);
                        }
                    }
                }
                // Each entry that launches a product lists that product, and its feature (the
                // view's Overview/Videos/Books/Assessments/Tools tabs) is the product's type.
                for (int i = iFirstEntry; i < NavigationList.Count; i++)
                {
                    CourseToc toc = NavigationList[i].Item1;
                    // Entries whose product ID matches nothing in PVM get no feature type and no
                    // product list.
                    ProductViewModel objProduct = PVM.Find(x => x.ID == NavigationList[i].Item2);
                    if (objProduct != null)
                    {
                        toc.FeatureTypeId = objProduct.Type;
                        // The collection for a TOC is created on first use; later matches for the
                        // same TOC append to it.
                        if (!cou.ProductList.ContainsKey(toc))
                        {
                            cou.ProductList[toc] = new ObservableCollection<ProductViewModel>();
                        }
                        cou.ProductList[toc].Add(objProduct);
                    }
                }
            }
            return cou;
        }
    }
}
