using evranex.com.magic.enums;

namespace evranex.com.magic.vm
{
    public partial class ProductViewModel
    {
        /// <summary>
        /// Lock status the course view sets on a course product
        /// </summary>
        public CourseLockStatus CourseLockStatus { get; set; }

        /// <summary>
        /// Progress of a course product; the course view counts the completed ones
        /// </summary>
        public ProductStatus ProductStatus { get; set; }
    }
}
