/*
 * Shows a language picker whose visibility follows the shared MultiLanguageViewModel Visibility
 * flag. LoadLanguages events from three other views fill the combo box and preselect the current
 * language. Changing the selection restyles the save button to show whether the choice differs
 * from the current language. Save, or Space/Return on an open drop-down, applies the choice, while
 * Back and Cancel restore the current selection and hide the popup.
 */
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace evranex.com.magic.view
{
    public partial class Multilanguage_popup : UserControl
    {
        #region Constructor
        public Multilanguage_popup()
        {
            InitializeComponent();
            // True maps to Visible and false to Collapsed, so the hidden popup takes no layout
            // space.
            BoolToVisibilityConverter visibilityConverter = new BoolToVisibilityConverter() { Value_False = Visibility.Collapsed, Value_True = Visibility.Visible };
            SetBinding(VisibilityProperty, CommonUtil.GetBinding("Visibility", visibilityConverter, MultiLanguageViewModel.Instance, PropertyType.OBJECT));
            // These are static events, so the combo box is refilled whenever any of the three
            // views raises LoadLanguages.
            LearnerLogoutPopup.LoadLanguages += Instance_LoadLanguages;
            TeacherAndSAUserInfo.LoadLanguages += Instance_LoadLanguages;
            LibrarySection.LoadLanguages += Instance_LoadLanguages;
            IsVisibleChanged += LoginControl_IsVisibleChanged;

            BtnSave.Content = CommonUtil.GetActualText("ALERT_OK_BUTTON_TEXT");
            BtnCancel.Content = CommonUtil.GetActualText("CANCEL_BUTTON_TEXT");
            selectLangTxtBlock.Text = CommonUtil.GetActualText("MULTILANGUAGE_SELECT_LANGUAGE_TEXT");
            multilangtext.Text = CommonUtil.GetActualText("OPTION_CHANGE_LANGUAGE_LABEL");            
        }
        #endregion

        #region Private Methods
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            HideMultiLanguagePopUp();
        }       

        /// <summary>
        /// Loads the available languages into the combo box and selects the current one.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_LoadLanguages(object sender, EventArgs e)
        {
            // Invoke runs the refill on the UI thread and blocks the raiser until it finishes, so
            // the event can come from any thread.
            Dispatcher.Invoke
                (
                delegate
                {
                    this.CmbxSort.ItemsSource = MultiLanguageViewModel.Instance.MultiLanguageItems;

                    string name = MultiLanguageViewModel.Instance.GetLanguageName();
                    Keyboard.Focus(CmbxSort);
                    this.CmbxSort.SelectedValue = name;
                    // The combo box now matches the current language, so the button gets the same
                    // style the selection handler uses for an unchanged choice.
                    this.BtnSave.Style = FindResource("ArchivesButtonStyle") as Style;

                });
        }
        private void CmbxSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MultiLanguageItemViewModel item = (MultiLanguageItemViewModel)CmbxSort.SelectedItem;
            string lang = MultiLanguageViewModel.Instance.GetLanguageName();

            // With no current language name or no selected item, the button keeps its previous
            // style.
            if (!string.IsNullOrEmpty(lang) && (item != null))
            {
                if (item.Name == lang)
                {
                    this.BtnSave.Style = FindResource("ArchivesButtonStyle") as Style;
                }
                else
                    this.BtnSave.Style = FindResource("ReadButtonStyle") as Style;
            }
        }

        private void OnLanguageChangeClick()
        {
            MultiLanguageItemViewModel item = (MultiLanguageItemViewModel)CmbxSort.SelectedItem;
            string lang = MultiLanguageViewModel.Instance.GetLanguageName();

            // Picking the language that is already active does nothing, and the popup stays open.
            if ((item != null)&&(item.Name!= lang))
            {
                item.ItemSelect.Execute(null);
            }
            
        }

        private void HideMultiLanguagePopUp()
        {
            // Resetting the selection drops any uncommitted choice, so the next opening shows the
            // active language. This also raises SelectionChanged, which restores the
            // unchanged-choice button style.
            this.CmbxSort.SelectedValue = MultiLanguageViewModel.Instance.GetLanguageName();
            MultiLanguageViewModel.Instance.Visibility = false;
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            OnLanguageChangeClick();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            HideMultiLanguagePopUp();
        }

        private void CmbxSort_KeyDown(object sender, KeyEventArgs e)
        {
            // The first Space or Return opens the drop-down; pressing either again while it is
            // open applies the choice, just like Save.
            if ((e.Key == Key.Space) || (e.Key == Key.Return))
            {
                if (!CmbxSort.IsDropDownOpen)
                {
                    CmbxSort.IsDropDownOpen = true;
                }
                else
                    OnLanguageChangeClick();
            }

        }

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // ContextIdle priority delays the focus call until pending layout and rendering
                // are done, so the combo box can accept focus once it is visible.
                Dispatcher.BeginInvoke
                    (
                    DispatcherPriority.ContextIdle, new System.Action(() =>
                    {
                        CmbxSort.Focus();

                    }));
            }

        }
        #endregion

    }
}
