/*
 * A menu item that holds body text plus parallel arrays of button labels and document-producing
 * delegates. The single-button constructor wraps its label and delegate in one-element arrays and
 * forwards to the array constructor, so readers always get arrays.
 */
using Lib.Common.OptionsTool;

namespace App.ITP.Common.Externals
{
    public class LHSDocumentMenuItem : LHSMenuItem, ILHSButtonItem
    {
        public readonly DocumentHelper.DocumentFunction<string>[] GetDocument;

        private readonly string[] _buttonText;

        public string[] ButtonText
        {
            get
            {
                return this._buttonText;
            }
        }

        private readonly string _text;

        public string Text
        {
            get
            {
                return this._text;
            }
        }

        internal LHSDocumentMenuItem(string title, string text, string buttonText, DocumentHelper.DocumentFunction<string> getDocument)
            : this(title, text, new string[]
		{
			buttonText
		}, new DocumentHelper.DocumentFunction<string>[]
		{
			getDocument
		})
        {
        }

        internal LHSDocumentMenuItem(string title, string text, string[] buttonText, DocumentHelper.DocumentFunction<string>[] getDocument)
            : base(title)
        {
            // The arrays are kept as the given references, without copying and without any check
            // that their lengths match.
            this.GetDocument = getDocument;
            this._text = text;
            this._buttonText = buttonText;
        }
    }
}
