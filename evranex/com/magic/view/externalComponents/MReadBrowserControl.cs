using System;
using System.Windows;
using System.Windows.Forms.Integration;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.WindowFormAndBrowser;
using evranex.com.utils;
using evranex.WebBrowser;
using CefSharp;

namespace evranex.com.magic.view.externalComponents
{
    /// <summary>
    /// Hosts the e-book reader (MReadBrowser): opens each book MReadManager launches, and is shown
    /// while the reader is. The reader's pages call back through CallbackObjectForJs.
    /// </summary>
    public class MReadBrowserControl : ExternalComponent
    {
        private MReadBrowser _objBrowser;

        public MReadBrowserControl()
        {
            ShowWhileVisible(MReadManager.Instance);
            Loaded += OnLoaded;
            MReadManager.Instance.LaunchBookEvent += OnLaunchBook;
            // At exit (MainView.OnApplicationExiting) the manager asks the open book to save and
            // for the processes that hold its files; the answers go back through the manager.
            MReadManager.Instance.SaveDataEvent += (sender, e) => _objBrowser.ForcefullySaveData();
            MReadManager.Instance.CheckForProblematicProcessesEvent += (sender, e) => MReadManager.Instance.SendGetProblematicProcessesList(new ProblematicProcessesEventArgs { ProblematicProcessNames = _objBrowser.FindProblematicProcesses() });
            // While a sync of the book's recordings runs (a close's upload among them) the reader
            // takes no input; the host passes IsEnabled on to the reader's window.
            MReadManager.Instance.DisplayBorderToLockSapphireScreen += (sender, e) => Dispatcher.Invoke(new Action(() => IsEnabled = false));
            MReadManager.Instance.HideBorderToLockSapphireScreen += (sender, e) => Dispatcher.Invoke(new Action(() => IsEnabled = true));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (CommonUtil.DesignMode || _objBrowser != null)
            {
                return;
            }
            try
            {
                _objBrowser = new MReadBrowser();
                _objBrowser.Browser.JavascriptObjectRepository.Register("magicDeskTopObject", new CallbackObjectForJs(_objBrowser), true, BindingOptions.DefaultBinder);
                Content = new WindowsFormsHost { Child = _objBrowser };
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MReadBrowserControl ==> OnLoaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnLaunchBook(object sender, LaunchBookEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                OnLoaded(null, null);
                _objBrowser.Open(e.ID, e.Title, e.Type, e.Key, e.ReadSessionData, e.strReaderThemeID, e.MBID, e.LibraryType);
            }));
        }
    }
}
