// Stand-in for Aspose.Words (a paid library that can't be had): character, paragraph and cell formatting.
namespace Aspose.Words
{
    using System.Drawing;

    public enum ParagraphAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    public enum LineStyle
    {
        None,
        Single
    }

    public enum BreakType
    {
        LineBreak,
        PageBreak
    }

    public class Font
    {
        internal Font()
        {
            Name = "Times New Roman";
            Size = 12;
        }

        public string Name { get; set; }

        /// <summary>
        /// The size in points.
        /// </summary>
        public double Size { get; set; }

        public bool Bold { get; set; }

        /// <summary>
        /// Color.Empty is the automatic colour (black).
        /// </summary>
        public Color Color { get; set; }

        internal bool Italic { get; set; }

        internal bool Underline { get; set; }

        internal Font Clone()
        {
            return (Font)MemberwiseClone();
        }
    }

    public class ParagraphFormat
    {
        internal ParagraphFormat()
        {
        }

        public ParagraphAlignment Alignment { get; set; }

        /// <summary>
        /// Keeps the paragraph's lines on one page.
        /// </summary>
        public bool KeepTogether { get; set; }

        internal double SpaceBefore { get; set; }

        internal double SpaceAfter { get; set; }

        internal ParagraphFormat Clone()
        {
            return (ParagraphFormat)MemberwiseClone();
        }
    }

    public class CellFormat
    {
        internal CellFormat()
        {
            Borders = new BorderCollection();
        }

        public BorderCollection Borders { get; private set; }

        internal CellFormat Clone()
        {
            return new CellFormat { Borders = { LineStyle = Borders.LineStyle } };
        }
    }

    /// <summary>
    /// The borders of a cell, all four drawn alike.
    /// </summary>
    public class BorderCollection
    {
        internal BorderCollection()
        {
        }

        public LineStyle LineStyle { get; set; }
    }
}
