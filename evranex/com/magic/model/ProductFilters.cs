using System.Collections.Generic;
using System.Linq;

namespace evranex.com.magic.model
{
    /// <summary>
    /// One filter of a product: its name and its range, a comma-separated list of values.
    /// </summary>
    public class ProductFilters
    {
        public ProductFilters(string strName, string strRange)
        {
            Name = strName;
            Range = strRange;
        }

        public string Name { get; set; }
        public string Range { get; set; }

        /// <summary>
        /// The range split on ',' without trimming, as FilterButtonViewModel splits its range.
        /// </summary>
        public List<string> ListRange
        {
            get { return Range.Split(',').ToList(); }
        }
    }
}
