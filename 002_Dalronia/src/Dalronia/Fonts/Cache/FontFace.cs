using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using Dalronia.IO;

namespace Dalronia.Fonts.Cache
{
    using FontSource = Dalronia.ContentFile;

    /// <summary>
    /// One face of the font cache (an entry of FontFolder, the record of FontCandidate): the file it
    /// comes from (and its index in a collection file), the name and style the lookup scores, its
    /// generic-family weights and the font itself, loaded on first use. A face is written to the
    /// cache file as a "font" element with FontNameMap's names and read back from it.
    /// </summary>
    internal class FontFace : IComparable<FontFace>
    {
        private static readonly string[] PreferredNames = new string[] { "times new roman", "bodoni", "garamonda", "trebuchet", "arial", "verdana", "courier" };

        private const string IndexAttribute = "index";

        private string name;
        private FontStyle style = FontStyle.Normal;
        private double stretch = 100;
        private int weight = 400;
        private URI location;
        private int faceIndex = -1;
        private bool loaded;
        private Font font;
        private FontMatchWeights generic;
        private bool embed = true;
        private bool subset = true;
        private int quality;

        private FontFace()
        {
        }

        /// <summary>
        /// The face of a font file; null when the file gives no face.
        /// </summary>
        public static FontFace Create(URI uri, FontCache cache)
        {
            Callbacks.FontKey key = Font.TryReadFace(GetSource(uri), null);
            if (key == null)
            {
                return null;
            }
            return Create(key, uri, -1);
        }

        /// <summary>
        /// The face of one of the 14 standard PDF Type1 fonts (FontFolder.GetPdfType1Folder); the
        /// font is built at once and has no file.
        /// </summary>
        public static FontFace Create(GlyphFormat fontId, FontCache cache)
        {
            Type1StandardFont standardFont = new Type1StandardFont((FontNameId)fontId);
            FontFace face = new FontFace();
            face.name = standardFont.FullName;
            face.style = standardFont.Style;
            face.stretch = standardFont.Size;
            face.weight = standardFont.Weight;
            face.generic = standardFont.Generic;
            face.embed = standardFont.Selection.EmbeddingAllowed;
            face.subset = !standardFont.Selection.NoSubsetting;
            face.font = standardFont;
            face.loaded = true;
            return face;
        }

        /// <summary>
        /// Reads a "font" element that Save wrote; values it leaves out keep their defaults. Returns
        /// null when the element has no attributes or its file is gone. The reader is moved past
        /// the element.
        /// </summary>
        public static FontFace Create(XmlReader reader, ResourceResolver resolver, FontCache cache)
        {
            FontFace face = new FontFace();
            if (!reader.MoveToFirstAttribute())
            {
                return null;
            }
            do
            {
                int number;
                switch (reader.LocalName)
                {
                    case FontNameMap.Path:
                        face.location = resolver.Create(reader.Value);
                        break;
                    case FontNameMap.Name:
                        face.name = reader.Value;
                        break;
                    case FontNameMap.Style:
                        if (int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        {
                            face.style = (FontStyle)number;
                        }
                        break;
                    case FontNameMap.StretchAttribute:
                        double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out face.stretch);
                        break;
                    case FontNameMap.WeightAttribute:
                        int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out face.weight);
                        break;
                    case FontNameMap.EmbedAttribute:
                        face.embed = reader.Value != "false";
                        break;
                    case FontNameMap.SubsetAttribute:
                        face.subset = reader.Value != "false";
                        break;
                    case IndexAttribute:
                        if (int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        {
                            face.faceIndex = number;
                        }
                        break;
                }
            }
            while (reader.MoveToNextAttribute());
            reader.MoveToElement();
            reader.Read();
            if (face.location == null || !face.location.CanRead)
            {
                return null;
            }
            return face;
        }

        private static FontFace Create(Callbacks.FontKey key, URI uri, int faceIndex)
        {
            FontFace face = new FontFace();
            face.location = uri;
            face.faceIndex = faceIndex;
            face.name = key.Name;
            face.style = key.style;
            face.stretch = key.size;
            face.weight = key.weight;
            face.generic = key.generic;
            face.embed = key.embeddingAllowed;
            face.subset = !key.noSubsetting;
            return face;
        }

        /// <summary>
        /// A font file the font readers take (they read a FontSource): the path of a file URI, or
        /// the stream of a URI made from a stream.
        /// </summary>
        internal static FontSource GetSource(URI uri)
        {
            FileProvider provider = new FileProvider(false);
            if (uri.IsFile)
            {
                return provider.Create(uri.Path);
            }
            return provider.Create(uri.OpenRead());
        }

