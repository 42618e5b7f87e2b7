/*
 * Builds and holds one shared list of resource categories (class, teacher, and the user's own
 * uploads) for the signed-in user, tracks which category is selected, and filters product and
 * explore-product collections by it. Instance creates the object and fills the list on first
 * access. CreateResourceList picks the visible categories and selects the first through
 * SetResource, which asks the products or explore view to refresh. Those views then call
 * ApplyResourceFilter, which uses FindContent to collapse every product outside the selected
 * category. RepopulateResourceList rebuilds the list and raises a static event so views can
 * rebind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vo;
using evranex.com.utils;
using model;
using MvvmFoundation.Wpf;

namespace evranex.com.magic.vm
{
    public class ResourceVM : ObservableObject
    {
        #region Private Attributes
        /// <summary>
        /// Single shared instance, created lazily by Instance; the private constructor throws if
        /// one already exists.
        /// </summary>
        private static ResourceVM _objInstance;
        /// <summary>
        /// Starts as CLASS_RESOURCE and returns to that value through ResetSelectedResource.
        /// </summary>
        private ResourceType _objSelectedResource = ResourceType.CLASS_RESOURCE;
        /// <summary>
        /// Null until CreateResourceList runs, so Items can return null while no user type is
        /// known.
        /// </summary>
        private List<ResourceItemVM> _objItems;
        /// <summary>
        /// Set to true when SetResource triggers a view refresh; cleared by ApplyResourceFilter
        /// only when its caller passes bResetResourceChanged.
        /// </summary>
        private bool _bResourceChanged;
        private bool _bExtendedViewVisibility;
        /// <summary>
        /// Upper-cased user type read from LoginVM; every visibility and selection decision
        /// compares against "TEACHER", "IND_TEACHER", "LEARNER" or "IND_LEARNER".
        /// </summary>
        private string userType= string.Empty;
        #endregion

        #region Event Handler
        /// <summary>
        /// Static, and raised with a null sender, so subscribers can't identify the source from the
        /// sender argument.
        /// </summary>
        public static event EventHandler RepopulateResourceView;
        #endregion

        #region Constructor
        private ResourceVM()
        {
            if (_objInstance != null)
            {
                throw new System.InvalidOperationException("ResourceVM can be only accessed using Instance static member");
            }
        }
        #endregion

        #region Public Properties
        public static ResourceVM Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    // The instance is stored before InitializeResourceList runs, so any Instance
                    // access during initialization gets this same object and does not reach the
                    // throwing constructor.
                    _objInstance = new ResourceVM();
                    _objInstance.InitializeResourceList();
                }
                return _objInstance;
            }
        }
        public List<ResourceItemVM> Items
        {
            get
            {
                return _objItems;
            }
        }
        public ResourceType SelectedResource
        {
            get
            {
                return _objSelectedResource;
            }
        }
        public bool ResourceChanged
        {
            get
            {
                return _bResourceChanged;
            }
        }

        public bool ExtendedViewVisibility
        {
            get
            {
                return _bExtendedViewVisibility;
            }
            set
            {
                _bExtendedViewVisibility = value;
                RaisePropertyChanged("ExtendedViewVisibility");
            }
        }
        #endregion

        #region Private Methods
        private void CreateResourceList()
        {
            _objItems = new List<ResourceItemVM>();
            // Upper-cases without a null check, so callers must make sure a user type is present
            // first; InitializeResourceList checks this.
            userType = LoginVM.Instance.UserTypeInJSON.ToUpper();
            ResourceItemVM objItem;
            // Enum.GetValues returns values in underlying-value order, which sets the list order
            // and therefore which category becomes the default selection.
            foreach (ResourceType resType in Enum.GetValues(typeof(ResourceType)))
            {
                bool addItem = false;
                string resourceText = string.Empty;

                switch (resType)
                {
                    case ResourceType.CLASS_RESOURCE:
                        addItem = CanAddClassResource();
                        resourceText = CommonUtil.GetActualText("FILTER_CLASS_RESOURCES_TEXT");
                        break;
                    case ResourceType.TEACHER_RESOURCE:
                        addItem = CanAddTeacherResource();
                        resourceText = CommonUtil.GetActualText("FILTER_TEACHER_RESOURCES_TEXT");
                        break;
                    // Only teacher user types can see their own uploads; the visibility flag can
                    // still hide the entry.
                    case ResourceType.MY_RESOURCE:
                        if (userType == "TEACHER" || userType == "IND_TEACHER")
                        {
                            addItem = ComponentVisibilityManager.Instance.MyResourceVisibility;
                            resourceText = CommonUtil.GetActualText("FILTER_RESOURCES_MY_UPLOADS_TEXT");
                        }
                        break;
                }

                if (addItem)
                {
                    objItem = new ResourceItemVM(
                                                    new ResourceItemVO()
                                                    {
                                                        Name = resourceText,
                                                        Selected = false,
                                                        Type = resType
                                                    });

                    _objItems.Add(objItem);
                }
            }

            // Worked case: a LEARNER gets CLASS_RESOURCE (always allowed), while TEACHER_RESOURCE
            // and MY_RESOURCE need a teacher type, so the list holds one item and class resources
            // are selected and refreshed.
            if (_objItems.Count > 0)
            {
                SetResource(_objItems[0].Type, true);

                // The first item is selected and the view refreshed before the list is cleared, so
                // for this tenant a filter stays in force while the list itself is emptied.
                if(Config.Tenant.ToLower() == "sampletenant")
                {
                    _objItems.Clear();
                }
            }
            else
            {
                // With no categories available, the resource button is hidden and the products
                // view is still refreshed.
                ComponentVisibilityManager.Instance.ResourceButtonVisbility = false;
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }

        }
        
        /// <summary>
        /// Teacher resources are offered only to teacher user types, and then only when the
        /// visibility manager allows them.
        /// </summary>
        private bool CanAddTeacherResource()
        {
            bool ret = false;
            if (userType == "TEACHER" || userType == "IND_TEACHER")
            {
                ret = ComponentVisibilityManager.Instance.TeacherResourceVisibility;                
            }
            return ret;
        }
        /// <summary>
        /// Learner types always get class resources; teacher types get them only when the
        /// visibility flag is set; any other type gets none.
        /// </summary>
        private bool CanAddClassResource()
        {
            bool ret = false;
            if (userType == "TEACHER" || userType == "IND_TEACHER")
            {
                ret = ComponentVisibilityManager.Instance.ClassResourceVisibility;
            }else if (userType == "LEARNER" || userType == "IND_LEARNER")
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Hides every product; used when the selected category matches nothing.
        /// </summary>
        private void UnloadAllProducts(List<ProductViewModel> objList)
        {
            foreach (ProductViewModel objProduct in objList)
                objProduct.Visible = System.Windows.Visibility.Collapsed;
        }
        private void UnloadAllProducts(List<ExploreProductViewModel> objList)
        {
            foreach (ExploreProductViewModel objProduct in objList)
                objProduct.Visible = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Collapses each visible product whose ID is not in objTemp. It never makes a product
        /// visible, so matching items keep whatever visibility they already had. Each product
        /// triggers a linear search, so the cost grows with the product of both list sizes.
        /// </summary>
        private void LoadUnloadProducts(List<ProductViewModel> objList, List<ProductViewModel> objTemp)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                ProductViewModel objProduct = objList[i];
                ProductViewModel productFound = objTemp.Find(
                                                            delegate(ProductViewModel x)
                                                            {
                                                                return x.ID.Equals(objProduct.ID);
                                                            }
                                                    );
                if (productFound == null)
                {
                    if (objProduct.Visible.Equals(System.Windows.Visibility.Visible))
                        objProduct.Visible = System.Windows.Visibility.Collapsed;
                }
            }
        }
        private void LoadUnloadProducts(List<ExploreProductViewModel> objList, List<ExploreProductViewModel> objTemp)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                ExploreProductViewModel objProduct = objList[i];
                ExploreProductViewModel productFound = objTemp.Find(
                                                                delegate(ExploreProductViewModel x)
                                                                {
                                                                    return x.ID.Equals(objProduct.ID);
                                                                }
                                                    );
                if (productFound == null)
                {
                    if (objProduct.Visible.Equals(System.Windows.Visibility.Visible))
                        objProduct.Visible = System.Windows.Visibility.Collapsed;
                }
            }
        }
        #endregion
        /// <summary>
        /// Builds the list only when a user type is known; otherwise Items stays null and the
        /// selection keeps its current value.
        /// </summary>
        public void InitializeResourceList()
        {
            
            if (LoginVM.Instance.UserTypeInJSON != null)
            {
                userType = LoginVM.Instance.UserTypeInJSON.ToUpper();
                CreateResourceList();
            }
        }
        /// <summary>
        /// Clears all Selected flags first so at most one list entry ends up marked.
        /// </summary>
        public void SetResource(ResourceType objSelectedResource, bool bUpdateView)
        {
            
            foreach (ResourceItemVM p in _objItems)
            {
                p.Selected = false;
            }

            ResourceItemVM objItem = null;

            // Teachers select the matching entry from the list. If no entry has that type, objItem
            // stays null, so nothing is marked and no refresh happens.
            if (userType == "TEACHER" || userType == "IND_TEACHER")
            {
                objItem = _objItems.Find(delegate(ResourceItemVM item)
                {
                    return item.Type.Equals(objSelectedResource);
                });
            }
            else if (userType == "LEARNER" || userType == "IND_LEARNER")
            {
                // Learners get a new, detached item, so no entry in the list is marked selected,
                // but the non-null item still lets the view refresh below.
                objItem = new ResourceItemVM(new ResourceItemVO()
                {
                    Selected = false,
                    Type = objSelectedResource
                });
            }

                // The selected type is stored even for other user types, where objItem stays null
                // and no view is refreshed.
                _objSelectedResource = objSelectedResource;
            
            if (objItem != null)
            {
                objItem.Selected = true;
                _objSelectedResource = objSelectedResource;
                if (bUpdateView)
                {
                    _bResourceChanged = true;
                    // The explore view is refreshed only when it is visible and its current tab is
                    // "explore" (case-insensitive); otherwise the regular products view is
                    // refreshed.
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower().Equals("explore"))
                    {
                        ExploreProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                    }
                    else
                    {
                        ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Returns an empty list when the selected category's visibility flag is off, which makes
        /// ApplyResourceFilter hide all products.
        /// </summary>
        public List<ProductViewModel> FindContent(ref ObservableCollection<ProductViewModel> objList)
        {
            List<ProductViewModel> objProductList = new List<ProductViewModel>();
            if (CheckVisibilityForResourceType(_objSelectedResource))
            {
                if (_objSelectedResource == ResourceType.MY_RESOURCE)
                {
                    objProductList = objList.ToList().FindAll(delegate(ProductViewModel objProduct)
                    {
                        // For the user's own uploads, only top-level items (empty Parent) are
                        // kept; items with a parent are excluded.
                        return objProduct.ResourceType == ResourceType.MY_RESOURCE && objProduct.Parent == string.Empty;
                    });
                }
                else
                {
                    objProductList = objList.ToList().FindAll(delegate(ProductViewModel objProduct)
                    {
                        return objProduct.ResourceType == _objSelectedResource;
                    });        
                }
            }
            return objProductList;
        }
        public List<ExploreProductViewModel> FindContent(ref ObservableCollection<ExploreProductViewModel> objList)
        {
            List<ExploreProductViewModel> objProductList = new List<ExploreProductViewModel>();
            if (CheckVisibilityForResourceType(_objSelectedResource))
            {
                if (_objSelectedResource == ResourceType.MY_RESOURCE)
                {
                    // While searching, or when any filter is selected, all own uploads match,
                    // including child items. Only the unfiltered, unsearched view is limited to
                    // top-level items.
                    if (string.IsNullOrEmpty(ExploreProductsViewModel.Instance.SearchText))
                    {
                        if (FiltersViewModel.Instance.SelectedFilters > 0)
                        {
                            objProductList = objList.ToList().FindAll(delegate (ExploreProductViewModel objProduct)
                            {
                                return objProduct.ResourceType == ResourceType.MY_RESOURCE;
                            });
                        }
                        else
                        {
                            objProductList = objList.ToList().FindAll(delegate (ExploreProductViewModel objProduct)
                            {
                                return objProduct.ResourceType == ResourceType.MY_RESOURCE && objProduct.Parent == string.Empty;
                            });
                        }
                    }
                    else
                    {
                        objProductList = objList.ToList().FindAll(delegate (ExploreProductViewModel objProduct)
                        {
                            return objProduct.ResourceType == ResourceType.MY_RESOURCE;
                        });
                    }
                }
                else
                {
                    objProductList = objList.ToList().FindAll(delegate (ExploreProductViewModel objProduct)
                    {
                        return objProduct.ResourceType == _objSelectedResource;
                    });
                }
            }
            return objProductList;
        }


        /// <summary>
        /// Any type other than the three known categories yields false.
        /// </summary>
        private bool CheckVisibilityForResourceType(ResourceType resourceType)
        {
            bool ret = false;
            if (resourceType == ResourceType.CLASS_RESOURCE)
            {
                ret = ComponentVisibilityManager.Instance.ClassResourceVisibility;
            }
            else if (resourceType == ResourceType.TEACHER_RESOURCE)
            {
                ret = ComponentVisibilityManager.Instance.TeacherResourceVisibility;
            }
            else if (resourceType == ResourceType.MY_RESOURCE)
            {
                ret = ComponentVisibilityManager.Instance.MyResourceVisibility;
            }
            return ret;
        }

        


        public void ApplyResourceFilter(ref ObservableCollection<ProductViewModel> objList, bool bResetResourceChanged)
        {
            // Compares the raw user type, not the upper-cased field, so only an exact "ECOM_USER"
            // skips filtering, leaving visibility untouched and ResourceChanged unchanged.
            if(LoginVM.Instance.UserTypeInJSON!= "ECOM_USER")
            {
                if (bResetResourceChanged)
                    _bResourceChanged = false;

                List<ProductViewModel> objProductList = FindContent(ref objList);

                // An empty match collapses everything; otherwise only non-matching items are
                // collapsed. ToList lets the loops run over a snapshot rather than the observable
                // collection.
                if (objProductList.Count > 0)
                {
                    LoadUnloadProducts(objList.ToList(), objProductList);
                }
                else
                {
                    UnloadAllProducts(objList.ToList());
                }
            }
        }
        /// <summary>
        /// Same flow as the product overload but with no user-type exception, so explore products
        /// are always filtered.
        /// </summary>
        public void ApplyResourceFilter(ref ObservableCollection<ExploreProductViewModel> objList, bool bResetResourceChanged)
        {
            if (bResetResourceChanged)
                _bResourceChanged = false;

            List<ExploreProductViewModel> objProductList = FindContent(ref objList);


            if (objProductList.Count > 0)
            {
                LoadUnloadProducts(objList.ToList(), objProductList);
            }
            else
            {
                UnloadAllProducts(objList.ToList());
            }
        }

        public void RepopulateResourceList()
        {
            // Rebuilds from scratch, so a changed user type or changed visibility flags take
            // effect. A new default selection is made and a view refresh requested before
            // subscribers are notified.
            _objItems?.Clear();
            _objItems = null;
            CreateResourceList();
            InvokeRepopulateViewEvent();
        }

        
        private void InvokeRepopulateViewEvent()
        {
            RepopulateResourceView?.Invoke(null, System.EventArgs.Empty);
        }

        /// <summary>
        /// Changes only the stored type. Item Selected flags and the views are not updated until
        /// the next SetResource or filter pass.
        /// </summary>
        public void ResetSelectedResource()
        {
            _objSelectedResource = ResourceType.CLASS_RESOURCE;
        }

    }
}
