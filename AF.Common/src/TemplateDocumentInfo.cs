namespace AF.Common
{
    /// <summary>
    /// From the platform, PDFTempFilename holds the PDF's download address; the framework
    /// replaces it with a local temporary file before handing the info to a module. Null means no
    /// document and an empty string a document that cannot be shown.
    /// </summary>
    public class TemplateDocumentInfo
    {
        public int DocumentId { get; set; }
        public bool CanRevert { get; set; }
        public bool CanUpload { get; set; }
        public string PDFTempFilename { get; set; }
    }
}
