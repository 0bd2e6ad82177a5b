namespace Lib.OSX.PDF
{
    using Aspose.Words;

    internal partial class ReplaceEvaluator
    {
        /// <summary>
        /// Hands each match to ReplaceTag with the paragraph it sits in and the font of its run.
        /// </summary>
        public ReplaceAction Replacing(ReplacingArgs e)
        {
            ReplaceTag(e.MatchNode.ParentNode, _replacementFieldSections, ((Run)e.MatchNode).Font, e);
            return ReplaceAction.Replace;
        }
    }
}
