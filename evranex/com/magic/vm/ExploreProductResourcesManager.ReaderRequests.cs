/*
 * Parses JSON request strings, records the response function each one names, and passes control to
 * SendProductResourcesData or PlayPauseAudio. The data methods set the shared callback fields
 * before sending, and they log failures instead of throwing them.
 */
namespace evranex.com.magic.vm {
    using evranex;
    using evranex.com.magic.config;
    using evranex.com.magic.model;
    using evranex.com.utils;
    using MvvmFoundation.Wpf;
    using Newtonsoft.Json;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Speech.Synthesis;
    using System.Windows;

    public partial class ExploreProductResourcesManager
    {
        public void GetProductResourcesData(string strData)
        {
            try
            {
                dynamic json = JsonConvert.DeserializeObject(strData);
                // A missing responseFunction makes ToString throw, so the catch logs it and the
                // send is skipped.
                ProductResourcesDataResponseMethod = json.responseFunction.ToString();
                SendProductResourcesData();
            }
            catch (Exception exception)
            {
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ExploreProductResourcesManager : GetProductResourcesData() " + exception.Message, exception.StackTrace, evranex.com.magic.config.Config.WriteLog);
            }
        }

        public void GetResourceTypeData(string strData)
        {
            try
            {
                dynamic json = JsonConvert.DeserializeObject(strData);
                string str = json.resourceType;
                // "1" sets the product-resources callback and "2" the teacher-submission one. Any
                // other value leaves both fields unchanged but still sends. A missing resourceType
                // leaves str null, so Equals throws and the error is logged.
                if (str.Equals("1"))
                {
                    ProductResourcesDataResponseMethod = json.responseFunction.ToString();
                }
                else if (str.Equals("2"))
                {
                    ProductResourcesTeacherSubmissionDataResponseMethod = json.responseFunction.ToString();
                }
                SendProductResourcesData();
            }
            catch (Exception exception)
            {
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ExploreProductResourcesManager : GetProductResourcesData() " + exception.Message, exception.StackTrace, evranex.com.magic.config.Config.WriteLog);
            }
        }

        public void PlayPauseReplayStopAudio(string strData)
        {
            dynamic json = JsonConvert.DeserializeObject(strData);
            // Set before the call so the type is already recorded when PlayPauseAudio runs.
            this._iPlayAudioResourceType = json.resourceType;
            this.PlayPauseAudio(json.file.Value.Replace("file:///", ""), json.action.Value, json.responseFunction.Value);
        }
    }
}
