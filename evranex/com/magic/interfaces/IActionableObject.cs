namespace evranex.com.magic.interfaces
{
    /// <summary>
    /// What ActionableObjectManager calls on the object registered for a notification category.
    /// </summary>
    public interface IActionableObject
    {
        void Open(string strID, string strTitle, string strObjectID);

        void HandleUniqueCase(string strID, string strAction, string strEntityID, string strTitle);
    }
}
