using System;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using Xunit;

namespace Program.Tests
{
    // Timed background work run without WPF. Not here: the timed sync (SyncVM.CheckLastSync runs on
    // a DispatcherTimer, and Sync's first steps read LoginVM, whose type needs WPF),
    // nor the analytics queue's store and send (DatabaseManager writes on the WPF dispatcher;
    // AnalyticsSynchronizer and the product statements read LoginVM; a statement's own id is
    // the TinCan stand-in's).
    public class BackgroundWorkTests
    {
        // AnnotationsManager restarts its two-minute timer only when its handler gets a string.
        [Fact]
        public void AnnotationsSync_HandsItsHandlerAStringOnceTheRunEnds()
        {
            BackgroundTask<object> task = (BackgroundTask<object>)typeof(BackgroundTask<>).Assembly
                .GetType("evranex.com.magic.backgroundTasks.AnnotationsSynchronizer").GetProperty("Instance").GetValue(null);
            object result = null;
            ManualResetEventSlim done = new ManualResetEventSlim();

            task.StartTask(null, new Action<object>(o => { result = o; done.Set(); }));

            Assert.True(done.Wait(20000));
            Assert.IsType<string>(result);
        }
    }
}
