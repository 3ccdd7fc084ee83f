/*
 * Builds, once per schema source, an in-memory description of one XML vocabulary: which elements
 * exist, which elements may nest inside which, and which attributes each element carries. The
 * constructor first asks the source's name table for a tag per element and attribute name. It then
 * wires parent-to-child links and finally attaches attribute lists. The resulting objects sit in
 * read-only fields that other code reads directly. Elements are created in one namespace while
 * attributes carry none. Both kinds must exist before they are linked, so the three phases have to
 * run in that order.
 */
namespace Dalronia.Publisher.Schema.Alt {
	/// <summary>
	/// Holds the element and attribute descriptors of one schema. All readonly fields are filled
	/// only in the constructor and never replaced, so callers may hold on to the descriptor
	/// objects.
	/// </summary>
	internal class DocumentSchema {
		/// <summary>
		/// Attribute descriptors, each built with a null namespace tag and a name tag from the
		/// source's name table. Several are reused by more than one element spec, such as BBox, Id,
		/// Transform and Uri.
		/// </summary>
		internal readonly Dalronia.Xml.AttributeName BBox;
		internal readonly Dalronia.Xml.AttributeName Label;
		internal readonly Dalronia.Xml.AttributeName ZIndex;
		internal readonly Dalronia.Xml.AttributeName OptionalContent;
		internal readonly Dalronia.Xml.AttributeName Transform;
		internal readonly Dalronia.Xml.AttributeName ClipRegion;
		internal readonly Dalronia.Xml.AttributeName Mask;
		internal readonly Dalronia.Xml.AttributeName PathData;
		internal readonly Dalronia.Xml.AttributeName Fill;
		internal readonly Dalronia.Xml.AttributeName FillOpacity;
		internal readonly Dalronia.Xml.AttributeName Stroke;
		internal readonly Dalronia.Xml.AttributeName StrokeOpacity;
		internal readonly Dalronia.Xml.AttributeName StrokeCapStyle;
		internal readonly Dalronia.Xml.AttributeName StrokeLineJoin;
		internal readonly Dalronia.Xml.AttributeName StrokeMiterLimit;
		internal readonly Dalronia.Xml.AttributeName StrokeLineWidth;
		internal readonly Dalronia.Xml.AttributeName StrokeDashArray;
		internal readonly Dalronia.Xml.AttributeName StrokeDashOffset;
		internal readonly Dalronia.Xml.AttributeName WritingMode;
		internal readonly Dalronia.Xml.AttributeName Unicodes;
		internal readonly Dalronia.Xml.AttributeName Glyphs;
		internal readonly Dalronia.Xml.AttributeName TextFont;
		internal readonly Dalronia.Xml.AttributeName Em;
		internal readonly Dalronia.Xml.AttributeName Rise;
		internal readonly Dalronia.Xml.AttributeName Kerning;
		internal readonly Dalronia.Xml.AttributeName WordSpacing;
		internal readonly Dalronia.Xml.AttributeName CharSpacing;
		internal readonly Dalronia.Xml.AttributeName BidiLevel;
		internal readonly Dalronia.Xml.AttributeName HorizontalScaling;
		internal readonly Dalronia.Xml.AttributeName GlyphMode;
		internal readonly Dalronia.Xml.AttributeName ImageRef;
		internal readonly Dalronia.Xml.AttributeName FormLink;
		internal readonly Dalronia.Xml.AttributeName Id;
		internal readonly Dalronia.Xml.AttributeName Uri;
		internal readonly Dalronia.Xml.AttributeName FontName;
		internal readonly Dalronia.Xml.AttributeName ImageType;
		internal readonly Dalronia.Xml.AttributeName WhitePoint;
		internal readonly Dalronia.Xml.AttributeName BlackPoint;
		internal readonly Dalronia.Xml.AttributeName Gamma;
		internal readonly Dalronia.Xml.AttributeName Matrix;
		internal readonly Dalronia.Xml.AttributeName Range;
		internal readonly Dalronia.Xml.AttributeName TileMode;
		internal readonly Dalronia.Xml.AttributeName PatternCell;
		/// <summary>
		/// A and B are listed only on the Gradient element. Their names stand as given by the tags
		/// "a" and "b".
		/// </summary>
		internal readonly Dalronia.Xml.AttributeName A;
		internal readonly Dalronia.Xml.AttributeName B;
		internal readonly Dalronia.Xml.AttributeName IsRadial;
		internal readonly Dalronia.Xml.AttributeName SpreadMode;
		internal readonly Dalronia.Xml.AttributeName Stops;
		internal readonly Dalronia.Xml.AttributeName ZIndexLevel;
		internal readonly Dalronia.Xml.AttributeName LevelName;
		internal readonly Dalronia.Xml.AttributeName ShowState;
		/// <summary>
		/// Element descriptors, each built with the vocabulary's namespace tag except PcData. Their
		/// child and attribute lists are filled later in the constructor.
		/// </summary>
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec PcData;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Document;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Pages;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Page;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Layers;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Layer;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Group;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Path;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Text;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Bitmap;
		/// <summary>
		/// GroupForm and ResourceForm are two distinct specs built from the same "form" name and
		/// number. The first sits under Group with BBox and FormLink; the second sits under
		/// Resources with Id and BBox and contains a Layer.
		/// </summary>
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec GroupForm;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Resources;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec FontResource;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec ResourceForm;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec ImageResource;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec CalGray;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec CalRgb;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Lab;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Pattern;
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec Gradient;
		/// <summary>
		/// ZIndexAssignment is built and given ZIndexLevel, LevelName and ShowState, but it is not
		/// placed in any child list in this constructor.
		/// </summary>
		internal readonly Dalronia.Publisher.Schema.Alt.ElementSpec ZIndexAssignment;

