namespace evranex.com.magic.enums
{
    /// <summary>
    /// Lock status a course product shows in the course view
    /// </summary>
    public enum CourseLockStatus
    {
        NONE,
        TEACHER_USE,
        HOME_USE
    }
}
