/*
 * Speaks text through System.Speech and reports each action back as a JSON string through
 * InvokeReaderMethodWithResponseData. PlaySpeech reads "text" and "source" from a JSON payload and
 * keeps the source in Source, which every later response echoes. Pause, resume and stop act on the
 * current synthesizer and report code 200, or 404 when there is none. Starting speech or stopping
 * replaces the SpeechSynthesizer with a fresh one, and the SpeakCompleted handler attached to it
 * sends "stopSpeaker" when speech ends. ReadText and StopReading use the same synthesizer without
 * sending start or stop responses of their own.
 */
using evranex.com.magic.events;
using evranex.com.magic.vm;
using Newtonsoft.Json;
using System;

namespace evranex.com.magic.vm
{
    public class TextToSpeech
    {
        /// <summary>
        /// Replaced instead of reset, so handlers attached to an old synthesizer do not carry over
        /// to the new one.
        /// </summary>
        private System.Speech.Synthesis.SpeechSynthesizer _reader;
        private static TextToSpeech _objTextToSpeech;
        /// <summary>
        /// Set only by PlaySpeech and echoed in every response, including those for ReadText
        /// speech.
        /// </summary>
        string Source;
        /// <summary>
        /// With no subscriber, responses are silently dropped.
        /// </summary>
        public event EventHandler<ReaderResponseEventArgs> InvokeReaderMethodWithResponseData;

        /// <summary>
        /// Created on first use; the constructor is public, so other instances can still be made
        /// outside Instance.
        /// </summary>
        public static TextToSpeech Instance
        {
            get
            {
                if (_objTextToSpeech == null)
                {
                    _objTextToSpeech = new TextToSpeech();
                }
                return _objTextToSpeech;
            }
        }

        public TextToSpeech()
        {
            this._reader = new System.Speech.Synthesis.SpeechSynthesizer();
        }

        /// <summary>
        /// Runs when the synthesizer finishes speaking and reports it as a successful stop.
        /// </summary>
        private void reader_SpeakCompleted(object sender, System.Speech.Synthesis.SpeakCompletedEventArgs e)
        {
            string strFunction = "stopSpeaker";
            string strResponse = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\", \"source\":\"" + Source + "\"}}";
            CallBackToSapphire(strFunction, strResponse);
        }

        private void CallBackToSapphire(string strFunction, string strData)
        {
            if (InvokeReaderMethodWithResponseData != null)
            {
                ReaderResponseEventArgs objResponse = new ReaderResponseEventArgs();
                objResponse.ResponseFunction = strFunction;
                objResponse.Data = strData;
                InvokeReaderMethodWithResponseData(this, objResponse);
            }
        }

        public void PlaySpeech(string strText)
        {
            // The payload is expected to carry "text" and "source"; empty or null text leads to
            // the 404 response below.
            var payload = JsonConvert.DeserializeObject(strText);
            dynamic dyanamicData = payload;
            strText = dyanamicData.text;
            Source = dyanamicData.source;

            this._reader.Dispose();
            this._reader = new System.Speech.Synthesis.SpeechSynthesizer();

            if (!string.IsNullOrEmpty(strText))
            {
                // SpeakAsync returns at once, so "playSpeaker" is reported as soon as speech has
                // started, not when it ends.
                this._reader.SpeakAsync(strText);
                this._reader.SpeakCompleted +=
                new EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs>(reader_SpeakCompleted);

                string strFunction = "playSpeaker";
                string strResponse = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }

            else
            {
                string strFunction = "playSpeaker";
                string strResponse = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }
        }

        public void PauseSpeech()
        {
            if (this._reader != null)
            {
                // Pauses only while speaking, but success is reported either way.
                if (this._reader.State == System.Speech.Synthesis.SynthesizerState.Speaking)
                {
                    this._reader.Pause();
                }

                string strFunction = "pauseSpeaker";
                string strResponse = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }

            else
            {
                string strFunction = "pauseSpeaker";
                string strResponse = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }
        }

        public void ResumeSpeech()
        {
            if (this._reader != null)
            {
                // Resumes only from the paused state; success is reported either way.
                if (this._reader.State == System.Speech.Synthesis.SynthesizerState.Paused)
                {
                    this._reader.Resume();
                }

                string strFunction = "resumeSpeaker";
                string strResponse = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }

            else
            {
                string strFunction = "resumeSpeaker";
                string strResponse = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }
        }

        /// <summary>
        /// Disposes the synthesizer and makes a new one, so later calls still take the success
        /// branch.
        /// </summary>
        public void StopSpeech()
        {
            if (this._reader != null)
            {
                this._reader.Dispose();
                this._reader = new System.Speech.Synthesis.SpeechSynthesizer();

                string strFunction = "stopSpeaker";
                string strResponse = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }

            else
            {
                string strFunction = "stopSpeaker";
                string strResponse = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\", \"source\":\"" + Source + "\"}}";
                CallBackToSapphire(strFunction, strResponse);
            }
        }

        public void ReadText(string strText)
        {
            this._reader.Dispose();
            this._reader = new System.Speech.Synthesis.SpeechSynthesizer();

            if (!string.IsNullOrEmpty(strText))
            {
                // The System.Speech rate runs from -10 to 10, so -3 is slower than the default of
                // 0.
                this._reader.Rate = -3;
                this._reader.SpeakAsync(strText);
                this._reader.SpeakCompleted +=
                new EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs>(reader_SpeakCompleted);
            }

        }

        /// <summary>
        /// Stops speech by replacing the synthesizer, without sending any response.
        /// </summary>
        public void StopReading()
        {
            if (this._reader != null)
            {
                this._reader.Dispose();
                this._reader = new System.Speech.Synthesis.SpeechSynthesizer();
            }
        }
    }
}
