/*
 * Event arguments holding one read-write bool, DataSavingWasRequired, false by default.
 */
namespace evranex.com.magic.events
{
    public class DataSavedForceFullyEventArgs : System.EventArgs
    {
        public bool DataSavingWasRequired
        {
            get;
            set;
        }
    }
}
