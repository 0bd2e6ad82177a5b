using System;

namespace AF.Common
{
    /// <summary>
    /// One feature code the user holds for one module; code 0 means the module is licensed.
    /// </summary>
    public class AppFeature
    {
        public Guid App { get; set; }
        public int Feature { get; set; }
    }
}
