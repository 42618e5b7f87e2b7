/*
 * Reads the stored tenant configuration JSON and either exits the application when it cannot be
 * used offline or passes it on to set visibility.
 */
using csecure;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using System.Windows;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject , FocusVMLib.IFocusMover
    {
        public void PopulateTenantModuleConfigInfo()
        {
            // The result is dynamic, so the comparisons below are dynamic too, which is why they
            // are cast to bool.
            dynamic tenantConfig = Newtonsoft.Json.JsonConvert.DeserializeObject(CommonUtil._strTenantConfigInfo);
            if ((bool)(tenantConfig == null))
            {
                // With no config, only a persistent login without network exits; otherwise nothing
                // happens.
                if (CommonUtil._bPersistentLogIn && !Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    ExitApplication();
                    return;
                }
            }
            else if ((bool)(tenantConfig.code == 0))
            {
                // A code of 0 exits whenever the network is down, with or without persistent
                // login.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    ExitApplication();
                    return;
                }
            }
            else
            {
                // Any other code passes the whole config object to SetVisiBility.
                SetVisiBility(tenantConfig);
            }
        }       
    }
}