        public static bool IsFontFile(URI uri)
        {
            return Font.IsFontFile(GetSource(uri));
        }

        public static bool IsFontCollection(URI uri)
        {
            return Font.IsPfbFile(GetSource(uri));
        }

        /// <summary>
        /// The faces of a font collection file, each with its index in the file; null when the file
        /// is no collection.
        /// </summary>
        public static List<FontFace> LoadCollection(URI uri, FontCache cache)
        {
            List<Callbacks.FontKey> keys = Font.ReadCollection(GetSource(uri), null);
            if (keys == null)
            {
                return null;
            }
            List<FontFace> faces = new List<FontFace>(keys.Count);
            foreach (Callbacks.FontKey key in keys)
            {
                faces.Add(Create(key, uri, key.FaceIndex));
            }
            return faces;
        }

        public string Name
        {
            get { return name; }
        }

        public URI Location
        {
            get { return location; }
        }

        public int Weight
        {
            get { return weight; }
        }

        public FontStyle Style
        {
            get { return style; }
        }

        public double Stretch
        {
            get { return stretch; }
        }

        /// <summary>
        /// The generic-family weights; a face read back from the cache file takes them from its
        /// font.
        /// </summary>
        public FontMatchWeights Generic
        {
            get
            {
                if (generic == null)
                {
                    Font loadedFont = Font;
                    generic = loadedFont != null ? loadedFont.Generic : new FontMatchWeights();
                }
                return generic;
            }
        }

        /// <summary>
        /// Added to the rank of every candidate of this face: 1 for the preferred family names,
        /// -1 for others, -2 when the font may not be subset, -3 when it may not be embedded.
        /// </summary>
        public int Quality
        {
            get
            {
                if (quality == 0)
                {
                    quality = -1;
                    if (name != null)
                    {
                        string lowerName = name.ToLower();
                        for (int i = 0; i < PreferredNames.Length; i++)
                        {
                            if (lowerName.IndexOf(PreferredNames[i]) != -1)
                            {
                                quality = 1;
                                break;
                            }
                        }
                    }
                    if (!subset)
                    {
                        quality = -2;
                    }
                    if (!embed)
                    {
                        quality = -3;
                    }
                }
                return quality;
            }
        }

        public Font Font
        {
            get
            {
                Load();
                return font;
            }
        }

        /// <summary>
        /// Loads the font once; a face whose file cannot be read keeps no font.
        /// </summary>
        private void Load()
        {
            lock (this)
            {
                if (loaded)
                {
                    return;
                }
                loaded = true;
                if (location == null || !location.CanRead)
                {
                    return;
                }
                FontSource source = GetSource(location);
                font = faceIndex == -1 ? Font.Create(source) : FontLoader.GetFont(source, faceIndex);
                if (font != null && name == null)
                {
                    name = font.FullName;
                }
            }
        }

        /// <summary>
        /// Writes the face as a "font" element that Create(XmlReader, ...) reads; values equal to
        /// the defaults are left out. A standard font has no file and is not written.
        /// </summary>
        public void Save(XmlTextWriter writer)
        {
            if (location == null)
            {
                return;
            }
            writer.WriteStartElement(FontNameMap.Font);
            writer.WriteAttributeString(FontNameMap.Path, location.Path);
            if (name != null)
            {
                writer.WriteAttributeString(FontNameMap.Name, name);
            }
            if (style != FontStyle.Normal)
            {
                writer.WriteAttributeString(FontNameMap.Style, ((int)style).ToString(CultureInfo.InvariantCulture));
            }
            if (stretch != 100)
            {
                writer.WriteAttributeString(FontNameMap.StretchAttribute, stretch.ToString(CultureInfo.InvariantCulture));
            }
            if (weight != 400)
            {
                writer.WriteAttributeString(FontNameMap.WeightAttribute, weight.ToString(CultureInfo.InvariantCulture));
            }
            if (!embed)
            {
                writer.WriteAttributeString(FontNameMap.EmbedAttribute, "false");
            }
            if (!subset)
            {
                writer.WriteAttributeString(FontNameMap.SubsetAttribute, "false");
            }
            if (faceIndex != -1)
            {
                writer.WriteAttributeString(IndexAttribute, faceIndex.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Higher quality sorts first, faces of equal quality by name (AllFaces' order).
        /// </summary>
        public int CompareTo(FontFace other)
        {
            int result = other.Quality.CompareTo(Quality);
            if (result != 0)
            {
                return result;
            }
            return string.Compare(Name, other.Name, StringComparison.Ordinal);
        }
    }
}
