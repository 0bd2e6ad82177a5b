namespace AF.Common
{
    /// <summary>
    /// One edition of a module as the dashboard shows it. Every caller passes "feature 0 present"
    /// as the third argument, so Available follows it.
    /// </summary>
    public class Edition
    {
        public Edition(string name, string description, bool trial, IImage icon)
        {
            Name = name;
            Description = description;
            Available = trial;
            Icon = icon;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public bool Available { get; private set; }

        public IImage Icon { get; private set; }
    }
}
