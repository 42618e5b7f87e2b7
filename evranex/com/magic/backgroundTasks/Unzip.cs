using System;
using System.ComponentModel;
using System.IO;
using evranex.com.magic.config;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using Ionic.Zip;

namespace evranex.com.magic.backgroundTasks
{
    /// <summary>
    /// Extracts a downloaded zip into UnzipPath, overwriting files already there, and deletes the
    /// zip afterwards when asked. The handler (no arguments) is called whether or not the
    /// extraction succeeded; callers check the extracted files.
    /// </summary>
    public class Unzip : BackgroundTask<UnzipTaskVO>
    {
        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                using (ZipFile objZipFile = ZipFile.Read(_objData.ZipFilePath))
                {
                    objZipFile.ExtractAll(_objData.UnzipPath, ExtractExistingFileAction.OverwriteSilently);
                }
                if (_objData.DeleteZipAfterExtraction)
                {
                    File.Delete(_objData.ZipFilePath);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Unzip ==> Execute() " + _objData.ZipFilePath + " " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        protected override void OnExecutionComplete()
        {
            if (_onCompleteHandler != null)
                _onCompleteHandler.DynamicInvoke();
        }
    }
}
