namespace evranex.com.magic.enums
{
    /// <summary>
    /// Progress status of a course product
    /// </summary>
    public enum ProductStatus
    {
        None,
        Completed
    }
}
