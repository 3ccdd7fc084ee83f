/*
 * Describes one font file for a FontCache: its name, style, weight, stretch, generic attributes,
 * location and whether it may be embedded or subset. Those values are read from a saved font
 * element by the XML Create, or filled in from the opened font by Load. The constructor takes an
 * ID from the owning cache's counter, and equality and hashing rest on that ID alone, not on name
 * or path. The font itself is opened lazily through the Font property, at most once, and Load then
 * overwrites the metadata that came from XML with the font's own values. Save writes the element
 * that the XML Create reads back, leaving default values out. CompareTo orders fonts by Rank and
 * then by name.
 */
using FontSource = Dalronia.ContentFile;
using System;
using System.Xml;
using Dalronia.Binary;
using Dalronia.IO;

namespace Dalronia.Fonts
{
    internal class CachedFont:IEquatable<CachedFont>,IComparable<CachedFont>
    {
        /// <summary>
        /// Lowercase substrings searched for in the lowercased name when Rank is computed; a match
        /// anywhere in the name, such as a name containing arial, gives rank 1.
        /// </summary>
        private static readonly string[] PreferredNames=new string[]{"times new roman","bodoni","garamonda","trebuchet","arial","verdana","courier"};
        /// <summary>
        /// Taken from FontCache.NextId at construction and the only input to Equals and
        /// GetHashCode, so two entries describing the same file are still distinct.
        /// </summary>
        internal int ID;
        internal string name;
        internal FontStyle style;
        internal double stretch;
        internal int weight;
        internal URI path;
        internal bool loaded;
        internal Font font;
        /// <summary>
        /// Zero means not yet computed; the Rank getter fills it in on first use.
        /// </summary>
        internal int rank;
        internal FontAttributeSet attributes=new FontAttributeSet();
        /// <summary>
        /// Both flags default to true. The XML Create clears them only on the exact text False, and
        /// Load replaces them with the font's own permissions.
        /// </summary>
        internal bool embed = true;
        internal bool subset = true;
        /// <summary>
        /// -1 means the path is a single font file; any other value makes Load pick that font out
        /// of a collection file.
        /// </summary>
        internal int collectionIndex = -1;
        internal CachedFont(FontCache cache)
        {
            // Each construction consumes an ID, even when the XML Create later returns null.
            ID = cache.NextId++;
        }
        internal void Load()
        {
            lock(this)
            {
                if(loaded)
                {
                    return;
                }
                // Set before the existence and null checks, so a missing file or a failed open is
                // never retried: later calls return at once and font stays null.
                loaded=true;
                if(!URI.Exists(path))
				{
					return;
				}
                if(collectionIndex==-1)
                    font = Font.Create(path);
                else
                    font = FontCollections.Load(path, collectionIndex);
                if(font==null)
                {
                    return;
                }
                // Values from the font replace any that were read from the cache XML.
                name=font.FontName;
                style=font.Style;
                stretch=font.Stretch;
                weight=font.Weight;
                attributes = font.Generic;
                subset = font.CanSubset;
                embed = font.CanEmbed;
            }
        }
        internal static CachedFont Create(FontSource source,FontCache cache)
        {
            return FontLoader.Load(source, cache);
        }
        public static CachedFont Create(XmlReader reader,OutputStream stream,FontCache cache)
        {
            CachedFont inst=new CachedFont(cache);
            // These defaults match what Save leaves out, so omitted attributes read back as weight
            // 400, normal style and stretch 100.
            inst.weight = 400;
            inst.style = FontStyle.Normal;
            inst.stretch = 100;
            // An element with no attributes yields null.
            if(!reader.MoveToFirstAttribute())
            {
                return null;
            }
            do
            {
                switch(reader.LocalName)
                {
                    case "name":
                        inst.name=reader.Value;
                        break;
                    case "path":
                        inst.path=stream.Create(reader.Value);
                        break;
                    case "stretch":
                        // A value that fails to parse sets stretch to 0 rather than keeping the
                        // default 100; weight behaves the same way.
                        double.TryParse(reader.Value, out inst.stretch);
                        break;
                    case "style":
                        int value;
                        // An unparsable style gives 0, the value that Save treats as the default
                        // and omits.
                        int.TryParse(reader.Value, out value);
                        inst.style=(FontStyle)value;
                        break;
                    case "weight":
                        int.TryParse(reader.Value, out inst.weight);
                        break;
                    case "embed":
                        // bool.ToString gives False, the text Save writes. The comparison is
                        // case-sensitive, so a lowercase false leaves the flag true.
                        if(reader.Value==false.ToString())
                            inst.embed = false;
                        break;
                    case "subset":
                        if(reader.Value==false.ToString())
                            inst.subset = false;
                        break;
                    default:
                        // Any other attribute name is looked up as a generic font attribute. Names
                        // that parse to 0, or values that are not integers, are ignored.
                        FontAttribute attribute=FontAttributeNames.Parse(reader.LocalName);
                        int number;
                        if(attribute!=0&&int.TryParse(reader.Value,out number))
                        {
                            inst.attributes[attribute]=number;
                        }
                        break;
                }
            } while(reader.MoveToNextAttribute());
            // Returns to the element and reads past it, so the reader is beyond this font element
            // whether or not a font is returned.
            reader.MoveToElement();
            reader.Read();
            // A font whose file is no longer present is dropped from the loaded cache.
            if(!URI.Exists(inst.path))
			{
				return null;
			}
            return inst;
        }
        public static CachedFont Create(URI path,FontCache cache)
        {
            return Font.CreateCachedFont(path,cache);
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public FontStyle Style
        {
            get
            {
                return style;
            }
        }
        public int Weight
        {
            get
            {
                return weight;
            }
        }
        public int Rank
        {
            get
            {
                // Computed once and cached, so later changes to name, embed or subset leave it
                // unchanged. The value starts at -1, becomes 1 for a preferred name, -2 without
                // subsetting and -3 without embedding. Later checks override earlier ones, so a
                // preferred font that cannot embed ranks -3.
                if (rank == 0)
                {
                    rank = -1;
                    if (Name != null)
                    {
                        for (int i = 0; i < PreferredNames.Length; i++)
                        {
                            if (Name.ToLower().IndexOf(PreferredNames[i]) != -1)
                            {
                                rank = 1;
                                break;
                            }
                        }
                    }
                    if (!CanSubset)
                        rank = -2;
                    if (!CanEmbed)
                        rank = -3;
                }
                return rank;
            }
        }
        public double Stretch
        {
            get
            {
                return stretch;
            }
        }
        public bool CanEmbed
        {
            get
            {
                return embed;
            }
        }
        public bool CanSubset
        {
            get
            {
                return subset;
            }
        }
        public FontAttributeSet Generic
        {
            get
            {
                return attributes;
            }
        }
        public URI Path
        {
            get
            {
                return path;
            }
        }
        public Font Font
        {
            get
            {
                // Load returns at once after its first call, so this stays null for a font that
                // failed to load.
                if(font==null)
                {
                    Load();
                }
                return font;
            }
        }
        public override bool Equals(object obj)
		{
            return Equals(obj as CachedFont);
		}
        public bool Equals(CachedFont other)
        {
            if(other==null)
            {
                return false;
            }
            return ID==other.ID;
        }
        public override int GetHashCode()
		{
            return ID;
		}
        public void Save(XmlTextWriter writer)
        {
            writer.WriteStartElement("font");
            writer.WriteAttributeString("path",path.Path);
            writer.WriteAttributeString("name", name);
            // Only values that differ from the XML Create defaults are written, so an omitted
            // attribute reads back as the same default.
            if (stretch != 100)
                writer.WriteAttributeString("stretch", stretch.ToString());
            if ((int)style != 0)
                writer.WriteAttributeString("style", ((int)style).ToString());
            if (weight != 400)
                writer.WriteAttributeString("weight", weight.ToString());
            if (!embed)
                writer.WriteAttributeString("embed", false.ToString());
            if (!subset)
                writer.WriteAttributeString("subset", false.ToString());
            // Writes the non-zero generic attribute values 1 through 5 under the names
            // FontAttributeNames gives; the XML Create reads them back through its default case.
            for (int i = 1;  i <= 5 ; i++)
	        {
                FontAttribute attribute=(FontAttribute)i;
                if(attributes[attribute]!=0)
                {
                    writer.WriteAttributeString(FontAttributeNames.GetAttributeName(attribute), this.attributes[attribute].ToString());
                }
	        }
            writer.WriteEndElement();
        }

        public int CompareTo(CachedFont other)
        {
            // The operands are reversed so that higher ranks sort first: this rank 1 against other
            // rank -1 gives -1.CompareTo(1) = -1, placing this font first. Equal ranks fall back
            // to name order.
            int result=other.Rank.CompareTo(this.Rank);
            if(result!=0)
            {
                return result;
            }
            return Name.CompareTo(other.Name);
        }
    }
}
