using System;
using System.ComponentModel;
using evranex.com.magic.config;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;

namespace evranex.com.magic.backgroundTasks
{
    /// <summary>
    /// The base of the background tasks: StartTask runs Execute on a BackgroundWorker with the
    /// given data, then OnExecutionComplete on the thread that started it. The data and handler
    /// sit in fields of the instance, so a task must not be started again before it completes.
    /// </summary>
    public abstract class BackgroundTask<T>
    {
        protected T _objData;
        protected Delegate _onCompleteHandler;

        public void StartTask(T objData, Delegate onCompleteHandler)
        {
            BackgroundWorker worker = new BackgroundWorker();
            BackgroundTaskVO<T> obj = new BackgroundTaskVO<T>
            {
                Data = objData,
                CompleteHandler = onCompleteHandler
            };
            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += OnWorkerCompleted;
            worker.RunWorkerAsync(obj);
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            _objData = ((BackgroundTaskVO<T>)e.Argument).Data;
            _onCompleteHandler = ((BackgroundTaskVO<T>)e.Argument).CompleteHandler;
            Execute((BackgroundWorker)sender, e);
        }

        protected abstract void Execute(BackgroundWorker worker, DoWorkEventArgs e);

        /// <summary>
        /// Runs after Execute, even when Execute threw; a task that reports back overrides it.
        /// </summary>
        protected virtual void OnExecutionComplete()
        {
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= DoWork;
            worker.RunWorkerCompleted -= OnWorkerCompleted;
            worker.Dispose();
            try
            {
                if (e.Error != null)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "BackgroundTask ==> Execute() " + e.Error.Message, e.Error.StackTrace, Config.WriteLog);
                }
                OnExecutionComplete();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "BackgroundTask ==> OnExecutionComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
    }
}
