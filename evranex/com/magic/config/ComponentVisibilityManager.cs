/*
 * Holds one on/off flag per screen, button, sort option, filter, login option and language entry,
 * plus one selected-component string, in a shared object that WPF views can bind to. Each property
 * wraps a private field. Its setter stores the value and then raises PropertyChanged with the
 * property's own name through the ObservableObject base, so bound views re-read it. Setters don't
 * compare the old and new values, so assigning the same value still notifies listeners. Each
 * getter returns its field as is, except AssessmentTitleGridVisibilityOnWebPage, which also reads
 * Config.IsCourseTocOpen. No property updates another here and no call order is needed; starting
 * values come from the field initializers at the end of the class.
 */
using MvvmFoundation.Wpf;
using System.Windows;

namespace evranex.com.magic.config
{
    /// <summary>
    /// RaisePropertyChanged comes from the ObservableObject base. No constructor is declared, so C#
    /// supplies a public parameterless one. An object made with new holds its own flags and shares
    /// none of them with the one returned by Instance.
    /// </summary>
    public class ComponentVisibilityManager : ObservableObject
    {
        #region Properties

        /// <summary>
        /// Created lazily on first read and kept in the static field below, so later reads return
        /// the same object and see every flag set through it.
        /// </summary>
        public static ComponentVisibilityManager Instance
		{
			// On the first get, _objInstance is null, so the right side of ?? runs: it builds a
			// new manager, stores it and returns it. On a second get, the field is non-null and
			// that same reference is returned without creating another.
			get { return _objInstance ?? (_objInstance = new ComponentVisibilityManager()); }
		} private static ComponentVisibilityManager _objInstance = null;

        #endregion

