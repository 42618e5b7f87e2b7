namespace evranex.com.magic.enums
{
    /// <summary>
    /// Enumeration to hold different entry point events which would fire up collection change events
    /// of Library Manager
    /// </summary>
    public enum ViewUpdateBeginPoint
    {
        /// <summary>
        /// Values count up from 1: VIEW_FILTER is 2, RESOURCE 3 and SORTING 4.
        /// </summary>
        COLELCTIONS = 1,
        VIEW_FILTER,
        RESOURCE,
        SORTING
    }
}
