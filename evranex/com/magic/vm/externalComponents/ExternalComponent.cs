using System;
using System.Windows;
using System.Windows.Threading;
using RusticiSoftware.TinCanAPILibrary.Model;
using evranex.com.magic.vm.Analytics;

using MvvmFoundation.Wpf;

using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.vm;
using evranex.com.magic.config;
using evranex.com.magic.interfaces;
using evranex.com.utils;

namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// Base for views shown in the main window. Each instance subscribes to
    /// ComponentViewManager.ShowComponentEvent, so every component hears about every ShowComponent
    /// call. Each must hide itself when another type is shown. The handler is never removed, so the
    /// event keeps the instance reachable.
    /// </summary>
    public abstract class ExternalComponent : ObservableObject
    {
        #region Data

        protected bool _bVisible;
        private bool _bCustomVisible;

        #endregion

        #region CTOR
        
        protected ExternalComponent(Component componentType)
        {
            Type = componentType;
            // The abstract handler is hooked here, before the subclass constructor body runs.
            ComponentViewManager.ShowComponentEvent += OnShowComponentEvent;
        }

        #endregion

        #region Abstract Methods

        internal abstract void OnShowComponentEvent(object sender, ShowComponentEventArgs e);

        #endregion

        #region Properties

        /// <summary>
        /// Used by views to decide whether to show or hide themselves.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _bVisible;
            }
            set
            {
                _bVisible = value;
                // CustomVisible is true only while this component is visible, one of the
                // assessment, assignment, admin or account panels is open, and the custom header
                // is hidden. It is recomputed only when Visible is set, not when those panels
                // change.
                CustomVisible = _bVisible && (AssessmentManager.Instance.AssessmentViewerVisible || AssignmentsVM.Instance.AssignmentViewerVisible ||
                    AdminPanelManager.Instance.IsAdminPanelOpen || AccountPanelManager.Instance.IsAccountPanelOpen) && !ComponentVisibilityManager.Instance.CustomHeaderVisibility;
                // Notification is raised even when the value did not change.
                RaisePropertyChanged(MagicStrings.VISIBLE_PROPERTY);
            }
        }

        public bool CustomVisible
        {
            get
            {
                return _bCustomVisible;
            }
            set
            {
                _bCustomVisible = value;
                RaisePropertyChanged(MagicStrings.CUSTOM_VISIBLE_PROPERTY);
            }
        }

        /// <summary>
        /// Property to distinguish external component types.
        /// </summary>
        public Component Type { get; private set; }

        /// <summary>
        /// Gets and sets the ID of the content, e.g. product, TOC etc.
        /// </summary>
        internal string ID { get; set; }

        /// <summary>
        /// Gets and sets the Title of the content, e.g. product, TOC etc.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets and sets the type of product from the ProductType enum is being opened.
        /// </summary>
        internal ProductType PType { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// Sets user attempts and time spent by student.
        /// </summary>
        /// <param name="strFunction">Main function selected by students eg. discover, experience, result etc.</param>
        internal void SetAttempted(string strFunction)
        {
            // No statement is sent when analytics is disabled or the user is an Evaluator. ID,
            // Title and PType are read as they stand, so callers set them first.
            if (magic.config.Config.AnalyticsEnabled && LoginVM.Instance.UserInfo.Type != magic.enums.UserType.Evaluator)
            {
                StatementGenerator objGenerator = new StatementGenerator(LoginVM.Instance.UserName,
                    magic.config.Config.TeacherProductActivationURL, magic.config.Config.Tenant,
                    PType);

                string strAttemptedPayload = objGenerator.CreateAttemptedJSON(ID, Title);

                // Callers pass the lowercased FunctionOrderMapping.Product as the function.
                AnalyticsManager.Instance.AddTransactionData(strAttemptedPayload, strFunction);
            }
        }

        /// <summary>
        /// Sets user attempts and time spent by student.
        /// </summary>
        ///<param name="strTimeSpent">Accepts seconds</param>
        /// <param name="strFunction">Main function selected by students eg. discover, experience, result etc.</param>
        internal void SetTimeSpent(string strTimeSpent, StatementVerb objVerb, string strFunction)
        {
            // strTimeSpent holds whole seconds as text, e.g. "95". The same guard as SetAttempted
            // applies.
            if (magic.config.Config.AnalyticsEnabled && LoginVM.Instance.UserInfo.Type != magic.enums.UserType.Evaluator)
            {
                StatementGenerator objGenerator = new StatementGenerator(LoginVM.Instance.UserName,
                                                                         magic.config.Config.TeacherProductActivationURL, magic.config.Config.Tenant,
                                                                         PType);
                string strTimeSpentPayload = objGenerator.CreateTimeSpentJSON(ID, Title, strTimeSpent, objVerb);

                AnalyticsManager.Instance.AddTransactionData(strTimeSpentPayload, strFunction);
            }
        }
        #endregion
    }
}
