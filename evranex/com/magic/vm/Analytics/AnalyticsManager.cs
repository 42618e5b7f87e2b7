/*
 * Queues analytics transactions into the local database and periodically pushes them out through
 * AnalyticsSynchronizer, as a single shared instance. StartSynchronizationProcess creates a
 * two-minute DispatcherTimer and runs a first pass right away. Each pass stops the timer and, when
 * the network is up, hands OnCallback to the synchronizer. Callbacks carrying a transaction raise
 * TransactionSynchronized, and a string callback ends the pass. Ending a pass raises
 * AnalyticsDataSynched, clears the in-progress flag and restarts the timer, so a new wait starts
 * only after the previous pass has finished.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Web;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using System.Windows.Threading;

namespace evranex.com.magic.vm.Analytics
{
    public class AnalyticsManager
    {
        #region Events

        public event EventHandler AnalyticsDataSynched;
        public event EventHandler<TransactionSynchronizedEventArgs> TransactionSynchronized;

        #endregion


        #region Private Members

        static AnalyticsManager _objInstance;
        DispatcherTimer _objTaskRepeater;

        /// <summary>
        /// Set once by the first StartSynchronizationProcess call, so later calls reuse the
        /// existing timer instead of attaching a second Tick handler.
        /// </summary>
        bool _bProcessStarted = false;
        /// <summary>
        /// True from the moment a pass is handed to the synchronizer until its string callback
        /// arrives, so that a repeated start request does not launch an overlapping pass.
        /// </summary>
        bool _bSynchronizeInProgress = false;

        #endregion


        #region Constructor

        private AnalyticsManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AnalyticsManager can be instantiated only once");
            }
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// Created lazily on first access, and every later access returns that same object.
        /// </summary>
        public static AnalyticsManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AnalyticsManager();
                }

                return _objInstance;
            }
        }

        public void StartSynchronizationProcess()
        {
            // On repeat calls, an immediate pass runs only when none is pending. Otherwise the
            // pending pass restarts the timer itself when it completes.
            if (_bProcessStarted)
            {
                if (!_bSynchronizeInProgress)
                    Synchronize(null, null);
                return;
            }

            _bProcessStarted = true;

            _objTaskRepeater = new DispatcherTimer();
            _objTaskRepeater.Interval = new TimeSpan(0, 2, 0);
            _objTaskRepeater.Tick += new EventHandler(Synchronize);
            // The timer is not started here; Synchronize either starts it when offline or leaves
            // it to OnSynchronizeComplete.
            Synchronize(null, null);
        }

        public void AddTransactionData(String strData, String strAdditionalInfo)
        {
            try
            {
                // Two input shapes are accepted. With a top-level "id", e.g. {"id":"a",...}, the
                // ID is "a" and Data is the whole object re-serialized. Without it, e.g.
                // {"transactionID":"t","data":...}, ID comes from transactionID and Data from the
                // data field. Parse errors are logged and not rethrown.
                dynamic jsonData = JsonConvert.DeserializeObject(strData);

                if (jsonData == null)
                    return;

                TinCanTransaction objTransaction = new TinCanTransaction();
                objTransaction.ID = jsonData.id;

                if (objTransaction.ID == null)
                {
                    objTransaction.ID = jsonData.transactionID;
                    objTransaction.Data = jsonData.data;
                }
                else
                {
                    objTransaction.Data = JsonConvert.SerializeObject(jsonData);
                }

                objTransaction.AdditionalInfo = strAdditionalInfo;

                AddTransactionData(objTransaction);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AnalyticsManager ==> AddTransactionData() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Only stores the transaction; sending it happens on the next synchronization pass.
        /// </summary>
        public void AddTransactionData(TinCanTransaction objTransaction)
        {
            DatabaseManager.Instance.InsertTincanTransaction(objTransaction);
        }

        #endregion


        #region Private Methods

        private void Synchronize(object sender, EventArgs e)
        {
            // Stopping first keeps further ticks from starting another pass while this one waits
            // for its callback.
            _objTaskRepeater.Stop();

            if (Network.IsAvailable)
            {
                _bSynchronizeInProgress = true;
                AnalyticsSynchronizer.Instance.StartTask(null, OnCallback);
                return;
            }

            // Offline case: nothing was sent, so the timer is restarted to retry after the
            // two-minute interval.
            _objTaskRepeater.Start();
        }

        /// <summary>
        /// A string from the synchronizer marks the end of the pass. Any other value is treated as
        /// a TinCanTransaction that was just sent.
        /// </summary>
        private void OnCallback(Object obj)
        {
            if (obj is String)
            {
                OnSynchronizeComplete();
                return;
            }

            OnTransactionSynchronized((TinCanTransaction)obj);
        }

        private void OnSynchronizeComplete()
        {
            if (AnalyticsDataSynched != null)
            {
                AnalyticsDataSynched(this, new EventArgs());
            }

            _bSynchronizeInProgress = false;
            _objTaskRepeater.Start();
        }

        private void OnTransactionSynchronized(TinCanTransaction objTincanInfo)
        {
            if (TransactionSynchronized != null)
            {
                TransactionSynchronized(this, new TransactionSynchronizedEventArgs(objTincanInfo));
            }
        }
        #endregion
    }
}
