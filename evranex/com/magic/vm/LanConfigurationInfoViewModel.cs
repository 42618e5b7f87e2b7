/*
 * Holds the LAN content server settings (local content path, user name and password) in one shared
 * view model. It persists them as a JSON file at Config.LANContentServerFilePath.
 * CreateUpdatedUserLanConfigurationFile serializes the view model passed in and replaces the file.
 * ReadLanConfigurationFile loads the three values back into Instance. Failures in either method
 * are logged through HandleException and not rethrown.
 */
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace evranex.com.magic.vm
{
    public class LanConfigurationInfoViewModel: ObservableObject
    {
        /// <summary>
        /// Backs Visibility, whose setter raises a change notification for binding.
        /// </summary>
        private bool _visibility;
        private static LanConfigurationInfoViewModel _lanConfigurationInfoViewModel;
        public static LanConfigurationInfoViewModel Instance
        {
            get
            {
                if (_lanConfigurationInfoViewModel == null)
                {
                    _lanConfigurationInfoViewModel = new LanConfigurationInfoViewModel();
                }
                return _lanConfigurationInfoViewModel;
            }
        }
        public string LocalContentPath { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public bool Visibility
        {
            get { return _visibility; }
            set { _visibility = value; RaisePropertyChanged("Visibility"); }
        }

        /// <summary>
        /// Starts from the configured default path, which ReadLanConfigurationFile may overwrite.
        /// </summary>
        private LanConfigurationInfoViewModel()
        {
            // Instance constructs only while the field is null, so this trips only for a second
            // construction made some other way.
            if (_lanConfigurationInfoViewModel != null)
            {
                throw new InvalidOperationException("LanConfigurationInfoViewModel can only be instantiated once");
            }
            LocalContentPath = Config.LocalContentPath;
        }

        public void CreateUpdatedUserLanConfigurationFile(LanConfigurationInfoViewModel lanConfigurationInfoViewModel)
        {
            // Json.NET writes the public instance properties, so Visibility is stored next to
            // LocalContentPath, UserName and Password, while the static Instance is not.
            string LanConfiguratonJSON = JsonConvert.SerializeObject(lanConfigurationInfoViewModel);
            try
            {
                // Delete the file if it exists.
                if (File.Exists(Config.LANContentServerFilePath))
                {
                    File.Delete(Config.LANContentServerFilePath);
                }

                //Create the file.
                using (FileStream fs = File.Create(Config.LANContentServerFilePath))
                {
                    // GetBytes returns only the encoded text, so the file begins with the JSON
                    // itself and no byte-order mark.
                    Byte[] info = new System.Text.UTF8Encoding(true).GetBytes(LanConfiguratonJSON);
                    // Add some information to the file. 
                    fs.Write(info, 0, info.Length);
                }
            }
            catch (Exception e)
            {
                //Handle Exception  
                HandleException.ExceptionLogging(Config.LogFile, "LanConfigurationInfoViewModel ==> CreateUpdatedUserLanConfigurationFile() ::: " + e.Message, string.Empty, Config.WriteLog);
            }
        }

        public void ReadLanConfigurationFile(LanConfigurationInfoViewModel lanConfigurationInfoViewModel)
        {
            try
            {
                if (File.Exists(Config.LANContentServerFilePath))
                {

                    // Visibility is set false whether or not the file exists.
                    LanConfigurationInfoViewModel.Instance.Visibility = false;
                    using (StreamReader sr = new StreamReader(Config.LANContentServerFilePath))
                    {
                        String LanConfig = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(LanConfig))
                        {
                            // The whole file is read as a flat string-to-string map.
                            Dictionary<string, string> LanConfigDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(LanConfig);
                            // At least two entries are needed, and then all three keys must exist;
                            // otherwise the current values stay. Example: a file with only
                            // LocalContentPath and UserName passes the count but fails the key
                            // check.
                            if (LanConfigDictionary.Count > 1)
                            {
                                if (LanConfigDictionary.ContainsKey("LocalContentPath") && LanConfigDictionary.ContainsKey("UserName") && LanConfigDictionary.ContainsKey("Password"))
                                {
                                    LanConfigurationInfoViewModel.Instance.LocalContentPath = LanConfigDictionary["LocalContentPath"];
                                    LanConfigurationInfoViewModel.Instance.UserName = LanConfigDictionary["UserName"];
                                    LanConfigurationInfoViewModel.Instance.Password = LanConfigDictionary["Password"];
                                }
                            }
                        }
                    }
                }
                else
                {
                    LanConfigurationInfoViewModel.Instance.Visibility = false;
                }
            }
            catch (Exception e)
            {
                //Handle Exception  
                HandleException.ExceptionLogging(Config.LogFile, "LanConfigurationInfoViewModel ==> ReadLanConfigurationFile() ::: " + e.Message, string.Empty, Config.WriteLog);
            }
        }
    }
}
