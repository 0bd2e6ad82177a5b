namespace Lib.OSX
{
    using System.IO;
    using System.Reflection;

    public static class ResourceLoader
    {
        /// <summary>
        /// Opens the embedded resource of that exact name; null when the assembly has none.
        /// </summary>
        public static Stream GetEmbeddedResourceStream(Assembly assembly, string name)
        {
            return assembly.GetManifestResourceStream(name);
        }
    }
}
