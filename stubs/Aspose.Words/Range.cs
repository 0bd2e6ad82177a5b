// Stand-in for Aspose.Words (a paid library that can't be had): find and replace by regular expression, where a
// callback decides each replacement.
namespace Aspose.Words
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public enum ReplaceAction
    {
        Replace,
        Skip,
        Stop
    }

    public interface IReplacingCallback
    {
        ReplaceAction Replacing(ReplacingArgs e);
    }

    public class ReplacingArgs
    {
        internal ReplacingArgs(Match match, Node matchNode)
        {
            Match = match;
            MatchNode = matchNode;
            Replacement = string.Empty;
        }

        public Match Match { get; private set; }

        /// <summary>
        /// The run where the match begins; the match starts at its first character, and the run's paragraph is its ParentNode.
        /// </summary>
        public Node MatchNode { get; private set; }

        /// <summary>
        /// The text that replaces the match, empty until the callback sets it. Line ends ("\n", "\r", "\n\r") become line breaks.
        /// </summary>
        public string Replacement { get; set; }
    }

    public class Range
    {
        readonly Document _document;

        internal Range(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Finds the pattern within each paragraph's text and lets the handler replace, skip or stop at each match.
        /// Backward (isForward false) goes from the last match to the first, so content the handler puts after a
        /// paragraph keeps the order of the matches. Paragraphs the handler adds are not searched. Returns the number
        /// of replacements.
        /// </summary>
        public int Replace(Regex pattern, IReplacingCallback handler, bool isForward)
        {
            List<Paragraph> paragraphs = _document.Descendants().OfType<Paragraph>().ToList();
            if (!isForward)
                paragraphs.Reverse();
            int count = 0;
            foreach (Paragraph paragraph in paragraphs)
            {
                if (!IsInDocument(paragraph))
                    continue;
                List<Match> matches = pattern.Matches(TextOf(paragraph)).Cast<Match>().Where(m => m.Length > 0).ToList();
                if (!isForward)
                    matches.Reverse();
                int shift = 0;
                foreach (Match match in matches)
                {
                    int start = match.Index + shift;
                    List<Node> matchNodes = SplitOut(paragraph, start, start + match.Length);
                    var first = matchNodes.OfType<Run>().FirstOrDefault();
                    if (first == null)
                        continue;

                    var args = new ReplacingArgs(match, first);
                    ReplaceAction action = handler.Replacing(args);
                    if (action == ReplaceAction.Stop)
                        return count;
                    if (action == ReplaceAction.Skip || first.ParentNode != paragraph)
                        continue;

                    string replacement = ToBreaks(args.Replacement ?? string.Empty);
                    first.Text = replacement;
                    foreach (Node node in matchNodes)
                    {
                        if (node != first && node.ParentNode == paragraph)
                            paragraph.RemoveChild(node);
                    }
                    if (replacement.Length == 0)
                        paragraph.RemoveChild(first);
                    if (isForward)
                        shift += replacement.Length - match.Length;
                    count++;
                }
            }
            return count;
        }

        internal static string TextOf(Paragraph paragraph)
        {
            var text = new StringBuilder();
            foreach (Node node in paragraph.Children)
            {
                var run = node as Run;
                if (run != null)
                    text.Append(run.Text);
            }
            return text.ToString();
        }

        internal static string ToBreaks(string text)
        {
            return text.Replace("\r\n", "\v").Replace("\n\r", "\v").Replace('\r', '\v').Replace('\n', '\v');
        }

        static bool IsInDocument(Node node)
        {
            while (node.ParentNode != null)
                node = node.ParentNode;
            return node is Document;
        }

        /// <summary>
        /// Splits runs so that the text from start to end is made of whole runs, and returns the nodes holding it.
        /// </summary>
        static List<Node> SplitOut(Paragraph paragraph, int start, int end)
        {
            int from = SplitAt(paragraph, start);
            int to = SplitAt(paragraph, end);
            return paragraph.Children.GetRange(from, to - from);
        }

        static int SplitAt(Paragraph paragraph, int offset)
        {
            int position = 0;
            List<Node> children = paragraph.Children;
            for (int i = 0; i < children.Count; i++)
            {
                var run = children[i] as Run;
                if (run == null)
                {
                    if (position == offset)
                        return i;
                    continue;
                }
                if (position == offset)
                    return i;
                if (offset < position + run.Text.Length)
                {
                    var rest = (Run)run.Clone(false, run.Document);
                    rest.Text = run.Text.Substring(offset - position);
                    run.Text = run.Text.Substring(0, offset - position);
                    paragraph.InsertAfter(rest, run);
                    return i + 1;
                }
                position += run.Text.Length;
            }
            return children.Count;
        }
    }
}
