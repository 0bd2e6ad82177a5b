// Stand-in for Aspose.Words (a paid library that can't be had): a document that loads .docx (or RTF) and saves
// .docx through DocumentFormat.OpenXml, or .pdf through a plain PDFsharp renderer.
namespace Aspose.Words
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public enum ImportFormatMode
    {
        UseDestinationStyles,
        KeepSourceFormatting,
        KeepDifferentStyles
    }

    public class Document : CompositeNode
    {
        /// <summary>
        /// A blank document: one section with one empty paragraph.
        /// </summary>
        public Document()
            : base(null)
        {
            AddBlankSection();
            Range = new Range(this);
        }

        public Document(string fileName)
            : this(File.ReadAllBytes(fileName))
        {
        }

        /// <summary>
        /// Loads a .docx package or RTF text, told apart by their first bytes.
        /// </summary>
        public Document(Stream stream)
            : this(ReadAll(stream))
        {
        }

        Document(byte[] data)
            : base(null)
        {
            Range = new Range(this);
            if (data.Length >= 2 && data[0] == 'P' && data[1] == 'K')
            {
                Package = data;
                DocxReader.Load(this, data);
            }
            else if (Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 64)).TrimStart('\uFEFF', ' ', '\r', '\n', '\t').StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                RtfReader.Load(this, Encoding.UTF8.GetString(data));
            }
            else
            {
                throw new NotSupportedException("Only .docx documents and RTF text can be loaded.");
            }
            if (!HasChildNodes)
                AddBlankSection();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Document; }
        }

        public IEnumerable<Section> Sections
        {
            get
            {
                foreach (Node node in this)
                    yield return (Section)node;
            }
        }

        public Range Range { get; private set; }

        /// <summary>
        /// The .docx package the document was loaded from; saving keeps its styles, headers and other parts.
        /// </summary>
        internal byte[] Package { get; private set; }

        /// <summary>
        /// Adds a copy of every section of the source document to the end of this one.
        /// </summary>
        public void AppendDocument(Document srcDoc, ImportFormatMode importFormatMode)
        {
            var importer = new NodeImporter(srcDoc, this, importFormatMode);
            foreach (Section section in srcDoc.Sections)
                AppendChild(importer.ImportNode(section, true));
        }

        /// <summary>
        /// Saves as PDF when the name ends in .pdf, else as .docx.
        /// </summary>
        public void Save(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
                PdfRenderer.Save(this, fileName);
            else
                DocxWriter.Save(this, fileName);
        }

        internal Section AddBlankSection()
        {
            var section = new Section(this);
            var body = new Body(this);
            body.AppendChild(new Paragraph(this, null));
            section.AppendChild(body);
            AppendChild(section);
            return section;
        }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            throw new InvalidOperationException("A document cannot be imported into another; append it instead.");
        }

        static byte[] ReadAll(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }

    public class NodeImporter
    {
        readonly Document _srcDoc;
        readonly Document _dstDoc;

        /// <summary>
        /// Every mode keeps the formatting written on the nodes themselves; styles stay the destination's.
        /// </summary>
        public NodeImporter(Document srcDoc, Document dstDoc, ImportFormatMode importFormatMode)
        {
            _srcDoc = srcDoc;
            _dstDoc = dstDoc;
        }

        /// <summary>
        /// A copy of the node that belongs to the destination document, not yet placed in its tree.
        /// </summary>
        public Node ImportNode(Node srcNode, bool isImportChildren)
        {
            if (srcNode.Document != _srcDoc)
                throw new ArgumentException("The node does not belong to the source document.");
            return srcNode.Clone(isImportChildren, _dstDoc);
        }
    }
}
