namespace evranex.com.magic.vo.backgroundTasks
{
    /// <summary>
    /// One module of the nuclei bundle: where it is downloaded from and the folder it goes to
    /// under the bundle path.
    /// </summary>
    public class NucleiElementVO
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string DownloadPath { get; set; }
        public string FolderStruncture { get; set; }
    }
}
