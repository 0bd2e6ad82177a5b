using System;

namespace AF.Common
{
    /// <summary>
    /// A whole page as sent to or received from the server; Content is Page.Serialise's output.
    /// </summary>
    public class ServerPage
    {
        public string Path { get; set; }
        public string Summary { get; set; }
        public string OtherLastModifiedBy { get; set; }
        public DateTime DateTime { get; set; }
        public byte[] Content { get; set; }
    }
}
