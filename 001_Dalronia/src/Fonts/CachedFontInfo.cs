/*
 * Describes one font file to the font system, built either by opening the file and recording its
 * metadata into a cache element, or by rebuilding that metadata from the element's attributes when
 * an entry exists and the file is not newer than the cache time. Init subscribes TryLoad to the
 * base class's LoadHandler event, guarded so this happens once. The resulting objects sort by a
 * lazily computed Priority and are equal when their paths match. They open font instances on
 * demand through CreateFont.
 */
namespace Dalronia.Fonts
{
    using Dalronia.Core;
    using Dalronia.Drawing.Fonts;
    using Dalronia.Drawing.Fonts2;
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// Each instance stands for one font file identified by its path. Metadata fields come either
    /// from the opened file or from cached attributes, and font objects are opened only when
    /// CreateFont asks for them.
    /// </summary>
    internal class CachedFontInfo : Dalronia.Drawing.Fonts2.FontInfo
    {
        /// <summary>
        /// Equals and GetHashCode use only this value, so two instances built for the same file
        /// name compare equal.
        /// </summary>
        private string path;
        private string familyName;
        private float stretch;
        private ushort weight;
        private Dalronia.Drawing.Fonts.FontStyle style;
        /// <summary>
        /// Both this field and defaultFont are created lazily by CreateFont, and whichever is made
        /// second is cloned from the first rather than reloading the file. On the fresh-load path
        /// of TryLoad, defaultFont already holds the font opened there.
        /// </summary>
        private FontFile fixedPitchFont;
        private FontFile defaultFont;
        /// <summary>
        /// Zero means Priority has not been computed yet. The getter never stores zero, so the
        /// computation runs at most once per instance.
        /// </summary>
        private int priority;
        /// <summary>
        /// Static and shared by all instances, so the handler registration in Init is done once
        /// rather than once per object.
        /// </summary>
        private static bool initialized;
        /// <summary>
        /// Matched as lowercase substrings of the family name, so a family such as "Arial Narrow"
        /// counts as a match for "arial".
        /// </summary>
        private string[] preferredFamilies = new string[] { "times new roman", "bodoni", "garamonda", "trebuchet", "arial", "verdana", "courier" };
        private bool embeddable = true;
        private bool subsettable = true;
        /// <summary>
        /// Keyed by small byte values. TryLoad pairs keys 1, 2, 5, 3 and 4 with the serif,
        /// sans-serif, monospace, cursive and fantasy score attributes, and unboxes the values as
        /// int.
        /// </summary>
        private Hashtable properties = new Hashtable();
        /// <summary>
        /// These identifiers are obtained once per type from ConfigNode.RegisterName and are used
        /// with the cache element's indexer, SetAttribute and GetAttribute.
        /// </summary>
        private static readonly int FontKey = Dalronia.Core.ConfigNode.RegisterName("font");
        private static readonly int FamilyKey = Dalronia.Core.ConfigNode.RegisterName("family");
        private static readonly int StretchKey = Dalronia.Core.ConfigNode.RegisterName("stretch");
        private static readonly int StyleKey = Dalronia.Core.ConfigNode.RegisterName("style");
        private static readonly int WeightKey = Dalronia.Core.ConfigNode.RegisterName("weight");
        private static readonly int SerifScoreKey = Dalronia.Core.ConfigNode.RegisterName("serif-score");
        private static readonly int SansSerifScoreKey = Dalronia.Core.ConfigNode.RegisterName("sans-serif-score");
        private static readonly int MonospaceScoreKey = Dalronia.Core.ConfigNode.RegisterName("monospace-score");
        private static readonly int CursiveScoreKey = Dalronia.Core.ConfigNode.RegisterName("cursive-score");
        private static readonly int FantasyScoreKey = Dalronia.Core.ConfigNode.RegisterName("fantasy-score");
        private static readonly int EmbedKey = Dalronia.Core.ConfigNode.RegisterName("embed");
        private static readonly int SubsetKey = Dalronia.Core.ConfigNode.RegisterName("subset");

        private CachedFontInfo(Dalronia.Drawing.Fonts2.PseudoFontSettings settings, bool pseudo) : base(settings, pseudo)
        {
        }

        /// <summary>
        /// Subtracting this priority from the other's puts higher priorities first. With this at 1
        /// and other at -1 the result is -2, which places this before other.
        /// </summary>
        public override int CompareTo(Dalronia.Drawing.Fonts2.FontInfo Info)
        {
            if (Info is CachedFontInfo)
            {
                CachedFontInfo other = Info as CachedFontInfo;
                return (other.Priority - this.Priority);
            }
            return -2;
        }

