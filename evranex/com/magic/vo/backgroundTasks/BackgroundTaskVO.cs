using System;

namespace evranex.com.magic.vo.backgroundTasks
{
    /// <summary>
    /// What a background task's worker receives: the task's data and the handler to call when done.
    /// </summary>
    public class BackgroundTaskVO<T>
    {
        public T Data { get; set; }
        public Delegate CompleteHandler { get; set; }
    }
}
