namespace csecure.com.security
{
    public enum SecurityType
    {
        /// <summary>
        /// Values are explicit, so reordering the members keeps the integers that casts give.
        /// </summary>
        REPOSITORY = 0,
        Security = 1
    }
}
