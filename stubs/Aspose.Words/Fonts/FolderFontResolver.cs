// Stand-in for Aspose.Words (a paid library that can't be had): gives PDFsharp the TrueType fonts of the folders
// FontSettings was told, else the machine's own fonts (e.g. Debian's DejaVu under /usr/share/fonts).
namespace Aspose.Words.Fonts
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using PdfSharp.Fonts;

    internal class FolderFontResolver : IFontResolver
    {
        static readonly object Sync = new object();
        static Dictionary<string, Face> _faces;
        static readonly Dictionary<string, byte[]> FontData = new Dictionary<string, byte[]>();

        class Face
        {
            public string Path;
            public string Family;
            public bool Bold;
            public bool Italic;
            public bool Standard;
        }

        internal static void Register()
        {
            lock (Sync)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new FolderFontResolver();
            }
        }

        internal static void Reset()
        {
            lock (Sync)
                _faces = null;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            Dictionary<string, Face> faces = Faces();
            string family = FindFamily(faces, (familyName ?? string.Empty).ToLowerInvariant());
            if (family == null)
                return null;

            Face face;
            if (faces.TryGetValue(Key(family, bold, italic), out face))
                return new FontResolverInfo(face.Path);
            foreach (bool[] style in new[] { new[] { bold, false }, new[] { false, italic }, new[] { false, false }, new[] { true, false }, new[] { false, true }, new[] { true, true } })
            {
                if (faces.TryGetValue(Key(family, style[0], style[1]), out face))
                    return new FontResolverInfo(face.Path, bold && !face.Bold, italic && !face.Italic);
            }
            return null;
        }

        public byte[] GetFont(string faceName)
        {
            lock (Sync)
            {
                byte[] data;
                if (!FontData.TryGetValue(faceName, out data))
                {
                    data = File.ReadAllBytes(faceName);
                    FontData[faceName] = data;
                }
                return data;
            }
        }

        static string FindFamily(Dictionary<string, Face> faces, string family)
        {
            var families = new HashSet<string>();
            foreach (Face face in faces.Values)
                families.Add(face.Family);
            if (families.Contains(family))
                return family;

            // Common document fonts that the machine may lack are drawn with a font of the same kind.
            string[] substitutes;
            if (family.Contains("mono") || family.Contains("courier") || family.Contains("consolas"))
                substitutes = new[] { "dejavu sans mono", "liberation mono", "courier new" };
            else if ((family.Contains("serif") && !family.Contains("sans")) || family.Contains("times") || family.Contains("cambria") || family.Contains("georgia") || family.Contains("garamond"))
                substitutes = new[] { "dejavu serif", "liberation serif", "times new roman" };
            else
                substitutes = new[] { "dejavu sans", "liberation sans", "arial", "helvetica" };
            foreach (string substitute in substitutes)
            {
                if (families.Contains(substitute))
                    return substitute;
            }
            foreach (string any in families)
                return any;
            return null;
        }

        static string Key(string family, bool bold, bool italic)
        {
            return family + (bold ? "|b" : "|") + (italic ? "i" : string.Empty);
        }

        static Dictionary<string, Face> Faces()
        {
            lock (Sync)
            {
                if (_faces != null)
                    return _faces;
                var faces = new Dictionary<string, Face>();
                // The told folders come first, so their faces win over the machine's faces of the same name.
                foreach (string folder in FontSettings.FontsFolders)
                    AddFolder(faces, folder, FontSettings.Recursive);
                // The machine's folders are searched even after SetFontsFolders was called, unlike
                // Aspose.Words, where setting fonts folders replaces the default system font
                // source so that only those folders are searched.
                foreach (string folder in MachineFolders())
                    AddFolder(faces, folder, true);
                _faces = faces;
                return faces;
            }
        }

        static IEnumerable<string> MachineFolders()
        {
            yield return "/usr/share/fonts";
            yield return "/usr/local/share/fonts";
            yield return "/Library/Fonts";
            yield return "/System/Library/Fonts";
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!string.IsNullOrEmpty(home))
            {
                yield return Path.Combine(home, ".fonts");
                yield return Path.Combine(home, ".local", "share", "fonts");
                yield return Path.Combine(home, "Library", "Fonts");
            }
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            if (!string.IsNullOrEmpty(windows))
                yield return Path.Combine(windows, "Fonts");
        }

        static void AddFolder(Dictionary<string, Face> faces, string folder, bool recursive)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            string[] files;
            try
            {
                // Only files ending in .ttf are picked up, so OpenType .otf fonts and .ttc
                // collections are never found here, while Aspose.Words also reads those formats.
                files = Directory.GetFiles(folder, "*.ttf", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                return;
            }
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Face face = ReadFace(file);
                if (face == null)
                    continue;
                string key = Key(face.Family, face.Bold, face.Italic);
                Face existing;
                if (!faces.TryGetValue(key, out existing) || (!existing.Standard && face.Standard && existing.Path.StartsWith(folder, StringComparison.Ordinal)))
                    faces[key] = face;
            }
        }

        /// <summary>
        /// Reads the family and style of a TrueType file from its 'name' and 'head' tables.
        /// </summary>
        static Face ReadFace(string path)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                int tables = U16(data, 4);
                int nameOffset = -1, headOffset = -1;
                for (int i = 0; i < tables; i++)
                {
                    int entry = 12 + i * 16;
                    string tag = Encoding.ASCII.GetString(data, entry, 4);
                    if (tag == "name")
                        nameOffset = (int)U32(data, entry + 8);
                    else if (tag == "head")
                        headOffset = (int)U32(data, entry + 8);
                }
                if (nameOffset < 0 || headOffset < 0)
                    return null;

                string family = null, subfamily = null;
                int count = U16(data, nameOffset + 2);
                int strings = nameOffset + U16(data, nameOffset + 4);
                for (int i = 0; i < count; i++)
                {
                    int record = nameOffset + 6 + i * 12;
                    int platform = U16(data, record), language = U16(data, record + 4), nameId = U16(data, record + 6);
                    int length = U16(data, record + 8), offset = strings + U16(data, record + 10);
                    if (nameId != 1 && nameId != 2)
                        continue;
                    string value;
                    if (platform == 3 && language == 0x409)
                        value = Encoding.BigEndianUnicode.GetString(data, offset, length);
                    else if (platform == 1 && language == 0)
                        value = Encoding.ASCII.GetString(data, offset, length);
                    else
                        continue;
                    if (nameId == 1 && (family == null || platform == 3))
                        family = value;
                    if (nameId == 2 && (subfamily == null || platform == 3))
                        subfamily = value;
                }
                if (family == null)
                    return null;

                int macStyle = U16(data, headOffset + 44);
                string sub = (subfamily ?? string.Empty).ToLowerInvariant();
                bool standard = sub == "regular" || sub == "book" || sub == "normal" || sub == "roman" || sub == "bold" || sub == "italic"
                    || sub == "oblique" || sub == "bold italic" || sub == "bold oblique";
                return new Face
                {
                    Path = path,
                    Family = family.ToLowerInvariant(),
                    Bold = (macStyle & 1) != 0,
                    Italic = (macStyle & 2) != 0,
                    Standard = standard
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        static int U16(byte[] data, int offset)
        {
            return (data[offset] << 8) | data[offset + 1];
        }

        static uint U32(byte[] data, int offset)
        {
            return (uint)((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }
    }
}
