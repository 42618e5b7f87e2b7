/*
 * Picks which identifier of a product view model to use, based on the product's library type.
 */
using System.IO.Packaging;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.model;

namespace evranex.com.magic.vm {
    public partial class ProductResourcesManager {
        private string GetValidID(ProductViewModel objProduct) {
            // Only products whose LibraryType equals "kea_library" use MBID; any other value
            // returns ID.
            return (objProduct.LibraryType == "kea_library") ? objProduct.MBID : objProduct.ID;                         
        }
    }
}
