using System;
using System.Reflection;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.vm.Analytics;
using Newtonsoft.Json.Linq;
using RusticiSoftware.TinCanAPILibrary.Model;
using Xunit;

namespace Program.Tests
{
    // Timed background work run without WPF. Not here: the timed sync (SyncVM.CheckLastSync runs on
    // a DispatcherTimer, and Sync's first steps read CommonUtil and LoginVM, whose types need WPF),
    // nor the analytics queue's store and send (DatabaseManager writes on the WPF dispatcher;
    // AnalyticsSynchronizer and the product statements read LoginVM).
    public class BackgroundWorkTests
    {
        // E1: AnnotationsManager restarts its two-minute timer only when its handler gets a string.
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

        // F3: AnalyticsManager.AddTransactionData stores a statement under its "id"; one without it
        // was stored under none, and AnalyticsSynchronizer neither sent nor removed it.
        [Fact]
        public void Statements_AsTheReaderWritesThem_EachCarryTheirOwnId()
        {
            StatementGenerator generator = new StatementGenerator("learner1", "http://127.0.0.1/login", "lanlaria");
            Func<string> write = () =>
            {
                Statement statement = (Statement)typeof(StatementGenerator).GetMethod("GenerateStatement", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(generator, new object[] { Verbs.Attempted, new Activity { Id = "http://127.0.0.1/book/1001", ObjectType = "epub" } });
                string json = (string)typeof(StatementGenerator).GetMethod("CreateReturnString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(generator, new object[] { statement });
                return (string)JObject.Parse(json)["id"];
            };

            string first = write();
            string second = write();

            Assert.True(Guid.TryParse(first, out _));
            Assert.True(Guid.TryParse(second, out _));
            Assert.NotEqual(first, second);
        }
    }
}
