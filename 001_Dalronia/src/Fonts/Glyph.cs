namespace Dalronia.Fonts
{
	using System;
	using System.IO;

	namespace Programs {
	/// <summary>
	/// TrueType glyph outline (an entry of the 'glyf' table): the base of SimpleGlyph and
	/// CompositeGlyph. The outline data is kept as the stream it was read from.
	/// </summary>
	internal abstract class Glyph
	{
		/// <summary>
		/// The glyph's 'glyf' record: contour count, bounding box, then the outline.
		/// </summary>
		protected Stream data;

		/// <summary>
		/// xMin, yMin, xMax, yMax in font units.
		/// </summary>
		protected int[] boundingBox = new int[4];

		/// <summary>
		/// Other name of boundingBox (CompositeGlyph writes it under this name).
		/// </summary>
		protected int[] bounds
		{
			get { return boundingBox; }
		}

		/// <summary>
		/// An empty glyph (no contours).
		/// </summary>
		public static Glyph Create()
		{
			return new SimpleGlyph();
		}

		/// <summary>
		/// A glyph read from its 'glyf' record: a negative contour count marks a composite glyph.
		/// </summary>
		public static Glyph Create(Stream source)
		{
			if (source.Length == 0L) return new SimpleGlyph(source);
			source.Position = 0L;
			int contourCount = StreamReader.ReadInt16(source);
			if (contourCount < 0) return new CompositeGlyph(source);
			return new SimpleGlyph(source);
		}

		public int[] Bounds
		{
			get { return boundingBox; }
		}

		/// <summary>
		/// The glyph's 'glyf' record, written anew first when the glyph was changed.
		/// </summary>
		public Stream Stream
		{
			get
			{
				if (IsDirty) Save();
				return data;
			}
		}

		public abstract bool IsDirty { get; }

		public abstract bool IsComposite { get; }

		public abstract int ContourCount { get; }

		public abstract int PointCount { get; }

		/// <summary>
		/// Writes changed outline data back to the data stream; a glyph that cannot change keeps its
		/// stream.
		/// </summary>
		public virtual void Save()
		{
		}

		/// <summary>
		/// The advance width the next top-level Draw passes to the sink's Begin, if any.
		/// </summary>
		protected bool hasWidth;
		protected int width;

		/// <summary>
		/// Draws the outline untransformed, as a whole glyph, without an advance width.
		/// </summary>
		public void Draw(CharStringSink sink, TableSet glyphs, int glyphIndex)
		{
			hasWidth = false;
			Draw(sink, glyphs, glyphIndex, null, false);
		}

		/// <summary>
		/// Draws the outline untransformed, as a whole glyph, beginning it with the advance width.
		/// </summary>
		public void Draw(CharStringSink sink, TableSet glyphs, int glyphIndex, int width)
		{
			hasWidth = true;
			this.width = width;
			Draw(sink, glyphs, glyphIndex, null, false);
		}

		internal abstract void Draw(CharStringSink sink, TableSet glyphs, int glyphIndex, double[] transform, bool nested);

		internal abstract void DrawTransformed(CharStringSink sink, TrueTypeFont2 font, int width, int height);

		public abstract System.Collections.ArrayList BuildContours(TableSet glyphs, double[] transform);
	}
	}
}
