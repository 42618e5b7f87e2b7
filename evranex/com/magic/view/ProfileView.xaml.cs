/*
 * Code-behind for a profile screen where the user edits their name, changes their password and
 * picks grades, subjects and languages from master lists. The server response to a profile request
 * fills profileData and becomes the DataContext. Toggle buttons inside item lists read their
 * checked state from profileData.userData and feed the selectedUser* lists through their Checked
 * and Unchecked handlers. OnUpdateClick copies the selection for one category back into
 * profileData, and OnProfileUpdateClick sends profileData to the server. The event handlers hooked
 * up in the constructor must be removed through ClearAllData.
 */
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.com.magic.config;


using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ProfileView.xaml
    /// </summary>
    public partial class ProfileView : System.Windows.Controls.UserControl
    {

        #region Properties
        /// <summary>
        /// Set when a category selection is applied in OnUpdateClick. The update response handler
        /// reads it to decide whether to close the view and go back to the library or to show a
        /// "data saved" message, and resets it to false.
        /// </summary>
        private bool updateClicked = false;

        //User selected Grades
        System.Collections.Generic.List<int> selectedUserGrades = new System.Collections.Generic.List<int>();

        //User selected subjectss
        System.Collections.Generic.List<int> selectedUserSubjects = new System.Collections.Generic.List<int>();

        // User selected languages
        System.Collections.Generic.List<int> selectedUserLanguages = new System.Collections.Generic.List<int>();

        // Dictionary for setting ToggleButton when profile edited from different screen.
        Dictionary<ToggleButton, int> selectedBtns = new Dictionary<ToggleButton, int>();

        /// <summary>
        /// The deserialized server profile, holding the master lists and the user's saved choices.
        /// Null until the first successful profile response and again after ClearAllData, so the
        /// handlers that read it rely on that response having arrived.
        /// </summary>
        evranex.com.magic.vm.Data profileData;

        /// <summary>
        /// Running counts of saved choices found as each summary button loads. They are only
        /// incremented, and each new value is written to the matching "selected" text block.
        /// </summary>
        int gradeCount = 0, subjectCount = 0, LanguageCount = 0;

        /// <summary>
        /// Static, so any subscriber is notified from whichever instance raises it. It is raised
        /// with a null sender once an applied selection has been saved.
        /// </summary>
        public static event EventHandler BackToLibrary;
        #endregion 

        #region Constructor
        /// <summary>
        /// ProfileView constructor.
        /// </summary>
        public ProfileView()
        {
            // InitializeComponent has to run first, because every named element used below is
            // created by it.
            InitializeComponent();

            // These three singleton events and the static ResetPassword event keep a reference to
            // this instance. ClearAllData removes the same four handlers.
            ServiceManager.Instance.OnProfileDataResponseReceived += OnProfileDataResponseReceived;
            ServiceManager.Instance.OnProfileUpdateResponseReceived += OnProfileUpdateResponseReceived;
            ServiceManager.Instance.OnProfileChangePasswordResponseReceived += OnProfileChangePasswordResponseReceived;
            // ResetPassword raises this when its own back action is used, and the handler shows
            // the update area again.
            ResetPassword.BackToProfileView += OnBackToProfileView;

            profileFirstName.Text = CommonUtil.GetActualText("PROFILE_FIRST_NAME_TEXT").ToUpper();
            profileLastName.Text = CommonUtil.GetActualText("PROFILE_LAST_NAME_TEXT").ToUpper();

            changePasswordTxtBlock.Text = CommonUtil.GetActualText("PROFILE_CHANGE_PASSWORD_TEXT");
            gradesRunBlock.Text = CommonUtil.GetActualText("PROFILE_GRADES_TEXT");
            subjectsRunBlock.Text = CommonUtil.GetActualText("PROFILE_SUBJECTS_TEXT");
            profileHeadingTxtBlock.Text = CommonUtil.GetActualText("PROFILE_HEADING");
            languageRunBlock.Text = CommonUtil.GetActualText("PROFILE_LANGUAGES_TEXT");
            // The shared "nothing selected" text has its asterisk replaced by the section heading.
            // For example, "No * selected" with the heading "Grades" becomes "No Grades selected".
            noGradeSelectedTxtBlock.Text = CommonUtil.GetActualText("ALERT_NOTHING_SELECTED").Replace("*", gradesRunBlock.Text);
            noSubjectSelectedTxtBlock.Text = CommonUtil.GetActualText("ALERT_NOTHING_SELECTED").Replace("*", subjectsRunBlock.Text);
            noLangSelectedTxtBlock.Text = CommonUtil.GetActualText("ALERT_NOTHING_SELECTED").Replace("*", languageRunBlock.Text);

            gradeSelectedRunBlock.Text = CommonUtil.GetActualText("PROFILE_SELECTED");
            subjectsSelected.Text = CommonUtil.GetActualText("PROFILE_SELECTED");
            languageSelectedRunBlock.Text = CommonUtil.GetActualText("PROFILE_SELECTED");

            btnUpdate.Content = CommonUtil.GetActualText("PROFILE_UPDATE_TEXT");
            btnProfileUpdate.Content = CommonUtil.GetActualText("PROFILE_UPDATE_TEXT");
            validationTxtBlock.Text = CommonUtil.GetActualText("PROFILE_ALLOWED_CHARACTERS_TEXT");

            // The password option and its separator are shown only for a normal login. The profile
            // row height follows the same flag: 100 with the password row and 50 without it.
            changePasswordGrid.Visibility = LoginVM.Instance.ProcessingNormalLogIn ? Visibility.Visible : Visibility.Collapsed;
            changePwdSeparator.Visibility = LoginVM.Instance.ProcessingNormalLogIn ? Visibility.Visible : Visibility.Collapsed;

            // The row height depends on the same login flag, so the space for the password row is
            // kept only when that row is visible.
            profileRowHeight.Height = LoginVM.Instance.ProcessingNormalLogIn ? new GridLength(100) : new GridLength(50);
                
        }

        /// <summary>
        /// Runs when the password panel signals that it is going back. Only the update area is made
        /// visible again here.
        /// </summary>
        private void OnBackToProfileView(object sender, EventArgs e)
        {
            updateGrid.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Loads filter button
        /// </summary>
        private void FilterButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The category is chosen by the type of the button's DataContext. A button bound to
            // any other type is ignored.
            ToggleButton filterBtn = sender as ToggleButton;
            int id;

            if (filterBtn.DataContext is ProfileGradeList)
            {
                ProfileGradeList filter = filterBtn.DataContext as ProfileGradeList;
                id = filter.gradeId;
                filterBtn.Tag = "GRADE";
                // Every summary button is recorded with its id, and its Tag names its category.
                // OnUpdateClick later finds buttons by that Tag and id to show or hide them,
                // without rebuilding the list.
                selectedBtns.Add(filterBtn, id);
                // A null userGrade list counts as nothing saved, so the button stays unchecked and
                // is not counted.
                if (profileData.userData.userGrade != null && profileData.userData.userGrade.Contains(id))
                {
                    // Workaround to avoid the right border on the user selected button
                    filterBtn.IsChecked = true;
                    filterBtn.Visibility = Visibility.Visible;

                    // Worked example: if the saved grades are [3, 5], the buttons for ids 3 and 5
                    // each add one as they load, and the text ends at "2".
                    gradeCount++;
                    gradesSelected.Text = gradeCount.ToString();
                }
            }
            else if (filterBtn.DataContext is ProfileSubjectList)
            {
                ProfileSubjectList filter = filterBtn.DataContext as ProfileSubjectList;
                id = filter.subjectId;
                filterBtn.Tag = "SUBJECT";
                selectedBtns.Add(filterBtn, id);
                if (profileData.userData.userSubjects != null && profileData.userData.userSubjects.Contains(id))
                {
                    // Workaround to avoid the right border on the user selected button
                    filterBtn.IsChecked = true;
                    filterBtn.Visibility = Visibility.Visible;

                    subjectCount++;
                    subjectsSelected.Text = subjectCount.ToString();
                }
            }
            else if (filterBtn.DataContext is ProfileLanguageList)
            {
                ProfileLanguageList filter = filterBtn.DataContext as ProfileLanguageList;
                id = filter.languageId;
                filterBtn.Tag = "LANGUAGE";
                selectedBtns.Add(filterBtn, id);
                if (profileData.userData.userLanguages != null && profileData.userData.userLanguages.Contains(id))
                {
                    // Workaround to avoid the right border on the user selected button
                    filterBtn.IsChecked = true;
                    filterBtn.Visibility = Visibility.Visible;

                    LanguageCount++;
                    languagesSelected.Text = LanguageCount.ToString();
                }
            }
        }

        /// <summary>
        /// Preferance controls checked event
        /// </summary>
        private void MainFilterButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checking a toggle adds its id to the pending selection for its category and enables
            // the Update button, whatever that category's required flag is.
            ToggleButton filterBtn = sender as ToggleButton;

            if (filterBtn.DataContext is ProfileGradeList)
            {
                ProfileGradeList filter = filterBtn.DataContext as ProfileGradeList;
                // List.Add does not drop duplicates. SetTextAndItemsSource clears this list before
                // the toggles are rebuilt, so each check event adds its id once per opening.
                selectedUserGrades.Add(filter.gradeId);

                btnUpdate.IsEnabled = true;
            }
            else if (filterBtn.DataContext is ProfileSubjectList)
            {
                ProfileSubjectList filter = filterBtn.DataContext as ProfileSubjectList;
                selectedUserSubjects.Add(filter.subjectId);

                btnUpdate.IsEnabled = true;
            }
            else if (filterBtn.DataContext is ProfileLanguageList)
            {
                ProfileLanguageList filter = filterBtn.DataContext as ProfileLanguageList;
                selectedUserLanguages.Add(filter.languageId);

                btnUpdate.IsEnabled = true;
            }
        }

        /// <summary>
        /// Preferance controls unchecked event
        /// </summary>
        private void MainFilterButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking removes the id, and Update stays enabled only while something is still
            // selected or the category is optional.
            ToggleButton filterBtn = sender as ToggleButton;

            if (filterBtn.DataContext is ProfileGradeList)
            {
                ProfileGradeList filter = filterBtn.DataContext as ProfileGradeList;
                selectedUserGrades.Remove(filter.gradeId);

                // Worked example: with gradeRequired true and selectedUserGrades [4], unchecking 4
                // empties the list and disables Update. If gradeRequired were false, Update would
                // stay enabled.
                btnUpdate.IsEnabled = selectedUserGrades.Any() || !profileData.gradeRequired;
            }
            else if (filterBtn.DataContext is ProfileSubjectList)
            {
                ProfileSubjectList filter = filterBtn.DataContext as ProfileSubjectList;
                selectedUserSubjects.Remove(filter.subjectId);

                btnUpdate.IsEnabled = selectedUserSubjects.Any() || !profileData.subjectRequired;
            }
            else if (filterBtn.DataContext is ProfileLanguageList)
            {
                ProfileLanguageList filter = filterBtn.DataContext as ProfileLanguageList;
                selectedUserLanguages.Remove(filter.languageId);

                btnUpdate.IsEnabled = selectedUserLanguages.Any() || !profileData.languageRequired;
            }
        }

        /// <summary>
        /// Loads Main Filter buttons.
        /// </summary>
        private void MainFilterButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets each editing toggle from the saved profile as it loads. Setting IsChecked to
            // true on a fresh toggle raises Checked, which puts the saved id into the pending
            // selection. This way the list cleared on opening is rebuilt from the saved choices.
            ToggleButton filterBtn = sender as ToggleButton;

            int id;

            if (filterBtn.DataContext is ProfileGradeList)
            {
                ProfileGradeList filter = filterBtn.DataContext as ProfileGradeList;
                id = filter.gradeId;
                // A null saved list leaves every toggle in this category unchecked.
                if (profileData.userData.userGrade != null && profileData.userData.userGrade.Contains(id))
                {
                    filterBtn.IsChecked = true;
                }
                else
                {
                    filterBtn.IsChecked = false;
                }
            }
            else if (filterBtn.DataContext is ProfileSubjectList)
            {
                ProfileSubjectList filter = filterBtn.DataContext as ProfileSubjectList;
                id = filter.subjectId;
                if (profileData.userData.userSubjects != null && profileData.userData.userSubjects.Contains(id))
                {
                    filterBtn.IsChecked = true;
                }
                else
                {
                    filterBtn.IsChecked = false;
                }
            }
            else if (filterBtn.DataContext is ProfileLanguageList)
            {
                ProfileLanguageList filter = filterBtn.DataContext as ProfileLanguageList;
                id = filter.languageId;
                if (profileData.userData.userLanguages != null && profileData.userData.userLanguages.Contains(id))
                {
                    filterBtn.IsChecked = true;
                }
                else
                {
                    filterBtn.IsChecked = false;
                }
            }
        }

        #endregion

        #region Event handlers



        /// <summary>
        /// Event handler on profile data response.
        /// </summary>
        private void OnProfileDataResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                //Close the popup wait message that was displayed when calling for profile data.
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                // The response is read dynamically, so a missing code or data member throws at
                // runtime, and the catch below logs it.
                dynamic thisResponse = e.Response;
                if (thisResponse != null && !string.IsNullOrEmpty(thisResponse.ToString()))
                {
                    // A code that is not numeric parses to 0 and fails the 200 check, so nothing
                    // on the view changes.
                    int.TryParse(thisResponse.code.ToString(), out int statusCode);

                    if (statusCode == 200)
                    {
                        // The data member is turned back into JSON text and then deserialized into
                        // the typed Data model.
                        profileData = JsonConvert.DeserializeObject<Data>(thisResponse.data.ToString());

                        // Assigning the DataContext exposes profileData to the XAML bindings.
                        DataContext = profileData;

                        if (profileData.masterData != null)
                        {
                            // The summary list is bound to the grade master list. Its buttons then
                            // load and run their Loaded handler against the profileData set above.
                            ic.ItemsSource = profileData.masterData.gradeList;

                            UpdateMandatoryTextAndVisibilities();
                        }
                        else
                        {
                            // Without master data, all three selection sections are hidden in a
                            // single chained assignment.
                            gradesGrid.Visibility = subjectsGrid.Visibility = languagesGrid.Visibility = Visibility.Collapsed;
                        }

                        Visibility = Visibility.Visible;
                        // The view is made visible and marked open only after a 200 response. A
                        // failed request leaves both unchanged apart from the popup being closed.
                        Config.IsProfileViewOpen = true;

                        // FirstOrDefault on an empty first name gives the default character rather
                        // than throwing, so the initial is then blank.
                        string firstChar = LoginVM.Instance.UserInfo.FirstName.FirstOrDefault().ToString().ToUpper();
                        profileInitial.Text = firstChar;

                        // Hides the notification icons while the profile is open.
                        ShowHideIconsOnLibraryHeader();
                    }

                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProfileView :: OnProfileDataResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Both notification visibilities are switched off through the shared visibility manager.
        /// </summary>
        private void ShowHideIconsOnLibraryHeader()
        {
            ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
            ComponentVisibilityManager.Instance.NotificationVisibility = false;
        }

        /// <summary>
        /// Event handler on profile update response received.
        /// </summary>
        private void OnProfileUpdateResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                // Unlike the profile data handler, this one compares code to 200 dynamically. It
                // does not parse it.
                dynamic thisResponse = e.Response;
                // Close the popup wait message that was displayed when calling for profile data.
                PopupViewModel.Instance.DisplayMessagePopup = false;
                // On success, the returned names are written into the logged-in user and into the
                // cached user-details JSON, which is then saved. Any other outcome shows the
                // profile error text.
                if (thisResponse != null && thisResponse.code == 200 && !string.IsNullOrEmpty(thisResponse.data.ToString()))
                {
                    User cUser = LoginVM.Instance.UserInfo;
                    cUser.FirstName = thisResponse.data.firstName;
                    cUser.LastName = thisResponse.data.lastName;
                    // The cached user details are parsed as untyped JSON, so only firstName and
                    // lastName under userdetail change and all other fields are written back as
                    // they were.
                    dynamic jsonObj = JsonConvert.DeserializeObject(CommonUtil._strUserDetails);

                    if (jsonObj != null && jsonObj.userdetail != null)
                    {
                        jsonObj.userdetail.firstName = LoginVM.Instance.UserInfo.FirstName;
                        jsonObj.userdetail.lastName = LoginVM.Instance.UserInfo.LastName;

                        CommonUtil._strUserDetails = JsonConvert.SerializeObject(jsonObj);

                        // Update the loginVM userdetails
                        LoginVM.Instance.SavePersistenLogInData();
                    }

                    // If a category selection was applied before this response, the view closes,
                    // BackToLibrary is raised and a sync is started. Otherwise the user stays here
                    // and sees the "saved" message.
                    if (updateClicked)
                    {
                        updateClicked = false;

                        Visibility = Visibility.Collapsed;
                        Config.IsProfileViewOpen = false;

                        // The null check skips raising the event when nothing has subscribed.
                        if (BackToLibrary != null)
                        {
                            BackToLibrary(null, EventArgs.Empty);
                        }

                        //Calling SyncVM to check for grades,subjects & languages updation
                        SyncVM.Instance.Sync();
                    }
                    else
                    {
                        //Show data saved msg.
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_DATA_SAVED_SUCCESSFULLY"));
                    }
                }
                else
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("PROFILE_ERROR_ALERT"));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProfileView :: OnProfileUpdateResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Event handler Change password response received.
        /// </summary>
        private void OnProfileChangePasswordResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                // The new password is taken from the password panel only after the server accepts
                // it, and it is then stored and saved in the login state.
                dynamic thisResponse = e.Response;

                if (thisResponse != null && !string.IsNullOrEmpty(thisResponse.ToString()))
                {
                    if (thisResponse.code == 200)
                    {
                        // This value comes from the panel's input at the time the response
                        // arrives.
                        var newPassword = resetPassword.newPassword.Password;

                        //Update the password in loginVM
                        LoginVM.Instance.Password = newPassword;
                        LoginVM.Instance.SavePersistenLogInData();

                        //Show meaage in toast popup and return to main profile view
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_PASSWORD_CHANGED_SUCCESSFULLY"));
                        resetPassword.Visibility = System.Windows.Visibility.Collapsed;
                        updateGrid.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Codes 609 and 3007 each show their own message and clear the
                        // old-password field so it can be entered again. Every other failure shows
                        // the generic error and leaves the fields as they are.
                        if (thisResponse.code == 609)
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OLD_PASSWORD_WRONG"));
                            // Clearing only the old password keeps the new password the user
                            // already typed.
                            resetPassword.oldPassword.Password = string.Empty;
                        }
                        else if (thisResponse.code == 3007)
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NEW_OLD_PASSWORD_SAME"));
                            resetPassword.oldPassword.Password = string.Empty;
                        }
                        else
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_GENERIC_ERROR_MSG"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProfileView :: OnProfileChangePasswordResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Update the mandatory text and visibilities according to
        /// when a page should be vield until anything is selected.
        /// </summary>
        private void UpdateMandatoryTextAndVisibilities()
        {
            // The three categories are refreshed independently, each from its own required flag
            // and saved list.
            UpdateGradeElements();

            UpdateSubjectElements();

            UpdateLanguageElements();
        }

        /// <summary>
        /// Update the mandatory text and visibilities according to
        /// when a page should be vield until anything is selected.
        /// </summary>
        private void UpdateLanguageElements()
        {
            // A required category only gets the asterisk. Its count and "nothing selected"
            // visibilities are not changed here.
            if (profileData.languageRequired)
            {
                languagesMandatory.Text = "*";
            }
            else
            {
                // This block runs only for optional languages. It shows the count with its dot
                // when something is chosen and the "nothing selected" text otherwise. A null
                // userLanguages counts as nothing selected.
                languageEllipse.Visibility = langSelectedTxtBlock.Visibility = profileData.userData.userLanguages != null && profileData.userData.userLanguages.Any() ?
                    Visibility.Visible: Visibility.Collapsed;
                noLangSelectedTxtBlock.Visibility = profileData.userData.userLanguages != null && profileData.userData.userLanguages.Any() ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Update the mandatory text and visibilities according to
        /// when a page should be vield until anything is selected.
        /// </summary>
        private void UpdateSubjectElements()
        {
            // Follows the same pattern as languages, driven by subjectRequired and userSubjects.
            if (profileData.subjectRequired)
            {
                subjectsMandatory.Text = "*";
            }
            else
            {
                // Same rule as for languages. Required subjects only get the red asterisk, and a
                // null userSubjects counts as nothing selected.
                subjectEllipse.Visibility = subjectSelectedTxtBlock.Visibility = profileData.userData.userSubjects != null && profileData.userData.userSubjects.Any() ?
                    Visibility.Visible : Visibility.Collapsed;
                noSubjectSelectedTxtBlock.Visibility = profileData.userData.userSubjects != null && profileData.userData.userSubjects.Any() ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Update the mandatory text and visibilities according to
        /// when a page should be vield until anything is selected.
        /// </summary>
        private void UpdateGradeElements()
        {
            // Follows the same pattern, driven by gradeRequired and userGrade.
            if (profileData.gradeRequired)
            {
                gradesMandatory.Text = "*";
            }
            else
            {

                // Same rule as for languages. Required grades only get the red asterisk, and a
                // null userGrade counts as nothing selected.
                gradeEllipse.Visibility = gradeSelectedTxtBlock.Visibility = profileData.userData.userGrade != null && profileData.userData.userGrade.Any() ?
                    Visibility.Visible : Visibility.Collapsed;
                noGradeSelectedTxtBlock.Visibility = profileData.userData.userGrade != null && profileData.userData.userGrade.Any() ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Event handler Change password text block.
        /// </summary>
        private void OnChangePasswordMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The password panel is cleared before it is shown, so values from an earlier attempt
            // do not reappear.
            resetPassword.ClearFields();
            resetPassword.Visibility = System.Windows.Visibility.Visible;
            updateGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Event handler Edit mouse down.
        /// </summary>
        private void OnEditIconMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The image's Tag picks the category. SetTextAndItemsSource only knows "Grade",
            // "Subject" and "Language", and any other tag only switches panels.
            string tag = (sender as Image).Tag.ToString();

            profileGrid.Visibility = Visibility.Collapsed;
            gradeExpand.Visibility = System.Windows.Visibility.Visible;
            updateGrid.Visibility = System.Windows.Visibility.Collapsed;

            // The editing panel is shown before its list is filled.
            SetTextAndItemsSource(tag);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the text and items source.
        /// </summary>
        /// <param name="tag">The tag.</param>
        private void SetTextAndItemsSource(string tag)
        {
            try
            {
                // The comparison is exact and case-sensitive, so "grade" would match none of the
                // branches.
                if (tag.Equals("Grade"))
                {
                    mainTitle.Text = CommonUtil.GetActualText("AUTO_ASSIGN_GRADE_HEADER_TEXT");
                    subHeadingTxt.Text = CommonUtil.GetActualText("AUTO_ASSIGN_GRADE_SUB_HEADER_TEXT");
                    // Clearing the pending selection before rebinding lets the toggles' Loaded and
                    // Checked handlers rebuild it from the saved choices, so nothing stays from an
                    // earlier, unapplied edit.
                    selectedUserGrades.Clear();
                    // Setting the source to null first makes the items control drop its old items.
                    // The toggles are then created again even when the same list is assigned back.
                    itemsControl.ItemsSource = null;
                    itemsControl.ItemsSource = profileData.masterData.gradeList;
                }
                else if (tag.Equals("Subject"))
                {
                    mainTitle.Text = CommonUtil.GetActualText("AUTO_ASSIGN_SUBJECT_HEADER_TEXT");
                    subHeadingTxt.Text = CommonUtil.GetActualText("AUTO_ASSIGN_SUBJECT_SUB_HEADER_TEXT");
                    selectedUserSubjects.Clear();
                    itemsControl.ItemsSource = null;
                    itemsControl.ItemsSource = profileData.masterData.subjectList;
                }
                else if (tag.Equals("Language"))
                {
                    mainTitle.Text = CommonUtil.GetActualText("AUTO_ASSIGN_LANGUAGE_HEADER_TEXT");
                    subHeadingTxt.Text = CommonUtil.GetActualText("AUTO_ASSIGN_LANGUAGE_SUB_HEADER_TEXT");
                    selectedUserLanguages.Clear();
                    itemsControl.ItemsSource = null;
                    itemsControl.ItemsSource = profileData.masterData.languageList;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProfileView :: SetTextAndItemsSource() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Event handler On update click.
        /// </summary>
        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // This flag is read by the update response handler. Applying a selection here does
                // not send anything to the server.
                updateClicked = true;

                profileGrid.Visibility = Visibility.Visible;
                updateGrid.Visibility = Visibility.Visible;
                gradeExpand.Visibility = Visibility.Collapsed;

                // The open category is found by comparing the current source with each master
                // list. That source was set by SetTextAndItemsSource.
                if (itemsControl.ItemsSource.Equals(profileData.masterData.gradeList))
                {
                    gradesSelected.Text = selectedUserGrades.Count.ToString();

                    // Clear all the user selected buttons
                    selectedBtns.Where(x => x.Key.Tag.Equals("GRADE"))
                        .ToList().ForEach(x => x.Key.Visibility = Visibility.Collapsed);

                    // Add user selected Grades
                    foreach (var filterBtn in selectedBtns.Where(x => x.Key.Tag.Equals("GRADE") && selectedUserGrades.Contains(x.Value)).Select(y => y.Key))
                    {
                        // Only buttons whose id is in the pending selection are checked and shown
                        // again. The others stay collapsed after the step above.
                        filterBtn.IsChecked = true;
                        // Workaround to avoid the right border on the user selected button
                        filterBtn.Visibility = Visibility.Visible;
                    }

                    // A null saved list is replaced with an empty one so the copy below can run.
                    if (profileData.userData.userGrade == null)
                    {
                        profileData.userData.userGrade = new List<int>();
                    }
                    // The saved list is cleared and refilled rather than replaced. Example: saved
                    // [1, 2] with pending [2, 7] becomes [2, 7].
                    profileData.userData.userGrade.Clear();
                    profileData.userData.userGrade.AddRange(selectedUserGrades);
                }
                else if (itemsControl.ItemsSource.Equals(profileData.masterData.subjectList))
                {
                    subjectsSelected.Text = selectedUserSubjects.Count.ToString();

                    // Clear all the user selected buttons
                    selectedBtns.Where(x => x.Key.Tag.Equals("SUBJECT"))
                        .ToList().ForEach(x => x.Key.Visibility = Visibility.Collapsed);

                    // Add user selected Subjects
                    foreach (var filterBtn in selectedBtns.Where(x => x.Key.Tag.Equals("SUBJECT") && selectedUserSubjects.Contains(x.Value)).Select(y => y.Key))
                    {
                        filterBtn.IsChecked = true;
                        // Workaround to avoid the right border on the user selected button
                        filterBtn.Visibility = Visibility.Visible;
                    }

                    if (profileData.userData.userSubjects == null)
                    {
                        profileData.userData.userSubjects = new List<int>();
                    }
                    profileData.userData.userSubjects.Clear();
                    profileData.userData.userSubjects.AddRange(selectedUserSubjects);
                }
                else if (itemsControl.ItemsSource.Equals(profileData.masterData.languageList))
                {
                    languagesSelected.Text = selectedUserLanguages.Count.ToString();

                    // Clear all the user selected buttons
                    selectedBtns.Where(x => x.Key.Tag.Equals("LANGUAGE"))
                        .ToList().ForEach(x => x.Key.Visibility = Visibility.Collapsed);

                    // Add user selected Languages
                    foreach (var filterBtn in selectedBtns.Where(x => x.Key.Tag.Equals("LANGUAGE") && selectedUserLanguages.Contains(x.Value)).Select(y => y.Key))
                    {
                        filterBtn.IsChecked = true;
                        // Workaround to avoid the right border on the user selected button
                        filterBtn.Visibility = Visibility.Visible;
                    }

                    if (profileData.userData.userLanguages == null)
                    {
                        profileData.userData.userLanguages = new List<int>();
                    }
                    profileData.userData.userLanguages.Clear();
                    profileData.userData.userLanguages.AddRange(selectedUserLanguages);
                }

                // Refreshes the count and "nothing selected" visibilities for all three categories
                // from the updated profileData.
                UpdateMandatoryTextAndVisibilities();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProfileView :: OnUpdateClick() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Resets the view to its empty state and removes the four handlers added in the
        /// constructor. After this call the view no longer reacts to profile, update or password
        /// responses.
        /// </summary>
        public void ClearAllData()
        {
            selectedUserGrades.Clear();
            selectedUserSubjects.Clear();
            selectedUserLanguages.Clear();
            selectedBtns.Clear();

            // After this, any handler that reads profileData would throw until a new profile
            // response sets it again.
            profileData = null;
            DataContext = null;

            ic.ItemsSource = null;

            profileGrid.Visibility = Visibility.Collapsed;
            gradeExpand.Visibility = Visibility.Collapsed;

            // The handlers are removed one for one against the subscriptions made in the
            // constructor.
            ServiceManager.Instance.OnProfileDataResponseReceived -= OnProfileDataResponseReceived;
            ServiceManager.Instance.OnProfileUpdateResponseReceived -= OnProfileUpdateResponseReceived;
            ResetPassword.BackToProfileView -= OnBackToProfileView;
            ServiceManager.Instance.OnProfileChangePasswordResponseReceived -= OnProfileChangePasswordResponseReceived;
        }
        #endregion

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Shows the empty-field error as soon as the bound text box is emptied, and hides it
            // again once any text is typed.
            errorBox1.errorMsg.Content = (textBox.Text.Length > 0) ? string.Empty : CommonUtil.GetActualText("ALERT_FIELD_EMPTY");
            errorBox1.Visibility = (textBox.Text.Length > 0) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnProfileUpdateClick(object sender, RoutedEventArgs e)
        {
            // Nothing is validated or sent while the network is unavailable. Only the offline
            // message is shown.
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
            else
            {
                // The request is sent only when ValidateFields reports no error.
                if (ValidateFields())
                {
                    // Show Below as Poup Message in Library
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                    // The wait popup stays up until the update response handler turns it off.
                    PopupViewModel.Instance.DisplayMessagePopup = true;

                    //Update Profile details to ssp 
                    ServiceManager.Instance.UpdateProfileData(LoginVM.Instance.UserInfo.GUID, Config.KeaTenantID, LoginVM.Instance.KeaAccessToken,
                                        profileData.userData.userGrade, profileData.userData.userSubjects, profileData.userData.userLanguages,
                                        profileData.firstName, profileData.lastName);
                }
            }

        }

        // Validating the firstname, lastname and allowed charectors
        bool ValidateFields()
        {
            string errorMsg = string.Empty;

            if (string.IsNullOrEmpty(firstName.Text))
            {
                errorMsg = CommonUtil.GetActualText("ALERT_FIELD_EMPTY");
                errorBox1.errorMsg.Content = errorMsg;
                errorBox1.Visibility = Visibility.Visible;
            }
            else
            {
                // Allows ASCII letters, digits, hyphen, apostrophe, dot and whitespace, and needs
                // at least one character. "O'Neil-Smith" passes, while a name with an accented
                // letter or a comma fails.
                Regex regExp = new Regex("^[a-z0-9A-Z-'.\\s]+$");
                if (!regExp.IsMatch(firstName.Text))
                { 
                    errorMsg = CommonUtil.GetActualText("ALERT_ALLOWED_CHARACTERS_ERROR");
                    errorBox1.errorMsg.Content = errorMsg;
                    errorBox1.Visibility = Visibility.Visible;
                }
                else if(!string.IsNullOrEmpty(lastName.Text) && !regExp.IsMatch(lastName.Text))
                {
                    // The last name is optional and is checked only when it has text. Because of
                    // the else-if, when the first name is invalid only its error is shown.
                    errorMsg = CommonUtil.GetActualText("ALERT_ALLOWED_CHARACTERS_ERROR");
                    errorBox2.errorMsg.Content = errorMsg;
                    errorBox2.Visibility = Visibility.Visible;
                }
            }

            // The result is true only when no branch set an error message.
            return string.IsNullOrEmpty(errorMsg);
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            // The error box to clear is chosen by the text box's Name, so renaming either box in
            // XAML would stop its error from being cleared.
            if (txt.Name == "firstName")
            {
                errorBox1.errorMsg.Content = "";
                errorBox1.Visibility = Visibility.Collapsed;
            }
            else if (txt.Name == "lastName")
            {
                errorBox2.errorMsg.Content = "";
                errorBox2.Visibility = Visibility.Collapsed;
            }
        }

        private void OnBackButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Leaves the editing panel without copying the pending selection into profileData. The
            // next opening of a category clears that selection.
            profileGrid.Visibility = System.Windows.Visibility.Visible;
            updateGrid.Visibility = Visibility.Visible;
            gradeExpand.Visibility = Visibility.Collapsed;
        }
    }
}