		/// <summary>
		/// Kept so that Source can return the object this schema was built from. The constructor
		/// only reads its NameTable.
		/// </summary>
		private Dalronia.Publisher.Schema.Alt.SchemaSource source;

		/// <summary>
		/// A null source throws a NullReferenceException on the NameTable read below, before any
		/// field is assigned.
		/// </summary>
		public DocumentSchema(Dalronia.Publisher.Schema.Alt.SchemaSource source) {
			this.source = source;
			// Every tag in the constructor comes from this single name table, so all descriptors
			// of one schema share it.
			Dalronia.Collections.NameTable names = source.NameTable;
			// One namespace tag shared by every element spec below except PcData.
			Dalronia.Collections.Tag ns = names.GetTag("http://www.alt-soft.com/schemas/alt", 788529152);
			// Created with a null namespace, unlike every other element. It serves as the child
			// entry of ImageResource and FontResource.
			PcData = new Dalronia.Publisher.Schema.Alt.ElementSpec(null, names.GetTag("zzz-pcdata", 1));
			Document = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("document", 1293));
			Pages = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("pages", 3080));
			Page = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("page", 3057));
			Layers = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("layers", 2281));
			Layer = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("layer", 2280));
			Group = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("group", 1859));
			Path = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("path", 3116));
			Text = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("text", 4311));
			Bitmap = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("bitmap", 389));
			// The same name and number passed here are passed again for ResourceForm below. The
			// two specs are still separate objects with different parents, children and
			// attributes.
			GroupForm = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("form", 1751));
			Resources = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("resources", 3488));
			FontResource = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("font", 1693));
			ResourceForm = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("form", 1751));
			ImageResource = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("image", 2073));
			CalGray = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("cal-gray", 584));
			CalRgb = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("cal-rgb", 585));
			Lab = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("lab", 2249));
			Pattern = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("pattern", 3121));
			Gradient = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("gradient", 1831));
			ZIndexAssignment = new Dalronia.Publisher.Schema.Alt.ElementSpec(ns, names.GetTag("z-index-to-layer-assignment", 4817));
			// Child wiring can start only now, because every spec referenced in these arrays must
			// already exist. The tree runs Document to Pages to Page to Layers to Layer to Group.
			Document.AddChildren(new Dalronia.Xml.SchemaNode[] {Pages, Resources});
			Pages.AddChildren(new Dalronia.Xml.SchemaNode[] {Page});
			Page.AddChildren(new Dalronia.Xml.SchemaNode[] {Layers});
			Layers.AddChildren(new Dalronia.Xml.SchemaNode[] {Layer});
			Layer.AddChildren(new Dalronia.Xml.SchemaNode[] {Group});
			// Group lists itself as a child, so groups can nest to any depth. Its leaves are Path,
			// Text, Bitmap and GroupForm.
			Group.AddChildren(new Dalronia.Xml.SchemaNode[] {Path, Text, Bitmap, GroupForm, Group});
			// Resources gathers the reusable definitions: fonts, forms, images, the three
			// colour-space elements CalGray, CalRgb and Lab, and patterns and gradients.
			Resources.AddChildren(new Dalronia.Xml.SchemaNode[] {FontResource, ResourceForm, ImageResource, CalGray, CalRgb, Lab, Pattern, Gradient});
			// Image and font resources have PcData as their only child entry.
			ImageResource.AddChildren(new Dalronia.Xml.SchemaNode[] {PcData});
			FontResource.AddChildren(new Dalronia.Xml.SchemaNode[] {PcData});
			// A resource form contains a Layer, so it reuses the same Layer and Group subtree that
			// pages use.
			ResourceForm.AddChildren(new Dalronia.Xml.SchemaNode[] {Layer});
			// Attribute construction starts after all element wiring. It could run earlier,
			// because child links do not involve attributes, but it must finish before the
			// AddAttributes calls at the end.
			BBox = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("bbox", 343));
			Label = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("label", 2250));
			ZIndex = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("z-index", 4800));
			OptionalContent = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("ocg", 2898));
			Transform = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("transform", 4430));
			ClipRegion = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("clip-region", 728));
			Mask = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("mask", 2544));
			PathData = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("path-data", 3117));
			Fill = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("fill", 1591));
			FillOpacity = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("fill-opacity", 1592));
			Stroke = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke", 4104));
			StrokeOpacity = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-opacity", 4116));
			StrokeCapStyle = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-cap-style", 4105));
			StrokeLineJoin = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-line-join", 4110));
			StrokeMiterLimit = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-miter-limit", 4114));
			StrokeLineWidth = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-line-width", 4111));
			StrokeDashArray = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-dash-array", 4106));
			StrokeDashOffset = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stroke-dash-offset", 4107));
			WritingMode = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("writing-mode", 4745));
			Unicodes = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("unicodes", 4513));
			Glyphs = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("glyphs", 1827));
			// TextFont uses the "font" name and number that FontResource also uses. One is an
			// attribute of Text and the other is an element under Resources.
			TextFont = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("font", 1693));
			Em = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("em", 1414));
			Rise = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("rise", 3528));
			Kerning = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("kerning", 2233));
			WordSpacing = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("word-spacing", 4706));
			CharSpacing = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("char-spacing", 677));
			BidiLevel = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("bidi-level", 380));
			HorizontalScaling = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("h-scaling", 1977));
			GlyphMode = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("glyph-mode", 1822));
			// ImageRef shares the "image" name and number with the ImageResource element. On
			// Bitmap it sits next to BBox.
			ImageRef = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("image", 2073));
			FormLink = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("form-link", 1752));
			Id = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("id", 2049));
			Uri = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("uri", 4536));
			FontName = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("font-name", 1705));
			ImageType = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("type", 4472));
			WhitePoint = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("white-point", 4688));
			BlackPoint = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("black-point", 391));
			Gamma = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("gamma", 1803));
			Matrix = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("matrix", 2562));
			Range = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("range", 3372));
			TileMode = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("tile-mode", 4380));
			PatternCell = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("pattern-cell", 3122));
			A = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("a", 2));
			B = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("b", 292));
			IsRadial = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("is-radial", 2179));
			SpreadMode = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("spread-mode", 4020));
			Stops = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("stops", 4081));
			// ZIndexLevel is built as a ZIndexLevelAttribute and ShowState as a
			// ShowStateAttribute. Both are stored in AttributeName fields and attached only to
			// ZIndexAssignment.
			ZIndexLevel = new Dalronia.Xml.Attributes.ZIndexLevelAttribute(null, names.GetTag("z-index-level", 4818));
			LevelName = new Dalronia.Xml.AttributeName((Dalronia.Collections.Tag)null, names.GetTag("level-name", 4819));
			ShowState = new Dalronia.Publisher.Schema.Alt.Attributes.ShowStateAttribute(null, names.GetTag("show-state", 4820));
			// Groups the eight stroke attributes so Path and Text can list them together. The
			// array must be built after those fields are assigned, or it would hold nulls.
			Dalronia.Xml.AttributeName[] strokeAttributes = new Dalronia.Xml.AttributeName[] {Stroke, StrokeOpacity, StrokeCapStyle, StrokeLineJoin, StrokeMiterLimit, StrokeLineWidth, StrokeDashArray, StrokeDashOffset};
			Page.AddAttributes(new Dalronia.Xml.AttributeName[] {BBox, Label});
			Layer.AddAttributes(new Dalronia.Xml.AttributeName[] {ZIndex});
			Group.AddAttributes(new Dalronia.Xml.AttributeName[] {OptionalContent, Transform, ClipRegion, Mask});
			// The stroke group is passed as one nested array element inside an object array, not
			// spread out. Path and Text receive the same array instance.
			Path.AddAttributes(new object[] {PathData, Fill, FillOpacity, strokeAttributes});
			// Text takes the Transform attribute, which Path does not, along with WritingMode, the
			// fill and stroke attributes and its glyph and spacing attributes. The Text element
			// has no child entries.
			Text.AddAttributes(new object[] {Transform, WritingMode, Fill, FillOpacity, strokeAttributes, Unicodes, Glyphs, TextFont, Em, Rise, Kerning, WordSpacing, CharSpacing, BidiLevel, HorizontalScaling, GlyphMode});
			Bitmap.AddAttributes(new Dalronia.Xml.AttributeName[] {BBox, ImageRef});
			GroupForm.AddAttributes(new Dalronia.Xml.AttributeName[] {BBox, FormLink});
			FontResource.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, Uri, FontName});
			ResourceForm.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, BBox});
			ImageResource.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, ImageType, Uri});
			// CalGray, CalRgb and Lab all start with Id, WhitePoint and BlackPoint. CalRgb adds
			// Gamma and Matrix, CalGray adds only Gamma, and Lab adds Range instead.
			CalGray.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, WhitePoint, BlackPoint, Gamma});
			CalRgb.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, WhitePoint, BlackPoint, Gamma, Matrix});
			Lab.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, WhitePoint, BlackPoint, Range});
			Pattern.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, Transform, TileMode, BBox, PatternCell});
			Gradient.AddAttributes(new Dalronia.Xml.AttributeName[] {Id, Transform, A, B, IsRadial, SpreadMode, Stops});
			// This is the last attribute list attached. Every AddAttributes call above relies on
			// the attribute fields having been assigned in the block before it.
			ZIndexAssignment.AddAttributes(new Dalronia.Xml.AttributeName[] {ZIndexLevel, LevelName, ShowState});
		}

		/// <summary>
		/// Returns the source passed to the constructor. The field is only set there, so the value
		/// does not change afterward.
		/// </summary>
		public Dalronia.Publisher.Schema.Alt.SchemaSource Source {
			get {
				return source;
			}
		}
	}
}
