/*
 * Names the selectable languages, numbered consecutively from one.
 */
namespace evranex.com.magic.enums
{
    /// <summary>
    /// The different languages
    /// </summary>
    public enum Languages
    {
        /// <summary>
        /// Starting at 1 makes Filipino 14; inserting a member renumbers every later one.
        /// </summary>
        Arebic =1,
        Chinese,
        Dutch,
        EnglishUS,
        French,
        German,
        Hindi,
        Italian,
        Japanese,
        Korean,
        Spanish,
        Urdu,
        Albanian,
        Filipino
    }
}
