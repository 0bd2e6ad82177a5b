/*
 * A menu panel that carries a button title fixed at construction and a Tag slot that callers may
 * set.
 */
using AF.Common;

namespace App.ITP.Common.IllustrationMenuMode
{
    public class IllustrationMenuPanel : IIllustrationMenuPanel
    {
        private readonly string _buttonTitle;

        public string ButtonTitle
        {
            get
            {
                return this._buttonTitle;
            }
        }

        public object Tag
        {
            get;
            set;
        }

        internal IllustrationMenuPanel(string title)
        {
            this._buttonTitle = title;
        }
    }
}
