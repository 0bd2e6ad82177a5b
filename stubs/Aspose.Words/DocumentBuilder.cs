// Stand-in for Aspose.Words (a paid library that can't be had): writes text, tables, images and breaks at a cursor
// in a document.
namespace Aspose.Words
{
    using System;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    public class DocumentBuilder
    {
        readonly Document _document;
        readonly Font _font = new Font();
        readonly CellFormat _cellFormat = new CellFormat();
        Paragraph _paragraph;
        // The node the cursor stands before; null is the end of the paragraph.
        Node _insertBefore;
        Table _table;
        Row _row;
        Paragraph _paragraphAfterTable;

        /// <summary>
        /// The cursor starts at the end of the document.
        /// </summary>
        public DocumentBuilder(Document doc)
        {
            _document = doc;
            Section section = doc.Sections.LastOrDefault() ?? doc.AddBlankSection();
            Body body = section.Body;
            if (body == null)
            {
                body = new Body(doc);
                section.AppendChild(body);
            }
            var last = body.Children.LastOrDefault() as Paragraph;
            if (last == null)
                last = (Paragraph)body.AppendChild(new Paragraph(doc, null));
            _paragraph = last;
        }

        /// <summary>
        /// The formatting of the text written next.
        /// </summary>
        public Font Font
        {
            get { return _font; }
        }

        public bool Bold
        {
            get { return _font.Bold; }
            set { _font.Bold = value; }
        }

        /// <summary>
        /// The format of the paragraph at the cursor; paragraphs begun from it take a copy.
        /// </summary>
        public ParagraphFormat ParagraphFormat
        {
            get { return _paragraph.ParagraphFormat; }
        }

        /// <summary>
        /// The format given to the cells inserted next.
        /// </summary>
        public CellFormat CellFormat
        {
            get { return _cellFormat; }
        }

        public void Write(string text)
        {
            if (!string.IsNullOrEmpty(text))
                InsertInline(new Run(_document, Range.ToBreaks(text), _font.Clone()));
        }

        /// <summary>
        /// Writes the text and ends the paragraph; what followed the cursor moves to the new paragraph.
        /// </summary>
        public void Writeln(string text)
        {
            Write(text);
            var next = new Paragraph(_document, _paragraph.ParagraphFormat.Clone()) { Properties = Section.CloneElement(_paragraph.Properties) };
            if (_insertBefore != null)
            {
                int index = _paragraph.Children.IndexOf(_insertBefore);
                foreach (Node node in _paragraph.Children.Skip(index).ToList())
                    next.AppendChild(node);
            }
            _paragraph.ParentNode.InsertAfter(next, _paragraph);
            _paragraph = next;
            _insertBefore = next.Children.FirstOrDefault();
        }

        /// <summary>
        /// Starts a table before the cursor's paragraph if none is open, a row if none is open, and a cell in it;
        /// the cursor moves into the cell.
        /// </summary>
        public Cell InsertCell()
        {
            if (_table == null)
            {
                if (_paragraph.Children.Count > 0 && _insertBefore != _paragraph.Children[0])
                    Writeln(string.Empty);
                _table = new Table(_document);
                _paragraph.ParentNode.InsertBefore(_table, _paragraph);
                _paragraphAfterTable = _paragraph;
            }
            if (_row == null)
                _row = (Row)_table.AppendChild(new Row(_document));

            var cell = new Cell(_document, _cellFormat.Clone());
            var paragraph = new Paragraph(_document, _paragraph.ParagraphFormat.Clone());
            cell.AppendChild(paragraph);
            _row.AppendChild(cell);
            _paragraph = paragraph;
            _insertBefore = null;
            return cell;
        }

        public void EndRow()
        {
            _row = null;
        }

        /// <summary>
        /// Closes the table; the cursor returns to the paragraph after it.
        /// </summary>
        public void EndTable()
        {
            if (_table == null)
                return;
            _paragraph = _paragraphAfterTable;
            _insertBefore = _paragraph.Children.FirstOrDefault();
            _table = null;
            _row = null;
        }

        /// <summary>
        /// Inserts the image at its own size (pixels at the image's resolution).
        /// </summary>
        public void InsertImage(System.Drawing.Image image)
        {
            float resolution = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96;
            float verticalResolution = image.VerticalResolution > 0 ? image.VerticalResolution : 96;
            InsertImage(image, image.Width * 72.0 / resolution, image.Height * 72.0 / verticalResolution);
        }

        /// <summary>
        /// Inserts the image at the given size in points.
        /// </summary>
        public void InsertImage(System.Drawing.Image image, double width, double height)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                InsertInline(new Shape(_document, stream.ToArray(), "image/png", width, height));
            }
        }

        public void InsertBreak(BreakType breakType)
        {
            InsertInline(new Run(_document, breakType == BreakType.PageBreak ? "\f" : "\v", _font.Clone()));
        }

        /// <summary>
        /// Moves the cursor to the end of a paragraph, or to just before a run or image.
        /// </summary>
        public void MoveTo(Node node)
        {
            if (node.Document != _document)
                throw new ArgumentException("The node belongs to another document.");
            var paragraph = node as Paragraph;
            if (paragraph == null)
                paragraph = node.ParentNode as Paragraph;
            if (paragraph == null)
                throw new ArgumentException("The builder can only move to a paragraph or to a node inside one.");
            _paragraph = paragraph;
            _insertBefore = node == paragraph ? null : node;
            _table = null;
            _row = null;
        }

        void InsertInline(Node node)
        {
            if (_insertBefore != null && _insertBefore.ParentNode == _paragraph)
                _paragraph.InsertBefore(node, _insertBefore);
            else
                _paragraph.AppendChild(node);
        }
    }
}
