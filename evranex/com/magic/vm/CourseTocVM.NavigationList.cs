/*
 * Builds the navigation list and products table from course table-of-contents entries, and
 * supplies helpers that read optional strings from a course TOC node. One entry can add up to two
 * navigation rows. Assessment and link types are converted from the TOC alone, and an entry with
 * asset courses uses its first one. Each added row takes the next contentIndex, so entries must be
 * processed in navigation order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using evranex.com.magic.vo;
using System.Windows;
using System.Windows.Controls.Primitives;
using model;
using System.Windows.Media.TextFormatting;

namespace evranex.com.magic.vm 
{
    public partial class CourseTocVM : MvvmFoundation.Wpf.ObservableObject
    {
        private void AddItemToNavigationListAndProductsTable(dynamic courseToc, CourseToc toc, bool isPrintable, bool isDownloadable)
        {
            // The type is lowercased before comparing, so "Assessment" also matches. If both
            // branches run, the second overwrites toc.ContentIndex.
            if (toc.Type.ToLower().Equals("assessment") ||
                toc.Type.ToLower().Equals("link") ||
                toc.Type.ToLower().Equals("web_link"))
            {

                Product product = ConvertJsonToProduct(null, toc);
                toc.ContentIndex = contentIndex++;
                this.NavigationList.Add(Tuple.Create(toc, product.ID));
                AddItemToProductsTable(product);
            }

            if (courseToc.assetCourse != null)
            {
                toc.AssetCourse = new List<AssetCourse>();
                // Only the first asset course element is read. The rest of the array is ignored.
                var assetcourseList = GetAssetCourse(courseToc.assetCourse[0], isPrintable, isDownloadable);
                if (assetcourseList != null)
                {
                    toc.AssetCourse.Add(assetcourseList);
                    dynamic product = ConvertJsonToProduct(assetcourseList, courseToc);
                    toc.ContentIndex = contentIndex++;
                    this.NavigationList.Add(Tuple.Create(toc, product.ID));
                    AddItemToProductsTable(product);
                }
            }

        }

        private bool VerifyAssessmentConditions(string str, dynamic courseToc)
        {
            // True only when str is non-empty and the node has an assessment property.
            return !string.IsNullOrEmpty(str) && courseToc.properties.assessment != null;
        }

        private string GetTocLinkURL(string str, dynamic courseToc)
        {
            // str only acts as a gate. The URL itself comes from properties.linkURL.
            return !string.IsNullOrEmpty(str) ? (string)courseToc.properties.linkURL : string.Empty;
        }

        private string GetTocTitle(string str)
        {
            string title = string.Empty;
            // Null or empty input yields string.Empty without calling GetUTF8Text.
            if (!string.IsNullOrEmpty(str))
            {
                title = GetUTF8Text(str);
            }
            return title;
        }

        private string GetValue(string str)
        {
            // Normalizes null to string.Empty, so callers never receive null.
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }

            return string.Empty;
        }
    }
}
