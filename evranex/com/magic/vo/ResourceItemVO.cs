using evranex.com.magic.enums;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// One resource tab (library, smart shelf, …) as ResourceItemVM wraps it.
    /// </summary>
    public class ResourceItemVO
    {
        public string Name { get; set; }
        public bool Selected { get; set; }
        public ResourceType Type { get; set; }
    }
}
