/*
 * Two private helpers for the course table of contents: one decides whether an entry may be added
 * from its two visibility flags and the logged-in user type, the other reinterprets a string's
 * default-encoding bytes as UTF-8.
 */
using System;
using System.Text;
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using evranex.com.utils;
using System.Windows;

namespace evranex.com.magic.vm
{
    public partial class CourseTocVM : ObservableObject
    {
		/// <summary>
		/// Flags are compared lowercased. "hide" in courseTocShowFlag blocks everyone, while "show"
		/// or a missing flag blocks only LEARNER, IND_LEARNER and IND_USER users whose
		/// courseTocHideStudentFlag is "hide"; any other show value allows the entry.
		/// </summary>
		private bool CanAddTOC(dynamic courseTOC)
        {
            bool flag = true;

            // hide = hide all the time
            string type = Convert.ToString(courseTOC?.courseTocShowFlag)?.ToLower();

            // only for learners
            string type2 = Convert.ToString(courseTOC?.courseTocHideStudentFlag)?.ToLower();

            if (type == "hide")
            {
                flag = false;
            }
            else if (type == "show" || string.IsNullOrEmpty(type))
            {
                if (LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_USER"))
                {
                    if (type2 == "hide")
                        flag = false;
                }
            }
            return flag;
        }

        private string GetUTF8Text(string input)
        {
            string decodedString = string.Empty;
            if (String.IsNullOrEmpty(input))
            {
                return decodedString;
            }

            try
            {
                // Text whose UTF-8 bytes were read as the default code page gets those bytes back
                // and is decoded again as UTF-8.
                byte[] bytesString = Encoding.Default.GetBytes(input);
                decodedString = Encoding.UTF8.GetString(bytesString);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the empty string is returned.
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: GetUTF8Text() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return decodedString;
        }
    }
}
