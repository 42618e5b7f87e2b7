/*
 * Hosts a product in a browser control and keeps each item's session data in a text file. Open
 * records the item's identity and hands off to a subclass's OpenFile, which is expected to call
 * the shared OpenFile or OpenFileWithQueryString helpers; these record the session folder,
 * optionally read stored data and navigate. SaveData writes the data back, and when
 * ForcefullySaveData has set _bExitAfterSaving, SaveData also raises the saved event through
 * MReadManager. FindProblematicProcesses checks the files registered in _lstProcess against
 * running programs, and CloseBrowser blanks the page and then either raises OnClose or returns to
 * the shelf.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using EvdaVo.Wasp3D.Designer;
using CefSharp;
using Gecko;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
namespace evranex.com.magic.WindowFormAndBrowser
{
  public class BaseBrowser : DTChromeWebBrowser
  {
    /// <summary>
    /// Root folder for session files, combined with _strID as root\ID\SessionData.txt by GetData
    /// and SaveData; both OpenFile helpers overwrite it, and OpenLauncherHTML sets it to null.
    /// </summary>
    private string _strBaseSessionDataPath;
    protected bool _bReaderResize;
    /// <summary>
    /// Backing field for AllowDataSavingForcefully; while false, a forced-save request skips saving
    /// and only reports completion.
    /// </summary>
    private bool _bAllowDataSavingForcefully;
    private bool _bCheckForProblematicProcesses;
    /// <summary>
    /// UnblockReaderUI acts only when both this and _bSynced are true.
    /// </summary>
    protected bool _bLoaded;
    protected bool _bSynced;
    protected string _strID;
    protected string _strMBID;
    protected string _strLibraryType;
    protected string _strTitle;
    protected string _strType;
    protected string _strKey;
    protected bool _bReadSessionData;
    protected string _strReaderThemeID;
    /// <summary>
    /// Last session payload: filled by GetData, replaced after each successful SaveData write, and
    /// reset to an empty string by CloseBrowser.
    /// </summary>
    protected object _objData;
    protected const string SESSION_FILE_NAME = "SessionData.txt";
    /// <summary>
    /// Set only by ForcefullySaveData and never cleared in this class, so every later SaveData call
    /// raises the forced-save event and reports DataSavingWasRequired as true.
    /// </summary>
    protected bool _bExitAfterSaving;
    /// <summary>
    /// OnDocumentComplete returns at once unless this is true.
    /// </summary>
    protected bool _bDeleteLauncherAfterLaunching;
    /// <summary>
    /// Pairs of file path (Key) and program file description (Value) that FindProblematicProcesses
    /// tests; ClearProcessList swaps in an empty list.
    /// </summary>
    protected List<KeyValuePair<string, string>> _lstProcess = new List<KeyValuePair<string, string>>();
    
    public event EventHandler OnClose;
    
    public event EventHandler CheckForProblematicProcessesPropertyChanged;
    
    public event EventHandler AllowDataSavingChanged;
    
    /// <summary>
    /// Every set raises AllowDataSavingChanged, even when the value does not change; the setter is
    /// protected, so outside code can only read it.
    /// </summary>
    public bool AllowDataSavingForcefully
    {
      get { return _bAllowDataSavingForcefully; }
      protected set
      {
        _bAllowDataSavingForcefully = value;
        EventHandler eventHandler = AllowDataSavingChanged;
        if (eventHandler == null)
        {
          return;
        }
        eventHandler(this, new EventArgs());
      }
    }
    
    /// <summary>
    /// Follows the same pattern: every set raises CheckForProblematicProcessesPropertyChanged, and
    /// ClearProcessList's reset to false counts as a set.
    /// </summary>
    public bool CheckForProblematicProcesses
    {
      get { return _bCheckForProblematicProcesses; }
      protected set
      {
        _bCheckForProblematicProcesses = value;
        EventHandler changedEvent = CheckForProblematicProcessesPropertyChanged;
        if (changedEvent == null)
        {
          return;
        }
        changedEvent(this, new EventArgs());
      }
    }
    
    /// <summary>
    /// Subscribed in the constructor so OnDocumentComplete runs after every navigation, including
    /// navigation to the launcher page.
    /// </summary>
    public BaseBrowser()
    {
      DocumentCompleted += OnDocumentComplete;
    }
    
    /// <summary>
    /// Takes the key before the type, unlike the other overload, and forwards with session reading
    /// off, so the item opens without its saved data.
    /// </summary>
    public virtual void Open(string strID, string strTitle, string strKey, string strType, string strReaderThemeID, string mbID = null, string libraryType = null)
    {
      Open(strID, strTitle, strType, strKey, false, strReaderThemeID, mbID, libraryType);
    }
    
    /// <summary>
    /// The fields are stored before OpenFile runs because subclasses, GetData and SaveData read
    /// them afterwards.
    /// </summary>
    public virtual void Open(string strID, string strTitle, string strType, string strKey, bool bReadSessionData, string strReaderThemeID, string mbID = null, string libraryType = null)
    {
      _strID = strID;
      _strTitle = strTitle;
      _strType = strType;
      _strKey = strKey;
      _bReadSessionData = bReadSessionData;
      _strReaderThemeID = strReaderThemeID;
      _strMBID = mbID;
      _strLibraryType = libraryType;
      OpenFile(bReadSessionData);
    }
    
    /// <summary>
    /// If saving is allowed, it flags the exit, revokes the permission and asks the subclass to
    /// save. Otherwise it reports at once, using the current flag. Example: with permission, a
    /// first call sets the flag; a second call takes the else branch and reports
    /// DataSavingWasRequired true.
    /// </summary>
    public void ForcefullySaveData()
    {
      if (AllowDataSavingForcefully)
      {
        _bExitAfterSaving = true;
        AllowDataSavingForcefully = false;
        SaveDataForcefully();
      }
      else
      {
        SendDataSavedForceFullyEvent();
      }
    }
    
    /// <summary>
    /// Returns descriptions of registered programs that are running and holding their file. A file
    /// counts as held when opening it with FileShare.None throws IOException. Example: pair (a.dat,
    /// "Viewer") with Viewer running and a.dat locked yields ["Viewer"]; if a.dat opens, the handle
    /// is closed and nothing is added.
    /// </summary>
    public List<string> FindProblematicProcesses()
    {
      var openProcesses = GetOpenProcesses();
      var typeDescription = new List<string>();
      foreach (var pair in _lstProcess)
      {
        var strDescription = pair.Value;
        // Programs that are not running are skipped; the match is exact and case-sensitive against
        // FileDescription.
        if (openProcesses.IndexOf(strDescription) <= -1)
          continue;
        FileStream fileStream = null;
        try
        {
          fileStream = File.Open(pair.Key, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException)
        {
          // A description is reported once even if several of its files are held.
          // FileNotFoundException is an IOException, so a missing file also marks its program;
          // exceptions that are not IOException propagate to the caller.
          if (typeDescription.IndexOf(strDescription) == -1) 
            typeDescription.Add(strDescription);
        }
        finally
        {
          fileStream?.Close();
        }
      }
      return typeDescription;
    }
    
    /// <summary>
    /// Collects main-module file descriptions of all running processes; any process whose module
    /// cannot be read throws, is logged and is skipped, and blank descriptions are left out.
    /// </summary>
    private List<string> GetOpenProcesses()
    {
      var processes = Process.GetProcesses();
      var openProcesses = new List<string>();
      foreach (var process in processes)
      {
        try
        {
          if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.FileDescription))
            openProcesses.Add(process.MainModule.FileVersionInfo.FileDescription);
        }
        catch (Exception ex)
        {
          HandleException.ExceptionLogging(Config.LogFile,
            "BaseBrowser :: GetOpenProcesses() " + ex.Message, ex.StackTrace, Config.WriteLog);
        }
      }
      return openProcesses;
    }
    
    public virtual void CloseBrowser()
    {
      // Forced saving is revoked first, so a save request that arrives after closing only reports
      // completion; cached data is dropped before the page is blanked.
      AllowDataSavingForcefully = false;
      _objData = string.Empty;
      Navigate("about:blank");
      var eventHandler = OnClose;
      // With no OnClose subscriber, it falls back to showing the syncing message and the shelf
      // component.
      if (eventHandler != null)
        eventHandler(this, new EventArgs());
      else
      {
        ProductsViewModel.Instance.LockScreenMsg = CommonUtil.GetActualText("PRODUCT_RESOURCES_SYNCING_MSG");
        ComponentViewManager.ShowComponent(Component.SHELF);
      }
    }
    
    protected virtual void SaveDataForcefully()
    {
    }
    
    /// <summary>
    /// Empty here; subclasses choose the file and call one of the OpenFile helpers.
    /// </summary>
    protected virtual void OpenFile(bool bReadSessionData)
    {
    }
    
    /// <summary>
    /// The session folder is stored before GetData because GetData builds its path from it; when
    /// bReadSessionData is false, _objData keeps its previous value.
    /// </summary>
    protected virtual void OpenFile(string strFilePath, string strDataBasePath, bool bReadSessionData)
    {
      _strBaseSessionDataPath = strDataBasePath;
      if (bReadSessionData)
        _objData = GetData();
      Navigate(strFilePath);
    }
    
    /// <summary>
    /// Redirects through launcher.html: the data is appended as productData, unencoded, joined with
    /// '&amp;', so the path must already carry a query. Example: C:\p\index.html?x=1 with data abc
    /// gives window.location='C:/p/index.html?x=1&amp;productData=abc';.
    /// </summary>
    protected virtual void OpenFileWithQueryString(string strFilePath, string strDataBasePath, bool bReadSessionData)
    {
      _strBaseSessionDataPath = strDataBasePath;
      if (bReadSessionData)
      {
        _objData = GetData();
        strFilePath = strFilePath + "&productData=" + _objData;
      }
      var stringBuilder = new System.Text.StringBuilder();
      stringBuilder.Append("<html>");
      stringBuilder.Append("<head>");
      stringBuilder.Append("<script>");
      stringBuilder.Append("window.location='");
      // Backslashes become forward slashes and single quotes are escaped so the path stays inside
      // the quoted JavaScript string.
      stringBuilder.Append(strFilePath.Replace('\\', '/').Replace("'", "\\'"));
      stringBuilder.Append("';");
      stringBuilder.Append("</script>");
      stringBuilder.Append("</head>");
      stringBuilder.Append("</html>");
      var launcherPath = GetLauncherPath();
      // The old launcher is removed up front so a redirect left from an earlier item is not
      // reused.
      if (File.Exists(launcherPath))
        File.Delete(launcherPath);
      StreamWriter streamWriter = null;
      try
      {
        // No launcher is written for the help item or when no ID is set.
        if (!string.IsNullOrEmpty(_strID) && _strID != "help")
        {
          streamWriter = new StreamWriter(launcherPath);
          streamWriter.WriteLine(stringBuilder.ToString());
          streamWriter.Close();
        }
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile,
          "BaseLauncher OpenLauncherWithQueryString() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
      finally
      {
        streamWriter?.Dispose();
      }
      // Session reading is off here because the data, if any, is already embedded in the redirect
      // URL.
      OpenFile(launcherPath, strDataBasePath, false);
    }
    
    /// <summary>
    /// The launcher sits beside the product files; in read-only mode it goes to the user's temp
    /// folder, which is created first.
    /// </summary>
    protected string GetLauncherPath()
    {
      var path = Config.ProductLocalFilePath + "launcher.html";
      if (Config.ReadOnlyMode)
      {
        CommonUtil.CreateDirectory(Path.GetTempPath());
        path = Path.GetTempPath() + "launcher.html";
      }
      return path;
    }
    
    /// <summary>
    /// Reads only the first line of root\ID\SessionData.txt. A missing file or a read error yields
    /// an empty string, while an empty file yields null from ReadLine.
    /// </summary>
    protected virtual object GetData()
    {
      var data = string.Empty;
      StreamReader streamReader = null;
      try
      {
        var path = _strBaseSessionDataPath + "\\" + _strID + "\\SessionData.txt";
        if (File.Exists(path))
        {
          streamReader = new StreamReader(path);
          data = streamReader.ReadLine();
          streamReader.Close();
        }
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile, "getData() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
      finally
      {
        streamReader?.Dispose();
      }
      return data;
    }
    
    /// <summary>
    /// The write is skipped in read-only mode, for the help item or when the ID is empty, and
    /// _objData then stays unchanged. Otherwise the ID folder is created, the old file is deleted,
    /// and objData is written as one line. A pending forced-save exit raises the event either way.
    /// </summary>
    protected virtual void SaveData(object objData)
    {
      if (!Config.ReadOnlyMode)
      {
        StreamWriter streamWriter = null;
        try
        {
          if (!string.IsNullOrEmpty(_strID) && _strID != "help")
          {
            if (!Directory.Exists(_strBaseSessionDataPath + "\\" + _strID))
              Directory.CreateDirectory(_strBaseSessionDataPath + "\\" + _strID);
            var path = _strBaseSessionDataPath + "\\" + _strID + "\\SessionData.txt";
            if (File.Exists(path))
              File.Delete(path);
            streamWriter = new StreamWriter(path);
            streamWriter.WriteLine(objData);
            streamWriter.Close();
            _objData = objData;
          }
        }
        catch (Exception ex)
        {
          HandleException.ExceptionLogging(Config.LogFile, "saveData() " + ex.Message, ex.StackTrace, Config.WriteLog);
        }
        finally
        {
          streamWriter?.Dispose();
        }
      }
      if (!_bExitAfterSaving)
        return;
      SendDataSavedForceFullyEvent();
    }
    
    /// <summary>
    /// Reopens the existing launcher page with no session folder and no data read.
    /// </summary>
    protected void OpenLauncherHTML()
    {
      var launcherPath = GetLauncherPath();
      OpenFile(launcherPath, null, false);
    }
    
    /// <summary>
    /// Both the load and sync flags must be set, so whichever of the two finishes first gets no
    /// effect from this call.
    /// </summary>
    protected void UnblockReaderUI()
    {
      if (!_bLoaded || !_bSynced)
        return;
      MReadManager.Instance.UnblockReaderUI();
    }
    
    /// <summary>
    /// DataSavingWasRequired mirrors _bExitAfterSaving, so it is true only after ForcefullySaveData
    /// has found saving allowed.
    /// </summary>
    protected void SendDataSavedForceFullyEvent()
    {
      MReadManager.Instance.SendDataForcefullySavedEvent(new DataSavedForceFullyEventArgs { DataSavingWasRequired = _bExitAfterSaving });
    }
    
    /// <summary>
    /// Resets the flag, which raises its change event, and starts a fresh list so earlier
    /// registrations are no longer checked.
    /// </summary>
    protected void ClearProcessList()
    {
      CheckForProblematicProcesses = false;
      _lstProcess = new List<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Returns at once unless a subclass has turned on launcher deletion.
    /// </summary>
    protected virtual void OnDocumentComplete(object sender, EventArgs e)
    {
      if (!_bDeleteLauncherAfterLaunching)
        return;
      var launcherPath = GetLauncherPath();
      if (Url.AbsolutePath != launcherPath)
        File.Exists(launcherPath);
    }
  }
}
