namespace evranex.com.magic.vo
{
    /// <summary>
    /// One collection as CollectionViewModel wraps it. ID -2 is All Books, -1 a new collection
    /// not saved yet.
    /// </summary>
    public class CollectionItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsEditable { get; set; }
        public bool InEditMode { get; set; }
        public bool InNewMode { get; set; }
        public bool Selected { get; set; }
    }
}
