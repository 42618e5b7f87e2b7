/*
 * Handles PDFTron REST responses. A features response is stored as JSON in a shared static string,
 * and each public property of PDFTronFeatures on the features object is set to whether its name is
 * listed in enabledElements. The user-config save response is ignored.
 */
using Airhack;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view.PDFTron
{
    public partial class PDFTronView : UserControl
    {    

        private void OnPDFTronFeaturesResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic response = e.Response;
            // Without enabledElements, the stored JSON and current flags stay unchanged.
            if (response != null && response.enabledElements != null)
            {
                // Store the response in the App constant
                string featureJSON = JsonConvert.SerializeObject(response);
                CommonUtil._strPdfTronFeatureInfo = featureJSON;

                // Show/Hide PDFTron accordingly
                string[] feature = response.enabledElements.ToObject<string[]>();
                var props = typeof(PDFTronFeatures).GetProperties();
                // Names must match exactly, so enabledElements ["Print"] turns on Print and turns
                // off every other property.
                foreach (var prop in props)
                {
                    // Set all features to disabled except for the enabled ones...
                    prop.SetValue(features, Enumerable.Contains(feature, prop.Name));
                }
                // Runs once every flag is set.
                EnableDisableFeatures();               
            }
        }

        private void OnPDFTronSaveUserConfigResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
        }
    }
}
