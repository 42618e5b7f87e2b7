/*
 * Turns the menu-name-and-URL part of a dynamic server response into a JSON string in
 * CommonUtil._strExternalLinkInfo, then saves the persisted login data.
 */
using FocusVMLib;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System.Dynamic;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject,IFocusMover
    {
        private void ProcessExternalLinkInfo(dynamic objDynamic)
        {
            // A null value clears the stored string to empty instead of keeping the previous
            // value.
            if (objDynamic.userTypeUrlLinkSrvRes.menuNameAndUrl == null)
            {
                CommonUtil._strExternalLinkInfo = "";
            }
            else if (objDynamic.userTypeUrlLinkSrvRes.menuNameAndUrl.Count == null)
            {
                // When Count gives null, the value is treated as a single item and wrapped in
                // brackets, so the stored text is a one-element JSON array.
                CommonUtil._strExternalLinkInfo = "[" + JsonConvert.SerializeObject(objDynamic.userTypeUrlLinkSrvRes.menuNameAndUrl) + "]";
            }
            else
            {
                CommonUtil._strExternalLinkInfo = JsonConvert.SerializeObject(objDynamic.userTypeUrlLinkSrvRes.menuNameAndUrl);
            }
            // This runs after every branch, so the saved data holds whichever string was just set.
            SavePersistenLogInData();            
        }
    }
}
