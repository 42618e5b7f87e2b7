using System;

namespace evranex.com.magic.events
{
    public class LaunchBookEventArgs : EventArgs
    {
        // Id of the product being launched
        public string ID { get; set; }

        // String that represents Title of the book being launched
        public string Title { get; set; }

        //Reading experience
        public string Type { get; set; }

        /// <summary>
        /// Passed through as text; nothing here validates or transforms it.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Defaults to false when the raiser does not set it explicitly.
        /// </summary>
        public bool ReadSessionData { get; set; }

        // Reader theme
        public string strReaderThemeID { get; set; }

        //MBID of the book
        public string MBID { get; set; }

        //LibraryType of the book
        public string LibraryType { get; set; }
    }//end of class

}//end of namespace
