using System.Threading;
using evranex.com.magic.vm;

namespace evranex.com.magic.backgroundTasks
{
    /// <summary>
    /// The thread RecordAudioVM runs beside a recording: it counts the recorded seconds into
    /// TimeElapsedInRecording and ends by itself once the recording stops (CurrentProcess is no
    /// longer "record") or it is told to stop.
    /// </summary>
    public class ThreadRecordAudio
    {
        public bool Stopped { get; set; }

        public void Recording()
        {
            while (!Stopped && RecordAudioVM.Instance.CurrentProcess == "record")
            {
                Thread.Sleep(1000);
                if (!Stopped && RecordAudioVM.Instance.CurrentProcess == "record")
                {
                    RecordAudioVM.Instance.TimeElapsedInRecording++;
                }
            }
        }
    }
}
