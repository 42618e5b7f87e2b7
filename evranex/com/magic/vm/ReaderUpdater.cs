/*
 * Keeps the list of readers, currently only the "sapphire" reader stored at
 * Config.MreadReaderPath, and runs their update. DownloadLatestReader takes one of three paths. In
 * read-only mode it finishes at once. With no server URL it prepares the local reader. Otherwise
 * it calls Update on each updatable reader and counts how many completions are still pending.
 * OnUpdateComplete decrements that count and, at zero or below, marks the process complete, hides
 * the popups and raises ReadersUpdated. A synchronize error from ServiceManager ends the wait: the
 * handlers are detached, the count is zeroed and ReadersUpdated is raised without setting the
 * completion flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.interfaces;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public class ReaderUpdater
    {
        #region Public Event

        public event EventHandler ReadersUpdated;

        #endregion

        /// <summary>
        /// DownloadLatestReader and Readers iterate these members; a member with no case in their
        /// switches leaves objReader null and is skipped.
        /// </summary>
        private enum UpdatableReaders { SAPPHIRE };

        private List<Reader> _lstAllReaders = new List<Reader>();
        
        private static ReaderUpdater _objInstance;
        
        /// <summary>
        /// Number of readers whose ReaderUpdateProcessComplete is still awaited; OnUpdateComplete
        /// decrements it and OnSynchronizeError zeroes it.
        /// </summary>
        private int _iNumReadersUpdates;

        public static ReaderUpdater Instance
        {
            get
            {
                if (_objInstance == null)
                    _objInstance = new ReaderUpdater();
                return _objInstance;
            }
        }
        
        private bool readerUpdateProcessCompleted = false;

        public bool ReaderUpdateProcessCompleted 
        {
            get
            {
                return readerUpdateProcessCompleted;
            }
            set
            {
                readerUpdateProcessCompleted = value;
                // Only a true value recounts the visible products on the shelf; setting false has
                // no side effect.
                if (readerUpdateProcessCompleted)
                {
                    ProductsViewModel.Instance.TotalVisibleProductsOnShelf();
                }
            }
        }

        public List<Reader> LstAllReaders
        {
            get { return _lstAllReaders; }
            private set
            {
                _lstAllReaders = value;
            }
        }

        /// <summary>
        /// Builds the reader from the local folder and adds it only when the list is empty, so
        /// repeated calls do not add a second copy.
        /// </summary>
        public void UpdateDownloadedReader()
        {
            Reader objReader = new Reader("sapphire", Config.MreadReaderPath);
            // A missing version.xml means the reader is not unpacked yet, so it is unzipped before
            // its version is confirmed.
            if (!File.Exists(Config.MreadReaderPath + "\\version.xml"))
                objReader.ForceUnzip();
            objReader.ConfirmVersion();
            if (_lstAllReaders.Count == 0)
                _lstAllReaders.Add(objReader);
            ReaderUpdateProcessCompleted = true;
        }

        public void DownloadLatestReader()
        {
            ReaderUpdateProcessCompleted = false;
            if (Config.ReadOnlyMode || Config.ReadOnlyModeDebug)
            {
                // Runs the normal completion path with no sender: no reader is unsubscribed, and a
                // count of 0 becomes -1, which still passes the <= 0 test.
                OnUpdateComplete(null, null);
                return;
            }
            // With no server to download from, the local reader is prepared the same way as in
            // UpdateDownloadedReader and completion is set directly, with no ReadersUpdated event.
            if (string.IsNullOrEmpty(Config.ServerURL))
            {
                Reader objReader = new Reader("sapphire", Config.MreadReaderPath);
                if (!File.Exists(Config.MreadReaderPath + "\\version.xml"))
                    objReader.ForceUnzip();
                objReader.ConfirmVersion();
                _lstAllReaders.Add(objReader);
                ReaderUpdateProcessCompleted = true;
                return;
            }
            try
            {
                // Subscribed before any update starts, so an error raised while updating reaches
                // OnSynchronizeError; both handlers remove this subscription.
                ServiceManager.Instance.OnSynchronizeError += OnSynchronizeError;
                // Cleared so the list holds only the readers started in this run.
                _lstAllReaders.Clear();
                foreach (UpdatableReaders enuReader in Enum.GetValues(typeof(UpdatableReaders)))
                {
                    Reader objReader = null;
                    switch (enuReader)
                    {
                        case UpdatableReaders.SAPPHIRE:
                            objReader = new Reader("sapphire", Config.MreadReaderPath);
                            objReader.ConfirmVersion();
                            break;
                    }
                    if (objReader != null)
                    {
                        objReader.ReaderUpdateProcessComplete += OnUpdateComplete;
                        // The counter is raised before Update, so a completion raised during
                        // Update itself still finds a positive count.
                        _iNumReadersUpdates++;
                        objReader.Update();
                        _lstAllReaders.Add(objReader);
                    }
                }
            }
            catch (Exception exc)
            {
                // On failure the popup is hidden and the error logged; ReadersUpdated is not
                // raised and the completion flag stays false.
                if (CommonUtil._bPersistentLogIn)
                    PopupViewModel.Instance.HidePopUpMessage();
                else
                {
                    MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                }
                HandleException.ExceptionLogging(Config.LogFile, "ReaderUpdater :: DownloadLatestReader() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Builds readers from local files only, with no update, and appends them to whatever the
        /// list already holds.
        /// </summary>
        public void Readers()
        {
            foreach (UpdatableReaders enuReader in Enum.GetValues(typeof(UpdatableReaders)))
            {
                Reader objReader = null;
                switch (enuReader)
                {
                    case UpdatableReaders.SAPPHIRE:
                        objReader = new Reader("sapphire", Config.MreadReaderPath);
                        if (!File.Exists(Config.MreadReaderPath + "\\version.xml"))
                            objReader.ForceUnzip();
                        objReader.ConfirmVersion();
                        break;
                }
                if (objReader != null)
                    _lstAllReaders.Add(objReader);
            }
        }

        private void OnSynchronizeError(object sender, SynchronizeErrorEventArgs e)
        {
            ServiceManager.Instance.OnSynchronizeError -= OnSynchronizeError;
            if (CommonUtil._bPersistentLogIn)
                PopupViewModel.Instance.HidePopUpMessage();
            else
            {
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
            }
            // Detaching every reader means a late completion cannot drive the counter again after
            // the error.
            foreach (Reader objReader in _lstAllReaders)
                objReader.ReaderUpdateProcessComplete -= OnUpdateComplete;
            _iNumReadersUpdates = 0;
            if (ReadersUpdated != null)
                ReadersUpdated(this, new EventArgs());
            HandleException.ExceptionLogging(Config.LogFile, "ReaderUpdater :: OnSynchronizeError() " + e.Message, string.Empty, Config.WriteLog);
        }

        /// <summary>
        /// Each finishing reader detaches itself, so a reader that reports twice is counted only
        /// once.
        /// </summary>
        private void OnUpdateComplete(object sender, EventArgs e)
        {
            ServiceManager.Instance.OnSynchronizeError -= OnSynchronizeError;
            if (sender != null)
                ((Reader)sender).ReaderUpdateProcessComplete -= OnUpdateComplete;
            _iNumReadersUpdates--;
            // With two readers the count goes 2, 1, 0, and only the second completion hides the
            // popups and raises ReadersUpdated.
            if (_iNumReadersUpdates <= 0)
            {
                ReaderUpdateProcessCompleted = true;
                PopupViewModel.Instance.ProgressBarVisibility = false;
                PopupViewModel.Instance.ShowAnimation = false;
                if (CommonUtil._bPersistentLogIn)
                    PopupViewModel.Instance.HidePopUpMessage();
                else
                {
                    MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                    PopupViewModel.Instance.HidePopUpMessage();
                }

                if (ReadersUpdated != null)
                    ReadersUpdated(this, new EventArgs());
            }
        }
    }
}
