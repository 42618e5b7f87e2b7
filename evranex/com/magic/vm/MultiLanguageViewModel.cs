/*
 * Builds and holds the languages the user may pick, behind a lazily created singleton. On
 * construction and on CreateView it walks the Languages values and keeps those whose visibility
 * flag is set. Each kept value is wrapped in a MultiLanguageItemViewModel with a localized name.
 * It then marks the language stored in the database as selected and raises
 * PopulateMultilanguageView. SetLanguage clears every Selected flag and sets the matching one;
 * when a restart is asked for, it also replaces the stored row with the culture code and
 * relaunches the process. GetLanguage and GetLanguageName report the selected item's enum name or
 * display name.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using MvvmFoundation.Wpf;

using evranex.com.magic.enums;
using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.com.magic.model;
using evranex.com.magic.config;
using System.Data;

namespace evranex.com.magic.vm
{
    public class MultiLanguageViewModel : ObservableObject
    {
        #region Private Member Declaration

        /// <summary>
        /// Backing field for Visibility, which raises a change notification even when the value is
        /// unchanged.
        /// </summary>
        private bool _visibility;
       
        /// <summary>
        /// This is the collection the view observes. It is readonly, so CreateView clears and
        /// refills the same instance and existing bindings stay attached.
        /// </summary>
        private readonly ObservableCollection<MultiLanguageItemViewModel> _objMultiLanguageItemViewModel = new ObservableCollection<MultiLanguageItemViewModel>();
        /// <summary>
        /// Holds the same items in the same order as the observable collection and is used for
        /// every Find lookup. Each run of CreateLanguagesList assigns a new list.
        /// </summary>
        private List<MultiLanguageItemViewModel> _objMultiLanguageItems;
        private static MultiLanguageViewModel _objMultiLanguageViewModel;

        #endregion Private Member Declaration

        #region Constructor

        /// <summary>
        /// The guard only trips once Instance has stored an object. The first creation through
        /// Instance passes because the field is assigned after this constructor returns.
        /// </summary>
        public MultiLanguageViewModel()
        {
            if (_objMultiLanguageViewModel != null)
            {
                throw new InvalidOperationException("MultiLanguageViewModel can be only accessed using Instance static member");
            }
            // The list is built and the stored language applied before the constructor returns, so
            // any object Instance hands out is already populated.
            CreateLanguagesList();
        }

        #endregion Constructor

        #region Delegates

        /// <summary>
        /// Raised with a null sender at the end of every CreateLanguagesList. On the first build it
        /// fires inside the constructor, before Instance has stored the new object.
        /// </summary>
        public static event EventHandler PopulateMultilanguageView;

        #endregion Delegates

        #region Public Properties

        public static MultiLanguageViewModel Instance
        {
            get
            {
                if (_objMultiLanguageViewModel == null)
                    _objMultiLanguageViewModel = new MultiLanguageViewModel();

                return _objMultiLanguageViewModel;
            }
        }

        /// <summary>
        /// Returns the live list, so callers see the items that SetLanguage and CreateView change.
        /// </summary>
        public List<MultiLanguageItemViewModel> MultiLanguageItems
        {
            get { return _objMultiLanguageItems; }
        }

        public ObservableCollection<MultiLanguageItemViewModel> OCMultiLanguageItems
        {
            get { return _objMultiLanguageItemViewModel; }
        }

        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void CreateLanguagesList()
        {
            // iCounter counts only the visible languages, so each Insert lands at the end and the
            // collection keeps enum order. For example, with Arebic hidden and Chinese visible,
            // Chinese goes in at index 0.
            int iCounter = 0;
            _objMultiLanguageItems = new List<MultiLanguageItemViewModel>();
            try
            {
                // Enum.GetValues returns the members sorted by underlying value, which fixes the
                // order of the picker.
                foreach (Languages objLanguage in Enum.GetValues(typeof(Languages)))
                {
                    MultiLanguageItemViewModel objMultiLanguageItem;
                    bool bIsLanguageVisible = false;
                    string strLanguageDescription = string.Empty;
                    switch (objLanguage)
                    {
                        case Languages.Arebic:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.ArebicLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("AREBIC_LANGUAGE_TEXT");
                            break;

                        case Languages.Chinese:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.ChineseLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("CHINESE_LANGUAGE_TEXT");
                            break;

                        case Languages.Dutch:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.DutchLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("DUTCH_LANGUAGE_TEXT");
                            break;

                        case Languages.German:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.GermanLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("GERMAN_LANGUAGE_TEXT");
                            break;

                        case Languages.Hindi:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.HindiLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("HINDI_LANGUAGE_TEXT");
                            break;

                        case Languages.Italian:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.ItalianLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("ITALIAN_LANGUAGE_TEXT");
                            break;

                        case Languages.Japanese:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.JapaneseLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("JAPANESE_LANGUAGE_TEXT");
                            break;

                        case Languages.Korean:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.KoreanLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("KOREAN_LANGUAGE_TEXT");
                            break;

                        case Languages.Urdu:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.UrduLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("URDU_LANGUAGE_TEXT");
                            break;

                        case Languages.French:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.FrechLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("FRENCH_LANGUAGE_TEXT");
                            break;

                        case Languages.Spanish:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.SpanishLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("SPANISH_LANGUAGE_TEXT");
                            break;

                        case Languages.Albanian:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.AlbanianLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("ALBANIAN_LANGUAGE_TEXT");
                            break;

                        case Languages.Filipino:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.FilipinoLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("FILIPINO_LANGUAGE_TEXT");
                            break;

                        // Any Languages member not named above gets the English-US visibility flag
                        // and text.
                        default:
                            bIsLanguageVisible = ComponentVisibilityManager.Instance.EnglishUsLanguageVisibility;
                            strLanguageDescription = CommonUtil.GetActualText("ENGLISH_US_LANGUAGE_TEXT");
                            break;
                    }
                    if (bIsLanguageVisible)
                    {
                        // Every item starts as selected, and ApplyLanguage narrows that to one
                        // through SetLanguage. If nothing is applied, for example when
                        // FetchAppliedLanguage returns null, all items stay selected and
                        // GetLanguage reports the first.
                        objMultiLanguageItem = new MultiLanguageItemViewModel(new LanguageItemVO()
                            {
                                Name = strLanguageDescription,
                                Selected = true,
                                Language = objLanguage
                            });
                        _objMultiLanguageItems.Add(objMultiLanguageItem);
                        _objMultiLanguageItemViewModel.Insert(iCounter++, objMultiLanguageItem);
                    }
                }
            }
            catch (Exception objException)
            {
                // Items added before the exception stay in both collections.
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: CreateLanguagesList() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
            finally
            {
                // Because this runs in finally, the stored language is applied even after a
                // partial build, provided at least one item was added. With no visible language
                // the call is skipped, since ApplyLanguage may read item 0.
                if (_objMultiLanguageItems.Count > 0)
                {
                    ApplyLanguage();
                }
            }
            // This sits outside the try block, so the event is raised even after a logged failure.
            if (PopulateMultilanguageView != null)
                PopulateMultilanguageView(null, new EventArgs());
        }

        /// <summary>
        /// Applies the selected language 
        /// </summary>
        private void ApplyLanguage()
        {
            // Passes false to SetLanguage, so startup only marks the selection; nothing is written
            // back and nothing restarts.
            try
            {
                string strLanguageName = string.Empty;

                DataSet objDataSet = DatabaseManager.Instance.FetchAppliedLanguage();
                if (objDataSet != null)
                {

                    // When several rows come back, the last row's Language value wins.
                    foreach (DataRow objDataRow in objDataSet.Tables["LanguageApplied"].Rows)
                    {
                        strLanguageName = objDataRow["Language"].ToString();
                    }

                    if (string.IsNullOrEmpty(strLanguageName))
                    {
                        // An empty or missing stored value falls back to the first visible
                        // language in enum order.
                        SetLanguage(MultiLanguageItems[0].Language.ToString(), false);
                    }
                    else
                    {
                        // The stored text must equal an enum member name exactly. If no visible
                        // item matches, Find returns null and the next line throws; the catch logs
                        // it and the earlier selection is left as it was.
                        MultiLanguageItemViewModel objMultiLanguageItemViewModel = MultiLanguageItems.Find(objItem => objItem.Language.ToString() == strLanguageName);
                        SetLanguage(objMultiLanguageItemViewModel.Language.ToString(), false);
                    }
                }
            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: ApplyLanguage() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Inserts the selected language
        /// </summary>
        private void UpdateSelectedLanguage(string strLanguages)
        {
            // For a non-null name, GetLanguageCode always returns a code, because its default is
            // "en-US". It returns empty only after it has logged an exception.
            string strLanguageCode = GetLanguageCode(strLanguages);
            if (!string.IsNullOrEmpty(strLanguageCode))
            {
                // Deleting before inserting leaves one stored row, which ApplyLanguage reads on
                // the next start.
                DatabaseManager.Instance.DeleteLanguage();
                DatabaseManager.Instance.InsertLanguage(strLanguageCode, strLanguages);
            }
        }

        #endregion Private Methods

        #region Public Methods

        public void SetLanguage(string strSelectedLanguage, bool bRestartApp)
        {
            // All flags are cleared first. If strSelectedLanguage matches no item, nothing stays
            // selected and no restart happens.
            foreach (MultiLanguageItemViewModel objItem in MultiLanguageItems)
            {
                objItem.Selected = false;
            }

            // The comparison is ordinal and case-sensitive against the enum member name, so
            // "German" matches and "german" does not.
            MultiLanguageItemViewModel objMultiLanguageItemViewModel = MultiLanguageItems.Find(objItem => objItem.Language.ToString().Equals(strSelectedLanguage.ToString()));
            if (objMultiLanguageItemViewModel != null)
            {
                objMultiLanguageItemViewModel.Selected = true;
                // Only this branch writes to the database; startup calls from ApplyLanguage pass
                // false.
                if (bRestartApp)
                {
                    UpdateSelectedLanguage(objMultiLanguageItemViewModel.Language.ToString());
                    // The executable is relaunched before this instance shuts down, so the
                    // application reopens in the new language. (On .NET the resource assembly is
                    // the .dll, so the path of the running .exe is started.)
                    Process.Start(Environment.ProcessPath);
                    // Shutdown runs after the replacement process has been started.
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Gets the selected Language 
        /// </summary>
        /// <returns>String</returns>
        public string GetLanguage()
        {
            string strLanguage = "";
            try
            {
                // Returns the first selected item in list order. While every item is still
                // selected, that is the first visible language.
                MultiLanguageItemViewModel objMultiLanguageItemViewModel = MultiLanguageItems.Find(objMultiLanguageItemViewModel => objMultiLanguageItemViewModel.Selected);
                if (objMultiLanguageItemViewModel != null)
                {
                    strLanguage = objMultiLanguageItemViewModel.Language.ToString();
                }
            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: GetLanguage() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
            // Empty when no item is selected or the lookup threw.
            return strLanguage;
        }

        /// <summary>
        /// Gets the name of the selected Language 
        /// </summary>
        /// <returns>String</returns>
        public string GetLanguageName()
        {
            string strLanguage = "";
            try
            {
                MultiLanguageItemViewModel objMultiLanguageItemViewModel = MultiLanguageItems.Find(objMultiLanguageItemViewModel => objMultiLanguageItemViewModel.Selected);
                if (objMultiLanguageItemViewModel != null)
                {
                    // This is the localized text resolved when the list was built, not the enum
                    // name.
                    strLanguage = objMultiLanguageItemViewModel.Name;
                }
            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: GetLanguageName() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
            return strLanguage;
        }

        /// <summary>
        /// Gets the culture code of the given Language 
        /// </summary>
        /// <returns>String</returns>
        public string GetLanguageCode(string strLanguages)
        {
            string strLanguageCode = string.Empty;
            try
            {
                // Lowercasing makes the match case-insensitive, so "German" and "GERMAN" both give
                // "de-DE". Any other string gives "en-US". A null argument throws here; the
                // exception is logged and an empty string is returned.
                switch (strLanguages.ToLower())
                {
                    case "arebic":
                        strLanguageCode = "ar-SA";
                        break;

                    case "chinese":
                        strLanguageCode = "zh-CN";
                        break;
                    case "dutch":
                        strLanguageCode = "nl-NL";
                        break;
                    case "german":
                        strLanguageCode = "de-DE";
                        break;
                    case "hindi":
                        strLanguageCode = "hi-IN";
                        break;
                    case "italian":
                        strLanguageCode = "it-IT";
                        break;
                    case "japanese":
                        strLanguageCode = "ja-JP";
                        break;
                    case "korean":
                        strLanguageCode = "ko-KR";
                        break;
                    case "urdu":
                        strLanguageCode = "ur-PK";
                        break;
                    case "french":
                        strLanguageCode = "fr-fr";
                        break;
                    case "spanish":
                        strLanguageCode = "es-ES";
                        break;
                    case "albanian":
                        strLanguageCode = "sq-AL";
                        break;
                    case "filipino":
                        strLanguageCode = "fil-PH";
                        break;
                    default:
                        strLanguageCode = "en-US";
                        break;
                }

            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: GetLanguageCode() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
            return strLanguageCode;
        }

        /// <summary>
        /// This function is used to create view
        /// </summary>
        public void CreateView()
        {
            // Both collections are emptied before the rebuild. The bound collection keeps its
            // identity, while CreateLanguagesList replaces the list.
            _objMultiLanguageItemViewModel.Clear();
            _objMultiLanguageItems.Clear();
            // The rebuild reads the visibility flags and localized texts again, reapplies the
            // stored language and raises PopulateMultilanguageView.
            CreateLanguagesList();
        }

        #endregion Public Methods
    }
}
