namespace evranex.com.magic.view
{
    /// <summary>
    /// The primary view of teachers and school admins: the same library and explore sections as a
    /// student's.
    /// </summary>
    public class TeacherAndSAView : StudentView
    {
    }
}
