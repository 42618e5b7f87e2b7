/*
 * Handles the login view model's reply to auto-assign data and runs two dispatcher timers. A 200
 * reply with any master-data list hides the screen and raises AutoAssignRedirection. Any other
 * reply activates teacher products using the sapphire reader's version.
 */
namespace evranex.com.magic.vm
{
  public partial class LoginVM : MvvmFoundation.Wpf.ObservableObject, FocusVMLib.IFocusMover
  {
    private void OnAutoAssignDataInfoReceived(object sender, evranex.com.magic.events.RestServiceResponseEventArgs e)
    {
      dynamic response = e.Response;
      int code = 0;
      // The code field must parse as 200; an empty, unparseable or non-200 reply falls through to
      // product activation.
      if (response != null && !string.IsNullOrEmpty(response.ToString()) && int.TryParse(response.code.ToString(), out code) && code == 200)
      {
        AutoAssignData autoAssignData = Newtonsoft.Json.JsonConvert.DeserializeObject<AutoAssignData>(response.ToString());
        // One non-null list among grades, subjects and languages is enough to redirect.
        if (autoAssignData.masterData.gradeList != null || autoAssignData.masterData.subjectList != null || autoAssignData.masterData.languageList != null)
        {
          ScreenVisibility = System.Windows.Visibility.Hidden;
          AutoAssignRedirection?.Invoke(autoAssignData, System.EventArgs.Empty);

          // Returning here skips the product activation below.
          return;
        }
      }
      ObjServiceManager_HideLogInScreenEvent(null, null);
      Reader sapphireReader = ReaderUpdater.Instance.LstAllReaders.Find(objTemp => objTemp.Name == "sapphire");
      evranex.com.magic.model.ServiceManager.Instance.ActivateTeacherProducts(UserName, Token, sapphireReader.Version.ToString());
    }
    public void RaiseMoveFocus(string focusedProperty)
    {
      // The local copy keeps a handler removed between the check and the call from causing a null
      // invocation.
      System.EventHandler<FocusVMLib.MoveFocusEventArgs> moveFocus = MoveFocus;
      if (moveFocus != null)
      {
        FocusVMLib.MoveFocusEventArgs e = new FocusVMLib.MoveFocusEventArgs(focusedProperty);
        moveFocus(this, e);
      }
    }
    public void PersistentLogIn()
    {
      ProcessPersistentGetTokenResponse();
    }
    private void LockScreenTimer_Tick(object sender, System.EventArgs e)
    {
      // While tenant config is empty or exactly the code-0 JSON, the timer keeps ticking and the
      // lock screen stays.
      if (string.IsNullOrEmpty(evranex.com.utils.CommonUtil._strTenantConfigInfo) || evranex.com.utils.CommonUtil._strTenantConfigInfo.Equals("{\"code\": 0}"))
      {
        return;
      }
      System.Windows.Threading.DispatcherTimer timer = (System.Windows.Threading.DispatcherTimer)sender;
      timer.Stop();
      timer.Tick -= LockScreenTimer_Tick;
      MainViewModel.Instance.LockScreen = System.Windows.Visibility.Collapsed;
    }
    private void PersistentLogInTimer_Tick(object sender, System.EventArgs e)
    {
      System.Windows.Threading.DispatcherTimer timer = (System.Windows.Threading.DispatcherTimer)sender;
      timer.Stop();
      timer.Tick -= PersistentLogInTimer_Tick;

      if (ShelfViewLoaded && !SyncVM.Instance.SyncFlag)
      {
        ProcessPersistentGetTokenResponse();
      }
      else
      {
        // Re-arming polls again after another interval until the shelf view is loaded and sync is
        // idle.
        timer.Tick += PersistentLogInTimer_Tick;
        timer.Start();
      }
    }
  }
}
