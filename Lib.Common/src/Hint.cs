namespace Lib.Common
{
    /// <summary>
    /// A titled help text shown beside a row or button; a video or document address may go with it.
    /// </summary>
    public class Hint
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string VideURL { get; set; }
        public string DocumentURL { get; set; }

        public Hint(string title, string text)
        {
            Title = title;
            Text = text;
        }
    }
}
