/*
 * Builds one output file from several Word templates using Aspose.Words. Each template is loaded,
 * and each replacement field's tag is matched as a case-insensitive regex and handed to a
 * ReplaceEvaluator. The evaluator renders the field's sections (paragraphs, tables, images,
 * charts) into a sub-document and splices it in after the matched node. In Word mode the filled
 * templates are appended into one .docx. Otherwise each is saved as a temporary PDF, and PdfSharp
 * merges their pages into one PDF. The result is written to the temp folder under the title, and
 * its path is returned.
 */
namespace Lib.OSX.PDF
{
    using Lib.Common.PDF;
    using Aspose.Words;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;

    // https://products.aspose.com/words/net/
    // https://docs.aspose.com/display/wordsnet/Ascii+Codes+and+Node+Types
    // https://docs.aspose.com/display/wordsnet/Regex+Find+and+Replace
    public class PDFTool : IPDFTool
    {
        public PDFTool()
        {
        }

        public string CreateDocument(string title, TemplateDocument[] templates, bool wordOnly)
        {
            string path = Path.GetTempPath();
            List<string> list = new List<string>();
            Document document = null;
            for (int i = 0; i < templates.Length; i++)
            {
                TemplateDocument templateDocument = templates[i];
                // Returns null as soon as a template has no file name.
                if (templateDocument.Filename == null)
                    return null;

                Document data2 = new Document(templateDocument.Filename);
                DebugUtils.WriteLine(templateDocument.Filename);
                foreach (ReplacementField field in templateDocument.ReplacementFields)
                {
                    ReplaceEvaluator rplEvaluator = new ReplaceEvaluator(field.Tag, field.Sections, field.PageBreak);
                    // The tag is used as a regex pattern, so any regex metacharacters in it keep
                    // their regex meaning; the evaluator receives each match.
                    data2.Range.Replace(new Regex(field.Tag, RegexOptions.IgnoreCase), rplEvaluator, false);
                }

                if (wordOnly)
                {
                    if (document == null)
                    {
                        // The first filled template becomes the base document; later ones are
                        // appended to it with their own styles kept, in array order.
                        document = data2;
                        continue;
                    }

                    document.AppendDocument(data2, ImportFormatMode.KeepDifferentStyles);
                    continue;
                }

                // Aspose chooses the output format from the .pdf extension; a GUID name keeps
                // temporary files from colliding.
                string fileName = Path.Combine(path, Guid.NewGuid().ToString() + ".pdf");
                data2.Save(fileName);
                list.Add(fileName);
            }
            string newFileName = Path.Combine(path, title + (wordOnly ? ".docx" : ".pdf"));
            // An old file with the same name is deleted; a failed delete is ignored, and the step
            // below then picks another name.
            if (System.IO.File.Exists(newFileName))
            {
                try
                {
                    System.IO.File.Delete(newFileName);
                }
                catch (System.Exception)
                {

                }
            }
            if (System.IO.File.Exists(newFileName))
            {
                // Fallback names: with title "Report" and Report.pdf still present, this tries
                // Report-437.pdf (the current millisecond, 0 to 999), then Report-<guid>.pdf if
                // that also exists.
                newFileName = Path.Combine(path, string.Format("{0}-{1}" + (wordOnly ? ".docx" : ".pdf"), title, DateTime.Now.Millisecond));
                if (System.IO.File.Exists(newFileName))
                {
                    newFileName = Path.Combine(path, string.Format("{0}-{1}" + (wordOnly ? ".docx" : ".pdf"), title, Guid.NewGuid().ToString()));
                }
            }

            if (wordOnly)
            {
                document.Save(newFileName);
                return newFileName;
            }

            PdfSharp.Pdf.PdfDocument document2 = new PdfSharp.Pdf.PdfDocument();
            foreach (string str4 in list)
            {
                // PdfSharp needs Import mode to copy pages into another document; pages are added
                // in template order, and each temporary file is deleted once its pages are copied.
                PdfSharp.Pdf.PdfDocument document3 = PdfSharp.Pdf.IO.PdfReader.Open(str4, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
                for (int j = 0; j < document3.PageCount; j++)
                {
                    document2.AddPage(document3.Pages[j]);
                }
                File.Delete(str4);
            }
            document2.Save(newFileName);
            document2.Close();

            return newFileName;
        }
    }

    internal partial class ReplaceEvaluator : IReplacingCallback
    {
        string _tag;
        /// <summary>
        /// Sections rendered in place of each match, in order.
        /// </summary>
        ReplacementFieldSection[] _replacementFieldSections;
        /// <summary>
        /// When true, a page break is inserted at the match before the rendered content.
        /// </summary>
        bool _pageBreak;

        public ReplaceEvaluator(string tag, ReplacementFieldSection[] replacementFieldSections, bool pageBreak)
        {
            _tag = tag;
            _replacementFieldSections = replacementFieldSections;
            _pageBreak = pageBreak;
        }

