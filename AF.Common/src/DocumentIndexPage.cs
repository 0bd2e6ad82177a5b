using System;

namespace AF.Common
{
    /// <summary>
    /// The server time of each cached document, so a document is fetched again only when it
    /// changed.
    /// </summary>
    internal class DocumentIndexPage : Page
    {
        public DateTime? GetDateTime(int documentId)
        {
            return DefaultValue(GetField<DateField>(documentId.ToString()), f => (DateTime?)f.Value, null);
        }

        public void SetDateTime(int documentId, DateTime dateTime)
        {
            SetField(new DateField { Key = documentId.ToString(), Value = dateTime });
        }
    }
}
