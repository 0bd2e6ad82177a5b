// Stand-in for Aspose.Words (a paid library that can't be had): writes the node tree as a .docx through
// DocumentFormat.OpenXml. A document loaded from a .docx is written into a copy of that package, so its styles,
// headers, footers and settings stay.
namespace Aspose.Words
{
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using W = DocumentFormat.OpenXml.Wordprocessing;

    internal class DocxWriter
    {
        const long EmuPerPoint = 12700;

        readonly MainDocumentPart _main;
        int _pictureId = 10000;

        DocxWriter(MainDocumentPart main)
        {
            _main = main;
        }

        internal static void Save(Document document, string fileName)
        {
            using (var stream = new MemoryStream())
            {
                WordprocessingDocument word;
                if (document.Package != null)
                {
                    stream.Write(document.Package, 0, document.Package.Length);
                    word = WordprocessingDocument.Open(stream, true);
                    if (word.DocumentType != WordprocessingDocumentType.Document)
                        word.ChangeDocumentType(WordprocessingDocumentType.Document);
                }
                else
                {
                    word = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);
                    word.AddMainDocumentPart().Document = new W.Document();
                }
                using (word)
                {
                    MainDocumentPart main = word.MainDocumentPart;
                    main.Document.Body = new DocxWriter(main).WriteBody(document);
                    main.Document.Save();
                }
                File.WriteAllBytes(fileName, stream.ToArray());
            }
        }

        W.Body WriteBody(Document document)
        {
            var body = new W.Body();
            Section[] sections = document.Sections.ToArray();
            for (int i = 0; i < sections.Length; i++)
            {
                Section section = sections[i];
                if (section.Body != null)
                    WriteBlocks(section.Body, body);
                W.SectionProperties properties = section.Properties != null ? (W.SectionProperties)section.Properties.CloneNode(true) : NewSectionProperties();
                if (i == sections.Length - 1)
                {
                    body.AppendChild(properties);
                    continue;
                }
                // Every section but the last ends with a paragraph that holds its properties.
                var last = body.LastChild as W.Paragraph;
                if (last == null)
                    last = body.AppendChild(new W.Paragraph());
                if (last.ParagraphProperties == null)
                    last.ParagraphProperties = new W.ParagraphProperties();
                last.ParagraphProperties.SectionProperties = properties;
            }
            return body;
        }

        static W.SectionProperties NewSectionProperties()
        {
            return new W.SectionProperties(
                new W.PageSize { Width = 11906U, Height = 16838U },
                new W.PageMargin { Top = 1440, Right = 1440U, Bottom = 1440, Left = 1440U, Header = 708U, Footer = 708U, Gutter = 0U });
        }

        void WriteBlocks(CompositeNode container, OpenXmlElement target)
        {
            // Only paragraph and table children are written; any other node in the container is
            // left out of the output, whereas Aspose.Words writes every block-level node of a
            // document.
            foreach (Node node in container)
            {
                if (node is Paragraph)
                    target.AppendChild(WriteParagraph((Paragraph)node));
                else if (node is Table)
                    target.AppendChild(WriteTable((Table)node));
            }
        }

        W.Paragraph WriteParagraph(Paragraph paragraph)
        {
            W.ParagraphProperties properties = paragraph.Properties != null ? (W.ParagraphProperties)paragraph.Properties.CloneNode(true) : new W.ParagraphProperties();
            ParagraphFormat format = paragraph.ParagraphFormat;
            properties.KeepLines = format.KeepTogether ? new W.KeepLines() : null;
            W.JustificationValues justification = W.JustificationValues.Left;
            if (format.Alignment == ParagraphAlignment.Center)
                justification = W.JustificationValues.Center;
            else if (format.Alignment == ParagraphAlignment.Right)
                justification = W.JustificationValues.Right;
            else if (format.Alignment == ParagraphAlignment.Justify)
                justification = W.JustificationValues.Both;
            properties.Justification = new W.Justification { Val = justification };

            var element = new W.Paragraph(properties);
            // Only runs and shapes reach the output paragraph; other inline children are dropped,
            // unlike Aspose.Words, which saves all of a paragraph's inline nodes.
            foreach (Node node in paragraph)
            {
                if (node is Run)
                    element.AppendChild(WriteRun((Run)node));
                else if (node is Shape)
                    element.AppendChild(WriteShape((Shape)node));
            }
            return element;
        }

