namespace AF.Common
{
    /// <summary>
    /// Where to put a new template (the Word file) before ending the upload.
    /// </summary>
    public class TemplateDocumentUpload
    {
        public int DocumentId { get; set; }
        public string TempBlobUrl { get; set; }
    }
}
