/*
 * Keeps the list of resource categories (class, teacher, own uploads) that the logged-in user may
 * pick, tracks the chosen one, and filters product view models to it. The list is built from the
 * ResourceType values, gated by the upper-cased user type from LoginVM and by
 * ComponentVisibilityManager flags. The first entry is then selected, which asks ProductsViewModel
 * to refresh from the resource step. ApplyResourceFilter uses FindContent to collect products of
 * the selected type and collapses the rest. RepopulateResourceList rebuilds the list and raises a
 * static event so views can rebind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using MvvmFoundation.Wpf;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.magic.events;

namespace evranex.com.magic.vm
{
    public class ExploreResourceVM : ObservableObject
    {
        /// <summary>
        /// Created on first use by Instance.
        /// </summary>
        private static ExploreResourceVM _objInstance;
        private List<ResourceItemVM> _objItems;
        private ResourceType _objSelectedResource;
        /// <summary>
        /// True after SetResource refreshed the view; ApplyResourceFilter clears it when asked.
        /// </summary>
        private bool _bResourceChanged;
        /// <summary>
        /// Upper-cased user type compared against TEACHER, IND_TEACHER, LEARNER and IND_LEARNER
        /// throughout; any other value matches none of them.
        /// </summary>
        private String userType = String.Empty;
        private bool _bExtendedViewVisibility;

        #region constructor and destructor
        private ExploreResourceVM()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ExploreResourceVM can be only accessed using Instance static member");
            }

            // Without a user type no list is built, and Items stays null until
            // RepopulateResourceList runs.
            if(LoginVM.Instance.UserTypeInJSON != null)
            {
                this.userType = LoginVM.Instance.UserTypeInJSON.ToUpper();
                CreateResourceList();
            }
        }
        #endregion

        #region Event Declaration
        public static event EventHandler RepopulateResourceView;
        #endregion

        #region properties
        public static ExploreResourceVM Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new ExploreResourceVM();
                }
                return _objInstance;
            }
        }

        public List<ResourceItemVM> Items
        {
            get { return _objItems; }
        }

        public ResourceType SelectedResource
        {
            get { return _objSelectedResource; }
        }

        public bool ResourceChanged
        {
            get { return _bResourceChanged; }
        }

        public bool ExtendedViewVisibility
        {
            get { return _bExtendedViewVisibility; }
            set { _bExtendedViewVisibility = value; RaisePropertyChanged("ExtendedViewVisibility"); }
        }
        #endregion
        #region methods

        private void CreateResourceList()
        {
            _objItems = new List<ResourceItemVM>();
            // Read again here because RepopulateResourceList calls this method directly, long
            // after construction.
            this.userType = LoginVM.Instance.UserTypeInJSON.ToUpper();
            ResourceItemVM objItem;
            // Walks every ResourceType value in declaration order, so the list follows the enum
            // order; values other than the three handled ones are never added.
            foreach (ResourceType objResourceType in Enum.GetValues(typeof(ResourceType)))
            {
                bool addToResourceList = false;
                string name = string.Empty;
                switch (objResourceType)
                {
                    case evranex.com.magic.enums.ResourceType.CLASS_RESOURCE:
                        addToResourceList = this.CanAddClassResource();
                        name = CommonUtil.GetActualText("FILTER_CLASS_RESOURCES_TEXT");
                        break;
                    case evranex.com.magic.enums.ResourceType.TEACHER_RESOURCE:
                        addToResourceList = this.CanAddTeacherResource();
                        name = CommonUtil.GetActualText("FILTER_TEACHER_RESOURCES_TEXT");
                        break;
                    case evranex.com.magic.enums.ResourceType.MY_RESOURCE:
                        // Only teachers get the uploads entry, and only when its visibility flag
                        // is on; for others name stays empty and nothing is added.
                        if (this.userType == "TEACHER" || this.userType == "IND_TEACHER")
                        {
                            addToResourceList = ComponentVisibilityManager.Instance.MyResourceVisibility;
                            name = CommonUtil.GetActualText("FILTER_RESOURCES_MY_UPLOADS_TEXT");
                        }
                        break;
                    default:
                        break;
                }
                if (addToResourceList)
                {
                    objItem = new ResourceItemVM(new ResourceItemVO()
                    {
                        Name = name,
                        Selected = false,
                        Type = objResourceType
                    });
                    _objItems.Add(objItem);
                }
            }
            // Example: a learner gets only the class entry because the teacher and upload checks
            // fail, so CLASS_RESOURCE is selected with a view update.
            if (_objItems.Count > 0)
            {
                SetResource(_objItems[0].Type, true);
            }
            else
            {
                // With no entries the resource selector button is hidden and no selection is made.
                ComponentVisibilityManager.Instance.ResourceButtonVisbility = false;
            }
        }


        private bool CanAddTeacherResource()
        {
            bool addTeacherResource = false;
            // Learners and unknown user types never get the teacher entry.
            if (this.userType == "TEACHER" || this.userType == "IND_TEACHER")
            {
                addTeacherResource = ComponentVisibilityManager.Instance.TeacherResourceVisibility;
            }
            return addTeacherResource;
        }

        private bool CanAddClassResource()
        {
            bool addResourceItem = false;
            // Teachers depend on the class visibility flag, learners always get the entry, and any
            // other user type gets none.
            if (this.userType == "TEACHER" || this.userType == "IND_TEACHER")
            {
                //Teacher
                addResourceItem = ComponentVisibilityManager.Instance.ClassResourceVisibility;
            }
            else if (this.userType == "LEARNER" || this.userType == "IND_LEARNER")
            {
                //Student
                addResourceItem = true;
            }
            return addResourceItem;
        }

        //Unload all products
        private void UnloadAllProducts(List<ExploreProductViewModel> objList)
        {
            // Collapses every product; used when nothing matches the selected resource.
            foreach (ExploreProductViewModel objProduct in objList)
            {
                objProduct.Visible = System.Windows.Visibility.Collapsed;
            }
        }

        //Unload the products which are not selected
        private void LoadUnloadProducts(List<ExploreProductViewModel> objList, List<ExploreProductViewModel> objTemp)
        {
            // Hides visible products whose ID is absent from the matches; matching products keep
            // their current visibility, since nothing here sets Visible.
            for (int i = 0; i < objList.Count; i++)
            {
                ExploreProductViewModel objProduct = objList[i];
                // Linear search for each product, so cost grows with the product count times the
                // match count.
                ExploreProductViewModel objNotLoadableProduct = objTemp.Find(x => x.ID.Equals(objProduct.ID));
                if (objNotLoadableProduct == null)
                {
                    if (objProduct.Visible.Equals(Visibility.Visible))
                    {
                        objProduct.Visible = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        public void SetResource(ResourceType objSelectedResource, bool bUpdateView)
        {
            // Clears every flag first, so at most one listed item ends up selected.
            foreach (ResourceItemVM objItem in _objItems)
            {
                objItem.Selected = false;
            }
            ResourceItemVM objSelectedItem = null;
            if (this.userType == "TEACHER" || this.userType == "IND_TEACHER")
            {
                // Teachers select from the built list; a type not in it leaves objSelectedItem
                // null.
                objSelectedItem = _objItems.Find(objItem => objItem.Type == objSelectedResource);
            }
            else if (this.userType == "LEARNER" || this.userType == "IND_LEARNER")
            {
                // Learners get a new item that is not in Items, so the selected resource is
                // recorded while no listed item shows as selected.
                objSelectedItem = new ResourceItemVM(new ResourceItemVO()
                {
                    Selected = false,
                    Type = objSelectedResource
                });
            }


            // Other user types reach here with null: the flags stay cleared and SelectedResource
            // keeps its earlier value.
            if (objSelectedItem != null)
            {
                objSelectedItem.Selected = true;
                _objSelectedResource = objSelectedResource;
                if (bUpdateView)
                {
                    // Set before UpdateView, so ResourceChanged already reads true while that
                    // refresh runs.
                    _bResourceChanged = true;
                    ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.RESOURCE);
                }
            }
        }


        public List<ExploreProductViewModel> FindContent(ref ObservableCollection<ExploreProductViewModel> objList)
        {
            List<ExploreProductViewModel> objTemp = new List<ExploreProductViewModel>();
            // A type whose visibility is off yields an empty list, which makes ApplyResourceFilter
            // collapse every product.
            if (this.CheckVisibilityForResourceType(this._objSelectedResource))
            {
                //My Resources     
                if (_objSelectedResource == ResourceType.MY_RESOURCE)
                {
                    //In case of search in my resource tab, the titles of the child products which are opend in list view not showing correctly.
                    if (string.IsNullOrEmpty(ProductsViewModel.Instance.SearchText))
                    {
                        // With no search text and no active filters, only top-level uploads (empty
                        // Parent) are returned; with filters, child uploads are included too.
                        if (FiltersViewModel.Instance.SelectedFilters > 0)
                        {
                            objTemp = objList.ToList().FindAll(objProduct => (objProduct.ResourceType == ResourceType.MY_RESOURCE));
                        }
                        else
                        {
                            objTemp = objList.ToList().FindAll(objProduct => (objProduct.ResourceType == ResourceType.MY_RESOURCE) && (objProduct.Parent == string.Empty));
                        }
                    }
                    else
                    {
                        objTemp = objList.ToList().FindAll(objProduct => (objProduct.ResourceType == ResourceType.MY_RESOURCE));
                    }
                }
                else
                {
                    // Class and teacher resources match on type alone.
                    objTemp = objList.ToList().FindAll(objProduct => objProduct.ResourceType == _objSelectedResource);
                }
            }
            return objTemp;
        }

        private bool CheckVisibilityForResourceType(ResourceType resourceType)
        {
            bool isVisible = false;
            if (resourceType == ResourceType.CLASS_RESOURCE)
            {
                isVisible = ComponentVisibilityManager.Instance.ClassResourceVisibility;
                // Learners always see class resources, whatever the flag says.
                if (this.userType == "LEARNER" || this.userType == "IND_LEARNER")
                {
                    isVisible = true;
                }
            }
            else if (resourceType == ResourceType.TEACHER_RESOURCE)
            {
                isVisible = ComponentVisibilityManager.Instance.TeacherResourceVisibility;
            }
            else if (resourceType == ResourceType.MY_RESOURCE)
            {
                isVisible = ComponentVisibilityManager.Instance.MyResourceVisibility;
            }
            return isVisible;
        }

        public void ApplyResourceFilter(ref ObservableCollection<ExploreProductViewModel> objList, bool bResetResourceChanged)
        {
            // The reset happens before filtering, and only when the caller asks for it.
            if (bResetResourceChanged)
            {
                _bResourceChanged = false;
            }
            List<ExploreProductViewModel> objTemp = FindContent(ref objList);
            // Example: with three products, two of the selected type, the third is collapsed if it
            // is visible; with zero matches, all three are collapsed.
            if (objTemp.Count > 0)
            {
                LoadUnloadProducts(objList.ToList(), objTemp);
            }
            else
            {
                UnloadAllProducts(objList.ToList());
            }
        }

        public void RepopulateResourceList()
        {
            if (this._objItems != null)
            {
                // The old list is emptied and dropped before the rebuild, so a rebuild with no
                // permitted entries leaves an empty list and hides the resource button.
                this._objItems.Clear();
                this._objItems = null;
            }
            
            this.CreateResourceList();

            this.InvokeRepopulateViewEvent();
        }
        private void InvokeRepopulateViewEvent()
        {
            // Static event raised with a null sender; nothing happens when no handler is attached.
            RepopulateResourceView?.Invoke(null, new EventArgs());
        }
        #endregion
    }
}
