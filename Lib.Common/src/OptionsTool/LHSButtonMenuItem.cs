namespace Lib.Common.OptionsTool
{
    /// <summary>
    /// Items to use in the Options side panel
    /// </summary>
    public class LHSButtonMenuItem : LHSMenuItem,ILHSButtonItem
    {
        /// <summary>
        /// define the function to call when the button is clicked
        /// </summary>
        public readonly System.Action[] ButtonClickAction;
        /// <summary>
        /// Text to display on button
        /// </summary>
        private readonly string[] _buttonText;
        /// <summary>
        /// Text to display on side of button
        /// </summary>
        private readonly string _text; 
        public string Text { get { return _text; } }
        /// <summary>
        /// Text to display on button
        /// </summary>
        public string[] ButtonText { get { return _buttonText; } }
        /// <summary>
        /// Wraps the single button text and action into one-element arrays, so ButtonText[0] always
        /// pairs with ButtonClickAction[0].
        /// </summary>
        public LHSButtonMenuItem(string title, string text, string buttonText, System.Action buttonClickAction) : this(title, text, new string[] { buttonText }, new System.Action[] { buttonClickAction }) { }
        /// <summary>
        /// The arrays are stored as given, not copied; ButtonText and ButtonClickAction are
        /// expected to be the same length and index-aligned.
        /// </summary>
        public LHSButtonMenuItem(string title, string text, string[] buttonText, System.Action[] buttonClickAction) : base(title)
        {
            _text = text;
            ButtonClickAction = buttonClickAction;
            _buttonText = buttonText;
        }
    }
}
