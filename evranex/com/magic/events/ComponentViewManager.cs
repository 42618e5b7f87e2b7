/*
 * Static hub that switches the displayed component and broadcasts the change: ShowComponent
 * adjusts shared visibility flags, raises ShowComponentEvent with the requested component, then
 * raises SelectDeselectViewIcon so icons can update.
 */
using System;
using evranex.com.magic.enums;
using evranex.com.magic.config;

namespace evranex.com.magic.events
{
    public static class ComponentViewManager
    {
        private static Component _comoponentType;
        public static Component ComponentType { get { return _comoponentType; } private set { _comoponentType = value; } }

        public static event EventHandler<ShowComponentEventArgs> ShowComponentEvent;

        public static void ShowComponent(evranex.com.magic.enums.Component Type)
        {
            // Any real component hides the sync view and tells listeners to deselect the library
            // icon before the change is announced.
            if (Type != Component.NONE)
            {
                ComponentVisibilityManager.Instance.SyncVisibility = false;
                DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);
            }
                

            if (Type == Component.INITIALIZATION || Type == Component.SYNC)
                ComponentVisibilityManager.Instance.UserInfoVisibility = false;

            EventHandler<ShowComponentEventArgs> showComponentEvent;
            // The event is copied to a local so an unsubscribe after the null check cannot make
            // the call fail.
            showComponentEvent = ShowComponentEvent;
            if (showComponentEvent != null)
            {
                ShowComponentEventArgs obj = new ShowComponentEventArgs();
                obj.Type = Type;
                // ComponentType is only updated here, so with no subscribers it keeps the
                // previously shown component.
                ComponentType = Type;
                showComponentEvent(null, obj);
            }
            // Raised whether or not ShowComponentEvent had subscribers.
            SelectDeselectViewIcons();
        }

        public static event EventHandler SelectDeselectViewIcon;
        private static void SelectDeselectViewIcons()
        {
            SelectDeselectViewIcon?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler DeselectLibraryIcon;

        public static event EventHandler HidePrivacyPolicy;
        private static void OnHidePrivacyPolicy()
        {
            HidePrivacyPolicy?.Invoke(null, EventArgs.Empty);
        }
    }
}
