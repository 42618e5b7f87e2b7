/*
 * Base for reader components: it does no reading itself but raises events for whatever listens.
 * Open announces the component type, raises LaunchBookEvent with the book details and then sets
 * Visible. The request events (SaveDataEvent, CheckForProblematicProcessesEvent) have reply events
 * (DataForcefullySavedEvent, ProblematicProcessesDataReceived), which are raised when the Send
 * methods are called with the answer. Every raise is skipped when there are no subscribers.
 */
using System;

using evranex.com.magic.events;
using evranex.com.magic.enums;

namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// The constructor is internal, so only code in this assembly can create a reader with a given
    /// Component type, as MReadManager does with MREAD_READER.
    /// </summary>
    public class BaseReaderManager : ExternalComponent
    {
        #region Events

        /// <summary>
        /// Event to send data save request
        /// </summary>
        public event EventHandler SaveDataEvent;

        /// <summary>
        /// Event to send check for problematic processes request
        /// </summary>
        public event EventHandler CheckForProblematicProcessesEvent;

        /// <summary>
        /// Event to send Launch Book request
        /// </summary>
        public event EventHandler<LaunchBookEventArgs> LaunchBookEvent;

        /// <summary>
        /// An event which is raised when Reader sends data save acknowledgment after getting it from its content editors or other pages
        /// </summary>
        public event EventHandler<DataSavedForceFullyEventArgs> DataForcefullySavedEvent;

        /// <summary>
        /// Raised by SendGetProblematicProcessesList with the answer to a
        /// CheckForProblematicProcessesEvent request.
        /// </summary>
        public event EventHandler<ProblematicProcessesEventArgs> ProblematicProcessesDataReceived;

        #endregion

        #region CTOR

        internal BaseReaderManager(Component objType)
            : base(objType)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Neither flag is read in this class; it only stores them.
        /// </summary>
        public bool AllowDataSavingForcefully { get; set; }

        public bool CheckForProblematicProcesses { get; set; }

        #endregion

        #region Other Methods

        /// <summary>
        /// This overload takes the key before the type, and it passes them to the full overload in
        /// the order type then key; session data is not read, and mbID and libraryType are null.
        /// </summary>
        public void Open(string strID, string strTitle, string strKey, string strType, string strReaderThemeID)
        {
            Open(strID, strTitle, strType, strKey, false, strReaderThemeID, null);
        }

        /// <summary>
        /// The order matters: ShowComponent announces this Type first, so any visible component of
        /// another type hides itself (this one ignores its own type). Only then is the book
        /// launched and Visible set.
        /// </summary>
        public void Open(string strID, string strTitle, string strType, string strKey, bool bReadSessionData, string strReaderThemeID, string mbID=null, string libraryType=null)
        {
            ComponentViewManager.ShowComponent(Type);
            DispatchLaunchBookEvent(strID, strTitle, strType, strKey, bReadSessionData, strReaderThemeID, mbID, libraryType);
            Visible = true;
        }

        /// <summary>
        /// This method sends request to S-Reader (via ESBEventsManager) to save data before quitting the S-Reader
        /// </summary>

        public void SaveDataForcefully()
        {
            // With no subscriber, the save request is dropped and no DataForcefullySavedEvent
            // follows.
            if (SaveDataEvent != null)
            {
                SaveDataEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// This method dispatches the DataForcefullySavedEvent with the DataSavedForceFullyEventArgs
        /// </summary>
        public void SendDataForcefullySavedEvent(DataSavedForceFullyEventArgs e)
        {
            if (DataForcefullySavedEvent != null)
            {
                DataForcefullySavedEvent(this, e);
            }
        }

        /// <summary>
        /// This only raises the request; the result comes back later through
        /// SendGetProblematicProcessesList.
        /// </summary>
        public void GetProblematicProcesses()
        {
            if (CheckForProblematicProcessesEvent != null)
            {
                CheckForProblematicProcessesEvent(this, new EventArgs());
            }
        }

        public void SendGetProblematicProcessesList(ProblematicProcessesEventArgs e)
        {
            if (ProblematicProcessesDataReceived != null)
            {
                ProblematicProcessesDataReceived(this, e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The event args are built only when someone is listening; the optional mbID and
        /// libraryType are passed through as given, including null.
        /// </summary>
        private void DispatchLaunchBookEvent(string strID, string strTitle, string strType, string strKey, bool bReadSessionData, string strReaderThemeID, string mbID = null, string libraryType = null)
        {
            if (LaunchBookEvent != null)
            {
                LaunchBookEventArgs objEventArg = new LaunchBookEventArgs()
                {
                    ID = strID,
                    Title = strTitle,
                    Type = strType,
                    Key = strKey,
                    ReadSessionData = bReadSessionData,
                    strReaderThemeID = strReaderThemeID,
                    MBID =  mbID,
                    LibraryType = libraryType
                };
                LaunchBookEvent(this, objEventArg);
            }
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Unlike the PDF and video managers, hiding a reader reports no time spent.
        /// </summary>
        internal override void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
            if (e.Type != Type && Visible)
            {
                Visible = false;
            }
        }

        #endregion
    }
}
