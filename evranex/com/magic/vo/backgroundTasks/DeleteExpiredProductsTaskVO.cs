/*
 * Holds a system date string plus product and thumbnail path strings.
 */
namespace evranex.com.magic.vo.backgroundTasks
{
    public class DeleteExpiredProductsTaskVO
    {
        public string SystemDate { get; set; }
        public string ProductPath { get; set; }
        public string ThumbnailPath { get; set; }
    }
}