        public override Dalronia.Drawing.Fonts.IFont CreateFont(bool fixedPitch)
        {
            if (fixedPitch)
            {
                // Opened on the first request and reused afterwards. If the non-fixed instance
                // already exists it is cloned so the file is not read again, then the result is
                // marked fixed-pitch.
                if (this.fixedPitchFont == null)
                {
                    if (this.defaultFont != null)
                    {
                        this.fixedPitchFont = this.defaultFont.Clone();
                    }
                    else
                    {
                        this.fixedPitchFont = FontFile.Load(this.path);
                    }
                    this.fixedPitchFont.IsFixedPitch = true;
                }
                return this.fixedPitchFont;
            }
            // Mirrors the fixed-pitch branch for the non-fixed instance and clears IsFixedPitch on
            // whatever was cloned or loaded.
            if (this.defaultFont == null)
            {
                if (this.fixedPitchFont != null)
                {
                    this.defaultFont = this.fixedPitchFont.Clone();
                }
                else
                {
                    this.defaultFont = FontFile.Load(this.path);
                }
                this.defaultFont.IsFixedPitch = false;
            }
            return this.defaultFont;
        }

        public override void Dispose()
        {
            if (this.fixedPitchFont != null)
            {
                this.fixedPitchFont.Close();
            }
            else if (this.defaultFont != null)
            {
                this.defaultFont.Close();
            }
            this.fixedPitchFont = this.defaultFont = null;
        }

        /// <summary>
        /// Only the path counts, so instances for the same file are equal even if their cached
        /// metadata differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            CachedFontInfo other = obj as CachedFontInfo;
            return ((other != null) && other.path.Equals(this.path));
        }

        public override int GetHashCode()
        {
            return this.path.GetHashCode();
        }

        public static void Init()
        {
            // The flag stops TryLoad from being added to the LoadHandler event more than once,
            // which would make the multicast event invoke it repeatedly.
            if (!initialized)
            {
                Dalronia.Drawing.Fonts2.FontInfo.LoadHandler += new Dalronia.Drawing.Fonts2.FontInfo.FontLoadHandler(CachedFontInfo.TryLoad);
                initialized = true;
            }
        }

