/*
 * Opens the admin panel as soon as a publisher view model is built, after the base user view model
 * has finished its own construction.
 */
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using System.Windows;
using evranex.com.magic.model;
using model.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using Microsoft.Win32;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.magic.backgroundTasks;
using System.Windows.Controls;
using csecure;

namespace evranex.com.magic.vm
{
    public class PublisherVM : BaseUserVM
    {
        public PublisherVM() : base()
        {
            Init();
        }

        private void Init()
        {
            // Runs on every construction, so each new instance asks the shared admin panel manager
            // to open it again.
            AdminPanelManager.Instance.OpenAdminPanel();
        }
    }
}
