/*
 * Fills a Product's content fields from a dynamic JSON object: AES key, version, tag keywords,
 * reader theme, resource type (via UpdateResourceType), thumbnail version, favourite and assigned
 * flags, and reading-level labels. Missing strings fall back to empty text or "0", and the genre,
 * level and language fields are read only when HasJsonProperty finds them.
 */
#region References

using System.Text;
using evranex.com.magic.vo;
using Newtonsoft.Json.Linq;

#endregion

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private void UpdateContentProperties(Product objProduct, dynamic data)
        {
            string contentAesKey = data.contentAesKey;
            objProduct.Key = string.IsNullOrEmpty(contentAesKey) ? string.Empty : contentAesKey;

            string dataContentVersion = data.contentVersion;
            objProduct.Version = GetValue(dataContentVersion);
            dataContentVersion = string.Empty;
            // The test searches the whole serialized JSON text, so the word appearing anywhere,
            // even inside a value, enters this branch.
            if (data.ToString().Contains("listTagName"))
            {
                var jTokenKeyWords = data.listTagName;
                var stringBuilder = new StringBuilder();
                foreach (var item in jTokenKeyWords)
                {
                    string value = item.Value.ToString();
                    // Each tag has its CRLF pairs removed and gets a trailing bar, so tags "A" and
                    // "B" give "A|B|".
                    stringBuilder.Append(value.Replace("\r\n", "") + "|");
                }
                dataContentVersion = stringBuilder.ToString();
            }
            // Without tags, the empty string set above is what reaches GetValue.
            objProduct.KeyWords = GetValue(dataContentVersion);
            dataContentVersion = data.readerThemeId;
            objProduct.ReaderThemeID = string.IsNullOrEmpty(dataContentVersion) ? "0" : dataContentVersion;
            dataContentVersion = data.readerThemeVersion;
            objProduct.ReaderThemeVersion = string.IsNullOrEmpty(dataContentVersion) ? "0" : dataContentVersion;
            string value1 = data.isAvlToTeachers;
            UpdateResourceType(value1, objProduct);
            value1 = data.thumbnailVersion;
            objProduct.ThumbnailVersion = string.IsNullOrEmpty(value1) ? "0" : value1;
            // Content entries are set here as non-folders with no parent.
            objProduct.Folder = false;
            objProduct.Parent = "";
            objProduct.Favourite = IsFavourite(data);
            objProduct.Assigned = IsAssigned(data);
            objProduct.Genre = HasJsonProperty(data, "genreNames") ? GetGenreNames(data) : string.Empty;
            objProduct.LexileLevel = HasJsonProperty(data, "readingLevel") ? data.readingLevel : string.Empty;
            objProduct.DraReadingLevel = HasJsonProperty(data, "draLevelDisplayName") ? data.draLevelDisplayName : string.Empty;
            objProduct.GuidedReadingLevel = HasJsonProperty(data, "guidedReadingLevelTitle") ? data.guidedReadingLevelTitle : string.Empty;
            objProduct.Language = HasJsonProperty(data, "languageTitle") ? data.languageTitle : string.Empty;
        }
    }
}
