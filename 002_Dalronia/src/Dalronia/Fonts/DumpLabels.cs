/*
 * Shared display strings: a help file name, labels that begin with a space and wrap their text in
 * brackets so they can follow other text directly, and plain section titles. Every member is a
 * static readonly field read through the class name.
 */
namespace Dalronia.Fonts {
	internal sealed class DumpLabels{
		/// <summary>
		/// Private so a class holding only static fields is never instantiated.
		/// </summary>
		private DumpLabels() {
		}

		/// <summary>
		/// File name only, with no directory part.
		/// </summary>
		public static readonly string HelpFileName = "DalroNiaFontViewerHelp.chm";
		public static readonly string DictionaryLabel = " [ dictionary ]";
		public static readonly string ArrayLabel = " [ array ]";
		public static readonly string CharStringLabel = " [ charstring ]";
		public static readonly string ProcedureLabel = " [ procedure ]";
		public static readonly string PanoseLabel = " [ panose ]";
		public static readonly string UnknownLabel = " [ unknown ]";
		public static readonly string NotSupportedLabel = " [ not supported ]";
		public static readonly string CmapSubtableLabel = " [ cmap subtable ]";
		public static readonly string GaspRangeLabel = " [ gasp range ]";
		public static readonly string DeviceRecordLabel = " [ device record ]";
		public static readonly string SimpleGlyphLabel = " [ simple glyph ]";
		public static readonly string CompoundGlyphLabel = " [ compound glyph ]";
		public static readonly string VdmxRatioLabel = " [ vdmx ratio ]";
		public static readonly string VdmxRecordLabel = " [ vdmx record ]";
		public static readonly string KerningPairLabel = " [ kerning pair ]";
		public static readonly string ComponentLabel = " [ component ]";
		public static readonly string FontInfoTitle = "Font Info";
		public static readonly string EncodingTitle = "Encoding";
		public static readonly string KerningTitle = "Kerning";
		public static readonly string GlyphsTitle = "Glyphs";
		public static readonly string DumpTitle = "Dump";
	}
}
