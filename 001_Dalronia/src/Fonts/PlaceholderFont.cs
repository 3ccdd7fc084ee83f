namespace Dalronia.Fonts
{
	using System;

	internal class PlaceholderFont : Programs.Font
	{
		public FontSummary Metrics = new FontSummary(); 
		public FontNames Names = new FontNames();
		public override FontKind Kind {get {return Dalronia.Fonts.FontKind.Type0;}}
		public PlaceholderFont() : base() {}
		/// <summary>
		/// GlyphIds and Scale return FontBBox and ItalicAngle, and the Version setter discards its
		/// value.
		/// </summary>
		public override int[] GlyphIds {get {return Metrics.FontBBox;}}
		public override string FontName {get {return Names.FontName;}}
		public override double Scale {get {return Metrics.ItalicAngle;}}
		public override System.IO.Stream DataStream {get {return null;}}
		public override int Version {get {return Metrics.WeightClass; } set{}}

		public override int DefaultUnits {get {return 1000;}}

		/// <summary>
		/// Glyph operations return -1, and SaveTable writes nothing and returns 0.
		/// </summary>
		public override int MeasureGlyph(CffGlyphRef glyph) {return -1;}
		public override int FillGlyphIds(CffGlyphRef glyph, int[] bounds) {return -1;}
		public override int GetGlyphOutline(CffGlyphRef glyph, CharStringSink sink) {return -1;}
		public override int SaveTable(FontKind type, System.IO.Stream output) {return 0;}
	}
}
