/*
 * Turns two entries of a dynamic settings object into the Config flags that show the join-class
 * option and the redeem box, each only for the user types listed in that entry.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using FocusVMLib;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void UpdateJoinClassVisibility(dynamic objDyn)
        {
            #region update join class visibility
            // Stays false when the entry is missing or switched off, so Config is always
            // overwritten rather than kept at an earlier value.
            bool visibilty = false;

            if (objDyn.JoinClassEnabled != null && objDyn.JoinClassEnabled.visibilty.Value)
            {
                IEnumerable<dynamic> userTypes = objDyn.JoinClassEnabled.userType;
                // Uses dynamic equality at run time, so a listed type counts only if it equals
                // UserTypeInJSON; an empty list gives false.
                visibilty = userTypes.Any(s => s == UserTypeInJSON);
            }
           
            Config.ShowJoinClass = visibilty;
            #endregion
        }

        private void UpdateRedeemBoxVisibility(dynamic objDyn)
        {
            #region update redeem box visibility
            bool visibilty = false;

            // Follows the same rule as the join-class check, applied to the access-code redemption
            // entry.
            if (objDyn.ProductAccessCodeRedemptionEnable != null && objDyn.ProductAccessCodeRedemptionEnable.visibilty.Value)
            {
                IEnumerable<dynamic> userTypes = objDyn.ProductAccessCodeRedemptionEnable.userType;
                visibilty = userTypes.Any(s => s == UserTypeInJSON);
            }

            Config.ShowRedeemBox= visibilty;
            #endregion
        }
    }

}
