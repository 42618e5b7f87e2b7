/*
 * Wraps one LanguageItemVO so a language picker can bind to it. Name, Selected and Language read
 * and write straight through to that object and raise a change notification on every set.
 * ItemSelect passes the item's language to the shared MultiLanguageViewModel instance and asks it
 * to restart the application. Any exception from that call is logged, not rethrown.
 */
using System;
using System.Windows.Input;

using MvvmFoundation.Wpf;

using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.utils;
using evranex.com.magic.commands;
using evranex.com.magic.config;

namespace evranex.com.magic.vm
{
    public class MultiLanguageItemViewModel : ObservableObject
    {
        #region Private Member Declaration

        private ICommand _objItemSelect;
        /// <summary>
        /// The wrapped object is the only store for the three properties. Changes made through
        /// another reference to it show up here but raise no notification.
        /// </summary>
        private readonly LanguageItemVO _objLanguageItemVO;

        #endregion Private Member Declaration

        #region Constructor

        public MultiLanguageItemViewModel(LanguageItemVO objLanguageItemVO)
        {
            this._objLanguageItemVO = objLanguageItemVO;
        }

        #endregion Constructor

        #region Public Properties

        public string Name
        {
            get { return _objLanguageItemVO.Name; }
            set 
            { 
                _objLanguageItemVO.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool Selected
        {
            get { return _objLanguageItemVO.Selected; }
            set
            {
                _objLanguageItemVO.Selected = value;
                RaisePropertyChanged("Selected");
            }
        }

        public Languages Language
        {
            get { return _objLanguageItemVO.Language; }
            set
            {
                _objLanguageItemVO.Language = value;
                RaisePropertyChanged("Language");
            }
        }

        #endregion Public Properties

        #region Commands

        public ICommand ItemSelect
        {
            get
            {
                if (_objItemSelect == null)
                {
                    // The command is created on first read and then cached. Its CanExecute
                    // delegate always returns true, so the command is never disabled.
                    _objItemSelect = new DelegateCommand(OnItemSelected, () => { return true; });
                }
                return _objItemSelect;
            }
        }

        #endregion Commands

        #region Private Methods

        private void OnItemSelected()
        {
            try
            {
                // Language.ToString() gives the enum member name, which SetLanguage matches
                // against each item's Language.ToString(). Passing true makes it store the choice
                // and relaunch.
                MultiLanguageViewModel.Instance.SetLanguage(Language.ToString(), true);
            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageItemViewModel :: OnItemSelected() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
        }

        #endregion Private Methods
    }
}
