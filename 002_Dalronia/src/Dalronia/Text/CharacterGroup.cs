/*
 * Holds one named character group: its label, kind, child groups and code ranges are fixed at
 * construction. A table is loaded from an embedded resource the first time Table is read, and
 * HasTable reports whether one is expected without loading it.
 */
namespace Dalronia.Text {
    using Dalronia.Collections;
    using System;
    using System.Reflection;

    public class CharacterGroup
    {
        private readonly string encodingName;
        private readonly string displayName;
        private readonly GlyphCode unicodeMapping;
        private readonly string unicodeMappingKey;
        private readonly StringKeyDictionary<CharacterGroup> extendedEncodings;
        private readonly ChainedDictionary<GlyphCode, CharacterGroup> dictionaryCache;
        private readonly StringKeyDictionary<int[]> codePagesCache;
        /// <summary>
        /// Set by the first look-up through Table; tableLoaded records that the look-up happened,
        /// so it runs only once.
        /// </summary>
        private Unicode.HyphenationRegistry.HyphenationLanguage table;
        private bool tableLoaded;

        internal CharacterGroup(string name, string label, GlyphCode kind, string resourcePath, StringKeyDictionary<CharacterGroup> children, ChainedDictionary<GlyphCode, CharacterGroup> childrenByKind, StringKeyDictionary<int[]> ranges)
        {
            this.encodingName = name;
            this.displayName = label;
            this.unicodeMapping = kind;
            this.unicodeMappingKey = resourcePath;
            this.extendedEncodings = children;
            this.dictionaryCache = childrenByKind;
            this.codePagesCache = ranges;
            this.table = null;
            this.tableLoaded = false;
        }

        public string Name
        {
            get
            {
                return this.encodingName;
            }
        }

        public string Label
        {
            get
            {
                return this.displayName;
            }
        }

        public GlyphCode Kind
        {
            get
            {
                return this.unicodeMapping;
            }
        }

        public string ResourcePath
        {
            get
            {
                return this.unicodeMappingKey;
            }
        }

        public StringKeyDictionary<CharacterGroup> Children
        {
            get
            {
                return this.extendedEncodings;
            }
        }

        public ChainedDictionary<GlyphCode, CharacterGroup> ChildrenByKind
        {
            get
            {
                return this.dictionaryCache;
            }
        }

        internal Unicode.HyphenationRegistry.HyphenationLanguage Table
        {
            get
            {
                // Only a resource path starting with '#' names an embedded resource; any other
                // path leaves the table null and not loaded.
                if (!this.tableLoaded && this.unicodeMappingKey.StartsWith("#"))
                {
                    string str = string.Empty;
                    // Takes the first manifest resource name ending with the path after '#', so
                    // '#abc' matches a name ending in 'abc'; if none matches, the empty name is
                    // passed on.
                    foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                    {
                        if (resourceName.EndsWith(this.unicodeMappingKey.Substring(1)))
                        {
                            str = resourceName;
                            break;
                        }
                    }
                    // tableLoaded is set only after Parse returns, so if Parse throws it stays
                    // false and the next read tries again.
                    this.table = Unicode.HyphenationRegistry.HyphenationLanguage.Parse(Assembly.GetExecutingAssembly(), str);
                    this.tableLoaded = true;
                }
                return this.table;
            }
        }

        /// <summary>
        /// True once the table has loaded, or whenever a resource path is set, without loading
        /// anything.
        /// </summary>
        internal bool HasTable
        {
            get
            {
                return (this.tableLoaded || !string.IsNullOrEmpty(this.unicodeMappingKey));
            }
        }

        internal StringKeyDictionary<int[]> Ranges
        {
            get
            {
                return this.codePagesCache;
            }
        }
    }
}
