using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// The explore list's audio product; it behaves as ExploreProductViewModel, as
    /// AudioProductViewModel does for the library.
    /// </summary>
    public class ExploreAudioProductViewModel : ExploreProductViewModel
    {
        public ExploreAudioProductViewModel(Product objProduct) : base(objProduct)
        {
        }
    }
}
