/*
 * Pairs a renamable display name with a tag object that is fixed by the internal constructor.
 */
namespace App.ITP.Common.Externals
{
    public class DuplicateOption
    {
        internal readonly object Tag;

        public string Name
        {
            get;
            set;
        }

        internal DuplicateOption(string name, object tag)
        {
            this.Name = name;
            this.Tag = tag;
        }
    }
}
