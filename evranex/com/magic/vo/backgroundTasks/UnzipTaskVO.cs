/*
 * Holds zip and unzip path strings plus a delete-after-extraction flag, false by default.
 */
namespace evranex.com.magic.vo.backgroundTasks
{
    public class UnzipTaskVO
    {
        public string ZipFilePath { get; set; }
        public string UnzipPath { get; set; }
        public bool DeleteZipAfterExtraction { get; set; }
    }
}
