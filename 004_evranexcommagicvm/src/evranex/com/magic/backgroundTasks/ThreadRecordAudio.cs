using System.Threading;
using evranex.com.magic.vm;

namespace evranex.com.magic.backgroundTasks
{
    /// <summary>
    /// The thread RecordAudioVM runs beside a recording: it counts the recorded seconds into
    /// TimeElapsedInRecording and ends by itself once the recording stops (CurrentProcess is no
    /// longer "record").
    /// </summary>
    public class ThreadRecordAudio
    {
        public void Recording()
        {
            while (RecordAudioVM.Instance.CurrentProcess == "record")
            {
                Thread.Sleep(1000);
                if (RecordAudioVM.Instance.CurrentProcess == "record")
                {
                    RecordAudioVM.Instance.TimeElapsedInRecording++;
                }
            }
        }
    }
}
