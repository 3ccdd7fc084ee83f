/*
 * Collects installed font files from the Windows registry, and wraps a Type 1 font that a
 * PostScript interpreter has parsed from a stream so it can be inspected, subset, rendered glyph
 * by glyph and written back out. Type1Font2 runs the interpreter in its constructor, clones the
 * current font dictionary, and caches the Private, FontInfo and CharStrings dictionaries plus
 * embedding rights, version and notice text from it. Subset and EmbedSfnts rewrite entries in that
 * cloned dictionary and set a modified flag. Save then either serializes the dictionary through
 * Type1FontWriter or, if nothing changed, copies the source stream byte for byte.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Dalronia.Fonts {
    /// <summary>
    /// Builds a map from font file path to display name using the system font registry keys.
    /// On platforms other than the two Windows families checked there is no such registry: the map is empty.
    /// </summary>
    public static class InstalledFontFinder {
        /// <summary>
        /// Value names from the Fonts key are kept only if they contain TrueType or OpenType. For
        /// example, a name "Foo Bold (TrueType)" with value "foob.ttf" becomes the key
        /// "&lt;Windows&gt;\Fonts\foob.ttf" with display name "Foo Bold ", which is the text before
        /// the bracket with its trailing space kept. Only .otf, .ttf and .ttc paths are kept, and
        /// the first display name seen for a path wins.
        /// </summary>
        public static Dictionary<string, string> GetInstalledFontFiles() {
            Dictionary<string, string> fontFiles = new Dictionary<string, string>();
            Microsoft.Win32.RegistryKey fontsKey = null;
            Microsoft.Win32.RegistryKey type1FontsKey = null;
            
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                fontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts");
                type1FontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Type 1 Installer\Type 1 Fonts");
            } else if (Environment.OSVersion.Platform == PlatformID.Win32Windows) {
                fontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Fonts");
                type1FontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Type 1 Installer\Type 1 Fonts");
            } else {
                return fontFiles;
            }
            // The Windows folder is taken as the parent of the system folder, and the Fonts path
            // is built from it rather than read from the registry.
            string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string windowsFolder = Directory.GetParent(systemFolder).FullName;
            string fontsFolder = windowsFolder + @"\Fonts\";
            string[] valueNames = fontsKey.GetValueNames();
            string fileName, fontName;
            for (int i = 0; i < valueNames.Length; i++) {
                if (valueNames[i].IndexOf("TrueType") != -1 || valueNames[i].IndexOf("OpenType") != -1) {
                    fileName = fontsKey.GetValue(valueNames[i]).ToString();
                    // Values with no slash or backslash are bare file names and get the Fonts
                    // folder prefixed; anything with a separator is kept as given.
                    if (fileName.IndexOf("/") < 0 && fileName.IndexOf(@"\") < 0) {
                        fileName = fontsFolder + fileName;
                    }
                    int bracketIndex = valueNames[i].IndexOf('(');
                    if (bracketIndex == -1) {
                        fontName = valueNames[i];
                    } else {
                        fontName = valueNames[i].Substring(0, bracketIndex);
                    }
                    // The extension test is case-insensitive through ToLower, but the dictionary
                    // key keeps the original casing, so the duplicate check below is
                    // case-sensitive.
                    string lowerFileName = fileName.ToLower();
                    if (lowerFileName.EndsWith(".otf") || lowerFileName.EndsWith(".ttf") || lowerFileName.EndsWith(".ttc")) {
                        if (!fontFiles.ContainsKey(fileName)) {
                            fontFiles.Add(fileName, fontName);
                        }
                    }
                }
            }
            // The Type 1 key may be absent, in which case only the TrueType and OpenType results
            // are returned.
            if (type1FontsKey == null) {
                return fontFiles;
            }
            foreach (string key in type1FontsKey.GetValueNames()) {
                fontName = key;
                
                // Each Type 1 value is read as a multi-string array and its third element is taken
                // as the file path. Unlike the first loop, no folder is prefixed, no extension is
                // checked, and the whole value name is used as the display name.
                string[] type1Values = type1FontsKey.GetValue(fontName) as string[];
                fileName = type1Values[2];
                
                if (!fontFiles.ContainsKey(fileName)) {
                    fontFiles.Add(fileName, fontName);
                }
            }
            return fontFiles;
        }
    }
}

namespace Dalronia.Fonts {
    class Type1Font2 {
        /// <summary>
        /// Embedding rights start at the default permissions and are overwritten in turn by fsType
        /// and FSType in the top-level dictionary, then by fsType and FSType in FontInfo, so the
        /// last key present wins. The constructor throws if the interpreter's current font is not a
        /// dictionary.
        /// </summary>
        public Type1Font2(Stream radStream) {
            embeddingRights = new FontEmbeddingPermissions();
            this.fontStream = radStream;

            interpreter = new PostScriptInterpreter(radStream);
            fontDictionary = interpreter.CurrentFont().Clone() as PsDictionary;
            
            if (fontDictionary == null) {
                throw new Exception("Incorrect font file");
            }
            if (fontDictionary.ContainsKey("fsType")) {
                embeddingRights = new FontEmbeddingPermissions((short)(fontDictionary["fsType"] as INumericObject).IntValue);
            }
            if (fontDictionary.ContainsKey("FSType")) {
                embeddingRights = new FontEmbeddingPermissions((short)(fontDictionary["FSType"] as INumericObject).IntValue);
            }
            privateDictionary = fontDictionary["Private"] as PsDictionary;
            IFontObject fontInfo = fontDictionary["FontInfo"];
            if (fontInfo != null) {
                fontInfoDictionary = fontInfo as PsDictionary;
                if (fontInfoDictionary.ContainsKey("fsType")) {
                    embeddingRights = new FontEmbeddingPermissions((short)(fontInfoDictionary["fsType"] as INumericObject).IntValue);
                }
                if (fontInfoDictionary.ContainsKey("FSType")) {
                    embeddingRights = new FontEmbeddingPermissions((short)(fontInfoDictionary["FSType"] as INumericObject).IntValue);
                }
                if (fontInfoDictionary.ContainsKey("version")) {
                    // The stored version is "Version " followed by the string form of the FontInfo
                    // version entry.
                    version = "Version " + fontInfoDictionary["version"].ToString();
                }
                if (fontInfoDictionary.ContainsKey("Notice")) {
                    copyright = fontInfoDictionary["Notice"].ToString();
                }
            }
            charStrings = fontDictionary["CharStrings"] as PsDictionary;
            if (charStrings != null) {
                // GlyphCount is set only when CharStrings exists; otherwise it stays zero.
                glyphCount = GlyphNames.Count;
            }
        }
        /// <summary>
        /// Rewinds the source stream and copies its whole length using a single Read call; Save
        /// uses this when the font has not been changed.
        /// </summary>
        private void CopyOriginal(Stream stream) {
            this.fontStream.Seek(0, SeekOrigin.Begin);
            byte[] data = new byte[this.fontStream.Length];
            this.fontStream.Read(data, 0, data.Length);
            stream.Write(data, 0, data.Length);
        }
        public void Close() {
            fontStream.Close();
        }
        public FontEmbeddingPermissions EmbeddingRights {
            get { return embeddingRights; }
        }
        public string Subset(List<int> codes, GlyphEncoding encoding, IFontInfo fontInfo) {
            return Subset(codes, encoding, null, fontInfo );
        }
        /// <summary>
        /// Renames the font and reduces Encoding and CharStrings to the glyphs reached by the given
        /// codes. When no name is given, the prefix comes from Font.CreateSubsetPrefix. The prefix
        /// is prepended to FullName and FontName rather than replacing them, and the method returns
        /// it.
        /// </summary>
        public string Subset(List<int> codes, GlyphEncoding encoding, string newFontName, IFontInfo fontInfo) {
            if (newFontName == null) {
                newFontName = Font.CreateSubsetPrefix(fontInfo);
            }

            modified = true;
            FontState.RenameFont(newFontName);
            if (fontInfoDictionary != null) {
                // Whenever FontInfo exists, this step needs its FullName entry to be a PsString.
                fontInfoDictionary["FullName"] = new PsString(newFontName + (fontInfoDictionary["FullName"] as PsString).Value) as IFontObject;
            }
            if (fontDictionary.ContainsKey("FontName")) {
                string fontName = (fontDictionary["FontName"] as PsName).Value;
                fontDictionary["FontName"] = new PsName(newFontName + fontName, true) as IFontObject;
            }

            // коллекция новых кодировок
            PsArray newEncoding = new PsArray(false);
            // коллекция новых имен глифов
            List<string> newGlyphList = new List<string>();

            // максимальный индекс глифа
            int glyphIndexMax = 0;
            // список индексов глифов для обработки
            List<int> glyphIndexList = new List<int>();

            // найти максимальный индекс глифа и список индексов глифов для обработки
            foreach (int key in codes) {
                // The result of GetUnicodeByCode is used as a slot position in the new encoding
                // list, so it must be non-negative.
                int codeGlyphIndex = encoding.GetUnicodeByCode(key);
                glyphIndexList.Add(codeGlyphIndex);
                glyphIndexMax = Math.Max(codeGlyphIndex, glyphIndexMax);
            }

            // создать новые имена глифов
            int index;
            // For example, codes that map to positions 3 and 65 give an encoding of 66 names. All
            // of them are .notdef except slots 3 and 65, which take the names GlyphNameOf returns
            // for those positions.
            for (index = 0; index <= glyphIndexMax; index++) {
                newGlyphList.Add(".notdef");
            }
            foreach (int glyphIndex in glyphIndexList) {
                newGlyphList[glyphIndex] = encoding.GlyphNameOf(glyphIndex);
            }
            for (index = 0; index <= glyphIndexMax; index++) {
                newEncoding.Add(new PsName(newGlyphList[index], true) as IFontObject);
            }
            fontDictionary["Encoding"] = newEncoding as IFontObject;

            // создать новые определения глифов
            PsDictionary newCharstrings = new PsDictionary();
            int glyphIndexCurrent = 0;
            // Only CharStrings entries whose name appears in the new encoding are kept, in the
            // dictionary's enumeration order. Entries whose value is a PdfInteger are renumbered
            // 0, 1, 2 and so on in that order; any other value is copied unchanged.
            foreach (KeyValuePair<PsName, IFontObject> pair in charStrings) {
                if (newGlyphList.Contains(pair.Key.Value)) {
                    PdfInteger glyphNumber = pair.Value as PdfInteger;
                    if (glyphNumber == null) {
                        newCharstrings.Add(pair.Key, pair.Value);
                    } else {
                        newCharstrings.Add(pair.Key, new PdfInteger(glyphIndexCurrent++));
                    }
                }
            }
            fontDictionary["CharStrings"] = newCharstrings as IFontObject;
            charStrings = newCharstrings;
            // Clearing the cached names makes GlyphNames rebuild from the reduced CharStrings, so
            // GlyphCount matches the subset.
            glyphNames = null;
            glyphCount = GlyphNames.Count;
            return newFontName;
        }
        /// <summary>
        /// When the font is modified, this writes the interpreter's header comments followed by the
        /// edited font dictionary, passing continuation through to the writer. Otherwise the
        /// original bytes are copied verbatim.
        /// </summary>
        public void Save(Stream stream, string continuation) {
            if (modified) {
                Type1FontWriter writer = new Type1FontWriter(stream);
                writer.WriteComments(FontState);
                writer.WriteFontDefinition(fontDictionary, continuation);
            } else {
                CopyOriginal(stream);
            }
        }
        /// <summary>
        /// Always encodes from the current dictionary, whatever the modified flag says; the writer
        /// fills the three lengths through the ref parameters.
        /// </summary>
        public void WriteFontData(Stream stream, FontFlags flags, ref int fontFileLength1, ref int fontFileLength2, ref int fontFileLength3) {
            Type1FontWriter writer = new Type1FontWriter(stream);
            writer.WriteEncryptedFont(fontDictionary, FontState, flags, ref fontFileLength1, ref fontFileLength2, ref fontFileLength3);
        }
        /// <summary>
        /// Subset renames the font through this header, so the comments that Save writes carry the
        /// new name.
        /// </summary>
        public Type1FontHeader FontState {
            get { return interpreter.Comments; }
        }
        public PsDictionary FontDictionary {
            get { return fontDictionary; }
        }
        public IFontObject GetFontEntry(string key) {
            return fontDictionary[key];
        }
        public IFontObject GetFontInfoEntry(string key) {
            if (fontInfoDictionary == null) {
                return null;
            }
            return fontInfoDictionary[key];
        }
        public string Copyright {
            get { return copyright; }
        }
        public string Version {
            get { return version; }
        }
        public IFontObject GetPrivateEntry(string key) {
            return privateDictionary[key];
        }
        public PsString GetCharString(string key) {
            return charStrings[key] as PsString;
        }
        public int GlyphCount {
            get { return glyphCount; }
        }
        /// <summary>
        /// Built lazily and cached, with .notdef first and then every other CharStrings key in
        /// enumeration order. As a result .notdef sits at index 0 exactly once, even when
        /// CharStrings lacks it. Subset resets the cache.
        /// </summary>
        public List<string> GlyphNames {
            get {
                if (glyphNames != null) {
                    return glyphNames;
                }
                glyphNames = new List<string>();
                string notDefName = ".notdef";
                glyphNames.Add(notDefName);
                foreach (IFontObject key in charStrings.Keys) {
                    string itemName = key.ToString();
                    if (itemName != notDefName) {
                        glyphNames.Add(itemName);
                    }
                }
                return glyphNames;
            }
        }
        /// <summary>
        /// Feeds the interpreter the sequence font, glyph name or index, font, procedure name, get,
        /// exec. This fetches the font's BuildGlyph procedure, or BuildChar when BuildGlyph is
        /// absent, and runs it. The GlyphData registered through SetGlyph is filled by that
        /// execution and returned.
        /// </summary>
        public GlyphData BuildCharacter(int index, string glyphName) {
            bool hasBuildGlyph = false;
            if (fontDictionary.ContainsKey(new PsName("BuildGlyph"))) {
                hasBuildGlyph = true;
            }
            GlyphData glyphData = new GlyphData(Rectangle.Empty);
            interpreter.SetGlyph(glyphData);
            interpreter.Execute(fontDictionary);
            string procedureName = "BuildChar";
            if (hasBuildGlyph) {
                interpreter.Execute(new PsName(glyphName));
                procedureName = "BuildGlyph";
            } else {
                interpreter.Execute(new PdfInteger(index));
            }
            interpreter.Execute(fontDictionary);
            interpreter.Execute(new PsName(procedureName));
            interpreter.Execute(new PsName("get"));
            interpreter.Execute(new PsName("exec"));
            return glyphData;
        }

        /// <summary>
        /// Reads the given stream from its start into strings of at most 0xFFFE bytes each and
        /// stores them as the sfnts array. The font is marked modified so that Save writes the
        /// dictionary. For example, a 150000-byte stream read in full chunks gives strings of
        /// 65534, 65534 and 18932 bytes.
        /// </summary>
        public void EmbedSfnts(Stream stream) {
            modified = true;
            stream.Seek(0, SeekOrigin.Begin);
            long streamLength = stream.Length;
            int position = 0;
            int bufferSize = 0xFFFE;
            byte[] data = new byte[bufferSize];
            PsArray sfnts = new PsArray(false);
            while (position < streamLength) {
                int read = stream.Read(data, 0, bufferSize);
                position += read;
                byte[] chunk = new byte[read];
                Array.Copy(data, chunk, read);
                sfnts.Add(new PsString(chunk));
            }
            fontDictionary["sfnts"] = sfnts as IFontObject;
        }
        /// <summary>
        /// This is the source stream; it stays open for CopyOriginal and is closed only by Close.
        /// </summary>
        private Stream fontStream;
        /// <summary>
        /// Set by Subset and EmbedSfnts; Save uses it to choose between rewriting the font and
        /// copying it.
        /// </summary>
        private bool modified;
        private PostScriptInterpreter interpreter;
        private PsDictionary fontDictionary;
        private PsDictionary privateDictionary;
        private PsDictionary fontInfoDictionary;
        private PsDictionary charStrings;
        private int glyphCount;
        /// <summary>
        /// Cache for GlyphNames; null means the list must be rebuilt on next access.
        /// </summary>
        private List<string> glyphNames;
        private FontEmbeddingPermissions embeddingRights;
        private string version;
        private string copyright;
    }
}
