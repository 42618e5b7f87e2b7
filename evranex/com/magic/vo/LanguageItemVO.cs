using evranex.com.magic.enums;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// One language of the language list as MultiLanguageItemViewModel wraps it.
    /// </summary>
    public class LanguageItemVO
    {
        public string Name { get; set; }
        public bool Selected { get; set; }
        public Languages Language { get; set; }
    }
}
