/*
 * Gathers general helpers for a WPF client and holds process-wide static state that its pages
 * share. Message boxes are marshalled onto the application dispatcher and run an optional callback
 * chosen by the result; PerformActionForProfileView relies on that blocking call to decide whether
 * navigation may go on. Text lookups load a localization JSON file once into a cached field and
 * fall back to embedded resources. Other members build data bindings, hash files and folders with
 * MD5, wrap string encryption, parse fixed-format date strings, convert JSON date numbers and
 * validate URLs and emails; several of them log failures through HandleException and return a
 * fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;
using evranex.com.magic.vo;
using evranex.com.utils;
using Newtonsoft.Json;

namespace evranex.com.utils
{
    /// <summary>
    /// Every member is static, so each property below is one copy shared by the whole process, and
    /// it changes only when some caller assigns it.
    /// </summary>
    public static class CommonUtil
    {
        #region Public Static Variables
        /// <summary>
        /// Raised with a null sender by PerformActionForProfileView when the user agrees to leave
        /// the profile view with unsaved data.
        /// </summary>
        public static event EventHandler BackToLibrary;
        public static bool DesignMode { get; set; }

        /// <summary>
        /// Must be assigned from the UI thread at startup for IsMainThread to mean anything.
        /// Managed thread IDs are positive, so while it keeps its default of 0, IsMainThread is
        /// false on every thread.
        /// </summary>
        public static int mainThreadId { get; set; }

        public static int _strProductsCount { get; set; }

        /// <summary>
        /// USED IN USER PROFILE PAGE
        /// Contains value of User search filter
        /// </summary>
        public static object Filters { get; set; }

        public static int TotalProducts { get; set; }

        /// <summary>
        /// Compares the calling thread's managed ID with mainThreadId. A caller can use it to
        /// decide whether dispatcher marshalling is needed.
        /// </summary>
        public static bool IsMainThread
        {
            get
            {
                return Thread.CurrentThread.ManagedThreadId == mainThreadId;
            }
        }

        #endregion

        #region Private Static Variables
        /// <summary>
        /// Cache filled by the first GetActualText call that finds the localization file. It is
        /// never reloaded, so a Config.Locale change is served from the same parsed data, and
        /// FetchSupportedLanguages does not use it.
        /// </summary>
        private static LocalizationData localizationData;
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Create Directory if Not Exist
        /// </summary>
        public static bool CreateDirectory(string Path)
        {
            // Both branches set true, so the method returns true whenever it returns at all. A
            // failure inside Directory.CreateDirectory propagates as an exception instead of
            // producing false.
            bool isDirectoryCreated = false;
            if (!Directory.Exists(Path))
            {
                Directory.CreateDirectory(Path);
                isDirectoryCreated = true;
            }
            else if (Directory.Exists(Path))
            {
                isDirectoryCreated = true;
            }
            return isDirectoryCreated;
        }

        /// <summary>
        /// Show Message on the UI 
        /// </summary>
        public static void ShowMessage(string strMessage)
        {
            // Shows only an OK button and supplies no callbacks, so clicking just closes the box.
            ShowMessage(strMessage, MessageBoxButton.OK, null);
        }

        /// <summary>
        /// Show Message on the UI 
        /// </summary>
        public static void ShowMessage(string strMessage, MessageBoxButton ButtonsType, Delegate OkYes)
        {
            ShowMessage(strMessage, ButtonsType, OkYes, null);
        }

        /// <summary>
        /// Show Message on the UI 
        /// </summary>
        public static void ShowMessage(string strMessage, MessageBoxButton ButtonsType, Delegate OkYes, Delegate No)
        {
            ShowMessage(strMessage, ButtonsType, OkYes, No, null);
        }

        /// <summary>
        /// Show Message on the UI 
        /// </summary>
        public static void ShowMessage(string strMessage, MessageBoxButton ButtonsType, Delegate OkYes, Delegate No, Delegate Cancel)
        {

            // Dispatcher.Invoke is synchronous, so a worker thread blocks here until the box is
            // closed and its callback has finished. On the UI thread it runs inline. The owner
            // window is whatever MainWindow is at the moment of the call.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                ShowMessage(Application.Current.MainWindow, strMessage, ButtonsType, OkYes, No, Cancel);
            }
        ));
        }

        /// <summary>
        /// Show Message on the UI 
        /// </summary>
        public static void ShowMessage(Window objWindow, string strMessage, MessageBoxButton ButtonsType, Delegate OkYes, Delegate No, Delegate Cancel)
        {

            // Invoking again is harmless when already on the dispatcher thread. It lets callers
            // that pass their own owner window call from any thread as well.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {

                // The caption always comes from Config.ApplicationName. The call blocks until the
                // user picks a button or closes the box.
                System.Windows.MessageBoxResult mesageBoxResult = MessageBox.Show(objWindow, strMessage, Config.ApplicationName, ButtonsType);
                switch (mesageBoxResult)
                {
                    // None falls through to the Cancel branch, so a box dismissed without a button
                    // result runs the Cancel callback, if one was given.
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        if (Cancel != null)
                        {
                            // DynamicInvoke with null passes no arguments, so each callback must
                            // take none. An exception thrown inside a callback reaches the caller
                            // wrapped in a TargetInvocationException.
                            Cancel.DynamicInvoke(null);
                        }
                        break;

                    // OK and Yes share one callback, which lets the same delegate serve both the
                    // OKCancel and YesNo layouts.
                    case MessageBoxResult.OK:
                    case MessageBoxResult.Yes:
                        if (OkYes != null)
                        {
                            OkYes.DynamicInvoke(null);
                        }
                        break;

                    case MessageBoxResult.No:
                        if (No != null)
                        {
                            No.DynamicInvoke(null);
                        }
                        break;

                    default:
                        break;
                }

            }));
        }

        /// <summary>
        /// Gets Current DateTime for syncable Object
        /// </summary>
        public static string GetCurrentDateTime()
        {
            // The invariant culture keeps the text identical under any regional settings: "/"
            // stays a slash and HH is always 24-hour. The value is local time, not UTC.
            // Zero-padded fields in year-to-millisecond order let these strings sort correctly as
            // plain text.
            string strDateFormat = "yyyy/MM/dd HH:mm:ss.fff";
            return DateTime.Now.ToString(strDateFormat, CultureInfo.InvariantCulture); //Gives Local time
        }

        public static SolidColorBrush ConvertColorToBrush(string strColor)
        {
            // Contains looks for '#' anywhere in the string but Substring drops only the first
            // character, so a leading '#' is expected. For example, "#FF8000" becomes "FF8000",
            // which is read as red 255, green 128 and blue 0.
            if (strColor.Contains('#'))
            {
                strColor = strColor.Substring(1);
            }
            // Only the first six hex digits are read, so any extra characters after them are
            // ignored. Fewer than six throws ArgumentOutOfRangeException, and a non-hex pair makes
            // Convert.ToByte throw FormatException.
            string r = strColor.Substring(0, 2);
            string g = strColor.Substring(2, 2);
            string b = strColor.Substring(4, 2);
            return new SolidColorBrush(System.Windows.Media.Color.FromRgb(Convert.ToByte(r, 16), Convert.ToByte(g, 16), Convert.ToByte(b, 16)));
        }

        public static string GetMimeType(string strFilePath)
        {
            // The text after the last '.' is taken as the extension. For example, "clip.final.MOV"
            // yields "MOV", which is lowered to "mov" and mapped to video/quicktime. A path
            // without a dot is treated whole as the extension.
            string[] strFilePaths = strFilePath.Split('.');
            string extension = strFilePaths[strFilePaths.Length - 1];
            switch (extension.ToLower())
            {
                case "mov":
                    return ("video/quicktime");

                case "mp4":
                    return ("video/mp4v-es");

                case "mpeg":
                    return ("video/mpeg");

                case "jpg":
                case "jpeg":
                case "png":
                case "bmp":
                    // Builds the type from the lowered extension, so "photo.JPG" yields
                    // "image/jpg" rather than a shared jpeg type.
                    return ("image/" + extension.ToLower());

                case "mp3":
                    return ("audio/mpeg");

                case "wav":
                    return "audio/wav";

                case "pdf":
                    return ("application/pdf");

                case "doc":
                    return ("application/msword");

                case "docx":
                    return (@"application/vnd.openxmlformats-officedocument.wordprocessingml.document");

                case "xls":
                    return ("application/vnd.ms-excel");

                case "xlsx":
                    return (@"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            }
            // Reached for every extension not listed above, so callers must handle null.
            return null;
        }

        public static Binding GetBinding(string Property, object Source, PropertyType Type)
        {
            // Passes a null converter, so the binding shows the raw property value, with the same
            // null placeholder rule as the four-argument overload.
            return GetBinding(Property, null, Source, Type);
        }

        /// <summary>
        /// Create Binding instance to bind Model property to UI Element.
        ///  Parameters:   
        ///   Property    : Model property 
        ///   Type        : Property type to set CLR TargetNullValue
        ///   Source      : Source object to bind on
        /// </summary>
        public static Binding GetBinding(string Property, IValueConverter objConverter, object Source, PropertyType Type)
        {
            Binding binding = new Binding(Property);

            binding.Source = Source;
            if (objConverter != null)
            {
                binding.Converter = objConverter;
            }
            // TargetNullValue is what the target shows when the source property is null. For
            // example, PropertyType.INT makes a null source value display as 0.
            binding.TargetNullValue = GetTargetValue(Type);

            return binding;
        }

        public static MultiBinding GetMultiBinding(List<KeyValuePair<string, IValueConverter>> PropertiesList, IMultiValueConverter objMultiValueConverter, object Source, PropertyType Type)
        {
            if (PropertiesList == null)
            {
                throw new ArgumentException("PropertiesList is null");
            }
            if (Source == null)
            {
                throw new ArgumentException("Value for binding source is null");
            }

            MultiBinding multiBinding = new MultiBinding();
            foreach (KeyValuePair<string, IValueConverter> kvp in PropertiesList)
            {
                // Keys are trimmed before the emptiness check, so a key made only of spaces is
                // rejected as well.
                if (string.IsNullOrEmpty(kvp.Key.Trim()))
                {
                    throw new ArgumentException("Value for binding property is null or empty");
                }
                // Each child binding reads from the same Source object and may have its own
                // converter. The list order becomes the order of the values array handed to the
                // multi-value converter.
                Binding binding = new Binding(kvp.Key); binding.Source = Source;
                if (kvp.Value != null)
                    binding.Converter = kvp.Value;
                multiBinding.Bindings.Add(binding);
            }

            if (objMultiValueConverter != null)
            {
                multiBinding.Converter = objMultiValueConverter;
            }
            multiBinding.TargetNullValue = GetTargetValue(Type);

            return multiBinding;
        }

        #endregion Public Static Variables

        #region Private Static Methods

        /// <summary>
        /// Get Target value for CLR data
        /// </summary>
        private static object GetTargetValue(PropertyType Type)
        {
            // Gives each supported PropertyType a neutral default that fits the target property.
            // Any other value returns null, which leaves TargetNullValue unset.
            switch (Type)
            {
                case PropertyType.STRING:
                    return string.Empty;

                case PropertyType.INT:
                    return 0;

                case PropertyType.BOOL:
                    return false;

                case PropertyType.VISIBILITY:
                    // Hidden keeps the element's layout space, whereas Collapsed would remove it.
                    return Visibility.Hidden;

                case PropertyType.DOUBLE:
                    return 0.0;

                default:
                    return null;
            }
        }


        /// <summary>
        /// Gets the Windows name.
        /// </summary>
        public static string GetWindowsName()
        {
            // Only the Win32Windows and Win32NT platforms are mapped, and only NT major versions 3
            // to 6; anything else returns an empty string. For example, version 6.1 gives "7", and
            // so does any other 6.x with a nonzero minor.
            OperatingSystem os = Environment.OSVersion;
            Version vs = os.Version;
            string strWindowsVersion = "";
            if (os.Platform == PlatformID.Win32Windows)
            {
                strWindowsVersion = GetOSName(vs);
            }
            else
            {
                if (os.Platform == PlatformID.Win32NT)
                {
                    switch (vs.Major)
                    {
                        case 3: strWindowsVersion = "NT 3.51"; break;

                        case 4: strWindowsVersion = "NT 4.0"; break;

                        case 5:
                            {
                                if (vs.Minor == 0)
                                {
                                    strWindowsVersion = "2000";
                                }
                                else
                                {
                                    strWindowsVersion = "XP";
                                }
                            }
                            break;

                        case 6:
                            {
                                if (vs.Minor == 0)
                                {
                                    strWindowsVersion = "Vista";
                                }
                                else
                                {
                                    strWindowsVersion = "7";
                                }
                            }
                            break;
                    }
                }
            }
            return strWindowsVersion;
        }

        /// <summary>
        /// Maps the legacy Windows minor version number to a name: 0, 10 and 90. Any other minor
        /// value yields an empty string.
        /// </summary>
        private static string GetOSName(Version vs)
        {
            string strWindowsVersion = "";
            switch (vs.Minor)
            {
                case 0: strWindowsVersion = "95"; break;

                case 10:
                    {
                        if (vs.Revision.ToString() == "2222A")
                        {
                            strWindowsVersion = "98SE";
                        }
                        else
                        {
                            strWindowsVersion = "98";
                        }
                    }
                    break;
                case 90:
                    strWindowsVersion = "Me";
                    break;
            }
            return strWindowsVersion;
        }

        /// <summary>
        /// Gets the name of the file based on. <added for profile feature>
        /// </summary>

        public static string CreateFileName(string strID, string strUserName, string strExtention)
        {
            // Formats the current local time once and then splits it, so the date and time parts
            // come from the same instant. The result has the pattern ID_user_MMddyy_HHmmss
            // followed by the extension, which must include its own dot. Two calls within the same
            // second give the same name.
            string[] strDateIs = DateTime.Now.ToString("MM-dd-yy HH:mm:ss", CultureInfo.InvariantCulture).Split(new char[] { ' ' });
            string[] strDate = strDateIs[0].Split(new char[] { '-' });
            string[] strTime = strDateIs[1].Split(new char[] { ':' });

            return strID + "_" + strUserName + "_" + strDate[0].ToString() + strDate[1].ToString() + strDate[2].ToString() + "_" + strTime[0].ToString() + strTime[1].ToString() + strTime[2].ToString() + strExtention;
        }

        public static string GetTempFilePath(string strInputFilePath)
        {
            FileInfo objFileInfo = new FileInfo(strInputFilePath);

            // Only the file name of the input is kept. The file is not copied; the method only
            // returns the path it would have inside Config.EvraNexContent.
            string strTempFilePath = Config.EvraNexContent + "\\" + objFileInfo.Name;
            objFileInfo = new FileInfo(strTempFilePath);
            if (!Directory.Exists(objFileInfo.Directory.FullName))
            {
                // A missing target folder is created and marked hidden. An existing folder keeps
                // its attributes.
                Directory.CreateDirectory(objFileInfo.Directory.FullName).Attributes = FileAttributes.Directory | FileAttributes.Hidden;
            }
            return strTempFilePath;
        }

        /// <summary>
        /// Concats 
        /// </summary>
        public static string ConcatenateString(string strMain, string strSub)
        {
            return strMain + strSub;
        }

        public static BitmapImage GetImage(string strPath)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Reads from an application resource or pack URI, not from the file system.
            image.StreamSource = GetImageStreamFromAppResources(strPath);
            image.EndInit();
            // Freezing makes the image read-only so that it can be used on threads other than the
            // one that loaded it.
            image.Freeze();
            return image;
        }

        public static Stream GetImageStreamFromAppResources(string strPath)
        {
            return Application.GetResourceStream(new Uri(strPath, UriKind.RelativeOrAbsolute)).Stream;
        }

        public static string Base64Encode(string strPlainText)
        {
            // UTF-8 bytes are encoded, so non-ASCII text round-trips. For example, "ab" becomes
            // "YWI=".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(strPlainText));
        }

        /// <summary>
        /// Validates the UR.
        /// </summary>
        /// <param name="strUrl">The string URL.</param>
        public static bool IsValidUrl(string strUrl)
        {
            try
            {
                // The single-argument constructor accepts only absolute URIs, so relative text
                // returns false. Null also returns false, because its exception is caught as well.
                Uri uri = new Uri(strUrl);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Generate MD5
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>MD5Hash of Passed path</returns>
        public static string CalculateMd5ForFolder(string path)
        {
            // assuming you want to include nested folders
            List<string> files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).OrderBy(p => p).ToList();

            // Forms one MD5 stream for the whole folder. For each file, its lowercased relative
            // path is fed first and then its contents, so the digest changes if a file is renamed,
            // moved or edited.
            MD5 md5 = MD5.Create();

            for (int i = 0; i < files.Count; i++)
            {
                // The files were sorted by full path before the loop, so the same tree always
                // feeds the hash in the same order.
                string file = files[i];

                // hash path - Added code so same files with name change has different hashes
                string relativePath = file.Substring(path.Length + 1);

                byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower()); //Added .ToLower code for case issues between Windows and OS-X
                md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                // hash contents
                byte[] contentBytes = File.ReadAllBytes(file);
                // TransformFinalBlock must be called exactly once. Here it is used for the last
                // file's contents, and every earlier block goes through TransformBlock.
                if (i == files.Count - 1)
                    md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                else
                    md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
            }

            // With no files, the loop never finalizes, so an empty final block is added. This
            // gives the MD5 of no input instead of leaving md5.Hash unavailable.
            if (files.Count == 0)
                md5.TransformFinalBlock(new byte[0], 0, 0);

            // Formats the 16-byte digest as 32 lowercase hex characters without dashes.
            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Generate MD5
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>MD5Hash of Passed path</returns>
        public static string CalculateMd5OfFile(string path)
        {
            // Feeds the path text and then the file's whole contents into one MD5 transform. The
            // digest is formatted the same way as in CalculateMd5ForFolder.
            MD5 md5 = MD5.Create();
            string filePath = path;

            string relativePath = filePath.Substring(path.Length);

            byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower()); //Added .ToLower code for case issues for mobile platform
            md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

            // hash contents
            byte[] contentBytes = File.ReadAllBytes(filePath);

            // Reads the entire file into memory before hashing, so memory use grows with file
            // size.
            md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);


            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Encrypt String
        /// </summary>
        /// <param name="strStringToEncrypt">Plain text string</param>
        /// <returns>Cipher Text String, or null if the string could not be encrypted</returns>
        public static string EncryptString(string strStringToEncrypt, string strKey, string strIV)
        {
            string strEncrypted;
            try
            {
                CryptLib objCryptLib = new CryptLib();
                // CryptLib does the encryption itself. This wrapper only turns any exception into
                // a logged null result.
                strEncrypted = objCryptLib.encrypt(strStringToEncrypt, strKey, strIV);
            }
            catch (Exception functionException)
            {
                strEncrypted = null;
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil.cs :: EncryptString() " + functionException.Message, functionException.StackTrace, Config.WriteLog);
            }

            return strEncrypted;
        }

        public static string DecryptString(string strToDecrypt, string strKey, string strIV)
        {
            string strDecrypted;
            try
            {

                CryptLib objCryptLib = new CryptLib();
                strDecrypted = objCryptLib.decrypt(strToDecrypt, strKey, strIV);

            }
            catch (Exception functionException)
            {
                // Unlike EncryptString, a failure here returns the input unchanged. A caller
                // therefore cannot tell failed decryption from text that needed none.
                strDecrypted = strToDecrypt;
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil.cs :: DecryptString() " + functionException.Message, functionException.StackTrace, Config.WriteLog);
            }
            return strDecrypted;
        }

        public static string GenerateReandomIV(int iBytes)
        {
            // Thin pass-through to CryptLib, which produces the value and validates the byte
            // count.
            return CryptLib.GenerateRandomIV(iBytes);
        }

        public static string GenerateHashSha256(string strIV, int iBytes)
        {
            return CryptLib.getHashSha256(strIV, iBytes);
        }

        /// <summary>
        /// Get datetime from a string
        /// </summary>
        public static DateTime GetDateFromString(string strDate)
        {
            // String date format: dd-mm-YYYY or yyyy-dd-mm
            DateTime dt = DateTime.Now;
            try
            {
                string[] t = strDate.Split('-');
                if (t.Any())
                {
                    int day = 0;
                    int month = 0;
                    int year = 0;
                    foreach (var i in t)
                    {
                        // Each dash-separated token is classified by size: above 100 is the year
                        // and above 12 is the day. A small token becomes the month, but if a month
                        // is already set and no day is known, the earlier month moves to day
                        // first. So small-small-large input reads as day then month, and
                        // large-small-small input also reads as day then month.
                        if (int.Parse(i) > 100)
                            year = int.Parse(i);
                        else if (int.Parse(i) > 12)
                            day = int.Parse(i);
                        else if (month != 0 && day == 0)
                        {
                            day = month;
                            month = int.Parse(i);
                        }
                        else
                            month = int.Parse(i);
                    }
                    // Any token that does not parse, or any combination DateTime rejects, jumps to
                    // the catch. The method then returns DateTime.Now, so a failure looks like a
                    // valid current date.
                    dt = new DateTime(year, month, day);

                }
            }
            catch (Exception functionException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil.cs :: GetDateFromString() " + functionException.Message, functionException.StackTrace, Config.WriteLog);
            }
            return dt;

        }

        /// <summary>
        /// Get datetime from a string
        /// </summary>
        public static DateTime GetDateFromString2(string strDate)
        {
            // String date format: MM-dd-YYYY
            DateTime dt = DateTime.Now;
            try
            {
                string[] t = strDate.Split('-');
                if (t.Any())
                {
                    int day = 0;
                    int month = 0;
                    int year = 0;

                    // Fixed positions: token 0 is the month, 1 is the day and 2 is the year. Fewer
                    // than three tokens or a non-numeric token is logged and leaves the result at
                    // DateTime.Now.
                    day = int.Parse(t[1]);
                    month = int.Parse(t[0]);
                    year = int.Parse(t[2]);
                    dt = new DateTime(year, month, day);
                }
            }
            catch (Exception functionException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil.cs :: GetDateFromString2() " + functionException.Message, functionException.StackTrace, Config.WriteLog);
            }
            return dt;
        }

        /// <summary>
        /// Display soft keyboard, Windows build in virtual keyboard, TabTip.exe
        /// </summary>
        public static void DisplayKeyBoard()
        {
            try
            {
                // Launches the Windows touch keyboard through the shell. Close only releases this
                // Process object's handle and does not end the keyboard process; every exception
                // is logged instead of thrown.
                Process prs = StartWithShell(@"C:\Program Files\Common Files\Microsoft Shared\ink\TabTip.exe");
                prs.CloseMainWindow();
                prs.Close();
            }
            catch (Exception functionException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil.cs :: DisplayKeyBoard() " + functionException.Message, functionException.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Opens a URL, a document or a program through the shell; a plain Process.Start does not
        /// use the shell on .NET.
        /// </summary>
        public static Process StartWithShell(string strPath)
        {
            // UseShellExecute lets the file's registered handler open documents and URLs.
            return Process.Start(new ProcessStartInfo(strPath) { UseShellExecute = true });
        }

        /// <summary>
        /// Validate email
        /// </summary>
        /// <param name="email">Email to check</param>
        /// <returns>True if the passed string is Email, False if it is not an email</returns>
        public static bool IsValidEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return false;
                }
                // The MailAddress constructor throws on malformed input, and the catch turns that
                // into false.
                MailAddress m = new MailAddress(email);
                return m.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns email address encoded for transfer over HTTP.
        /// </summary>
        /// <param name="str">The string containing URL encode to encode.</param>
        public static string UrlEncode(string str)
        {
            try
            {
                // Escapes every reserved character, so "a b@c" becomes "a%20b%40c". If escaping
                // throws, the catch logs it and the input is returned unchanged.
                str = Uri.EscapeDataString(str);
            }
            catch (Exception functionException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil.cs :: UrlEncode() " + functionException.Message, functionException.StackTrace, Config.WriteLog);
            }
            return str;
        }

        public static string GetJSONFromUserDateTime(DateTime givenDateTime)
        {
            // The Microsoft date format writes a DateTime as "\/Date(milliseconds)\/" counted from
            // the Unix epoch, inside JSON quotes.
            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
            };
            string outputDateTimeJSON = JsonConvert.SerializeObject(givenDateTime, settings);
            // Strips the quotes and wrapper, leaving only the number. A local-time value also
            // keeps a +hhmm or -hhmm offset suffix, for example "1234567890000+0530".
            outputDateTimeJSON = outputDateTimeJSON.Replace("\"\\/Date(", "").Replace(")\\/\"", "");
            return outputDateTimeJSON;
        }

        public static object GetUserDateTimeFromJSON(string jsonDateTime)
        {
            object dtVal = null;
            if (!String.IsNullOrEmpty(jsonDateTime))
            {
                var serializerSettings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
                // Rewraps the number in the quoted Microsoft date form so that Json.NET parses it
                // back into a DateTime. The result is returned boxed as object, and it is null for
                // null or empty input.
                dtVal = JsonConvert.DeserializeObject("\"\\/Date(" + jsonDateTime + ")\\/\"", serializerSettings);
            }

            return dtVal;
        }

        public static bool IsValidURI(string uri)
        {
            var result = false;

            if (!String.IsNullOrEmpty(uri))
            {
                if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                {
                    return false;
                }

                Uri tmpUri;
                if (!Uri.TryCreate(uri, UriKind.Absolute, out tmpUri))
                {
                    return false;
                }

                result = tmpUri.Scheme == Uri.UriSchemeHttp || tmpUri.Scheme == Uri.UriSchemeHttps;

            }
            return result;
        }

        /// <summary>
        /// Deletes all files and sub directories at given directory path.
        /// </summary>
        public static bool DeleteAllFilesAndSubDirectoriesAtGivenDirectoryPath(DirectoryInfo directoryInfo)
        {
            // Files are deleted first, then each subdirectory recursively, and finally the
            // directory itself. The given folder no longer exists afterwards. A missing or null
            // directory gives false without logging, and any IO failure is logged and also gives
            // false.
            bool isDeleted = false;
            try
            {
                if (directoryInfo != null)
                {
                    if (System.IO.Directory.Exists(directoryInfo.FullName))
                    {
                        foreach (FileInfo file in directoryInfo.EnumerateFiles())
                        {
                            file.Delete();
                        }

                        foreach (DirectoryInfo subDirectory in directoryInfo.EnumerateDirectories())
                        {
                            subDirectory.Delete(true);
                        }

                        System.IO.Directory.Delete(directoryInfo.FullName, true);
                        isDeleted = true;
                    }

                }
            }
            catch (Exception e)
            {
                isDeleted = false;
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil::RemoveAllFilesAndSubDirectoriesAtGivenDirectoryPath " + e.Message.ToString(), e.StackTrace, Config.WriteLog);
            }

            return isDeleted;
        }

        public static DateTime GetFormatedDateTime(string strDateTime)
        {
            // Expects "MM-dd-yyyy HH:mm:ss" with one space between the date and the time. The
            // parts are read by position, and the result is marked UTC. Unlike the other date
            // helpers, there is no catch, so bad input throws to the caller.
            string[] day = strDateTime.Split(' ')[0].Split('-');
            string[] time = strDateTime.Split(' ')[1].Split(':');

            return new DateTime(int.Parse(day[2]), int.Parse(day[0]), int.Parse(day[1]), int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]), DateTimeKind.Utc);
        }

        public static bool IsInternetAvailable()
        {
            bool isInternetAvailable = false;
            try
            {
                // Uses the Windows Runtime connectivity API. No active internet profile means
                // false, and only full InternetAccess counts, not local or captive-portal access.
                // An exception is logged and leaves false.
                var profile = Windows.Networking.Connectivity.NetworkInformation.GetInternetConnectionProfile();
                if (profile == null)
                {
                    isInternetAvailable = false;
                }
                else
                {
                    isInternetAvailable = profile.GetNetworkConnectivityLevel() == Windows.Networking.Connectivity.NetworkConnectivityLevel.InternetAccess;
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil ==> IsInternetAvailable() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return isInternetAvailable;
        }

        public static bool PerformActionForProfileView()
        {
            bool canContinue = true;
            // The prompt is shown only while Config.IsProfileViewOpen is set; otherwise navigation
            // may continue at once.
            if (Config.IsProfileViewOpen)
            {
                // Runs on OK: clears the open flag and raises BackToLibrary so that listeners can
                // leave the profile view.
                Action actionToContinueNavigation = new Action(() =>
                {
                    Config.IsProfileViewOpen = false;
                    canContinue = true;
                    BackToLibrary?.Invoke(null, EventArgs.Empty);
                });

                // Cancel and a dismissed box both use this action, keep the view open and report
                // that navigation must stop.
                Action actionToStopNavigation = new Action(() =>
                {
                    Config.IsProfileViewOpen = true;
                    canContinue = false;
                });

                // ShowMessage blocks through Dispatcher.Invoke until a callback has run, so
                // canContinue already holds the user's choice when it is returned below.
                CommonUtil.ShowMessage(CommonUtil.GetActualText("PROFILE_UNSAVED_DATA_ALERT_MESSAGE"), MessageBoxButton.OKCancel, actionToContinueNavigation, actionToStopNavigation, actionToStopNavigation);
            }

            return canContinue;
        }

        public static System.Windows.Media.ImageSource GetImageSource(string filePath)
        {
            BitmapImage bitmap;
            if (File.Exists(filePath))
            {
                bitmap = new BitmapImage();
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    bitmap.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                    // right after and the file is not left locked.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                }
            }
            else
            {
                // A missing file falls back to a packaged placeholder image, so the caller always
                // receives an image source.
                string defaultImagePath = CommonUtil.DefaultThumbnailImagePath + "book_default.png";
                bitmap = new BitmapImage(new System.Uri(defaultImagePath, System.UriKind.Absolute));
            }

            return bitmap;
        }

        public static string DecryptAESEncryptedKey(string aesEncryptedBase64EncodedString, string hexEncodedAesKey)
        {
            string decryptedContents = null;
            try
            {
                // Decodes the base64 ciphertext and the hex key. The key must decode to 16, 24 or
                // 32 bytes for AES, that is 32, 48 or 64 hex digits.
                var bytes = Convert.FromBase64String(aesEncryptedBase64EncodedString);
                var hexAesKey = FromHex(hexEncodedAesKey);

                var iv = new byte[16];

                // AesManaged defaults to CBC mode with PKCS7 padding. The decrypted bytes are read
                // back as text, and any failure, such as a wrong key or bad padding, is logged and
                // returns null.
                using (var aes = new AesManaged())
                {
                    var decryptor = aes.CreateDecryptor(hexAesKey, iv);
                    using (var memStream = new MemoryStream(bytes))
                    {
                        using (var cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (var streamReader = new StreamReader(cryptoStream))
                            {
                                decryptedContents = streamReader.ReadToEnd();
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil::DecryptAESEncryptedKey " + e.Message.ToString(), e.StackTrace, Config.WriteLog);
            }
            return decryptedContents;
        }

        private static byte[] FromHex(string hex)
        {
            // Dashes are removed first, so "0A-FF" and "0AFF" both give the bytes 0x0A and 0xFF.
            // For an odd number of digits the last one is dropped, so "ABC" gives only 0xAB.
            hex = hex.Replace("-", "");
            var raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

        /// <summary>
        /// Set text on Message box OK button
        /// </summary>
        public static void SetOkButtonText(string okButtonText)
        {
            // MessageBoxManager keeps these texts statically, so they apply to every later message
            // box until changed again.
            MessageBoxManager.OK = okButtonText;
        }

        /// <summary>
        /// Set text on Message box OK and Cancel button
        /// </summary>
        public static void SetOkCancelButtonText(string okButtonText, string cancelButtonText)
        {
            MessageBoxManager.OK = okButtonText;
            MessageBoxManager.Cancel = cancelButtonText;
        }

        /// <summary>
        /// Set text on Message box Yes and No button
        /// </summary>
        public static void SetYesNoButtonText(string yesButtonText, string noButtonText)
        {
            MessageBoxManager.Yes = yesButtonText;
            MessageBoxManager.No = noButtonText;
        }

        public static string GetActualText(string resourceName)
        {
            string text = string.Empty;
            try
            {
                // The first call that finds the localization file parses it and caches the result,
                // and later calls reuse the cache. If the file does not exist, each call falls
                // through to the embedded resources.
                if (localizationData == null && Config.LocalizationFileExist)
                {
                    localizationData = JsonConvert.DeserializeObject<LocalizationData>(File.ReadAllText(Config.LocalizationFilePath));
                    text = GetMessage(localizationData, resourceName);
                }
                else if (localizationData != null)
                {
                    text = GetMessage(localizationData, resourceName);
                }

				if (string.IsNullOrEmpty(text))
				{
					// Used when the localization data has no entry for the current locale.
					// ResourceManager.GetString returns null for an unknown name, so the result
					// can be null, as opposed to empty when an exception is caught.
					text = Properties.Resources.ResourceManager.GetString(resourceName);
				}
			}
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CommonUtil ==> GetActualText() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return text;
        }

        private static string GetMessage(LocalizationData localizationData, string resourceName)
        {
            string text = string.Empty;
            // Keeps only the blocks whose Locale equals Config.Locale, and the lookup below reads
            // only the first of them. With no match, the method returns an empty string.
            var tempList = localizationData.ArrayData
                .Where(x => (x.Locale == Config.Locale)).Select(y => y.Data);

            if (tempList.Any())
            {
                // Within each block, the first element whose name matches exactly and
                // case-sensitively is taken. A block without a match yields null, so no text is
                // returned.
                var dataList = tempList.Select(x => x.FirstOrDefault(y => y.Element.Equals(resourceName)));
                if (dataList.First() != null)
                    text = dataList.Select(x => x.Message).First();

            }
            return text;
        }

        public static List<string> FetchSupportedLanguages()
        {
            // Reads and parses the file on every call without using or filling the
            // localizationData cache. A missing file throws to the caller.
            LocalizationData localizationData = JsonConvert.DeserializeObject<LocalizationData>(File.ReadAllText(Config.LocalizationFilePath));

            return localizationData.Language;
        }
        #endregion Private Static Variables

        /// <summary>
        /// added for enabling persisted user logged in after upgrade
        /// </summary>
        public static bool _bPersistentLogIn { get; set; } = false;

        /// <summary>
        /// Value to identify when the User wants to enable persistent LogIn - Ask User Settings based on the Selection
        /// </summary>
        public static bool _bSavePersistentLogInInfo { get; set; } = false;

        /// contains the final DeviceMaintenance Response Data
        /// </summary>
        public static string _strDeviceConfigInfo { get; set; } = string.Empty;


        /// Contains the Tenant Config Info ( Without AES)
        /// </summary>
        public static string _strTenantConfigInfo { get; set; } = string.Empty;

        /// <summary>
        /// Contains the Login Response received from the BOB, only succes response..
        /// </summary>
        public static string _strUserDetails { get; set; } = string.Empty;

        /// <summary>
        /// Added in order to persist the user in that particular tenant
        /// </summary>
        public static string _strValidationServiceResponse { get; set; } = string.Empty;

        /// <summary>
        /// USED IN MYLIBRARY PAGE
        /// GIVES PRODUCTS DETAILS FOR THE USER ( BOR RESPONSE)
        /// </summary>
        public static string _strProducts { get; set; } = string.Empty;

        // Backup field to store explore products to be shown in explore page

        public static string _strExploreProducts { get; set; } = string.Empty;

        // A list of Explore Products to be shown on explore page
        public static List<Product> _objExploreProductsList { get; set; } = new List<Product>();

        // Variables to store Teacher Response.
        // RESPONSE IS STORED SEPERATELY FOR EACH CLASS TAPPED IN THE COMBOBOX

        /// <summary>
        /// USED IN ASSIGNMENT PAGE.
        /// GIVES NOTIFICATION RESPONSE OF V1
        /// </summary>
        public static string _strNotificationsResponse { get; set; } = string.Empty;

        /// <summary>
        /// USED IN ASSIGNMENT PAGE.
        /// GIVES ASSESSMENT ASSIGNMENT RESPONSE OF V1
        /// </summary>
        public static string _strAssessmentAssignmentCountResponse { get; set; } = string.Empty;

        /// <summary>
        /// USED IN ASSIGNMENT PAGE.
        /// GIVES V2 ASSIGNMENT COUNT RESPONSE
        /// </summary>
        public static string _strAssignmentV2CountResponse { get; set; } = string.Empty;

        /// <summary>
        /// USED IN ASSIGNMENT PAGE.
        /// GIVES V2 ASSESSMENT COUNT RESPONSE
        /// </summary>
        public static string _strAssessmentV2CountResponse { get; set; } = string.Empty;


        /// <summary>
        /// Shared string state that defaults to empty rather than null.
        /// </summary>
        public static string _strExternalLinkInfo { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR G-SUITE 
        /// </summary>
        public static string _strGG4LResponseData { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR PLURALSIGHT
        /// </summary>
        public static string _strPluralResponseData { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR CELVER
        /// </summary>
        public static string _strCleverResponseData { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR CLASSLINK
        /// </summary>
        public static string _strClassLinkResponseData { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR TCMCLEVER
        /// </summary>
        public static string _strTCMCleverResponseData { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR GARLETIX
        /// </summary>
        public static string _strGarletixResponseData { get; set; } = string.Empty;

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR DRA ROVO CLEVER
        /// </summary>
        public static string _strDRAROVOCleverResponseData { get; set; } = string.Empty;

        /// <summary>
        /// True for a service user
        /// </summary>
        public static bool IsUserService { get; set; }

        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR GOOGLE
        /// </summary>
        public static string _strGoogleResponseData { get; set; } = string.Empty;
        
        /// <summary>
        /// USE IN OPEN LINK JAVASCRIPT FOR SAML
        /// </summary>
        public static string _strSAMLResponseData { get; set; } = string.Empty;

        /// USE IN OPEN LINK JAVASCRIPT FOR LTI
        /// </summary>
        public static string _strLTIResponseData { get; set; } = string.Empty;

        /// USE IN OPEN LINK JAVASCRIPT FOR SalesForceSso
        /// </summary>
        public static string _strSalesForceSSOResponseData { get; set; } = string.Empty;

        /// USE IN OPEN LINK JAVASCRIPT FOR tally
        /// </summary>
        public static string _strTallySSOResponseData { get; set; } = string.Empty;

        #region Explore Variables
        /// <summary>
        /// The private setter keeps the page size at 30 for any code outside this class.
        /// </summary>
        public static int ExploreProductsPaginationCount { get; private set; } = 30;

        /// <summary>
        /// Starts at zero and is shared between the explore page and any code that pages through
        /// its results.
        /// </summary>
        public static int ExploreProductsTotalCount { get; set; } = 0;

        /// <summary>
        /// Starts as an empty list rather than null. The public setter still lets callers replace
        /// it.
        /// </summary>
        public static List<ContentMetaFilterVO> ContentMetaFilterList { get; set; } = new List<ContentMetaFilterVO>();

        /// <summary>
        /// Starts as an empty instance so readers get an object before any settings are loaded.
        /// </summary>
        public static WhiteListURLVO WhiteListURLVO { get; set; } = new WhiteListURLVO();
        /// <summary>
        /// Update if User changes Selection for WhiteList Urls from User Profile Page
        /// </summary>
        public static bool WhiteListURLChanged { get; set; } = false;

        /// <summary>
        /// One comma-separated string of host names. The private setter keeps it fixed outside this
        /// class.
        /// </summary>
        public static string DefaultWhiteListURLs { get; private set; } = "sso.partner.example,nuclei.vendor.example,sts.partner.example,staging-sso.partner.example,shop.partner.example";

        /// <summary>
        /// Shared list of active filters that starts empty, so a search before any filter is chosen
        /// has none.
        /// </summary>
        public static List<UserFilter> UserSelectedFilters { get; set; } = new List<UserFilter>();

        /// <summary>
        /// Starts empty, which stands for no search text.
        /// </summary>
        public static string SearchText { get; set; } = string.Empty;

        /// <summary>
        /// Holds the current value to sort by
        /// </summary>
        public static string SortBy { get; set; } = "Title";

        /// <summary>
        /// Set to true for infinite loading
        /// </summary>
        public static bool IsContentScrollLoad { get; set; } = false;

        #endregion Explore Variables

		/// Store the pdf tron features
		/// </summary>
		public static string _strPdfTronFeatureInfo { get; set; } = string.Empty;
		/// <summary>
		/// This is for loading default image to Product explore grid item or Notification grid item when the image url is unavailable
		/// </summary>
		public static string DefaultThumbnailImagePath { get; private set; } = "pack://application:,,,/resources/images/";

        /// <summary>
        /// For Auto logout
        /// </summary>
        public static int Offset { get; set; } = 2;
    }
}
