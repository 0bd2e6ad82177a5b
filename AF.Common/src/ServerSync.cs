namespace AF.Common
{
    /// <summary>
    /// The result of sync phase 2: the stored state of the uploaded pages and the requested pages.
    /// </summary>
    public class ServerSync
    {
        public ServerPageSummary[] CopyToServer { get; set; }
        public ServerPage[] CopyToLocal { get; set; }
    }
}
