// Stand-in for Aspose.Words (a paid library that can't be had): a plain PDF renderer through PDFsharp. Each section
// starts an A4 page; paragraphs flow line by line with word wrapping and their alignment, page breaks are honoured,
// tables are drawn as rows of cells (a row is kept on one page) and images inline.
namespace Aspose.Words
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Aspose.Words.Fonts;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;
    using W = DocumentFormat.OpenXml.Wordprocessing;

    internal class PdfRenderer
    {
        /// <summary>
        /// Every page is A4 portrait whatever the section's page size or orientation, unlike
        /// Aspose.Words, which takes each page's size from the section's page setup.
        /// </summary>
        const double PageWidth = 595.28;
        const double PageHeight = 841.89;
        const double DefaultMargin = 72;
        /// <summary>
        /// Tabs jump to the next multiple of 36 points and paragraph tab stops are ignored;
        /// Aspose.Words honours custom tab stops and uses the document's default tab interval
        /// otherwise.
        /// </summary>
        const double TabStop = 36;
        const double CellPadding = 5;
        const double CellPaddingVertical = 2;

        class Item
        {
            public string Text;
            public XFont Font;
            public XBrush Brush;
            public bool Underline;
            public Shape Image;
            public double Width;
            public double Height;
            public bool IsSpace;
        }

        class Line
        {
            public readonly List<Item> Items = new List<Item>();
            public double Width;
            public double Ascent;
            public double Height;
            public bool Broken;
            public bool PageBreak;
            public bool Last;
        }

        readonly PdfDocument _pdf = new PdfDocument();
        readonly Dictionary<string, XFont> _fonts = new Dictionary<string, XFont>();
        readonly Dictionary<byte[], XImage> _images = new Dictionary<byte[], XImage>();
        readonly List<Stream> _imageStreams = new List<Stream>();
        XGraphics _graphics;
        double _y;
        double _top;
        double _bottom;
        // True while content may move on to a new page; false inside table cells.
        bool _flow;

        internal static void Save(Document document, string fileName)
        {
            FolderFontResolver.Register();
            var renderer = new PdfRenderer();
            try
            {
                foreach (Section section in document.Sections)
                    renderer.RenderSection(section);
                if (renderer._graphics != null)
                    renderer._graphics.Dispose();
                if (renderer._pdf.PageCount == 0)
                    renderer._pdf.AddPage().Size = PdfSharp.PageSize.A4;
                renderer._pdf.Save(fileName);
            }
            finally
            {
                foreach (Stream stream in renderer._imageStreams)
                    stream.Dispose();
            }
        }

        void RenderSection(Section section)
        {
            W.PageMargin margin = section.Properties == null ? null : section.Properties.GetFirstChild<W.PageMargin>();
            _top = margin != null && margin.Top != null ? Math.Abs(margin.Top.Value) / 20.0 : DefaultMargin;
            _bottom = PageHeight - (margin != null && margin.Bottom != null ? Math.Abs(margin.Bottom.Value) / 20.0 : DefaultMargin);
            double left = margin != null && margin.Left != null ? margin.Left.Value / 20.0 : DefaultMargin;
            double right = margin != null && margin.Right != null ? margin.Right.Value / 20.0 : DefaultMargin;
            // Each section opens a new page even if its start type is continuous, and only the
            // body is drawn; Aspose.Words honours continuous section starts and renders headers
            // and footers.
            NewPage();
            _flow = true;
            if (section.Body != null)
                RenderBlocks(section.Body, left, PageWidth - left - right, true);
        }

        void NewPage()
        {
            if (_graphics != null)
                _graphics.Dispose();
            PdfPage page = _pdf.AddPage();
            page.Size = PdfSharp.PageSize.A4;
            _graphics = XGraphics.FromPdfPage(page);
            _y = _top;
        }

        void RenderBlocks(CompositeNode container, double x, double width, bool draw)
        {
            foreach (Node node in container)
            {
                if (node is Paragraph)
                    RenderParagraph((Paragraph)node, x, width, draw);
                else if (node is Table)
                    RenderTable((Table)node, x, width, draw);
            }
        }

        void RenderParagraph(Paragraph paragraph, double x, double width, bool draw)
        {
            ParagraphFormat format = paragraph.ParagraphFormat;
            // Left, right and first-line indents are not applied: the paragraph always spans the
            // full width given, whereas Aspose.Words offsets lines by the paragraph's indents.
            List<Line> lines = Layout(paragraph, width);
            if (!_flow || _y > _top)
                _y += format.SpaceBefore;
            double total = lines.Sum(l => l.Height);
            // Keep-together is honoured but keep-with-next and widow control are not, which
            // Aspose.Words both apply when laying out pages.
            if (_flow && format.KeepTogether && _y + total > _bottom && total <= _bottom - _top && _y > _top)
                NewPage();
            foreach (Line line in lines)
            {
                if (_flow && _y + line.Height > _bottom && _y > _top)
                    NewPage();
                if (draw)
                    DrawLine(line, x, width, format.Alignment);
                _y += line.Height;
                if (line.PageBreak && _flow)
                    NewPage();
            }
            _y += format.SpaceAfter;
        }

        void RenderTable(Table table, double x, double width, bool draw)
        {
            Row[] rows = table.Children.OfType<Row>().ToArray();
            int columns = Math.Max(1, rows.Length == 0 ? 1 : rows.Max(r => r.Children.OfType<Cell>().Sum(c => c.Span)));
            double[] grid = GridWidths(table, columns, width);
            bool flow = _flow;
            foreach (Row row in rows)
            {
                Cell[] cells = row.Children.OfType<Cell>().ToArray();
                var lefts = new double[cells.Length];
                var widths = new double[cells.Length];
                int column = 0;
                double left = x;
                for (int i = 0; i < cells.Length; i++)
                {
                    int span = Math.Min(cells[i].Span, columns - column);
                    lefts[i] = left;
                    widths[i] = grid.Skip(column).Take(Math.Max(1, span)).Sum();
                    left += widths[i];
                    column += Math.Max(1, span);
                }

                // A row is measured first, then moved to a new page whole if it does not fit.
                double top = _y;
                double height = 0;
                _flow = false;
                for (int i = 0; i < cells.Length; i++)
                {
                    _y = 0;
                    RenderBlocks(cells[i], 0, Math.Max(1, widths[i] - 2 * CellPadding), false);
                    height = Math.Max(height, _y + 2 * CellPaddingVertical);
                }
                _y = top;
                _flow = flow;
                // A row taller than the remaining space always moves whole to the next page and is
                // never split, while Aspose.Words lets rows break across pages unless the row
                // format forbids it; a row taller than a page runs past the bottom margin here.
                if (_flow && _y + height > _bottom && _y > _top)
                    NewPage();
                top = _y;
                if (draw)
                {
                    _flow = false;
                    for (int i = 0; i < cells.Length; i++)
                    {
                        _y = top + CellPaddingVertical;
                        RenderBlocks(cells[i], lefts[i] + CellPadding, Math.Max(1, widths[i] - 2 * CellPadding), true);
                        // Borders are drawn as a 0.5-point black box on all four sides whenever
                        // the style is not None, ignoring the border colour, width and per-side
                        // settings that Aspose.Words applies.
                        if (cells[i].CellFormat.Borders.LineStyle != LineStyle.None)
                            _graphics.DrawRectangle(new XPen(XColors.Black, 0.5), lefts[i], top, widths[i], height);
                    }
                    _flow = flow;
                }
                _y = top + height;
            }
        }

        static double[] GridWidths(Table table, int columns, double width)
        {
            var grid = new double[columns];
            W.GridColumn[] gridColumns = table.Grid == null ? new W.GridColumn[0] : table.Grid.Elements<W.GridColumn>().ToArray();
            double total = 0;
            for (int i = 0; i < columns && i < gridColumns.Length; i++)
            {
                double twips;
                if (gridColumns[i].Width != null && double.TryParse(gridColumns[i].Width.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out twips))
                    grid[i] = twips / 20;
                total += grid[i];
            }
            if (gridColumns.Length < columns || grid.Any(w => w <= 0))
                return Enumerable.Repeat(width / columns, columns).ToArray();
            double scale = total > width ? width / total : 1;
            return grid.Select(w => w * scale).ToArray();
        }

        /// <summary>
        /// Breaks a paragraph into lines that fit the width.
        /// </summary>
        List<Line> Layout(Paragraph paragraph, double width)
        {
            var lines = new List<Line>();
            var line = new Line();
            XFont lastFont = null;
            foreach (Node node in paragraph)
            {
                var run = node as Run;
                if (run != null)
                {
                    XFont font = GetFont(run.Font);
                    XBrush brush = run.Font.Color.IsEmpty ? XBrushes.Black : new XSolidBrush(XColor.FromArgb(run.Font.Color.R, run.Font.Color.G, run.Font.Color.B));
                    lastFont = font;
                    foreach (string token in Tokens(run.Text))
                    {
                        if (token == "\v" || token == "\f")
                        {
                            line.Broken = true;
                            line.PageBreak = token == "\f";
                            line = Finish(lines, line, font);
                            continue;
                        }
                        var item = new Item { Text = token, Font = font, Brush = brush, Underline = run.Font.Underline, IsSpace = token[0] == ' ' || token == "\t" };
                        if (token == "\t")
                            item.Width = TabStop - line.Width % TabStop;
                        else
                            item.Width = _graphics.MeasureString(token, font).Width;
                        if (item.IsSpace)
                        {
                            // Spaces that end a wrapped line are dropped; so are those that would start the next.
                            if (line.Items.Count > 0 || lines.Count == 0 || lines[lines.Count - 1].Broken)
                                Add(line, item);
                            continue;
                        }
                        if (line.Width + item.Width > width && line.Items.Any(i => !i.IsSpace))
                            line = Finish(lines, line, font);
                        // A word wider than the line is split where it overflows.
                        while (item.Width > width - line.Width && item.Text.Length > 1)
                        {
                            int length = item.Text.Length - 1;
                            while (length > 1 && _graphics.MeasureString(item.Text.Substring(0, length), font).Width > width - line.Width)
                                length--;
                            Add(line, new Item { Text = item.Text.Substring(0, length), Font = font, Brush = brush, Underline = item.Underline, Width = _graphics.MeasureString(item.Text.Substring(0, length), font).Width });
                            line = Finish(lines, line, font);
                            item.Text = item.Text.Substring(length);
                            item.Width = _graphics.MeasureString(item.Text, font).Width;
                        }
                        Add(line, item);
                    }
                    continue;
                }

                var shape = node as Shape;
                if (shape != null)
                {
                    double w = shape.Width, h = shape.Height;
                    double scale = Math.Min(1, Math.Min(width / Math.Max(w, 1), (_bottom - _top) * 0.9 / Math.Max(h, 1)));
                    var item = new Item { Image = shape, Width = w * scale, Height = h * scale };
                    if (line.Items.Any(i => !i.IsSpace) && line.Width + item.Width > width)
                        line = Finish(lines, line, lastFont);
                    Add(line, item);
                }
            }
            line.Last = true;
            Finish(lines, line, lastFont);
            return lines;
        }

        static IEnumerable<string> Tokens(string text)
        {
            var token = new StringBuilder();
            foreach (char c in text)
            {
                bool single = c == '\t' || c == '\v' || c == '\f';
                if (token.Length > 0 && (single || (c == ' ') != (token[0] == ' ')))
                {
                    yield return token.ToString();
                    token.Clear();
                }
                if (single)
                    yield return c.ToString();
                else
                    token.Append(c);
            }
            if (token.Length > 0)
                yield return token.ToString();
        }

        static void Add(Line line, Item item)
        {
            line.Items.Add(item);
            line.Width += item.Width;
        }

        /// <summary>
        /// Ends the line: drops trailing spaces, works out its height and baseline, and returns a new line.
        /// </summary>
        Line Finish(List<Line> lines, Line line, XFont font)
        {
            while (line.Items.Count > 0 && line.Items[line.Items.Count - 1].IsSpace && line.Items[line.Items.Count - 1].Text != "\t")
            {
                line.Width -= line.Items[line.Items.Count - 1].Width;
                line.Items.RemoveAt(line.Items.Count - 1);
            }
            List<XFont> fonts = line.Items.Where(i => i.Image == null).Select(i => i.Font).ToList();
            if (line.Items.Count == 0)
                fonts.Add(font ?? GetFont(new Font()));
            double ascent = 0, descent = 0;
            foreach (XFont itemFont in fonts)
            {
                double height = itemFont.GetHeight();
                XFontMetrics metrics = itemFont.Metrics;
                double itemAscent = height * metrics.Ascent / Math.Max(1, metrics.Ascent + Math.Abs(metrics.Descent));
                ascent = Math.Max(ascent, itemAscent);
                descent = Math.Max(descent, height - itemAscent);
            }
            foreach (Item item in line.Items.Where(i => i.Image != null))
                ascent = Math.Max(ascent, item.Height);
            line.Ascent = ascent;
            // Line height comes from font metrics alone; the paragraph's line spacing is not
            // applied, unlike Aspose.Words.
            line.Height = ascent + descent;
            lines.Add(line);
            return new Line();
        }

        void DrawLine(Line line, double x, double width, ParagraphAlignment alignment)
        {
            double extra = Math.Max(0, width - line.Width);
            double spaceExtra = 0;
            if (alignment == ParagraphAlignment.Center)
                x += extra / 2;
            else if (alignment == ParagraphAlignment.Right)
                x += extra;
            else if (alignment == ParagraphAlignment.Justify && !line.Last && !line.Broken)
            {
                int spaces = line.Items.Count(i => i.IsSpace && i.Text != "\t");
                if (spaces > 0)
                    spaceExtra = extra / spaces;
            }
            double baseline = _y + line.Ascent;
            foreach (Item item in line.Items)
            {
                if (item.Image != null)
                {
                    XImage image = GetImage(item.Image);
                    if (image != null)
                        _graphics.DrawImage(image, x, baseline - item.Height, item.Width, item.Height);
                }
                else if (!item.IsSpace)
                {
                    _graphics.DrawString(item.Text, item.Font, item.Brush, x, baseline);
                    // The underline is always a thin black line, whatever the text colour or
                    // underline style, while Aspose.Words draws it in the run's colour and chosen
                    // style.
                    if (item.Underline)
                        _graphics.DrawLine(new XPen(XColors.Black, 0.5), x, baseline + 1.5, x + item.Width, baseline + 1.5);
                }
                x += item.Width + (item.IsSpace && item.Text != "\t" ? spaceExtra : 0);
            }
        }

        XFont GetFont(Font font)
        {
            string name = string.IsNullOrEmpty(font.Name) ? "Times New Roman" : font.Name;
            double size = font.Size > 0 ? font.Size : 12;
            XFontStyleEx style = font.Bold ? (font.Italic ? XFontStyleEx.BoldItalic : XFontStyleEx.Bold) : (font.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            string key = name + "|" + size + "|" + style;
            XFont result;
            if (!_fonts.TryGetValue(key, out result))
            {
                result = new XFont(name, size, style);
                _fonts.Add(key, result);
            }
            return result;
        }

        /// <summary>
        /// The image of a shape, or null for a format PDFsharp cannot draw.
        /// </summary>
        XImage GetImage(Shape shape)
        {
            XImage image;
            if (_images.TryGetValue(shape.ImageBytes, out image))
                return image;
            try
            {
                var stream = new MemoryStream(shape.ImageBytes, false);
                _imageStreams.Add(stream);
                image = XImage.FromStream(stream);
            }
            catch (Exception)
            {
                image = null;
            }
            _images[shape.ImageBytes] = image;
            return image;
        }
    }
}
