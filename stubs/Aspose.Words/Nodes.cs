// Stand-in for Aspose.Words (a paid library that can't be had): the kinds of node a document holds. Nodes read
// from a .docx keep a copy of their original properties, so saving writes back what the model does not know.
namespace Aspose.Words
{
    using DocumentFormat.OpenXml;
    using W = DocumentFormat.OpenXml.Wordprocessing;

    public class Section : CompositeNode
    {
        internal Section(Document document)
            : base(document)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Section; }
        }

        public Body Body
        {
            get { return (Body)GetChild(NodeType.Body, 0, false); }
        }

        internal W.SectionProperties Properties { get; set; }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            var copy = new Section(document) { Properties = CloneElement(Properties) };
            // Headers and footers live in the source package; a section taken into another document leaves them behind.
            if (copy.Properties != null && document != Document)
            {
                // Aspose.Words keeps headers and footers as HeaderFooter child nodes of a section,
                // so they travel with an imported section; this stub strips the references
                // instead.
                copy.Properties.RemoveAllChildren<W.HeaderReference>();
                copy.Properties.RemoveAllChildren<W.FooterReference>();
            }
            return CloneChildrenInto(copy, isCloneChildren, document);
        }

        internal static T CloneElement<T>(T element) where T : OpenXmlElement
        {
            return element == null ? null : (T)element.CloneNode(true);
        }
    }

    public class Body : CompositeNode
    {
        internal Body(Document document)
            : base(document)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Body; }
        }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            return CloneChildrenInto(new Body(document), isCloneChildren, document);
        }
    }

    public class Paragraph : CompositeNode
    {
        internal Paragraph(Document document, ParagraphFormat format)
            : base(document)
        {
            ParagraphFormat = format ?? new ParagraphFormat();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Paragraph; }
        }

        /// <summary>
        /// True for the last paragraph of a section's body.
        /// </summary>
        public bool IsEndOfSection
        {
            get
            {
                var body = ParentNode as Body;
                return body != null && body.ParentNode is Section && body.Children[body.Children.Count - 1] == this;
            }
        }

        internal ParagraphFormat ParagraphFormat { get; private set; }

        internal W.ParagraphProperties Properties { get; set; }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            var copy = new Paragraph(document, ParagraphFormat.Clone()) { Properties = Section.CloneElement(Properties) };
            return CloneChildrenInto(copy, isCloneChildren, document);
        }
    }

    /// <summary>
    /// Table and Row are internal in this stub, while Aspose.Words exposes both as public classes.
    /// </summary>
    internal class Table : CompositeNode
    {
        internal Table(Document document)
            : base(document)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Table; }
        }

        internal W.TableProperties Properties { get; set; }

        internal W.TableGrid Grid { get; set; }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            var copy = new Table(document) { Properties = Section.CloneElement(Properties), Grid = Section.CloneElement(Grid) };
            return CloneChildrenInto(copy, isCloneChildren, document);
        }
    }

    internal class Row : CompositeNode
    {
        internal Row(Document document)
            : base(document)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Row; }
        }

        internal W.TableRowProperties Properties { get; set; }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            var copy = new Row(document) { Properties = Section.CloneElement(Properties) };
            return CloneChildrenInto(copy, isCloneChildren, document);
        }
    }

    public class Cell : CompositeNode
    {
        internal Cell(Document document, CellFormat format)
            : base(document)
        {
            CellFormat = format ?? new CellFormat();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Cell; }
        }

        internal CellFormat CellFormat { get; private set; }

        internal W.TableCellProperties Properties { get; set; }

        /// <summary>
        /// The number of grid columns the cell spans.
        /// </summary>
        internal int Span
        {
            get
            {
                W.GridSpan span = Properties == null ? null : Properties.GetFirstChild<W.GridSpan>();
                return span != null && span.Val != null && span.Val.Value > 1 ? span.Val.Value : 1;
            }
        }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            var copy = new Cell(document, CellFormat.Clone()) { Properties = Section.CloneElement(Properties) };
            return CloneChildrenInto(copy, isCloneChildren, document);
        }
    }

    /// <summary>
    /// A piece of text in one font. '\t' is a tab, '\v' a line break and '\f' a page break.
    /// </summary>
    public class Run : Node
    {
        internal Run(Document document, string text, Font font)
            : base(document)
        {
            Text = text ?? string.Empty;
            Font = font ?? new Font();
        }

        public override NodeType NodeType
        {
            get { return NodeType.Run; }
        }

        public Font Font { get; private set; }

        /// <summary>
        /// Text is internal here; Aspose.Words exposes Run.Text as a public property.
        /// </summary>
        internal string Text { get; set; }

        internal W.RunProperties Properties { get; set; }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            return new Run(document, Text, Font.Clone()) { Properties = Section.CloneElement(Properties) };
        }
    }

    /// <summary>
    /// An inline image, sized in points.
    /// </summary>
    internal class Shape : Node
    {
        /// <summary>
        /// Only inline images are modelled; Aspose.Words shapes also cover drawn shapes, text boxes
        /// and floating placement.
        /// </summary>
        internal Shape(Document document, byte[] imageBytes, string contentType, double width, double height)
            : base(document)
        {
            ImageBytes = imageBytes;
            ContentType = contentType;
            Width = width;
            Height = height;
        }

        public override NodeType NodeType
        {
            get { return NodeType.Shape; }
        }

        internal byte[] ImageBytes { get; private set; }

        internal string ContentType { get; private set; }

        internal double Width { get; private set; }

        internal double Height { get; private set; }

        internal override Node Clone(bool isCloneChildren, Document document)
        {
            return new Shape(document, ImageBytes, ContentType, Width, Height);
        }
    }
}
