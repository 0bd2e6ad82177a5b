/*
 * Menu item that carries body text, an array of button labels and an array of functions that each
 * produce a string when called. The constructor passes the title to the LHSMenuItem base and keeps
 * the arrays as given, without copying them, so later changes a caller makes to those arrays show
 * through.
 */
using System;
using Lib.Common.OptionsTool;

namespace App.RP.Common.Externals
{
    public class LHSDocumentMenuItem : LHSMenuItem, ILHSButtonItem
    {
        private string[] _buttonText;
        private string _text;
        private Func<string>[] _documentFuncs;
        public string[] ButtonText => _buttonText;

        public string Text => _text;

        public Func<string>[] DocumentFuncs => _documentFuncs;

        public LHSDocumentMenuItem(string title, string text, string[] buttonText, Func<string>[] documentFuncs)
            : base(title)
        {
            _text = text;
            _buttonText = buttonText;
            _documentFuncs = documentFuncs;
        }
    }
}
