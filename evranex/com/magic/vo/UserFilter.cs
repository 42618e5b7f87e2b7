/*
 * Pairs a category id with a range array, both set in the constructor; the array is stored
 * uncopied.
 */
namespace evranex.com.magic.vo
{
    public class UserFilter
    {
       public string categoryid { set; get; }
       public string[] range { set; get; }

        public UserFilter(string categoryId,string[] range)
        {
            this.categoryid = categoryId;
            this.range = range;
        }
    }
}
