using System.Collections.Generic;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// The contents of localization.json: the languages offered and, per locale, the texts by element key.
    /// </summary>
    public class LocalizationData
    {
        public List<string> Language { get; set; }
        public List<LocalizationLocale> ArrayData { get; set; }
    }

    public class LocalizationLocale
    {
        public string Locale { get; set; }
        public List<LocalizationMessage> Data { get; set; }
    }

    public class LocalizationMessage
    {
        public string Element { get; set; }
        public string Message { get; set; }
    }
}
