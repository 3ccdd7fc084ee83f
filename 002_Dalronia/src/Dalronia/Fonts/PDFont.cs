using AsciiHelper = Dalronia.Utils;
using SizeComparer = Dalronia.Fonts.DescendingDoubleComparer;
using System;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Describes a requested font and caches the fonts resolved for it.
	/// </summary>
	public class FontSpec : IFontDescriptor, ICloneable<FontSpec>, ICloneable, IEquatable<FontSpec>
	{
		private FontStack families;
		private FontStyle style;
		private FontWidth stretch;
		private FontQuality kind;
		private bool oblique;
		private int weight = 400;
		private double size = 100;
		/// <summary>
		/// Resolved fonts are excluded from Equals and GetHashCode, and clones start with empty
		/// caches.
		/// </summary>
		internal Cache<Font> fontList = new Cache<Font>();
		internal Dictionary<int, SortedList<double, Font>> sizeCache = new Dictionary<int, SortedList<double, Font>>();

		/// <summary>
		/// Initializes a new instance of the <see cref="FontSpec"/> class.
		/// </summary>
		/// <param name="descriptor">The <see cref="FontSpec"/> instance.</param>
		private FontSpec(FontSpec descriptor)
		{
			Set(descriptor);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontSpec"/> class with the specified family name.
		/// </summary>
		/// <param name="name">The family name.</param>
		public FontSpec(string name)
		{
			this.families = new FontStack(name);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontSpec"/> class.
		/// </summary>
		/// <param name="families">The <see cref="Families"/> property value.</param>
		/// <param name="weight">The <see cref="Weight"/> property value.</param>
		/// <param name="style">The <see cref="Style"/> property value.</param>
		/// <param name="size">The <see cref="ItalicAngle"/> property value.</param>
		/// <param name="stretch">The <see cref="Stretch"/> property value.</param>
		/// <param name="kind">The <see cref="Kind"/> property value.</param>
		/// <param name="oblique">The <see cref="IsOblique"/> property value.</param>
		public FontSpec(
			FontStack families,
			int weight,
			FontStyle style,
			double size,
			FontWidth stretch,
			FontQuality kind,
			bool oblique)
		{
			this.families = families;
			this.weight = weight;
			this.style = style;
			this.size = size;
			this.stretch = stretch;
			this.kind = kind;
			this.oblique = oblique;
		}

		/// <summary>
		/// Sets specified descriptor parameters to this descriptor.
		/// </summary>
		/// <param name="descriptor">The <see cref="FontSpec"/> instance.</param>
		private void Set(FontSpec descriptor)
		{
			families = descriptor.families;
			weight = descriptor.weight;
			style = descriptor.style;
			size = descriptor.size;
			stretch = descriptor.stretch;
			kind = descriptor.kind;
			oblique = descriptor.oblique;
		}

		internal void CacheFont(int key, Font font, double size)
		{
			if (!sizeCache.ContainsKey(key))
			{
				// Sizes are ordered by SizeComparer, which also decides which sizes count as
				// duplicates.
				sizeCache[key] = new SortedList<double, Font>(new SizeComparer());
			}

			// The first font cached for a key and size is kept; later ones for the same size are
			// ignored.
			if (!sizeCache[key].ContainsKey(size))
			{
				sizeCache[key].Add(size, font);
			}
		}

		#region Public properties

		/// <summary>Gets the name of the first family.</summary>
		/// <returns>The name of the family.</returns>
		public string FontName
		{
			get
			{
				// An empty stack gives an empty name, and a generic family reports its generic
				// kind instead of a name.
				if (families.Count == 0)
					return "";
				if (!families[0].IsGeneric)
					return families[0].FamilyName;
				return families[0].Generic.ToString();
			}
		}

		/// <summary>Gets list of the families names.</summary>
		/// <returns><see cref="FontStack"/> instance.</returns>
		public FontStack Families
		{
			get { return families; }
		}

		/// <summary>Gets a value indicating if the font is oblique.</summary>
		public bool IsOblique
		{
			get { return oblique; }
		}

		/// <summary>Gets the weight of the font.</summary>
		public int Weight
		{
			get { return weight; }
		}

		/// <summary>Gets style information for text.</summary>
		/// <returns><see cref="FontStyle"/> instance.</returns>
		public FontStyle Style
		{
			get { return style; }
		}

		/// <summary>Gets the italic angle value.</summary>
		public double ItalicAngle
		{
			// ItalicAngle returns the size field, which defaults to 100 and is also set by the
			// size constructor argument.
			get { return size; }
		}

		public double Size
		{
			get { return size; }
		}

		/// <summary>Gets the font stretch value.</summary>
		/// <returns><see cref="FontWidth"/> instance.</returns>
		public FontWidth Stretch
		{
			get { return stretch; }
		}

		/// <summary>Gets the font kind value.</summary>
		/// <returns><see cref="FontQuality"/> instance.</returns>
		public FontQuality Kind
		{
			get { return kind; }
		}

		#endregion	// Public properties

		#region Public methods

		/// <summary>Determines whether the specified <see cref="FontSpec"/> is equal to this one.</summary>
		/// <param name="obj">The <see cref="FontSpec"/> instance to compare with this instance.</param>
		/// <returns>Returns <b>true</b> if the specified <see cref="FontSpec"/> is equal to this one; otherwise, <b>false</b>.</returns>
		public bool Equals(FontSpec obj)
		{
			// See FxCopRule: ImplementEqualsByOverridingValueTypeEquals
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// Families are compared with Equals, so equality depends on how FontStack defines it.
			return Equals(obj.families, families)
				&& obj.weight == weight
				&& obj.style == style
				&& obj.size == size
				&& obj.stretch == stretch
				&& obj.kind == kind
				&& obj.oblique == oblique;
		}

		/// <summary>Determines whether the specified <see cref="System.Object"/> is equal to this one.</summary>
		/// <param name="obj">The <see cref="System.Object"/> instance to compare with this instance.</param>
		/// <returns>Returns <b>true</b> if the specified <see cref="System.Object"/> is equal to this one; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			// See FxCopRule: ImplementEqualsByOverridingValueTypeEquals
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			return Equals(obj as FontSpec);
		}

		/// <summary>Returns a HashCode for use of this class in HashTables.</summary>
		/// <returns>This <see cref="Object"/>'s hashcode.</returns>
		public override int GetHashCode()
		{
			// See FxCopRule: OverrideGetHashCodeOnOverridingEquals
			int result = AsciiHelper.GetHashCode(families);
			// The hash mixes every field that Equals compares, each step multiplied by 397, so
			// equal instances give the same hash.
			result = (result * 397) ^ weight;
			result = (result * 397) ^ (int)style;
			result = (result * 397) ^ size.GetHashCode();
			result = (result * 397) ^ (int)stretch;
			result = (result * 397) ^ (int)kind;
			result = (result * 397) ^ (oblique ? 1 : 0);
			return result;
		}

		/// <summary>Creates a copy of current instance.</summary>
		public FontSpec Clone()
		{
			// The copy shares the same FontStack instance.
			return new FontSpec(this);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion	// Public methods

		/// <summary>
		/// Represents the object that allows to change settings and then create descriptor only if one is required.
		/// </summary>
		public class FontBuilder : FontSpec
		{
			/// <summary>
			/// This set holds shared descriptors with a use count. If null, Create always returns a
			/// new instance.
			/// </summary>
			private readonly Set<FontSpec> set;
			/// <summary>
			/// Initializes a new instance of the <see cref="FontBuilder"/> class.
			/// </summary>
			public FontBuilder(Set<FontSpec> set, FontStack.Builder families) : base(families, 400, FontStyle.Normal, 100, FontWidth.Normal, FontQuality.Normal, false)
			{
				this.set = set;
			}

			/// <summary>
			/// Reverts <see cref="FontSpec.FontBuilder"/> to its default state.
			/// </summary>
			public void Reset()
			{
				// Every setting, oblique included, returns to its constructor default.
				Families.Reset();
				weight = 400;
				style = FontStyle.Normal;
				size = 100;
				stretch = FontWidth.Normal;
				kind = FontQuality.Normal;
				oblique = false;
			}
			/// <summary>Gets or sets list of the families names.</summary>
			/// <returns><see cref="FontStack.Builder"/> instance.</returns>
			public new FontStack.Builder Families
			{
				// Works only while families holds a FontStack.Builder, which the constructor
				// guarantees. Assigning a plain FontStack through the setter makes this getter
				// throw.
				get { return (FontStack.Builder)families; }
				set { families = value; }
			}

			/// <summary>Gets or sets the weight of the font.</summary>
			public new int Weight
			{
				get { return weight; }
				set { weight = value; }
			}

			/// <summary>Gets or sets a value indicating if the font is oblique.</summary>
			public new bool IsOblique
			{
				get { return oblique; }
				set { oblique = value; }
			}

			/// <summary>Gets or sets style information for text.</summary>
			/// <returns><see cref="FontStyle"/> instance.</returns>
			public new FontStyle Style
			{
				get { return style; }
				set { style = value; }
			}

			/// <summary>Gets or sets the italic angle value.</summary>
			public new double ItalicAngle
			{
				get { return size; }
				set { size = value; }
			}

			/// <summary>Gets or sets the font stretch value.</summary>
			/// <returns><see cref="FontWidth"/> instance.</returns>
			public new FontWidth Stretch
			{
				get { return stretch; }
				set { stretch = value; }
			}

			/// <summary>Gets or sets the font kind value.</summary>
			/// <returns><see cref="FontQuality"/> instance.</returns>
			public FontQuality Type
			{
				get { return kind; }
				set { kind = value; }
			}

			/// <summary>
			/// Creates new or reuses existing <see cref="FontSpec"/> instance.
			/// </summary>
			/// <returns>A new or existing instance of the <see cref="FontSpec"/> class.</returns>
			public FontSpec Create()
			{
				FontSpec res;
				if (set != null)
				{
					// The builder itself is used as the lookup key, so it must hash and compare
					// the same as the descriptor it would build.
					int hash = set.GetHashCode(this);
					int i = set.FindEntry(this, hash);
					if (i == -1)
					{
						// A new descriptor gets a frozen FontStack from the builder, so later
						// edits to the builder do not change it.
						res = new FontSpec(Families.Create(), weight, style, size, stretch, kind, oblique);
						set.AddEntry(hash, res, 1);
					}
					else
					{
						res = set.Entries[i].Key;
						// Reusing an existing entry increments its count, so every call to Create
						// counts one more use.
						++set.Entries[i].value;
					}
				}
				else
					res = new FontSpec(Families.Create(), weight, style, size, stretch, kind, oblique);
				return res;
			}

			/// <summary>
			/// Sets source descriptor parameters to this descriptor.
			/// </summary>
			/// <param name="descriptor">The <see cref="FontSpec"/> instance.</param>
			public void Set(FontSpec descriptor)
			{
				// Families are copied into the existing builder instead of sharing the source
				// stack.
				Families.Set(descriptor.families);
				weight = descriptor.weight;
				style = descriptor.style;
				size = descriptor.size;
				stretch = descriptor.stretch;
				kind = descriptor.kind;
				oblique = descriptor.oblique;
			}
		}
	}

	/// <summary>
	/// Holds the metrics of a standard font.
	/// </summary>
	internal class StandardFontMetrics : FontSpec
	{
		string baseFontName;
		int ascent;
		int descent;
		string encodingName;
		double capHeight;
		double xHeight;
		double italicAngle2;
		double stemVertical;
		double stemHorizontal;
		double minX;
		double minY;
		System.Drawing.Rectangle boundingBox;
		string charSet;
		double underlinePosition;
		double underlineThickness;
		double missingWidth;
		double leadingOffset;
		/// <summary>
		/// Defaults to the whole code range, so every character is covered until it is narrowed.
		/// </summary>
		string unicodeRange = "U+0-7FFFFFFF";
		int[] charWidths = new int[10];

		/// <summary>
		/// The base descriptor is Helvetica at weight 400 with normal style, width and quality.
		/// </summary>
		public StandardFontMetrics()
			: base(new FontStack("Helvetica"), 400, FontStyle.Normal, 100, FontWidth.Normal, FontQuality.Normal, false)
		{
		}

		public string UnicodeRange
		{
			get { return unicodeRange; }
			set { unicodeRange = value; }
		}

		public string BaseFontName
		{
			get { return baseFontName; }
			set { baseFontName = value; }
		}

		public int Ascent
		{
			get { return ascent; }
			set { ascent = value; }
		}

		public int Descent
		{
			get { return descent; }
			set { descent = value; }
		}

		public string EncodingName
		{
			get { return encodingName; }
			set { encodingName = value; }
		}

		public int[] CharWidths
		{
			get { return charWidths; }
			set { charWidths = value; }
		}

		public double CapHeight
		{
			get { return capHeight; }
			set { capHeight = value; }
		}

		public double XHeight
		{
			get { return xHeight; }
			set { xHeight = value; }
		}

		public double ItalicAngle2
		{
			get { return italicAngle2; }
			set { italicAngle2 = value; }
		}

		public double StemVertical
		{
			get { return stemVertical; }
			set { stemVertical = value; }
		}

		public double StemHorizontal
		{
			get { return stemHorizontal; }
			set { stemHorizontal = value; }
		}

		public double MinX
		{
			get { return minX; }
			set { minX = value; }
		}

		public double MinY
		{
			get { return minY; }
			set { minY = value; }
		}

		public System.Drawing.Rectangle BoundingBox
		{
			get { return boundingBox; }
			set { boundingBox = value; }
		}

		public string CharSet
		{
			get { return charSet; }
			set { charSet = value; }
		}

		public double UnderlinePosition
		{
			get { return underlinePosition; }
			set { underlinePosition = value; }
		}

		public double UnderlineThickness
		{
			get { return underlineThickness; }
			set { underlineThickness = value; }
		}

		public double MissingWidth
		{
			get { return missingWidth; }
			set { missingWidth = value; }
		}

		public double LeadingOffset
		{
			get { return leadingOffset; }
			set { leadingOffset = value; }
		}
	}
}
