using evranex.com.magic.enums;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// One sort option as SortItemVM wraps it.
    /// </summary>
    public class SortItemVO
    {
        public string Name { get; set; }
        public bool Selected { get; set; }
        public SortType Type { get; set; }
    }
}
