using System;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// Filter for filtering the views
    /// </summary>
    public class ViewFilter
    {
        /// <summary>
        /// Gets or sets the name of the filter
        /// </summary>
        /// <value>
        /// The name of the filter.
        /// </value>
        public string Name { set; get; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ViewFilter"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool Selected { set; get; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public Enum Type { set; get; }

        /// <summary>
        /// Gets or sets a value indicating whether [visibility].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visibility]; otherwise, <c>false</c>.
        /// </value>
        public bool Visibility { set; get; }
    }//end of class
}//end of namespace
