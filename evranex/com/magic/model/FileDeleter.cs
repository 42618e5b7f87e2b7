/*
 * Asks the shared ServiceManager to delete a product resource at the stored URL, and reports the
 * outcome through DeleteComplete or DeleteError. DeleteFile subscribes this instance's handler to
 * the manager's shared delete-reply event and also passes that handler with the request as its
 * tag. A reply code that parses to 200 raises DeleteComplete; any other code, or any failure while
 * reading the code, raises DeleteError. Only URL goes into the request.
 */
using System;
using evranex.com.magic.events;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public class FileDeleter
    {
        public string URL { get; private set; }
        public string ObjectID { get; private set; }
        public string HotSpotID { get; private set; }
        public string ResourceType { get; private set; }
        public string FilePath { get; private set; }
        public string ProductID { get; private set; }

        public event EventHandler DeleteComplete;
        public event EventHandler DeleteError;

        public FileDeleter(string strURL, string strObjectID, string strHotSpotID, string strResourceType, string strFilePath, string strProductID)
        {
            this.URL = strURL;
            this.ObjectID = strObjectID;
            this.HotSpotID = strHotSpotID;
            this.ResourceType = strResourceType;
            this.FilePath = strFilePath;
            this.ProductID = strProductID;
        }

        private void OnProducteResoureceDelete(object sender, RestServiceResponseEventArgs e)
        {
            // Every deleter hears every reply; each answers only the one its own request tagged.
            if (!Equals(e.OnCompleteHandler, new EventHandler<RestServiceResponseEventArgs>(OnProducteResoureceDelete)))
                return;
            // Unsubscribing on the first matching reply stops this instance from reacting to any
            // later replies.
            ServiceManager.Instance.OnProducteResoureceDelete -= OnProducteResoureceDelete;
            dynamic dynRes = e.Response;
            int nResCode;
            try
            {
                // A code that doesn't parse leaves nResCode at 0, so it goes to DeleteError.
                int.TryParse(dynRes.code.ToString(), out nResCode);

                if (nResCode == 200)
                {
                    if (this.DeleteComplete != null) this.DeleteComplete(this, new EventArgs());
                }
                else
                {
                    if (this.DeleteError != null) this.DeleteError(this, new EventArgs());
                }
            }
            catch (Exception)
            {
                if (this.DeleteError != null) this.DeleteError(this, new EventArgs());
            }
        }

        public void DeleteFile()
        {
            // Removing the handler before adding it stops repeated calls from stacking duplicate
            // subscriptions.
            ServiceManager.Instance.OnProducteResoureceDelete -= OnProducteResoureceDelete;
            ServiceManager.Instance.OnProducteResoureceDelete += OnProducteResoureceDelete;
            ServiceManager.Instance.DeleteProductResourceFromServer(this.URL, new EventHandler<RestServiceResponseEventArgs>(OnProducteResoureceDelete));
        }
    }
}
