using System.Collections.Generic;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// localization.json as CommonUtil reads it with Newtonsoft.Json: the supported languages and,
    /// per locale, the message of each element.
    /// </summary>
    public class LocalizationData
    {
        public List<string> Language { get; set; }
        public List<LocalizationLocaleData> ArrayData { get; set; }
    }

    public class LocalizationLocaleData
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
