// Stand-in for Aspose.Words (a paid library that can't be had): a plain RTF reader that keeps text, paragraphs,
// line and page breaks, tabs, font names and sizes, bold, italic, underline and paragraph alignment.
namespace Aspose.Words
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    internal class RtfReader
    {
        // Groups whose text is not document text.
        static readonly HashSet<string> SkippedDestinations = new HashSet<string>
        {
            "colortbl", "stylesheet", "info", "pict", "header", "headerl", "headerr", "headerf", "footer", "footerl", "footerr",
            "footerf", "footnote", "listtable", "listoverridetable", "themedata", "colorschememapping", "latentstyles",
            "datastore", "xmlnstbl", "rsidtbl", "generator", "fldinst", "object", "shp", "nonshppict", "bkmkstart", "bkmkend",
            "pntext", "pntxta", "pntxtb", "filetbl", "revtbl", "mmathPr", "listtext", "falt", "panose", "fname", "private"
        };

        class State
        {
            public bool Skip;
            public bool FontTable;
            public int Font;
            public double Size = 12;
            public bool Bold;
            public bool Italic;
            public bool Underline;
            public int UnicodeSkip = 1;

            public State Copy()
            {
                return (State)MemberwiseClone();
            }
        }

        readonly Document _document;
        readonly string _rtf;
        readonly Dictionary<int, string> _fonts = new Dictionary<int, string>();
        readonly StringBuilder _text = new StringBuilder();
        readonly StringBuilder _fontName = new StringBuilder();
        Encoding _encoding = Encoding.GetEncoding(28591);
        Body _body;
        Paragraph _paragraph;
        State _state = new State();
        ParagraphAlignment _alignment;
        int _position;

        RtfReader(Document document, string rtf)
        {
            _document = document;
            _rtf = rtf;
        }

        internal static void Load(Document document, string rtf)
        {
            new RtfReader(document, rtf).Read();
        }

        void Read()
        {
            // Only this one section is ever made, because \sect is not handled and all text lands
            // in one body; Aspose.Words starts a new Section at each section break.
            var section = new Section(_document);
            _body = new Body(_document);
            section.AppendChild(_body);
            _document.AppendChild(section);
            _paragraph = (Paragraph)_body.AppendChild(new Paragraph(_document, null));

            var stack = new Stack<State>();
            while (_position < _rtf.Length)
            {
                char c = _rtf[_position++];
                if (c == '{')
                {
                    Flush();
                    stack.Push(_state);
                    _state = _state.Copy();
                }
                else if (c == '}')
                {
                    Flush();
                    if (stack.Count == 0)
                        break;
                    if (_state.FontTable && !stack.Peek().FontTable)
                        _fontName.Clear();
                    _state = stack.Pop();
                }
                else if (c == '\\')
                {
                    ReadControl();
                }
                else if (c != '\r' && c != '\n')
                {
                    Append(c);
                }
            }
            Flush();
            _paragraph.ParagraphFormat.Alignment = _alignment;
        }

        void ReadControl()
        {
            if (_position >= _rtf.Length)
                return;
            char c = _rtf[_position];
            if (!char.IsLetter(c))
            {
                _position++;
                if (c == '\'' && _position + 2 <= _rtf.Length)
                {
                    int value;
                    if (int.TryParse(_rtf.Substring(_position, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                        Append(_encoding.GetString(new[] { (byte)value })[0]);
                    _position += 2;
                }
                else if (c == '*')
                    _state.Skip = true;
                else if (c == '~')
                    Append('\u00A0');
                else if (c == '_')
                    Append('-');
                else if (c == '\\' || c == '{' || c == '}')
                    Append(c);
                else if (c == '\r' || c == '\n')
                    EndParagraph();
                return;
            }

            int start = _position;
            while (_position < _rtf.Length && char.IsLetter(_rtf[_position]))
                _position++;
            string word = _rtf.Substring(start, _position - start);
            int numberStart = _position;
            if (_position < _rtf.Length && _rtf[_position] == '-')
                _position++;
            while (_position < _rtf.Length && char.IsDigit(_rtf[_position]))
                _position++;
            int parameter;
            bool hasParameter = int.TryParse(_rtf.Substring(numberStart, _position - numberStart), NumberStyles.Integer, CultureInfo.InvariantCulture, out parameter);
            if (_position < _rtf.Length && _rtf[_position] == ' ')
                _position++;
            Control(word, hasParameter, parameter);
        }

        void Control(string word, bool hasParameter, int parameter)
        {
            if (SkippedDestinations.Contains(word))
            {
                Flush();
                _state.Skip = true;
                return;
            }
            switch (word)
            {
                case "fonttbl":
                    _state.FontTable = true;
                    break;
                case "ansicpg":
                    try
                    {
                        _encoding = Encoding.GetEncoding(parameter);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case "f":
                    if (_state.FontTable)
                        _state.Font = parameter;
                    else
                        SetFormat(() => _state.Font = parameter);
                    break;
                case "fs":
                    SetFormat(() => _state.Size = hasParameter ? parameter / 2.0 : 12);
                    break;
                case "b":
                    SetFormat(() => _state.Bold = !hasParameter || parameter != 0);
                    break;
                case "i":
                    SetFormat(() => _state.Italic = !hasParameter || parameter != 0);
                    break;
                case "ul":
                    SetFormat(() => _state.Underline = !hasParameter || parameter != 0);
                    break;
                case "ulnone":
                    SetFormat(() => _state.Underline = false);
                    break;
                case "plain":
                    SetFormat(() =>
                    {
                        _state.Bold = _state.Italic = _state.Underline = false;
                        _state.Size = 12;
                    });
                    break;
                case "pard":
                    _alignment = ParagraphAlignment.Left;
                    break;
                case "ql":
                    _alignment = ParagraphAlignment.Left;
                    break;
                case "qc":
                    _alignment = ParagraphAlignment.Center;
                    break;
                case "qr":
                    _alignment = ParagraphAlignment.Right;
                    break;
                case "qj":
                    _alignment = ParagraphAlignment.Justify;
                    break;
                case "par":
                // A table row only ends a paragraph, and cells become tabs (below), so no Table,
                // Row or Cell nodes are built; Aspose.Words loads RTF tables as real tables.
                case "row":
                    EndParagraph();
                    break;
                case "line":
                    Append('\v');
                    break;
                case "page":
                    Append('\f');
                    break;
                case "tab":
                case "cell":
                    Append('\t');
                    break;
                case "emdash":
                    Append('\u2014');
                    break;
                case "endash":
                    Append('\u2013');
                    break;
                case "bullet":
                    Append('\u2022');
                    break;
                case "lquote":
                    Append('\u2018');
                    break;
                case "rquote":
                    Append('\u2019');
                    break;
                case "ldblquote":
                    Append('\u201C');
                    break;
                case "rdblquote":
                    Append('\u201D');
                    break;
                case "uc":
                    _state.UnicodeSkip = parameter;
                    break;
                case "u":
                    Append((char)(parameter < 0 ? parameter + 65536 : parameter));
                    SkipFallback();
                    break;
            }
        }

        /// <summary>
        /// Skips the characters that stand in for a \u character in readers that lack Unicode.
        /// </summary>
        void SkipFallback()
        {
            for (int i = 0; i < _state.UnicodeSkip && _position < _rtf.Length; i++)
            {
                if (_rtf[_position] == '\\' && _position + 1 < _rtf.Length && _rtf[_position + 1] == '\'')
                    _position += 4;
                else if (_rtf[_position] == '{' || _rtf[_position] == '}')
                    break;
                else
                    _position++;
            }
        }

        void SetFormat(Action change)
        {
            Flush();
            change();
        }

        void Append(char c)
        {
            if (_state.Skip)
                return;
            if (_state.FontTable)
            {
                if (c == ';')
                {
                    _fonts[_state.Font] = _fontName.ToString().Trim();
                    _fontName.Clear();
                }
                else
                {
                    _fontName.Append(c);
                }
                return;
            }
            _text.Append(c);
        }

        void EndParagraph()
        {
            if (_state.Skip || _state.FontTable)
                return;
            Flush();
            _paragraph.ParagraphFormat.Alignment = _alignment;
            _paragraph = (Paragraph)_body.AppendChild(new Paragraph(_document, null));
        }

        void Flush()
        {
            if (_text.Length == 0)
                return;
            string name;
            var font = new Font
            {
                Name = _fonts.TryGetValue(_state.Font, out name) && name.Length > 0 ? name : "Times New Roman",
                Size = _state.Size,
                Bold = _state.Bold,
                Italic = _state.Italic,
                Underline = _state.Underline
            };
            _paragraph.AppendChild(new Run(_document, _text.ToString(), font));
            _text.Clear();
        }
    }
}
