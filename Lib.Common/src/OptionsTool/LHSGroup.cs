namespace Lib.Common.OptionsTool
{
    /// <summary>
    /// Group of menu items
    /// </summary>
    public class LHSGroup
    {
        /// <summary>
        /// Title of group
        /// </summary>
        public readonly string Title;
        /// <summary>
        /// Items of group
        /// </summary>
        public readonly LHSMenuItem[] Items;

        /// <summary>
        /// Title stays null when this overload is used.
        /// </summary>
        public LHSGroup(params LHSMenuItem[] items) { this.Items = items;  }
        public LHSGroup(string title, params LHSMenuItem[] items) : this(items) { Title = title; }
    }
}
