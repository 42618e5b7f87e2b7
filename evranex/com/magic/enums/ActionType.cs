namespace evranex.com.magic.enums
{
    /// <summary>
    /// Contains different action type
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Values start at 1, so default(ActionType), which is 0, is not a defined action.
        /// </summary>
        INSERT = 1,

        UPDATE = 2,

        DELETE = 3
    }
}
