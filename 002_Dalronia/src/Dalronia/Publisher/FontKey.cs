using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Dalronia.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// The standard 14 PDF Type1 fonts, in the order of Type1Font's font names. The font cache
	/// adds one face for each value from 0 to 13.
	/// </summary>
	internal enum FontNameId
	{
		TimesRoman = 0,
		TimesBold = 1,
		TimesItalic = 2,
		TimesBoldItalic = 3,
		Helvetica = 4,
		HelveticaBold = 5,
		HelveticaOblique = 6,
		HelveticaBoldOblique = 7,
		Courier = 8,
		CourierBold = 9,
		CourierOblique = 10,
		CourierBoldOblique = 11,
		Symbol = 12,
		ZapfDingbats = 13
	}
}

namespace Dalronia.Fonts.Callbacks
{
	using FileItem = Dalronia.ContentFile;

	/// <summary>
	/// One face of the font cache: the file (and index in a collection file) it comes from, the
	/// names and style that the matching scores, and the font itself, loaded on first use. A face
	/// is written to the cache file as a "font" element and read back from it.
	/// </summary>
	public class FontKey : IComparable<FontKey>
	{
		internal string name;
		internal string faceName;
		internal FontStyle style;
		internal double size = 100;
		internal int weight = 400;
		internal FileItem source;
		internal int faceIndex;
		internal bool loaded;
		internal Font font;
		// 0: a font file, 1: a face of a collection file, 2: a standard Type1 font.
		internal int sourceKind;
		internal FontMatchWeights generic;
		internal bool embeddingAllowed;
		internal bool noSubsetting;
		internal double preference;
		private readonly FaceOptions options;

		internal FontKey(FaceOptions options)
		{
			this.options = options;
		}

		/// <summary>
		/// The name the index is built on: the full face name when the file gives one, else the
		/// family name.
		/// </summary>
		public string Name
		{
			get { return name ?? faceName; }
		}

		internal string FaceName
		{
			get { return faceName; }
			set { faceName = value; }
		}

		internal FileItem Source
		{
			get { return source; }
		}

		internal int FaceIndex
		{
			get { return faceIndex; }
			set
			{
				faceIndex = value;
				sourceKind = 1;
			}
		}

		internal int Weight
		{
			get { return weight; }
		}

		internal FontStyle Style
		{
			get { return style; }
		}

		/// <summary>The width of the face in percent of normal (100).</summary>
		internal double Size
		{
			get { return size; }
		}

		/// <summary>
		/// The generic-family weights. A face read back from the cache file has none: its file is
		/// read again for them; a face without a readable file gets empty weights.
		/// </summary>
		internal FontMatchWeights Generic
		{
			get
			{
				if (generic == null && source != null)
				{
					FontKey read = null;
					if (sourceKind == 1)
					{
						List<FontKey> faces = Font.ReadCollection(source, options);
						if (faces != null)
							read = faces.Find(delegate(FontKey face) { return face.faceIndex == faceIndex; });
					}
					else
						read = Font.TryReadFace(source, options);
					if (read != null)
						generic = read.generic;
				}
				if (generic == null)
					generic = new FontMatchWeights();
				return generic;
			}
		}

		/// <summary>Added to every score of the face when fonts are matched.</summary>
		internal double Preference
		{
			get { return preference; }
		}

		internal Font Font
		{
			get
			{
				Load();
				return font;
			}
		}

		/// <summary>
		/// Loads the font program once. A face without a file (a standard font) keeps the font it
		/// was created with; names the file does not give are taken from the font.
		/// </summary>
		internal void Load()
		{
			if (loaded)
				return;
			loaded = true;
			if (source == null)
				return;
			font = sourceKind == 1 ? FontLoader.GetFont(source, faceIndex) : Font.Create(source);
			if (font != null && faceName == null)
				faceName = font.FontName;
		}

		internal static FontKey Create(FileItem file, FaceOptions options)
		{
			return Font.TryReadFace(file, options);
		}

		internal static FontKey Create(FontNameId fontId, FaceOptions options)
		{
			return Type1StandardFont.CreateWrapper(fontId, options);
		}

		/// <summary>
		/// Reads a "font" element that Save wrote (the names GenericFontFamilies lists for the cache
		/// file: path, name, style, stretch, weight, embed, subset; index for a face of a collection).
		/// Returns null when its file is gone. The reader is left on the element.
		/// </summary>
		public static FontKey Create(XmlReader reader, FileProvider fileProvider, FaceOptions options)
		{
			string path = reader.GetAttribute("path");
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			FontKey face = new FontKey(options);
			face.source = fileProvider.Create(path);
			face.name = reader.GetAttribute("name");
			string value = reader.GetAttribute("style");
			if (value != null)
				face.style = (FontStyle)Enum.Parse(typeof(FontStyle), value);
			value = reader.GetAttribute("weight");
			if (value != null)
				face.weight = int.Parse(value, CultureInfo.InvariantCulture);
			value = reader.GetAttribute("stretch");
			if (value != null)
				face.size = double.Parse(value, CultureInfo.InvariantCulture);
			value = reader.GetAttribute("index");
			if (value != null)
				face.FaceIndex = int.Parse(value, CultureInfo.InvariantCulture);
			face.embeddingAllowed = reader.GetAttribute("embed") != "false";
			face.noSubsetting = reader.GetAttribute("subset") == "false";
			reader.MoveToElement();
			return face;
		}

		/// <summary>Writes the face as a "font" element that Create(XmlReader, ...) reads.</summary>
		public void Save(XmlTextWriter writer)
		{
			writer.WriteStartElement("font");
			if (source != null)
				writer.WriteAttributeString("path", source.Path);
			if (Name != null)
				writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("style", style.ToString());
			writer.WriteAttributeString("stretch", size.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("weight", weight.ToString(CultureInfo.InvariantCulture));
			if (sourceKind == 1)
				writer.WriteAttributeString("index", faceIndex.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("embed", embeddingAllowed ? "true" : "false");
			writer.WriteAttributeString("subset", noSubsetting ? "false" : "true");
			writer.WriteEndElement();
		}

		/// <summary>By name, then weight, style and width, so a family's faces sort together.</summary>
		public int CompareTo(FontKey other)
		{
			if (other == null)
				return 1;
			int result = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
			if (result == 0)
				result = weight.CompareTo(other.weight);
			if (result == 0)
				result = style.CompareTo(other.style);
			if (result == 0)
				result = size.CompareTo(other.size);
			return result;
		}
	}
}