        private void ReplaceTag(Node replacementNode, ReplacementFieldSection[] replacementFieldSections, Font font, ReplacingArgs e)
        {
            // Renders every section into a fresh sub-document that starts with the font found at
            // the match, then inserts that sub-document after replacementNode.
            Document subDocument = new Document();
            DocumentBuilder builder = new DocumentBuilder(subDocument);
            builder.Font.Name = font.Name;
            builder.Font.Size = font.Size;

            // insertStopFlag stays true only when every section is a paragraph section; only then
            // can a paragraph be rendered inline.
            bool insertStopFlag = true;
            if (replacementFieldSections != null)
            {
                foreach (ReplacementFieldSection section in replacementFieldSections)
                {
                    if (!(section is ParaReplacementFieldSection))
                    {
                        insertStopFlag = false;
                        break;
                    }
                }
            }
            for (int i = 0; i < replacementFieldSections.Length; i++)
            {
                ReplacementFieldSection section2 = replacementFieldSections[i];
                if (section2 is ParaReplacementFieldSection)
                {
                    ParaReplacementFieldSection para = (ParaReplacementFieldSection)section2;
                    // Example: sections [Para{Title="Total", Body=""}] leave insertStopFlag true
                    // with only one text, so "Total" is appended inline to e.Replacement; with
                    // both title and body, or with any non-paragraph section present, the
                    // paragraph is built as a block in the sub-document.
                    if (((para.Title ?? string.Empty) != string.Empty && (para.Body ?? string.Empty) != string.Empty) || !insertStopFlag)
                    {
                        PrepareParaSubDocument(subDocument, builder, para);
                    }
                    else
                    {
                        string text = !string.IsNullOrEmpty(para.Title) ? para.Title : para.Body;
                        text = text ?? string.Empty;
                        // Text is appended to e.Replacement, so several inline paragraphs join in
                        // order; each newline gets a carriage return after it.
                        e.Replacement += text.Replace("\n", "\n\r");
                    }
                }
                else
                {
                    // Sections are dispatched by runtime type; a section matching none of the four
                    // checks adds nothing.
                    if (section2 is TableReplacementFieldSection)
                    {
                        PrepareTableSubDocument(builder, (TableReplacementFieldSection)section2);
                    }
                    else
                    {
                        if (section2 is ImageReplacementFieldSection)
                        {
                            PrepareImageSubDocument(builder, (ImageReplacementFieldSection)section2);
                        }
                        else
                        {
                            if (section2 is ChartReplacementFieldSection)
                            {
                                PrepareChartSubDocument(builder, (ChartReplacementFieldSection)section2);
                            }
                        }
                    }
                }
            }

            if (_pageBreak)
            {
                // A second builder on the target document places the page break at the matched
                // node, ahead of the content inserted after it.
                DocumentBuilder builder2 = new DocumentBuilder((Document)replacementNode.Document);
                builder2.MoveTo(replacementNode);
                builder2.InsertBreak(BreakType.PageBreak);
            }
            // When every section went inline, the sub-document holds only its default empty
            // paragraph, which InsertSubDocument skips, so nothing extra is inserted.
            InsertSubDocument(replacementNode, subDocument);
        }

        private void PrepareParaSubDocument(Document subDocument, DocumentBuilder builder, ParaReplacementFieldSection para)
        {
            // TrimStart with an empty array trims leading whitespace, so an empty or blank title
            // writes nothing.
            string str = (para.Title ?? string.Empty).TrimStart(new char[0]);
            if (str != string.Empty)
            {
                if (IsRTF(str))
                {
                    // An RTF title is parsed into its own document and appended with this
                    // document's styles instead of the bold formatting below.
                    subDocument.AppendDocument(RtfStringToDocument(str.Trim()), ImportFormatMode.UseDestinationStyles);
                }
                else
                {
                    // Title lines are bold; the body below resets Bold, and both are justified and
                    // kept together on one page.
                    builder.Font.Bold = true;
                    ParagraphFormat paragraphFormat = builder.ParagraphFormat;
                    paragraphFormat.Alignment = ParagraphAlignment.Justify;
                    paragraphFormat.KeepTogether = true;
                    builder.Writeln(str);
                }
            }

            string str2 = (para.Body ?? string.Empty).TrimStart(new char[0]);
            if (str2 != string.Empty)
            {
                if (IsRTF(str2))
                {
                    subDocument.AppendDocument(RtfStringToDocument(str2.Trim()), ImportFormatMode.UseDestinationStyles);
                }
                else
                {
                    builder.Font.Bold = false;
                    ParagraphFormat format2 = builder.ParagraphFormat;
                    format2.Alignment = ParagraphAlignment.Justify;
                    format2.KeepTogether = true;
                    builder.Writeln(str2);
                }
            }
        }