        /// <summary>
        /// The only non-bool property. It starts as string.Empty from its field initializer. The
        /// setter stores whatever it is given, including null, with no check, so readers should not
        /// assume a non-null value.
        /// </summary>
        public string SelectedComponent
        {
            get { return selectedComponent; }
            set
            {
                selectedComponent = value;
                // WPF bindings match PropertyChanged by name, so this string has to equal the
                // property name exactly; renaming the property without renaming the string would
                // leave bound views showing the old value.
                this.RaisePropertyChanged("SelectedComponent");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool Accessibility
        {
            get { return _bAccessibility; }
            set
            {
                _bAccessibility = value;
                this.RaisePropertyChanged("Accessibility");
            }
        }
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool CompanyScreenVisibility
        {
            get { return _bCompanyScreenVisibility; }
            set
            {
                _bCompanyScreenVisibility = value;
                this.RaisePropertyChanged("CompanyScreenVisibility");
            }
        }

        /// <summary>
        /// Backed by _bookInfoVisibility, which lacks the b prefix the other fields use, and starts
        /// false. It is separate from ExploreBookInfoVisibility, so setting one leaves the other as
        /// it was.
        /// </summary>
        public bool BookInfoVisibility
        {
            get { return _bookInfoVisibility; }
            set
            {
                _bookInfoVisibility = value;
                this.RaisePropertyChanged("BookInfoVisibility");
            }
        }

        /// <summary>
        /// Starts false and has its own field, apart from BookInfoVisibility.
        /// </summary>
        public bool ExploreBookInfoVisibility
        {
            get { return _bExploreBookInfoVisibility; }
            set
            {
                _bExploreBookInfoVisibility = value;
                this.RaisePropertyChanged("ExploreBookInfoVisibility");
            }
        }

        /// <summary>
        /// Starts false, since _bBrowserVisibility has no initializer.
        /// </summary>
        public bool BrowserVisibility
        {
            get { return _bBrowserVisibility; }
            set
            {
                _bBrowserVisibility = value;
                this.RaisePropertyChanged("BrowserVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ExploreViewVisibility
        {
            get { return _bExploreViewVisibility; }
            set
            {
                _bExploreViewVisibility = value;
                this.RaisePropertyChanged("ExploreViewVisibility");
            }
        }

        /// <summary>
        /// Starts false, while LibraryVisibility starts true; the two are separate flags and
        /// nothing here keeps them in step.
        /// </summary>
        public bool ExploreLibraryVisibility
        {
            get { return _bExploreLibraryVisibility; }
            set
            {
                _bExploreLibraryVisibility = value;
                this.RaisePropertyChanged("ExploreLibraryVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool CustomFilterSortVisibility
        {
            get { return _bCustomFilterSortVisibility; }
            set
            {
                _bCustomFilterSortVisibility = value;
                this.RaisePropertyChanged("CustomFilterSortVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool AssignedBooksFilterVisibility
        {
            get { return _bAssignedBooksFilterVisibility; }
            set
            {
                _bAssignedBooksFilterVisibility = value;
                this.RaisePropertyChanged("AssignedBooksFilterVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool HeaderFilterSearchVisibility
        {
            get { return _bHeaderFilterSearchVisibility; }
            set
            {
                _bHeaderFilterSearchVisibility = value;
                this.RaisePropertyChanged("HeaderFilterSearchVisibility");
            }
        }
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool FavouriteVisibility
        {
            get { return _bFavouriteVisibility; }
            set
            {
                _bFavouriteVisibility = value;
                this.RaisePropertyChanged("FavouriteVisibility");
            }
        }
        /// <summary>
        /// AuthorSortVisbility and AuthorSortVisible are two distinct properties with two distinct
        /// fields, both starting true. Setting one does not change the other, so a binding gets
        /// whichever spelling it names.
        /// </summary>
        public bool AuthorSortVisbility
        {
            get { return _bAuthorSortVisbility; }
            set
            {
                _bAuthorSortVisbility = value;
                this.RaisePropertyChanged("AuthorSortVisbility");
            }
        }
      
        /// <summary>
        /// Backed by _LibraryVisibility, which lacks the b prefix; starts true.
        /// </summary>
        public bool LibraryVisibility
        {
            get { return _LibraryVisibility; }
            set
            {
                _LibraryVisibility = value;
                this.RaisePropertyChanged("LibraryVisibility");
            }
        }

        /// <summary>
        /// A plain bool flag like the rest. It is separate from UserProfileVisibility, and both
        /// start true.
        /// </summary>
        public bool HeaderUserProfileImage
        {
            get { return _bHeaderUserProfileImage; }

            set
            {
                _bHeaderUserProfileImage = value;
                this.RaisePropertyChanged("HeaderUserProfileImage");
            }
        }
        /// <summary>
        /// Starts true and is independent of HeaderUserProfileImage.
        /// </summary>
        public bool UserProfileVisibility
        {
            get { return _bUserProfileVisibility; }

            set
            {
                _bUserProfileVisibility = value;
                this.RaisePropertyChanged("UserProfileVisibility");
            }
        }
        /// <summary>
        /// Each login-option flag has its own field, and nothing here limits how many can be true
        /// at once. With a fresh instance, six of the ten properties ending in LogInVisibility
        /// report true and four report false.
        /// </summary>
        public bool GG4LLogInVisibility
        {
            get { return _bGG4LLogInVisibility; }
            set
            {
                _bGG4LLogInVisibility = value;
                this.RaisePropertyChanged("GG4LLogInVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool PluralLogInVisibility
        {
            get { return _bPluralLogInVisibility; }
            set
            {
                _bPluralLogInVisibility = value;
                this.RaisePropertyChanged("PluralLogInVisibility");
            }
        }
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool CleverLogInVisibility
        {
            get { return _bCleverLogInVisibility; }
            set
            {
                _bCleverLogInVisibility = value;
                this.RaisePropertyChanged("CleverLogInVisibility");
            }
        }
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ClassLinkLogInVisibility
        {
            get { return _bClassLinkLogInVisibility; }
            set
            {
                _bClassLinkLogInVisibility = value;
                this.RaisePropertyChanged("ClassLinkLogInVisibility");
            }
        }

        /// <summary>
        /// Starts false, unlike the four login flags above it, because its field has no
        /// initializer.
        /// </summary>
        public bool CampionLogInVisibility
        {
            get { return _bCampionLogInVisibility; }
            set
            {
                _bCampionLogInVisibility = value;
                this.RaisePropertyChanged("CampionLogInVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool GoogleLogInVisibility
        {
            get { return _bGoogleLogInVisibility; }
            set
            {
                _bGoogleLogInVisibility = value;
                this.RaisePropertyChanged("GoogleLogInVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool SAMLSSOLogInVisibility
        {
            get { return _bSAMLSSOLogInVisibility; }
            set
            {
                _bSAMLSSOLogInVisibility = value;
                this.RaisePropertyChanged("SAMLSSOLogInVisibility");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool LTISSOLogInVisibility
        {
            get { return _bLTISSOLogInVisibility; }
            set
            {
                _bLTISSOLogInVisibility = value;
                this.RaisePropertyChanged("LTISSOLogInVisibility");
            }
        }
        /// <summary>
        /// Starts true again, like the first four login flags.
        /// </summary>
        public bool SalesForceSSOLogInVisibility
        {
            get { return _bSalesForceSSOLogInVisibility; }
            set
            {
                _bSalesForceSSOLogInVisibility = value;
                this.RaisePropertyChanged("SalesForceSSOLogInVisibility");
            }
        }

        /// <summary>
        /// Starts true and has its own field, so it is independent of CleverLogInVisibility.
        /// </summary>
        public bool TCMCleverLogInVisibility
        {
            get { return _bTCMCleverLogInVisibility; }
            set
            {
                _bTCMCleverLogInVisibility = value;
                this.RaisePropertyChanged("TCMCleverLogInVisibility");
            }
        }

		/// <summary>
		/// Starts false. SsoGridVisibility and SsoGrid2Visibility are independent; showing one does
		/// not hide the other.
		/// </summary>
		public bool SsoGridVisibility
		{
			get { return _bSsoGridVisibility; }
			set
			{
				_bSsoGridVisibility = value;
				this.RaisePropertyChanged("SsoGridVisibility");
			}
		}
		/// <summary>
		/// Starts false.
		/// </summary>
		public bool SsoGrid2Visibility
		{
			get { return _bSsoGrid2Visibility; }
			set
			{
				_bSsoGrid2Visibility = value;
				this.RaisePropertyChanged("SsoGrid2Visibility");
			}
		}
        /// <summary>
        /// Starts true. It is a separate flag from MultiLanguageViewVisibility, which starts false,
        /// and from LanPopupVisibility; setting it changes none of the per-language flags below.
        /// </summary>
        public bool MultiLanguageVisibility
        {
            get { return _bMultiLanguageVisibility; }
            set
            {
                _bMultiLanguageVisibility = value;
                this.RaisePropertyChanged("MultiLanguageVisibility");
            }
        }
        /// <summary>
        /// All fourteen per-language flags from here through UrduLanguageVisibility start false. So
        /// on a fresh instance MultiLanguageVisibility reads true while every language entry reads
        /// false, until some caller sets them.
        /// </summary>
        public bool EnglishUsLanguageVisibility
        {
            get { return _bEnglishUsLanguageVisibility; }
            set
            {
                _bEnglishUsLanguageVisibility = value;
                this.RaisePropertyChanged("EnglishUsLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false; the property and field keep this exact spelling, which any binding path
        /// must match.
        /// </summary>
        public bool FrechLanguageVisibility
        {
            get { return _bFrechLanguageVisibility; }
            set
            {
                _bFrechLanguageVisibility = value;
                this.RaisePropertyChanged("FrechLanguageVisibility");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool SpanishLanguageVisibility
        {
            get { return _bSpanishLanguageVisibility; }
            set
            {
                _bSpanishLanguageVisibility = value;
                this.RaisePropertyChanged("SpanishLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool AlbanianLanguageVisibility
        {
            get { return _bAlbanianLanguageVisibility; }
            set
            {
                _bAlbanianLanguageVisibility = value;
                this.RaisePropertyChanged("AlbanianLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool FilipinoLanguageVisibility
        {
            get { return _bFilipinoLanguageVisibility; }
            set
            {
                _bFilipinoLanguageVisibility = value;
                this.RaisePropertyChanged("FilipinoLanguageVisibility");
            }
        }
        /// <summary>
        /// Starts false; bindings must use this exact spelling.
        /// </summary>
        public bool ArebicLanguageVisibility
        {
            get { return _bArebicLanguageVisibility; }
            set
            {
                _bArebicLanguageVisibility = value;
                this.RaisePropertyChanged("ArebicLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool ChineseLanguageVisibility
        {
            get { return _bChineseLanguageVisibility; }
            set
            {
                _bChineseLanguageVisibility = value;
                this.RaisePropertyChanged("ChineseLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool DutchLanguageVisibility
        {
            get { return _bDutchLanguageVisibility; }
            set
            {
                _bDutchLanguageVisibility = value;
                this.RaisePropertyChanged("DutchLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool GermanLanguageVisibility
        {
            get { return _bGermanLanguageVisibility; }
            set
            {
                _bGermanLanguageVisibility = value;
                this.RaisePropertyChanged("GermanLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool HindiLanguageVisibility
        {
            get { return _bHindiLanguageVisibility; }
            set
            {
                _bHindiLanguageVisibility = value;
                this.RaisePropertyChanged("HindiLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool ItalianLanguageVisibility
        {
            get { return _bItalianLanguageVisibility; }
            set
            {
                _bItalianLanguageVisibility = value;
                this.RaisePropertyChanged("ItalianLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool JapaneseLanguageVisibility
        {
            get { return _bJapaneseLanguageVisibility; }
            set
            {
                _bJapaneseLanguageVisibility = value;
                this.RaisePropertyChanged("JapaneseLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool KoreanLanguageVisibility
        {
            get { return _bKoreanLanguageVisibility; }
            set
            {
                _bKoreanLanguageVisibility = value;
                this.RaisePropertyChanged("KoreanLanguageVisibility");
            }
        }

        /// <summary>
        /// The last of the fourteen language flags; starts false.
        /// </summary>
        public bool UrduLanguageVisibility
        {
            get { return _bUrduLanguageVisibility; }
            set
            {
                _bUrduLanguageVisibility = value;
                this.RaisePropertyChanged("UrduLanguageVisibility");
            }
        }

        /// <summary>
        /// Starts true. The specific filter flags (grade, subject, product type, download) have
        /// their own fields, so setting this one to false leaves their stored values unchanged.
        /// </summary>
        public bool FilterVisibility
        {
            get { return _bFilterVisibility; }
            set
            {
                _bFilterVisibility = value;
                this.RaisePropertyChanged("FilterVisibility");
            }
        }

        /// <summary>
        /// Starts true. The recent, title, lexile, author and product-order sort flags are stored
        /// separately, so turning this off does not change them.
        /// </summary>
        public bool SortingVisibility
        {
            get { return _bSortingVisibility; }
            set
            {
                _bSortingVisibility = value;
                this.RaisePropertyChanged("SortingVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool RecentSortVisible
        {
            get { return _bRecentSortVisible; }
            set
            {
                _bRecentSortVisible = value;
                this.RaisePropertyChanged("RecentSortVisible");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool TitleSortVisible
        {
            get { return _bTitleSortVisible; }
            set
            {
                _bTitleSortVisible = value;
                this.RaisePropertyChanged("TitleSortVisible");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool LexileSortVisible
        {
            get { return _bLexileSortVisible; }
            set
            {
                _bLexileSortVisible = value;
                this.RaisePropertyChanged("LexileSortVisible");
            }
        }

        /// <summary>
        /// Starts true; distinct from AuthorSortVisbility above.
        /// </summary>
        public bool AuthorSortVisible
        {
            get { return _bAuthorSortVisible; }
            set
            {
                _bAuthorSortVisible = value;
                this.RaisePropertyChanged("AuthorSortVisible");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ProductOrderSortVisibility
        {
            get { return _bProductOrderSortVisibility; }
            set
            {
                _bProductOrderSortVisibility = value;
                this.RaisePropertyChanged("ProductOrderSortVisibility");
            }
        }

        /// <summary>
        /// The property name differs from its backing field, _bSyncButtonVisibility; the
        /// notification uses the property name, which is what bindings need. Starts true.
        /// </summary>
        public bool SyncVisibility
        {
            get { return _bSyncButtonVisibility; }
            set
            {
                _bSyncButtonVisibility = value;
                this.RaisePropertyChanged("SyncVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool UserInfoVisibility
        {
            get { return _bUserInfoVisibility; }
            set
            {
                _bUserInfoVisibility = value;
                this.RaisePropertyChanged("UserInfoVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool AssignmentButtonVisibility
        {
            get { return _bAssignmentButtonVisibility; }
            set
            {
                _bAssignmentButtonVisibility = value;
                this.RaisePropertyChanged("AssignmentButtonVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool AssessmentButtonVisibility
        {
            get { return _bAssessmentButtonVisibility; }
            set
            {
                _bAssessmentButtonVisibility = value;
                this.RaisePropertyChanged("AssessmentButtonVisibility");
            }

        } 

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ShowRegisterNewUser
        {
            get { return _bShowRegisterNewUser; }
            set
            {
                _bShowRegisterNewUser = value;
                this.RaisePropertyChanged("ShowRegisterNewUser");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ShowForgotPassword
        {
            get { return _bShowForgotPassword; }
            set
            {
                _bShowForgotPassword = value;
                this.RaisePropertyChanged("ShowForgotPassword");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ShowExternalResources
        {
            get { return _bShowExternalResources; }
            set
            {
                _bShowExternalResources = value;
                this.RaisePropertyChanged("ShowExternalResources");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool SettingVisibility
        {
            get { return _bSettingVisibility; }
            set
            {
                _bSettingVisibility = value;
                this.RaisePropertyChanged("SettingVisibility");
            }
        }

        /// <summary>
        /// Starts true; independent of FilterVisibility.
        /// </summary>
        public bool GradeFilterVisibility
        {
            get { return _bGradeFilterVisibility; }
            set
            {
                _bGradeFilterVisibility = value;
                this.RaisePropertyChanged("GradeFilterVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool SubjectFilterVisibility
        {
            get { return _bSubjectFilterVisibility; }
            set
            {
                _bSubjectFilterVisibility = value;
                this.RaisePropertyChanged("SubjectFilterVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ProductTypeFilterVisibility
        {
            get { return _bProductTypeFilterVisibility; }
            set
            {
                _bProductTypeFilterVisibility = value;
                this.RaisePropertyChanged("ProductTypeFilterVisibility");
            }
        }


        /// <summary>
        /// Starts true.
        /// </summary>
        public bool DownloadFilterVisibility
        {
            get { return _bDownloadFilterVisibility; }
            set
            {
                _bDownloadFilterVisibility = value;
                this.RaisePropertyChanged("DownloadFilterVisibility");
            }
        }

        /// <summary>
        /// Starts true. NotificationVisibility and TeacherNotificationVisibility are separate
        /// flags, so changing one leaves the other as it was.
        /// </summary>
        public bool NotificationVisibility
        {
            get { return _bNotificationVisibility; }

            set
            {
                _bNotificationVisibility = value;
                this.RaisePropertyChanged("NotificationVisibility");
            }
        }
        
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool  TeacherNotificationVisibility
        {
            get { return _bTeacherNotificationVisibility; }

            set
            {
                _bTeacherNotificationVisibility = value;
                this.RaisePropertyChanged("TeacherNotificationVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool LeftPanelAvailable
        {
            get { return _bLeftPanelAvailable; }
            set
            {
                _bLeftPanelAvailable = value;
                this.RaisePropertyChanged("LeftPanelAvailable");
            }
        }

        /// <summary>
        /// Backed by _bShowLogin and starts true. It calls RaisePropertyChanged without this.,
        /// which reaches the same inherited method.
        /// </summary>
        public bool ShowLoginScreen
        {
            get { return _bShowLogin; }
            set
            {
                _bShowLogin = value;
                RaisePropertyChanged("ShowLoginScreen");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool SearchVisible
        {
            get { return _bSearchVisible; }
            set
            {
                _bSearchVisible = value;
                this.RaisePropertyChanged("SearchVisible");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool AdminButtonVisible
        {
            get { return _bAdminButtonVisible; }
            set
            {
                _bAdminButtonVisible = value;
                this.RaisePropertyChanged("AdminButtonVisible");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool InkPadButtonVisible
        {
            get { return _bInkPadButtonVisible; }
            set
            {
                _bInkPadButtonVisible = value;
                this.RaisePropertyChanged("InkPadButtonVisible");
            }
        }
        /// <summary>
        /// Starts true.
        /// </summary>
        public  bool  UserNameEmailIdTitleVisibility
        {
            get { return _bUserNameEmailIdTitleVisibility; }
            set
            {
                _bUserNameEmailIdTitleVisibility  = value;
                this.RaisePropertyChanged("UserNameEmailIdTitleVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool AnalyticsButtonVisibility
        {
            get { return _bAnalyticsButtonVisibility; }

            set
            {
                _bAnalyticsButtonVisibility = value;
                this.RaisePropertyChanged("AnalyticsButtonVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool AnnotationStatsVisibility
        {
            get { return _bAnnotationStatsVisibility; }
            set
            {
                _bAnnotationStatsVisibility = value;
                this.RaisePropertyChanged("AnnotationStatsVisibility");
            }
        }

        /// <summary>
        /// Starts true; bindings must use this exact spelling.
        /// </summary>
        public bool ResourceButtonVisbility
        {
            get { return _bResourceButtonVisbility; }
            set
            {
                _bResourceButtonVisbility = value;
                this.RaisePropertyChanged("ResourceButtonVisbility");
            }
        }

        /// <summary>
        /// Starts true. The class, teacher and my-resource flags are stored apart from
        /// ResourceButtonVisbility, so hiding that button leaves these values unchanged.
        /// </summary>
        public bool ClassResourceVisibility
        {
            get { return _bClassResourceVisibility; }
            set
            {
                _bClassResourceVisibility = value;
                this.RaisePropertyChanged("ClassResourceVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool TeacherResourceVisibility
        {
            get { return _bTeacherResourceVisibility; }
            set
            {
                _bTeacherResourceVisibility = value;
                this.RaisePropertyChanged("TeacherResourceVisibility");
            }
        }

        /// <summary>
        /// Starts true; independent of MyResourcesBackButtonVisibility, which starts false.
        /// </summary>
        public bool MyResourceVisibility
        {
            get { return _bMyResourceVisibility; }
            set
            {
                _bMyResourceVisibility = value;
                this.RaisePropertyChanged("MyResourceVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool PoweredByLinkVisibility
        {
            get { return _bPoweredByLinkVisibility; }
            set
            {
                _bPoweredByLinkVisibility = value;
                this.RaisePropertyChanged("PoweredByLinkVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool CopyrightVisibility
        {
            get { return _bCopyrightVisibility; }
            set
            {
                _bCopyrightVisibility = value;
                this.RaisePropertyChanged("CopyrightVisibility");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool PrivacyPolicyViewVisibility
        {
            get { return _bPrivacyPolicyViewVisibility; }
            set
            {
                _bPrivacyPolicyViewVisibility = value;
                this.RaisePropertyChanged("PrivacyPolicyViewVisibility");
            }
        } 
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool HelpViewVisibility
        {
            get { return _bHelpViewVisibility; }
            set
            {
                _bHelpViewVisibility = value;
                this.RaisePropertyChanged("HelpViewVisibility");
            }
        }

        /// <summary>
        /// Starts false, while MultiLanguageVisibility starts true.
        /// </summary>
        public bool MultiLanguageViewVisibility
        {
            get { return _bMultiLanguageViewVisibility; }
            set
            {
                _bMultiLanguageViewVisibility = value;
                this.RaisePropertyChanged("MultiLanguageViewVisibility");
            }
        }

      /// <summary>
      /// Starts false.
      /// </summary>
      public bool LanPopupVisibility
        {
            get { return _bLanPopupVisibility; }
            set
            {
                _bLanPopupVisibility = value;
                this.RaisePropertyChanged("LanPopupVisibility");
            }
        } 
      /// <summary>
      /// Starts false; separate from the Accessibility flag, which starts true.
      /// </summary>
      public bool AccessibilityPopupVisibility
        {
            get { return _bAccessibilityPopupVisibility; }
            set
            {
                _bAccessibilityPopupVisibility = value;
                this.RaisePropertyChanged("AccessibilityPopupVisibility");
            }
        } 
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool WebCamForUserProfileVisibility
        {
            get { return _bWebCamForUserProfileVisibility; }
            set
            {
                _bWebCamForUserProfileVisibility = value;
                this.RaisePropertyChanged("WebCamForUserProfileVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool SupportPopupVisibility
        {
            get { return _bSupportPopupVisibility; }
            set
            {
                _bSupportPopupVisibility = value;
                this.RaisePropertyChanged("SupportPopupVisibility");
            }
        }
        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ProductExpiryTextVisibility
        {
            get { return _bProductExpiryTextVisibility; }
            set
            {
                _bProductExpiryTextVisibility = value;
                this.RaisePropertyChanged("ProductExpiryTextVisibility");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool MyResourcesBackButtonVisibility
        {
            get { return _bMyResourcesBackButtonVisibility; }
            set
            {
                _bMyResourcesBackButtonVisibility = value;
                this.RaisePropertyChanged("MyResourcesBackButtonVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool LogoVisibility
        {
            get { return _bLogoVisibility; }
            set
            {
                _bLogoVisibility = value;
                this.RaisePropertyChanged("LogoVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool FilterButtonsScrollBarVisibility
        {
            get { return _bFilterButtonsScrollBarVisibility; }
            set
            {
                _bFilterButtonsScrollBarVisibility = value;
                this.RaisePropertyChanged("FilterButtonsScrollBarVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool StudentResourceTabVisibility
        {
            get { return _bStudentResourceTabVisibility; }
            set
            {
                _bStudentResourceTabVisibility = value;
                RaisePropertyChanged("StudentResourceTabVisibility");
            }
        }

        /// <summary>
        /// Starts false. OfflineContentGridVisibility and GetAllContentGridVisibility are stored
        /// separately, and nothing here stops both from being true.
        /// </summary>
        public bool OfflineContentGridVisibility
        {
            get { return _bOfflineContentGridVisibility; }
            set
            {
                _bOfflineContentGridVisibility = value;
                RaisePropertyChanged("OfflineContentGridVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool GetAllContentGridVisibility
        {
            get { return _bGetAllContentGridVisibility; }
            set
            {
                _bGetAllContentGridVisibility  = value;
                RaisePropertyChanged("GetAllContentGridVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool RedeemTabVisibility
        {
            get { return _bRedeemTabVisibility; }
            set
            {
                _bRedeemTabVisibility = value;
                RaisePropertyChanged("RedeemTabVisibility");
            }
        }
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool JoinClassVisibility
        {
            get { return _bJoinClassVisibility; }
            set
            {
                _bJoinClassVisibility = value;
                RaisePropertyChanged("JoinClassVisibility");
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool ShowPopupUserName
        {
            get { return _bShowPopupUserName; }
            set
            {
                _bShowPopupUserName = value;
                this.RaisePropertyChanged("ShowPopupUserName");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool WebBrowserLoadingPopupVisibility
        {
            get { return _bWebBrowserLoadingPopupVisibility; }
            set
            {
                _bWebBrowserLoadingPopupVisibility = value;
                this.RaisePropertyChanged("WebBrowserLoadingPopupVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool MobyReadVisibility
        {
            get { return _bMobyReadVisibility; }
            set
            {
                _bMobyReadVisibility = value;
                this.RaisePropertyChanged("MobyReadVisibility");
            }
        }

        /// <summary>
        /// Starts false. This flag is not what AssessmentTitleGridVisibilityOnWebPage reads; that
        /// getter checks Config.IsCourseTocOpen instead.
        /// </summary>
        public bool CourseTocViewVisibility
        {
            get { return _bCourseTocViewVisibility; }
            set
            {
                _bCourseTocViewVisibility = value;
                this.RaisePropertyChanged("CourseTocViewVisibility");
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool PdfTronViewVisibility
        {
            get { return _bPdfTronViewVisibility; }
            set
            {
                _bPdfTronViewVisibility = value;
                this.RaisePropertyChanged("PdfTronViewVisibility");
            }
        }

        /// <summary>
        /// The stored flag is combined with Config.IsCourseTocOpen on each read. Stored true with
        /// IsCourseTocOpen false gives true. Stored true with IsCourseTocOpen true gives false.
        /// Stored false gives false whatever Config holds. This class raises a notification for
        /// this property only in its setter, so bound views re-read it only then or when something
        /// else asks.
        /// </summary>
        public bool AssessmentTitleGridVisibilityOnWebPage
        {
            get {
                // && short-circuits, so when the stored flag is false, Config.IsCourseTocOpen is
                // not read.
                return _bAssessmentTitleGridVisibilityOnWebPage 
                    && Config.IsCourseTocOpen == false;
            }
         
            // Stores the raw flag, so the value read back can differ from the value just set. For
            // example, setting true while IsCourseTocOpen is true reads back false.
            set {
                _bAssessmentTitleGridVisibilityOnWebPage = value;
                this.RaisePropertyChanged("AssessmentTitleGridVisibilityOnWebPage");   
            } 
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool CustomHeaderVisibility
        {
            get { return _bCustomHeaderVisibility; }
            set
            {
                _bCustomHeaderVisibility = value;
                this.RaisePropertyChanged("CustomHeaderVisibility");
            }
        }

        #region Private Memebers

        /// <summary>
        /// C# sets bool fields without an initializer to false, so every flag from here through
        /// _bCustomHeaderVisibility starts hidden until its setter runs.
        /// </summary>
        private bool _bArebicLanguageVisibility;
        private bool _bChineseLanguageVisibility;
        private bool _bDutchLanguageVisibility;
        private bool _bGermanLanguageVisibility;
        private bool _bHindiLanguageVisibility;
        private bool _bItalianLanguageVisibility;
        private bool _bJapaneseLanguageVisibility;
        private bool _bKoreanLanguageVisibility;
        private bool _bUrduLanguageVisibility;
        private bool _bEnglishUsLanguageVisibility;
        private bool _bFrechLanguageVisibility;
        private bool _bSpanishLanguageVisibility;
        private bool _bAlbanianLanguageVisibility;
        private bool _bFilipinoLanguageVisibility;
        private bool _bCampionLogInVisibility;
        private bool _bGoogleLogInVisibility;
        private bool _bSAMLSSOLogInVisibility;
        private bool _bLTISSOLogInVisibility;
        private bool _bUserNameEmailIdTitleVisibility;
        private bool _bPrivacyPolicyViewVisibility;
        private bool _bHelpViewVisibility;
        private bool _bMultiLanguageViewVisibility;
        private bool _bSsoGridVisibility;
        private bool _bSsoGrid2Visibility;
        /// <summary>
        /// Backs BookInfoVisibility.
        /// </summary>
        private bool _bookInfoVisibility;
        private bool _bExploreBookInfoVisibility;
        private bool _bLanPopupVisibility;
        private bool _bAccessibilityPopupVisibility;
        private bool _bSupportPopupVisibility;
        private bool _bMyResourcesBackButtonVisibility;
        private bool _bExploreLibraryVisibility;
        private bool _bBrowserVisibility;
        private bool _bStudentResourceTabVisibility;
        private bool _bRedeemTabVisibility;
        private bool _bJoinClassVisibility;
        private bool _bWebBrowserLoadingPopupVisibility;
        private bool _bMobyReadVisibility;
        private bool _bCourseTocViewVisibility;
        private bool _bPdfTronViewVisibility;
        private bool _bOfflineContentGridVisibility;
        private bool _bGetAllContentGridVisibility;
        /// <summary>
        /// Holds the raw value before the Config.IsCourseTocOpen check is applied in the getter.
        /// </summary>
        private bool _bAssessmentTitleGridVisibilityOnWebPage;
        private bool _bCustomHeaderVisibility;
        /// <summary>
        /// From here on, each bool field is initialized to true, so these elements start shown on a
        /// new instance.
        /// </summary>
        private bool _bMultiLanguageVisibility = true;
        private bool _bFilterVisibility = true;
        private bool _bSortingVisibility = true;
        private bool _bRecentSortVisible = true;
        private bool _bTitleSortVisible=true;
        private bool _bLexileSortVisible=true;
        private bool _bAuthorSortVisible=true;
        private bool _bProductOrderSortVisibility=true;
        private bool _bSettingVisibility =true;
        private bool _bGradeFilterVisibility=true;
        private bool _bSubjectFilterVisibility=true;
        private bool _bProductTypeFilterVisibility =true;
        private bool _bDownloadFilterVisibility=true;
        private bool _bNotificationVisibility = true;
        private bool _bTeacherNotificationVisibility = true;
        private bool _bLeftPanelAvailable =true;
        /// <summary>
        /// Backs ShowLoginScreen, whose name differs from this field's.
        /// </summary>
        private bool _bShowLogin =true;
        private bool _bSearchVisible=true;
        private bool _bAdminButtonVisible = true;
        private bool _bInkPadButtonVisible=true;
        /// <summary>
        /// Backs SyncVisibility, whose name differs from this field's.
        /// </summary>
        private bool _bSyncButtonVisibility=true;
        private bool _bShowRegisterNewUser=true;
        private bool _bShowForgotPassword = true;
        private bool _bShowExternalResources = true;
        private bool _bAssignmentButtonVisibility =true;
        private bool _bAssessmentButtonVisibility=true;
        private bool _bGG4LLogInVisibility=true;
        private bool _bPluralLogInVisibility = true;
        private bool _bCleverLogInVisibility =true;
        private bool _bClassLinkLogInVisibility=true;
        private bool _bSalesForceSSOLogInVisibility=true;
        private bool _bTCMCleverLogInVisibility = true;
        private bool _bHeaderUserProfileImage =true;
        private bool _bUserProfileVisibility=true;
        private bool _bAnalyticsButtonVisibility =true;
        private bool _bAnnotationStatsVisibility=true;
        private bool _bResourceButtonVisbility =true;
        private bool _bClassResourceVisibility =true;
        private bool _bTeacherResourceVisibility=true;
        private bool _bMyResourceVisibility =true;
        private bool _bUserInfoVisibility = true;
        private bool _bPoweredByLinkVisibility = true;
        private bool _bCopyrightVisibility =true;
        private bool _bWebCamForUserProfileVisibility = true;
        /// <summary>
        /// Starts as an empty string rather than null, but the SelectedComponent setter can later
        /// store null.
        /// </summary>
        private string selectedComponent = string.Empty;
        private bool _bProductExpiryTextVisibility = true;
        private bool _bExploreViewVisibility = true;
        private bool _bFavouriteVisibility=true;
        private bool _bCustomFilterSortVisibility = true;
        private bool _bAssignedBooksFilterVisibility = true;
        private bool _bHeaderFilterSearchVisibility = true;
        /// <summary>
        /// Backs AuthorSortVisbility. It is a different field from _bAuthorSortVisible, which backs
        /// AuthorSortVisible.
        /// </summary>
        private bool _bAuthorSortVisbility = true;
        /// <summary>
        /// Backs LibraryVisibility and is the only field here named with an underscore followed by
        /// a capital letter.
        /// </summary>
        private bool _LibraryVisibility =true;
        private bool _bLogoVisibility = true;
        private bool _bFilterButtonsScrollBarVisibility = true;
        /// <summary>
        /// Backs Accessibility, which is separate from AccessibilityPopupVisibility and its
        /// false-starting field.
        /// </summary>
        private bool _bAccessibility=true;
        private bool _bCompanyScreenVisibility = true;
        /// <summary>
        /// Backs ShowPopupUserName; starts true like the rest of this block.
        /// </summary>
        private bool _bShowPopupUserName = true;
        #endregion
    }
}