        static W.Run WriteRun(Run run)
        {
            W.RunProperties properties = run.Properties != null ? (W.RunProperties)run.Properties.CloneNode(true) : new W.RunProperties();
            Font font = run.Font;
            properties.RunFonts = new W.RunFonts { Ascii = font.Name, HighAnsi = font.Name, ComplexScript = font.Name };
            properties.Bold = new W.Bold { Val = font.Bold };
            properties.Italic = new W.Italic { Val = font.Italic };
            properties.Underline = font.Underline ? properties.Underline ?? new W.Underline { Val = W.UnderlineValues.Single } : null;
            properties.Color = new W.Color { Val = font.Color.IsEmpty ? "auto" : string.Format("{0:X2}{1:X2}{2:X2}", font.Color.R, font.Color.G, font.Color.B) };
            properties.FontSize = new W.FontSize { Val = ((int)System.Math.Round(font.Size * 2)).ToString(CultureInfo.InvariantCulture) };

            var element = new W.Run(properties);
            var text = new StringBuilder();
            foreach (char c in run.Text + "\0")
            {
                if (c != '\t' && c != '\v' && c != '\f' && c != '\0')
                {
                    text.Append(c);
                    continue;
                }
                if (text.Length > 0)
                    element.AppendChild(new W.Text(text.ToString()) { Space = SpaceProcessingModeValues.Preserve });
                text.Clear();
                if (c == '\t')
                    element.AppendChild(new W.TabChar());
                else if (c == '\v')
                    element.AppendChild(new W.Break());
                else if (c == '\f')
                    element.AppendChild(new W.Break { Type = W.BreakValues.Page });
            }
            return element;
        }

        W.Run WriteShape(Shape shape)
        {
            ImagePart part = _main.AddImagePart(shape.ContentType ?? "image/png");
            using (var stream = new MemoryStream(shape.ImageBytes))
                part.FeedData(stream);
            int id = ++_pictureId;
            long cx = (long)(shape.Width * EmuPerPoint), cy = (long)(shape.Height * EmuPerPoint);
            string xml = string.Format(CultureInfo.InvariantCulture,
                "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" "
                + "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" "
                + "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                + "<wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\"><wp:extent cx=\"{0}\" cy=\"{1}\"/><wp:docPr id=\"{2}\" name=\"Picture {2}\"/>"
                + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic>"
                + "<pic:nvPicPr><pic:cNvPr id=\"{2}\" name=\"Picture {2}\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + "<pic:blipFill><a:blip r:embed=\"{3}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
                + "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{0}\" cy=\"{1}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>"
                + "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>",
                cx, cy, id, _main.GetIdOfPart(part));
            // Every shape is written as an inline picture stretched to its width and height in
            // points, so no floating position or text wrapping is saved, while Aspose.Words keeps
            // floating shapes floating.
            return new W.Run(new W.Drawing(xml));
        }

        W.Table WriteTable(Table table)
        {
            Row[] rows = table.Children.OfType<Row>().ToArray();
            int columns = rows.Length == 0 ? 1 : rows.Max(r => r.Children.OfType<Cell>().Sum(c => c.Span));
            W.TableProperties properties = table.Properties != null ? (W.TableProperties)table.Properties.CloneNode(true)
                : new W.TableProperties(new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct });
            W.TableGrid grid = table.Grid != null ? (W.TableGrid)table.Grid.CloneNode(true) : new W.TableGrid();
            while (grid.Elements<W.GridColumn>().Count() < columns)
                grid.AppendChild(new W.GridColumn { Width = (9000 / columns).ToString(CultureInfo.InvariantCulture) });

            var element = new W.Table(properties, grid);
            foreach (Row row in rows)
            {
                var rowElement = new W.TableRow();
                if (row.Properties != null)
                    rowElement.AppendChild(row.Properties.CloneNode(true));
                foreach (Cell cell in row.Children.OfType<Cell>())
                    rowElement.AppendChild(WriteCell(cell));
                element.AppendChild(rowElement);
            }
            return element;
        }

        W.TableCell WriteCell(Cell cell)
        {
            W.TableCellProperties properties = cell.Properties != null ? (W.TableCellProperties)cell.Properties.CloneNode(true)
                : new W.TableCellProperties(new W.TableCellWidth { Width = "0", Type = W.TableWidthUnitValues.Auto });
            if (cell.CellFormat.Borders.LineStyle == LineStyle.Single)
            {
                properties.TableCellBorders = new W.TableCellBorders(
                    new W.TopBorder { Val = W.BorderValues.Single, Size = 4U },
                    new W.LeftBorder { Val = W.BorderValues.Single, Size = 4U },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = 4U },
                    new W.RightBorder { Val = W.BorderValues.Single, Size = 4U });
            }
            var element = new W.TableCell(properties);
            WriteBlocks(cell, element);
            // A cell must end with a paragraph.
            if (!(element.LastChild is W.Paragraph))
                element.AppendChild(new W.Paragraph());
            return element;
        }
    }
}