        private void PrepareTableSubDocument(DocumentBuilder builder, TableReplacementFieldSection table)
        {
            // Every cell gets single-line borders; cells are inserted row by row, and EndRow
            // closes each of the Rows rows before EndTable closes the table.
            builder.CellFormat.Borders.LineStyle = LineStyle.Single;
            for (int i = 0; i < table.Rows; i++)
            {
                for (int j = 0; j < table.Columns; j++)
                {
                    TableReplacementFieldSectionCell cell = table[i, j];
                    if (IsRTF(cell.Text ?? string.Empty))
                    {
                        Document subDocument = RtfStringToDocument((cell.Text ?? string.Empty).Trim());
                        // An RTF cell is parsed and its content inserted after the new cell's
                        // first paragraph, skipping the formatting steps below.
                        InsertSubDocument(builder.InsertCell().GetChild(NodeType.Paragraph, 0, true), subDocument);
                    }
                    else
                    {
                        builder.InsertCell();
                        // Bold and font color are builder state: color is set only when cell.Color
                        // is non-null, so otherwise the previous cell's color carries on.
                        builder.Bold = cell.Bold;
                        if (cell.Color != null)
                        {
                            // Only R, G and B are used, so the color is fully opaque.
                            System.Drawing.Color color = System.Drawing.Color.FromArgb(cell.Color.R, cell.Color.G, cell.Color.B);
                            builder.Font.Color = color;
                        }

                        switch (cell.Alignment)
                        {
                            case TableReplacementFieldSectionCell.CellAlignment.Left:
                                builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                                break;
                            case TableReplacementFieldSectionCell.CellAlignment.Center:
                                builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                break;
                            case TableReplacementFieldSectionCell.CellAlignment.Right:
                                builder.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                                break;
                            // Any alignment other than left, center or right is justified.
                            default:
                                builder.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
                                break;
                        }
                        builder.Write(cell.Text ?? string.Empty);
                    }
                }
                builder.EndRow();
            }
            builder.EndTable();
        }

        private void PrepareChartSubDocument(DocumentBuilder builder, ChartReplacementFieldSection chartReplacementFieldSection)
        {
            Lib.Common.PDF.Chart.ChartData chartData = chartReplacementFieldSection.ChartData;
            System.Drawing.Image image = ChartHelpers.CreateChart(chartData, chartReplacementFieldSection.ChartShapeType); 
            if (image != null)
            {
                // Bar charts keep their pixel size; other shapes shrink to 40%, so 1000 by 750
                // pixels becomes 400 by 300 points.
                if (chartReplacementFieldSection.ChartShapeType == Common.PDF.Chart.ChartShapeType.Bar)
                {
                    builder.InsertImage(image);
                }
                else
                {
                    float width = image.Width / 2.5f;
                    float height = image.Height / 2.5f;
                    builder.InsertImage(image, width, height);
                }
            }

            // A line break follows even when no chart image was created.
            builder.InsertBreak(BreakType.LineBreak);
        }

        private void InsertSubDocument(Node insertAfterNode, Document subDocument)
        {
            // The anchor must be a paragraph or table, since the new nodes are inserted as its
            // siblings.
            if (!insertAfterNode.NodeType.Equals(NodeType.Paragraph) && !insertAfterNode.NodeType.Equals(NodeType.Table))
            {
                throw new ArgumentException("The destination node must be either a paragraph or table.");
            }

            // KeepSourceFormatting carries the sub-document's own formatting into the target
            // document.
            NodeImporter importer = new NodeImporter(subDocument, insertAfterNode.Document, ImportFormatMode.KeepSourceFormatting);
            foreach (Section section in subDocument.Sections)
            {
                foreach (Node node2 in section.Body)
                {
                    if (node2.NodeType.Equals(NodeType.Paragraph))
                    {
                        Paragraph paragraph = (Paragraph)node2;
                        // Empty end-of-section paragraphs are skipped so the sub-document's
                        // trailing blank line is not copied.
                        if (paragraph.IsEndOfSection && !paragraph.HasChildNodes)
                        {
                            continue;
                        }
                    }
                    Node node3 = importer.ImportNode(node2, true);
                    insertAfterNode.ParentNode.InsertAfter(node3, insertAfterNode);
                    // Advancing the anchor keeps imported nodes in their original order: inserting
                    // P1 then T1 yields node, P1, T1.
                    insertAfterNode = node3;
                }
            }
        }

        private bool IsRTF(string text)
        {
            // RTF is recognized only by the header substring, found anywhere in the text.
            return text.Contains(@"{\rtf1\");
        }

        private static Document RtfStringToDocument(string rtf)
        {
            // The RTF text is encoded as UTF-8 and loaded from memory; the Document is fully built
            // before the stream is disposed.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(rtf);

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return new Document(stream);
            }
        }

        private void PrepareImageSubDocument(DocumentBuilder builder, ImageReplacementFieldSection image)
        {
            if (image.Image != null)
            {
                // The image must be an OSXImage; its NSImage is converted to a bitmap for Aspose,
                // and a null Image adds nothing.
                builder.InsertImage(PlatformUtils.NSImageToBitmap(((OSXImage)image.Image).Image));
            }
        }
    }
}
