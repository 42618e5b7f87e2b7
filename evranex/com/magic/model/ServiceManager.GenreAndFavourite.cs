using Newtonsoft.Json.Linq;
using System;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {

        /// <summary>
        ///   <para>Reads the genre names from a Json station data object.</para>
        /// </summary>
        /// <param name="data">
        ///   <para>Json station data object.</para>
        /// </param>
        /// <returns>
        ///   <para>Csv string of genre names.</para>
        /// </returns>
        private string GetGenreNames(dynamic data)
        {
            string value = string.Empty;
            // Only a non-empty string or a non-empty array yields text; every other token type,
            // including null, returns an empty string.
            if (data.genreNames.Type == JTokenType.String)
            {
                if (!string.IsNullOrEmpty(data.genreNames.Value))
                {
                    value = Convert.ToString(data.genreNames.Value);
                }
            }
            else if (data.genreNames.Type == JTokenType.Array && data.genreNames.Count > 0)
            {
                // Elements are joined with comma and space, so ["Rock","Pop"] gives "Rock, Pop".
                value = string.Join(", ", data.genreNames);
            }
            return value;
        }

        /// <summary>
        /// Determines whether the station data is marked as a favourite
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool IsFavourite(dynamic data)
        {
            // A station without the property counts as not a favourite.
            if (HasJsonProperty(data, "favourite"))
            {
                return (bool)data.favourite;
            }
            return false;
        }
    }
}