        /// <summary>
        /// Returns true with info set when metadata could be produced. Returns false with info null
        /// when the font fails to load or any exception occurs. modified becomes true whenever the
        /// entry is rebuilt, even if the load then fails.
        /// </summary>
        public static bool TryLoad(string fileName, Dalronia.Core.ConfigNode.ConfigElement cache, DateTime cacheTime, Dalronia.Core.ConfigNode.ConfigElement options, Dalronia.Drawing.Fonts2.PseudoFontSettings settings, out Dalronia.Drawing.Fonts2.FontInfo info, ref bool modified)
        {
            info = null;
            try
            {
                ConfigNode.ConfigElement element = null;
                if (cache != null)
                {
                    // Looked up with the last argument false, so a missing entry gives null here.
                    element = cache[FontKey, fileName, false];
                }
                // The entry is rebuilt when it is missing or the file's last write time is later
                // than cacheTime. Otherwise its attributes are used as they are.
                if ((element == null) || (File.GetLastWriteTime(fileName) > cacheTime))
                {
                    int num;
                    if (cache != null)
                    {
                        // Fetched again with the last argument true and then cleared, so
                        // attributes from an older entry cannot survive into the new one. When
                        // cache is null, element stays null and every SetAttribute below is
                        // skipped, yet info is still returned.
                        element = cache[FontKey, fileName, true];
                        element.Clear();
                    }
                    CachedFontInfo loaded = new CachedFontInfo(settings, false);
                    loaded.path = fileName;
                    modified = true;
                    FontFile font = FontFile.Load(fileName);
                    if (font == null)
                    {
                        return false;
                    }
                    font.IsFixedPitch = false;
                    loaded.path = fileName;
                    loaded.familyName = font.FamilyName;
                    loaded.stretch = font.Size;
                    loaded.weight = font.UnitsPerEm;
                    loaded.style = font.Style;
                    loaded.properties = (Hashtable)font.Tables.Clone();
                    // The font opened for inspection becomes the default instance, so a later
                    // CreateFont(false) returns it without opening the file again.
                    loaded.defaultFont = font;
                    loaded.subsettable = font.IsSubset;
                    loaded.embeddable = font.IsEmbedded;
                    if (element != null)
                    {
                        element.SetAttribute(FamilyKey, loaded.familyName);
                    }
                    // Values equal to the read path's fallbacks (weight 400, style Normal, stretch
                    // 100, scores 0, embed and subset true) are not written. The read branch
                    // restores them when an attribute is missing or fails to parse.
                    if ((loaded.weight != 400) && (element != null))
                    {
                        element.SetAttribute(WeightKey, FontValueConverter.FormatWeight(loaded.weight));
                    }
                    if ((loaded.style != Dalronia.Drawing.Fonts.FontStyle.Normal) && (element != null))
                    {
                        element.SetAttribute(StyleKey, FontValueConverter.FormatFontStyle(loaded.style));
                    }
                    if ((loaded.stretch != 100f) && (element != null))
                    {
                        element.SetAttribute(StretchKey, FontValueConverter.FormatStretch(loaded.stretch));
                    }
                    // Each score is unboxed as int, so the table must hold an int under the key. A
                    // missing or differently typed value throws and ends in the catch below.
                    if (((num = (int)loaded.properties[(byte)1]) != 0) && (element != null))
                    {
                        element.SetAttribute(SerifScoreKey, num.ToString());
                    }
                    if (((num = (int)loaded.properties[(byte)2]) != 0) && (element != null))
                    {
                        element.SetAttribute(SansSerifScoreKey, num.ToString());
                    }
                    if (((num = (int)loaded.properties[(byte)5]) != 0) && (element != null))
                    {
                        element.SetAttribute(MonospaceScoreKey, num.ToString());
                    }
                    if (((num = (int)loaded.properties[(byte)3]) != 0) && (element != null))
                    {
                        element.SetAttribute(CursiveScoreKey, num.ToString());
                    }
                    if (((num = (int)loaded.properties[(byte)4]) != 0) && (element != null))
                    {
                        element.SetAttribute(FantasyScoreKey, num.ToString());
                    }
                    // IsValid returns the embeddable field, so embed="false" is written exactly
                    // when that flag is false.
                    if (!loaded.IsValid && (element != null))
                    {
                        element.SetAttribute(EmbedKey, "false");
                    }
                    if (!loaded.Subsettable && (element != null))
                    {
                        element.SetAttribute(SubsetKey, "false");
                    }
                    info = loaded;
                    return true;
                }
                // This is the cache-hit path. No file is opened here, so both font fields stay
                // null until CreateFont loads from the path.
                CachedFontInfo cached = new CachedFontInfo(settings, false);
                cached.path = fileName;
                cached.familyName = element.GetAttribute(FamilyKey);
                // A missing or unparsable weight falls back to 400. Style and stretch below fall
                // back the same way, to Normal and 100.
                if (!FontValueConverter.ParseWeight(element.GetAttribute(WeightKey), ref cached.weight))
                {
                    cached.weight = 400;
                }
                if (!FontValueConverter.ParseFontStyle(element.GetAttribute(StyleKey), ref cached.style))
                {
                    cached.style = Dalronia.Drawing.Fonts.FontStyle.Normal;
                }
                if (!FontValueConverter.ParseStretch(element.GetAttribute(StretchKey), ref cached.stretch))
                {
                    cached.stretch = 100f;
                }
                // Scores default to 0 and the embed and subset flags default to true, matching the
                // values the write path leaves out.
                cached.properties[(byte)1] = UnitConverter.ParseInt32(element.GetAttribute(SerifScoreKey), 0);
                cached.properties[(byte)2] = UnitConverter.ParseInt32(element.GetAttribute(SansSerifScoreKey), 0);
                cached.properties[(byte)5] = UnitConverter.ParseInt32(element.GetAttribute(MonospaceScoreKey), 0);
                cached.properties[(byte)3] = UnitConverter.ParseInt32(element.GetAttribute(CursiveScoreKey), 0);
                cached.properties[(byte)4] = UnitConverter.ParseInt32(element.GetAttribute(FantasyScoreKey), 0);
                cached.subsettable = UnitConverter.Parse2(element.GetAttribute(SubsetKey), true);
                cached.embeddable = UnitConverter.Parse2(element.GetAttribute(EmbedKey), true);
                info = cached;
                return true;
            }
            catch
            {
                // Any exception ends here, including one from File.GetLastWriteTime, from loading
                // the font or from a score cast, and info is still null.
                return false;
            }
        }

        public override string Path
        {
            get
            {
                return this.path;
            }
        }

        public override string FamilyName
        {
            get
            {
                return this.familyName;
            }
        }

        public override bool IsValid
        {
            get
            {
                // Reports the embeddable flag, which also controls the embed attribute and the
                // lowest Priority value.
                return this.embeddable;
            }
        }

        public bool Subsettable
        {
            get
            {
                return this.subsettable;
            }
        }

        public override float Rank
        {
            get
            {
                return this.stretch;
            }
        }

        public override int Priority
        {
            get
            {
                // Example: "Times New Roman Bold" lowercases to contain "times new roman", which
                // gives 1, while no match gives -1. A non-subsettable font then drops to -2. A
                // non-embeddable one drops to -3, which overrides -2 because it is checked last.
                if (this.priority == 0)
                {
                    this.priority = -1;
                    int index = 0;
                    while (index < this.preferredFamilies.Length)
                    {
                        if (this.FamilyName.ToLower().IndexOf(this.preferredFamilies[index]) != -1)
                        {
                            this.priority = 1;
                            break;
                        }
                        index++;
                    }
                    if (!this.Subsettable)
                    {
                        this.priority = -2;
                    }
                    if (!this.IsValid)
                    {
                        this.priority = -3;
                    }
                }
                return this.priority;
            }
        }

        public override IDictionary Properties
        {
            get
            {
                // The live table is returned, so a caller that changes it alters this instance's
                // scores.
                return this.properties;
            }
        }

        public override ushort Weight
        {
            get
            {
                return this.weight;
            }
        }

        public override Dalronia.Drawing.Fonts.FontStyle Style
        {
            get
            {
                return this.style;
            }
        }
    }
}
