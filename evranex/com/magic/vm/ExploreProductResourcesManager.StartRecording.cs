/*
 * Works out the file name for a new audio recording of a product page or hotspot, then starts
 * recording into the product's offline folder. It parses the JSON request, scans that folder for
 * earlier temp files carrying the same prefix and folds their numbers into _iCount through
 * GetCount. The next number plus the last matched extension forms the new name, which is passed to
 * OnStartRecordingAudio. Any exception is shown and logged, and the outcome is then reported
 * through SendAudioRecordingData.
 */
namespace evranex.com.magic.vm {
    using System;
    using System.IO;
    using evranex.com.magic.config;
    using evranex.com.utils;
    using Newtonsoft.Json;

    public partial class ExploreProductResourcesManager {
        /// <summary>
        /// _iCount is reset on every call, so the numbering is rebuilt from the files on disk
        /// rather than carried over from earlier recordings.
        /// </summary>
        public void StartRecording(String strData) {
            this._iCount = 0;
            int a = 0;
            Boolean audio_Recording_Start = false;
            dynamic parsedData = null;

            try {
                String Extension = String.Empty;
                parsedData = JsonConvert.DeserializeObject(strData);
                String productNodePath = this.GetPath();
                String strFilepath = this.GetstrFilePathForNFROfflineBuild(productNodePath);

                // Creating the folder first lets GetFiles run on the first recording of a product,
                // when no folder exists yet.
                if ((!Directory.Exists(strFilepath))) {
                    Directory.CreateDirectory(strFilepath);
                }

                DirectoryInfo dir = new DirectoryInfo(strFilepath);
                FileInfo[] fileInfoArray = dir.GetFiles();

                for (int i = 0; (i < fileInfoArray.Length); i = (i + 1)) {
                    FileInfo file = fileInfoArray[i];
                    // Type 1 uses the page-level prefix. Extension is overwritten by each matching
                    // file, so the last match in the listing decides it.
                    if (parsedData.resourceType.Value.Equals(1)
                            && TryGetTempFileNumber(Path.GetFileNameWithoutExtension(file.FullName),
                                        (String)parsedData.pageTitle.ToString() + "_TempFile_", out a)) {
                        Extension = Path.GetExtension(file.FullName);
                        // Takes the number after the page title and marker, e.g.
                        // "Intro_TempFile_3" gives 3. Files of other pages, or whose remainder is not
                        // a number, are skipped.
                        this._iCount = this.GetCount(a, this._iCount);
                    }
                    else if (parsedData.resourceType.Value.Equals(2)
                            && TryGetTempFileNumber(Path.GetFileNameWithoutExtension(file.FullName),
                                        (String)(parsedData.pageTitle.ToString() + "-" + parsedData.hotspotId.ToString()) + "_TempFile_", out a)) {
                        // Type 2 adds the hotspot id to the prefix, e.g. page "Intro" and hotspot
                        // 7 give "Intro-7_TempFile_".
                        Extension = Path.GetExtension(file.FullName);
                        this._iCount = this.GetCount(a, this._iCount);
                    }
                }

                // With no matching file, recordings default to .wav.
                Extension = (String.IsNullOrEmpty(Extension) ? ".wav" : Extension);
                String strAudioText = String.Empty;

                if (parsedData.resourceType.Value.Equals(1)) {
                    dynamic fileNamePrefix = (parsedData.pageTitle.ToString() + "_TempFile_");
                    // For example, if GetCount leaves 3, the new file is "Intro_TempFile_4.wav".
                    // Any other resourceType leaves the name empty.
                    this._iCount = (this._iCount + 1);
                    strAudioText = (fileNamePrefix + this._iCount + Extension);
                }
                else if (parsedData.resourceType.Value.Equals(2)) {
                    dynamic fileNamePrefix = (parsedData.pageTitle.ToString() + "-" + parsedData.hotspotId.ToString() + "_TempFile_");
                    this._iCount = (this._iCount + 1);
                    strAudioText = (fileNamePrefix + this._iCount + Extension);
                }

                // A page title or hotspot id containing a path separator makes the name differ
                // from its file-name part, so recording is refused instead of writing outside
                // strFilepath.
                if (!String.Equals(Path.GetFileName(strAudioText), strAudioText, StringComparison.Ordinal)) {
                    throw new ArgumentException("The recording file name must not contain a folder path.");
                }

                audio_Recording_Start = this.OnStartRecordingAudio(strFilepath, strAudioText);
            }
            catch (Exception ex) {
                this.DisplayErrorMessage(ex);
                HandleException.ExceptionLogging(Config.LogFile, ("ExploreProductResourcesManager : SyncProductResources() " + ex.Message), ex.StackTrace, Config.WriteLog);
                audio_Recording_Start = false;
            }
            finally {
                // Runs on both success and failure. parsedData is still null here if the JSON
                // itself could not be parsed.
                this.SendAudioRecordingData(audio_Recording_Start, parsedData);
            }
        }

        /// <summary>
        /// The prefix match is ordinal and case-sensitive. A name that is only the prefix, such as
        /// "Intro_TempFile_", fails the parse and leaves number at 0.
        /// </summary>
        private static Boolean TryGetTempFileNumber(String fileName, String prefix, out int number) {
            number = 0;
            return fileName.StartsWith(prefix, StringComparison.Ordinal)
                && Int32.TryParse(fileName.Substring(prefix.Length), out number);
        }
    }
}
