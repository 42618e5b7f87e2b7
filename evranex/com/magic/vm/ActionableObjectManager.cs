/*
 * Singleton registry that maps names to IActionableObject handlers and dispatches action requests
 * to them. Register appends name and handler pairs to a list; PerformAction looks up the first
 * pair with the requested name, narrowing to ExploreProductsViewModel handlers when the explore
 * view is visible on its "explore" tab, then calls Open or HandleUniqueCase according to the
 * action type. The list is only created by Register, so at least one registration must precede
 * PerformAction.
 */
using evranex.com.magic.config;
using evranex.com.magic.interfaces;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace evranex.com.magic.vm
{
    public class ActionableObjectManager
    {
        private static ActionableObjectManager _objInstance;
        /// <summary>
        /// A list of pairs rather than a dictionary: duplicate names are allowed and Find returns
        /// the earliest registered match. Null until the first Register call.
        /// </summary>
        private List<KeyValuePair<string, IActionableObject>> _lstActionableObjectMapping;

        private ActionableObjectManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ActionableObjectManager can be instantiated only once. Please use Instance getter for reference.");
            }
        }

        public static ActionableObjectManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new ActionableObjectManager();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Duplicates are not rejected; a later handler under an existing name is only reached when
        /// the explore filter skips the earlier ones.
        /// </summary>
        public void Register(string strMappingName, IActionableObject objAO)
        {
            if (_lstActionableObjectMapping == null)
            {
                _lstActionableObjectMapping = new List<KeyValuePair<string, IActionableObject>>();
            }
            KeyValuePair<string, IActionableObject> objActionableObject = new KeyValuePair<string, IActionableObject>(strMappingName, objAO);
            _lstActionableObjectMapping.Add(objActionableObject);
        }

        public void PerformAction(string strMappingName, string strActionType, string strID, string strEntityID, string strTitle,string strObjectID)
        {
            // A default pair has a null Key, which the check below treats as "no handler found".
            KeyValuePair<string, IActionableObject> objActionableObjectMappingItem = new KeyValuePair<string, IActionableObject>();
            // When the explore view is visible but the tab is neither "explore" nor "library"
            // (case-insensitive), no lookup happens and the call does nothing.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    // Example: if "X" is registered first by another handler and then by an
                    // ExploreProductsViewModel, the explore tab picks the second.
                    objActionableObjectMappingItem = _lstActionableObjectMapping.Find(objTemp => objTemp.Key == strMappingName && objTemp.Value is ExploreProductsViewModel);
                }
                else if (Config.ExploreCurrentTab.ToLower() == "library")
                {
                    objActionableObjectMappingItem = _lstActionableObjectMapping.Find(objTemp => objTemp.Key == strMappingName);
                }
            }
            else
            {
                objActionableObjectMappingItem = _lstActionableObjectMapping.Find(objTemp => objTemp.Key == strMappingName);
            }
            if (objActionableObjectMappingItem.Key != null)
            {
                IActionableObject objAO = objActionableObjectMappingItem.Value;
                // The action type is matched in lower case; every group except the prompt actions
                // calls Open with the same three arguments.
                switch (strActionType.ToLower())
                {
                    case "create-assignment":
                    case "edit-assignment":
                    case "evaluate-assignment":
                    case "feedback-assignment":
                        objAO.Open(strID, strTitle, strObjectID);
                        break;
                    case "feedback-prompt":
                    case "evaluate-prompt":
                        // Prompt actions go through HandleUniqueCase with the fixed "inkpad" type
                        // and the entity id instead of the object id.
                        objAO.HandleUniqueCase(strID, "inkpad", strEntityID, strTitle);
                        break;
                    case "product-assign":
                        objAO.Open(strID, strTitle, strObjectID);
                        break;
                    case "productexpiration":
                        objAO.Open(strID, strTitle, strObjectID);
                        break;
                    case "assign-assessment":
                    case "evaluate-assessment":
                    case "feedback-assessment":
                        objAO.Open(strID, strTitle, strObjectID);
                        break;
                    case "added_comment":
                    case "updated_comment":
                    case "deleted_comment":
                    case "created_collaboration":
                    case "updated_collaboration":
                    case "share_collaboration":
                    case "shared_collaboration":
                    case "added_image":
                    case "added_audio":
                    case "added_video":
                    case "added_youtube":
                        objAO.Open(strID, strTitle, strObjectID);
                        break;
                    default:
                        // Unknown action types only assert in debug builds; Debug.Assert is
                        // removed from release builds, where they are silently ignored.
                        Debug.Assert(false, "Actionable Object call called from wrong ID");
                        break;
                }
            }
        }
    }
}
