namespace Lib.Common.OptionsTool
{ 
    /// <summary>
    /// Items to use in the Options side panel
    /// </summary>
    public abstract class LHSMenuItem
    {
        /// <summary>
        /// Text to display as title or description
        /// </summary>
        public readonly string Title;
        /// <summary>
        /// Title is fixed once set; subclasses pass it through base(title).
        /// </summary>
        protected LHSMenuItem(string title) { Title = title;}
    }
}
