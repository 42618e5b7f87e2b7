/*
 * Wraps a ResourceItemVO for binding in a resource list. Name and Selected write through to the VO
 * and raise change notifications, while Type writes through silently. The ItemSelect command calls
 * OnItemSelected, which may first reset the shelf and request optimized library loading before
 * switching the active resource through ResourceVM.
 */
using System;
using System.Windows.Input;
using MvvmFoundation.Wpf;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.magic.commands;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.model;
using System.Linq;

namespace evranex.com.magic.vm
{
    public class ResourceItemVM : ObservableObject
    {
        #region Public Properties
        public ResourceItemVM(ResourceItemVO objResourceItem)
        {
            _objResourceItem = objResourceItem;
        }

        public string Name
        {
            get
            {
                return _objResourceItem.Name;
            }
            set
            {
                _objResourceItem.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool Selected
        {
            get
            {
                return _objResourceItem.Selected;
            }
            set
            {
                _objResourceItem.Selected = value;
                RaisePropertyChanged("Selected");
            }
        }

        public ResourceType Type
        {
            get
            {
                return _objResourceItem.Type;
            }
            set
            {
                // Raises no change notification, so bindings on Type do not refresh when it is
                // set.
                _objResourceItem.Type = value;
            }
        }
        public ICommand ItemSelect
        {
            get
            {
                if (_objItemSelect == null)
                {
                    // Created once on first access; it can always execute.
                    _objItemSelect = new DelegateCommand(OnItemSelected, () => true);
                }
                return _objItemSelect;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Optimized loading needs optimization on, the network up, a sort other than NameReverse
        /// and no download-status filter. Even then it applies only to class or teacher resources: it
        /// clears the shelf, sets Offset to 2 and requests page 1. SetResource runs in every case.
        /// </summary>
        private void OnItemSelected()
        {
            if (Config.LibraryOptimizationEnable && Network.IsAvailable && SortingVM.Instance.SelectedSortType != SortType.NameReverse && !DownloadFilterEnable())
            {
                if(Type == ResourceType.CLASS_RESOURCE || Type == ResourceType.TEACHER_RESOURCE )
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    CommonUtil.Offset = 2;
                    // Clearing the shelf first keeps products from the previous resource off it
                    // while page 1 is fetched.
                    ProductsViewModel.Instance.ClearAllProducts();
                    ServiceManager.Instance.ProcessLibraryOptimizationFlow
                        (LoginVM.Instance.Token, 
                        1, 
                        Type, 
                        SortingVM.Instance.SelectedSortType);
                }
             }

            ResourceVM.Instance.SetResource(Type, true);
         }

        /// <summary>
        /// True when any filter the user selected has the category "DownloadStatus"; a null filter
        /// list counts as no filter.
        /// </summary>
        private bool DownloadFilterEnable()
        {
            if (CommonUtil.UserSelectedFilters != null)
            {
                return CommonUtil.UserSelectedFilters.Any(x => x.categoryid == "DownloadStatus");
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Private Properties
        private ICommand _objItemSelect;
        /// <summary>
        /// The VO holds the actual state; this class adds only notification and the command.
        /// </summary>
        private readonly ResourceItemVO _objResourceItem;
        #endregion
    }
}
