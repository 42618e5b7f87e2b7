/*
 * Holds a settable list of filter button view models as one object; the list is null until
 * assigned.
 */
using System.Collections.Generic;
using System.Windows;
using evranex.com.magic.vm;
using evranex.com.utils;
using evranex.com.magic.config;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public class FilterButtonsCollection
    {
        #region Public properties
        public List<FilterButtonViewModel> AllFilterButtons { get; set; }

        #endregion
    }
        
}
