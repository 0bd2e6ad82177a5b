using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AF.Common
{
    /// <summary>
    /// A page as kept on disk: the page XML (none for a deleted page) with its sync state, for
    /// example &lt;pagefile id="12" synced="..." modified="..." dirty="false" deleted="false"
    /// summary="..."&gt;&lt;page .../&gt;&lt;/pagefile&gt;.
    /// </summary>
    internal class PageFile
    {
        private const string _fileElement = "pagefile";

        /// <summary>
        /// The server's id of the page; 0 until it has been on the server.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The server's time of the page when it was last synchronised.
        /// </summary>
        public DateTime Synced { get; set; }

        /// <summary>
        /// When the page was last changed, locally or on the server.
        /// </summary>
        public DateTime Modified { get; set; }

        /// <summary>
        /// Changed (or deleted) locally since the last synchronisation.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// A tombstone: deleted locally, kept until the deletion reaches the server.
        /// </summary>
        public bool Deleted { get; set; }

        public string Summary { get; set; }

        public XElement Content { get; set; }

        public byte[] ContentBytes
        {
            get { return Content == null ? null : Encoding.UTF8.GetBytes(Content.ToString(SaveOptions.DisableFormatting)); }
            set { Content = value == null ? null : XElement.Load(new MemoryStream(value)); }
        }

        public byte[] ToBytes()
        {
            var element = new XElement(_fileElement,
                new XAttribute("id", Id),
                new XAttribute("synced", XmlConvert.ToString(Synced, XmlDateTimeSerializationMode.RoundtripKind)),
                new XAttribute("modified", XmlConvert.ToString(Modified, XmlDateTimeSerializationMode.RoundtripKind)),
                new XAttribute("dirty", Dirty),
                new XAttribute("deleted", Deleted),
                Content);
            if (Summary != null)
            {
                element.SetAttributeValue("summary", Summary);
            }
            return Encoding.UTF8.GetBytes(element.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Returns null for anything that is not a page file, such as a cached document.
        /// </summary>
        public static PageFile Parse(byte[] bytes)
        {
            try
            {
                XElement element;
                using (var stream = new MemoryStream(bytes))
                {
                    element = XElement.Load(stream);
                }
                if (element.Name.LocalName != _fileElement)
                {
                    return null;
                }
                return new PageFile
                {
                    Id = (int)element.Attribute("id"),
                    Synced = XmlConvert.ToDateTime((string)element.Attribute("synced"), XmlDateTimeSerializationMode.RoundtripKind),
                    Modified = XmlConvert.ToDateTime((string)element.Attribute("modified"), XmlDateTimeSerializationMode.RoundtripKind),
                    Dirty = (bool)element.Attribute("dirty"),
                    Deleted = (bool)element.Attribute("deleted"),
                    Summary = (string)element.Attribute("summary"),
                    Content = element.Element("page")
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
