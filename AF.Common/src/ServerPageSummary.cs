/*
 * Describes a page without its content bytes, which ServerPage carries; ServerSync.CopyToServer
 * returns these.
 */
using System;

namespace AF.Common
{
    public class ServerPageSummary
    {
        public int Id { get; set; }
        public string Path { get; set; }
        public string Summary { get; set; }
        public string OtherLastModifiedBy { get; set; }
        public DateTime DateTime { get; set; }
    }
}
