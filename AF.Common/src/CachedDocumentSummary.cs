/*
 * The server's record of one document: its id, time, and blob URL.
 */
using System;

namespace AF.Common
{
    public class CachedDocumentSummary
    {
        public int DocumentId { get; set; }
        public DateTime DateTime { get; set; }
        public string BlobUrl { get; set; }
    }
}
