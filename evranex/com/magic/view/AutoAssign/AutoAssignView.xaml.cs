using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.view.AutoAssign
{
    /// <summary>
    /// A teacher picks the grades, subjects and languages whose products are assigned to them;
    /// the choice is saved on the server, which then activates the products.
    /// </summary>
    public partial class AutoAssignView : UserControl
    {
        /// <summary>
        /// Raised when the view closes, so the window behind it is shown normally again.
        /// </summary>
        public static event EventHandler OnBackGroundReset;

        public AutoAssignView()
        {
            InitializeComponent();
            TxtSteps.Text = CommonUtil.GetActualText("AUTOASSIGN_STEPS_MSG");
            TxtGradeHeader.Text = CommonUtil.GetActualText("AUTO_ASSIGN_GRADE_HEADER_TEXT");
            TxtSubjectHeader.Text = CommonUtil.GetActualText("AUTO_ASSIGN_SUBJECT_HEADER_TEXT");
            TxtLanguageHeader.Text = CommonUtil.GetActualText("AUTO_ASSIGN_LANGUAGE_HEADER_TEXT");
            BtnSave.Content = CommonUtil.GetActualText("AUTO_ASSIGN_SAVE_TEXT");
        }

        /// <summary>
        /// Lists the server's grades, subjects and languages with the user's own already selected.
        /// </summary>
        public void SetView(AutoAssignData objData)
        {
            UserData objUser = objData.userData ?? new UserData();
            Fill(LstGrades, objData.masterData.gradeList, objUser.userGrade, g => g.gradeId);
            Fill(LstSubjects, objData.masterData.subjectList, objUser.userSubjects, s => s.subjectId);
            Fill(LstLanguages, objData.masterData.languageList, objUser.userLanguages, l => l.languageId);
        }

        private static void Fill<T>(ListBox lstBox, List<T> lstItems, List<int> lstSelectedIds, Func<T, int> getId)
        {
            lstBox.ItemsSource = lstItems;
            if (lstItems != null && lstSelectedIds != null)
            {
                foreach (T item in lstItems.Where(i => lstSelectedIds.Contains(getId(i))))
                {
                    lstBox.SelectedItems.Add(item);
                }
            }
        }

        private static string SelectedIds<T>(ListBox lstBox, Func<T, int> getId)
        {
            return string.Join(",", lstBox.SelectedItems.Cast<T>().Select(getId));
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (LstGrades.SelectedItems.Count + LstSubjects.SelectedItems.Count + LstLanguages.SelectedItems.Count == 0)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("AUTO_ASSIGN_ALERT_NO_ITEM_SELECTED"));
                return;
            }
            Visibility = Visibility.Collapsed;
            OnBackGroundReset?.Invoke(null, EventArgs.Empty);
            ServiceManager.Instance.SaveAutoAssignData(LoginVM.Instance.Token,
                SelectedIds<GradeList>(LstGrades, g => g.gradeId),
                SelectedIds<SubjectList>(LstSubjects, s => s.subjectId),
                SelectedIds<LanguageList>(LstLanguages, l => l.languageId));
        }
    }
}
