// Stand-in for Aspose.Words (a paid library that can't be had): the folders that the PDF output takes its fonts from.
namespace Aspose.Words.Fonts
{
    public static class FontSettings
    {
        static string[] _fontsFolders = new string[0];
        static bool _recursive;

        public static void SetFontsFolders(string[] fontFolders, bool recursive)
        {
            _fontsFolders = fontFolders ?? new string[0];
            _recursive = recursive;
            FolderFontResolver.Reset();
        }

        internal static string[] FontsFolders
        {
            get { return _fontsFolders; }
        }

        internal static bool Recursive
        {
            get { return _recursive; }
        }
    }
}
