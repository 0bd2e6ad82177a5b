// Stand-in for Aspose.Words (a paid library that can't be had): reads a .docx body into the node tree through
// DocumentFormat.OpenXml, working out each run's font and each paragraph's format from direct formatting, styles,
// document defaults and the theme.
namespace Aspose.Words
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using A = DocumentFormat.OpenXml.Drawing;
    using W = DocumentFormat.OpenXml.Wordprocessing;
    using WP = DocumentFormat.OpenXml.Drawing.Wordprocessing;

    /// <summary>
    /// Only the body of the main document part is read into nodes. Headers, footers, footnotes and
    /// comments get no nodes here, whereas Aspose.Words loads headers and footers as HeaderFooter
    /// nodes of each section.
    /// </summary>
    internal class DocxReader
    {
        const double EmuPerPoint = 12700;

        readonly Document _document;
        readonly MainDocumentPart _main;
        readonly Dictionary<string, W.Style> _styles = new Dictionary<string, W.Style>();
        readonly string _defaultParagraphStyle;
        readonly W.RunPropertiesBaseStyle _defaultRun;
        readonly W.ParagraphPropertiesBaseStyle _defaultParagraph;
        readonly string _minorFont;
        readonly string _majorFont;
        Section _section;

        DocxReader(Document document, MainDocumentPart main)
        {
            _document = document;
            _main = main;
            W.Styles styles = main.StyleDefinitionsPart != null ? main.StyleDefinitionsPart.Styles : null;
            if (styles != null)
            {
                foreach (W.Style style in styles.Elements<W.Style>())
                {
                    if (style.StyleId != null && !_styles.ContainsKey(style.StyleId.Value))
                        _styles.Add(style.StyleId.Value, style);
                    if (style.Type != null && style.Type.Value == W.StyleValues.Paragraph && style.Default != null && style.Default.Value)
                        _defaultParagraphStyle = style.StyleId;
                }
                W.DocDefaults defaults = styles.DocDefaults;
                if (defaults != null)
                {
                    _defaultRun = defaults.RunPropertiesDefault == null ? null : defaults.RunPropertiesDefault.RunPropertiesBaseStyle;
                    _defaultParagraph = defaults.ParagraphPropertiesDefault == null ? null : defaults.ParagraphPropertiesDefault.ParagraphPropertiesBaseStyle;
                }
            }
            A.FontScheme fonts = main.ThemePart != null && main.ThemePart.Theme != null && main.ThemePart.Theme.ThemeElements != null
                ? main.ThemePart.Theme.ThemeElements.FontScheme : null;
            if (fonts != null)
            {
                _minorFont = fonts.MinorFont != null && fonts.MinorFont.LatinFont != null ? fonts.MinorFont.LatinFont.Typeface : null;
                _majorFont = fonts.MajorFont != null && fonts.MajorFont.LatinFont != null ? fonts.MajorFont.LatinFont.Typeface : null;
            }
        }

        internal static void Load(Document document, byte[] package)
        {
            using (var stream = new MemoryStream(package, false))
            using (WordprocessingDocument word = WordprocessingDocument.Open(stream, false))
            {
                MainDocumentPart main = word.MainDocumentPart;
                if (main == null || main.Document == null || main.Document.Body == null)
                    return;
                var reader = new DocxReader(document, main);
                reader.ReadBody(main.Document.Body);
            }
        }

        void ReadBody(W.Body body)
        {
            StartSection();
            ReadBlocks(body, _section.Body);
            W.SectionProperties last = body.Elements<W.SectionProperties>().LastOrDefault();
            if (last != null)
                _section.Properties = (W.SectionProperties)last.CloneNode(true);
            if (!_section.Body.HasChildNodes)
                _section.Body.AppendChild(new Paragraph(_document, null));
        }

        void StartSection()
        {
            _section = new Section(_document);
            _section.AppendChild(new Body(_document));
            _document.AppendChild(_section);
        }

        void ReadBlocks(OpenXmlElement container, CompositeNode target)
        {
            // Only paragraphs, tables, and the content of block-level content controls and custom
            // XML are read. Any other block element is skipped.
            foreach (OpenXmlElement element in container.Elements())
            {
                if (element is W.Paragraph)
                {
                    var paragraph = (W.Paragraph)element;
                    target.AppendChild(ReadParagraph(paragraph));
                    W.SectionProperties sectionEnd = paragraph.ParagraphProperties == null ? null : paragraph.ParagraphProperties.SectionProperties;
                    // A paragraph holding section properties ends its section.
                    if (sectionEnd != null && target == _section.Body)
                    {
                        _section.Properties = (W.SectionProperties)sectionEnd.CloneNode(true);
                        StartSection();
                        target = _section.Body;
                    }
                }
                else if (element is W.Table)
                {
                    target.AppendChild(ReadTable((W.Table)element));
                }
                else if (element is W.SdtBlock || element is W.SdtContentBlock || element is W.CustomXmlBlock)
                {
                    ReadBlocks(element, target);
                    // A section may have ended inside the control; what follows goes to the new one.
                    if (target is Body)
                        target = _section.Body;
                }
            }
        }

        Paragraph ReadParagraph(W.Paragraph element)
        {
            W.ParagraphProperties properties = element.ParagraphProperties;
            string styleId = properties?.ParagraphStyleId?.Val?.Value ?? _defaultParagraphStyle;

            var format = new ParagraphFormat();
            var justification = FindParagraph<W.Justification>(properties, styleId);
            if (justification != null && justification.Val != null)
            {
                W.JustificationValues value = justification.Val.Value;
                // In this stub, Distribute is read as Justify, while Aspose.Words keeps it as its
                // own Distributed alignment.
                if (value == W.JustificationValues.Center)
                    format.Alignment = ParagraphAlignment.Center;
                else if (value == W.JustificationValues.Right || value == W.JustificationValues.End)
                    format.Alignment = ParagraphAlignment.Right;
                else if (value == W.JustificationValues.Both || value == W.JustificationValues.Distribute)
                    format.Alignment = ParagraphAlignment.Justify;
            }
            format.KeepTogether = IsOn(FindParagraph<W.KeepLines>(properties, styleId));
            // Only space before and after are taken from the spacing element. Line spacing is not
            // read, while Aspose.Words keeps it in ParagraphFormat.LineSpacing.
            var spacing = FindParagraph<W.SpacingBetweenLines>(properties, styleId);
            if (spacing != null)
            {
                format.SpaceBefore = Twips(spacing.Before);
                format.SpaceAfter = Twips(spacing.After);
            }

            var paragraph = new Paragraph(_document, format);
            if (properties != null)
            {
                paragraph.Properties = (W.ParagraphProperties)properties.CloneNode(true);
                paragraph.Properties.RemoveAllChildren<W.SectionProperties>();
            }
            ReadInlines(element, paragraph, styleId);
            return paragraph;
        }

        void ReadInlines(OpenXmlElement container, Paragraph paragraph, string paragraphStyle)
        {
            foreach (OpenXmlElement element in container.Elements())
            {
                // Field characters, field codes and deleted runs are not read, so a complex field
                // leaves only the text of its result runs. Aspose.Words keeps fields as
                // FieldStart, FieldSeparator and FieldEnd nodes, and keeps tracked deletions as
                // revisions.
                if (element is W.Run)
                    ReadRun((W.Run)element, paragraph, paragraphStyle);
                else if (element is W.Hyperlink || element is W.SdtRun || element is W.SdtContentRun || element is W.InsertedRun
                    || element is W.SimpleField || element is W.CustomXmlRun)
                    ReadInlines(element, paragraph, paragraphStyle);
            }
        }

        void ReadRun(W.Run element, Paragraph paragraph, string paragraphStyle)
        {
            W.RunProperties properties = element.RunProperties;
            string runStyle = properties?.RunStyle?.Val?.Value;
            Font font = ReadFont(properties, runStyle, paragraphStyle);
            var text = new StringBuilder();
            Action flush = () =>
            {
                if (text.Length == 0)
                    return;
                var run = new Run(_document, text.ToString(), font.Clone());
                if (properties != null)
                    run.Properties = (W.RunProperties)properties.CloneNode(true);
                paragraph.AppendChild(run);
                text.Clear();
            };
            foreach (OpenXmlElement child in element.Elements())
            {
                if (child is W.Text)
                    text.Append(child.InnerText);
                else if (child is W.TabChar)
                    text.Append('\t');
                else if (child is W.Break)
                    text.Append(((W.Break)child).Type != null && ((W.Break)child).Type.Value == W.BreakValues.Page ? '\f' : '\v');
                else if (child is W.CarriageReturn)
                    text.Append('\v');
                else if (child is W.NoBreakHyphen)
                    text.Append('-');
                else if (child is W.Drawing)
                {
                    flush();
                    Shape shape = ReadDrawing((W.Drawing)child);
                    if (shape != null)
                        paragraph.AppendChild(shape);
                }
            }
            flush();
        }

        Shape ReadDrawing(W.Drawing drawing)
        {
            // Only a drawing with an embedded picture becomes a node, sized by its extent. A
            // drawing without one, such as a chart or a text box, is dropped, while Aspose.Words
            // loads those as Shape nodes too.
            A.Blip blip = drawing.Descendants<A.Blip>().FirstOrDefault();
            WP.Extent extent = drawing.Descendants<WP.Extent>().FirstOrDefault();
            if (blip == null || blip.Embed == null || extent == null)
                return null;
            OpenXmlPart part;
            if (!_main.TryGetPartById(blip.Embed.Value, out part))
                return null;
            using (Stream stream = part.GetStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new Shape(_document, memory.ToArray(), part.ContentType, (extent.Cx?.Value ?? 0) / EmuPerPoint, (extent.Cy?.Value ?? 0) / EmuPerPoint);
            }
        }

        Table ReadTable(W.Table element)
        {
            var table = new Table(_document);
            W.TableProperties properties = element.GetFirstChild<W.TableProperties>();
            if (properties != null)
                table.Properties = (W.TableProperties)properties.CloneNode(true);
            W.TableGrid grid = element.GetFirstChild<W.TableGrid>();
            if (grid != null)
                table.Grid = (W.TableGrid)grid.CloneNode(true);
            string styleId = properties?.TableStyle?.Val?.Value;
            bool tableBorders = HasBorders(properties == null ? null : properties.TableBorders)
                || HasBorders(FromStyles(styleId, s => s.StyleTableProperties == null ? null : s.StyleTableProperties.TableBorders));

            foreach (W.TableRow rowElement in element.Elements<W.TableRow>())
            {
                var row = new Row(_document);
                if (rowElement.TableRowProperties != null)
                    row.Properties = (W.TableRowProperties)rowElement.TableRowProperties.CloneNode(true);
                foreach (W.TableCell cellElement in rowElement.Elements<W.TableCell>())
                {
                    W.TableCellProperties cellProperties = cellElement.TableCellProperties;
                    var cell = new Cell(_document, null);
                    if (cellProperties != null)
                        cell.Properties = (W.TableCellProperties)cellProperties.CloneNode(true);
                    bool borders = cellProperties != null && cellProperties.TableCellBorders != null ? HasBorders(cellProperties.TableCellBorders) : tableBorders;
                    // This stub reduces each cell's borders to one line style, single or none. It
                    // takes that style from the cell's own borders, or else from the table's or
                    // its style's. Aspose.Words keeps the style, width and color of each side.
                    cell.CellFormat.Borders.LineStyle = borders ? LineStyle.Single : LineStyle.None;
                    ReadBlocks(cellElement, cell);
                    if (!cell.HasChildNodes)
                        cell.AppendChild(new Paragraph(_document, null));
                    row.AppendChild(cell);
                }
                table.AppendChild(row);
            }
            return table;
        }

        static bool HasBorders(OpenXmlElement borders)
        {
            if (borders == null)
                return false;
            foreach (W.BorderType border in borders.Elements<W.BorderType>())
            {
                if (border.Val != null && border.Val.Value != W.BorderValues.None && border.Val.Value != W.BorderValues.Nil)
                    return true;
            }
            return false;
        }

        Font ReadFont(W.RunProperties properties, string runStyle, string paragraphStyle)
        {
            var font = new Font();
            W.RunFonts fonts = FindRun<W.RunFonts>(properties, runStyle, paragraphStyle);
            if (fonts != null)
            {
                string name = fonts.Ascii != null ? fonts.Ascii.Value : fonts.HighAnsi != null ? fonts.HighAnsi.Value : null;
                if (name == null && fonts.AsciiTheme != null)
                    name = fonts.AsciiTheme.Value == W.ThemeFontValues.MajorAscii || fonts.AsciiTheme.Value == W.ThemeFontValues.MajorHighAnsi ? _majorFont : _minorFont;
                if (!string.IsNullOrEmpty(name))
                    font.Name = name;
            }
            W.FontSize size = FindRun<W.FontSize>(properties, runStyle, paragraphStyle);
            double halfPoints;
            // Word's own default is 10 points when nothing says otherwise.
            font.Size = size != null && double.TryParse(size.Val, NumberStyles.Float, CultureInfo.InvariantCulture, out halfPoints) ? halfPoints / 2 : 10;
            font.Bold = IsOn(FindRun<W.Bold>(properties, runStyle, paragraphStyle));
            font.Italic = IsOn(FindRun<W.Italic>(properties, runStyle, paragraphStyle));
            W.Underline underline = FindRun<W.Underline>(properties, runStyle, paragraphStyle);
            font.Underline = underline != null && underline.Val != null && underline.Val.Value != W.UnderlineValues.None;
            W.Color color = FindRun<W.Color>(properties, runStyle, paragraphStyle);
            int rgb;
            if (color != null && color.Val != null && color.Val.Value != "auto" && int.TryParse(color.Val.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                font.Color = System.Drawing.Color.FromArgb(255, (rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
            return font;
        }

        T FindRun<T>(W.RunProperties properties, string runStyle, string paragraphStyle) where T : OpenXmlElement
        {
            return (properties == null ? null : properties.GetFirstChild<T>())
                ?? FromStyles(runStyle, s => s.StyleRunProperties == null ? null : s.StyleRunProperties.GetFirstChild<T>())
                ?? FromStyles(paragraphStyle, s => s.StyleRunProperties == null ? null : s.StyleRunProperties.GetFirstChild<T>())
                ?? (_defaultRun == null ? null : _defaultRun.GetFirstChild<T>());
        }

        T FindParagraph<T>(W.ParagraphProperties properties, string paragraphStyle) where T : OpenXmlElement
        {
            return (properties == null ? null : properties.GetFirstChild<T>())
                ?? FromStyles(paragraphStyle, s => s.StyleParagraphProperties == null ? null : s.StyleParagraphProperties.GetFirstChild<T>())
                ?? (_defaultParagraph == null ? null : _defaultParagraph.GetFirstChild<T>());
        }

        /// <summary>
        /// The first value found along a style and the styles it is based on.
        /// </summary>
        T FromStyles<T>(string styleId, Func<W.Style, T> get) where T : class
        {
            var seen = new HashSet<string>();
            W.Style style;
            while (styleId != null && seen.Add(styleId) && _styles.TryGetValue(styleId, out style))
            {
                T value = get(style);
                if (value != null)
                    return value;
                styleId = style.BasedOn?.Val?.Value;
            }
            return null;
        }

        static bool IsOn(W.OnOffType element)
        {
            return element != null && (element.Val == null || element.Val.Value);
        }

        static double Twips(StringValue value)
        {
            double twips;
            return value != null && double.TryParse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out twips) ? twips / 20 : 0;
        }
    }
}
