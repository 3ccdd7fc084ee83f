/*
 * Builds the element and attribute vocabulary of one XML format for a publisher. Every name is
 * registered in the publisher's NodeCache tag table with a fixed numeric id. Element names are
 * wrapped in TagWriter objects bound to the format's namespace tag, and attribute names in
 * AttributeFactory objects with no namespace. The constructor then declares which children each
 * element allows and which attributes it carries. Elements are created before the AddChildren
 * calls and attribute factories before the AddAttributes calls, because the fields stay null until
 * assigned and the lists are built from them.
 */
using System;
namespace Dalronia.Publisher.Import.Alt
{
	internal class SchemaDefinition
	{
		/// <summary>
		/// Kept only so that Context can return it.
		/// </summary>
		private readonly DocumentPublisher publisher;

        /// <summary>
        /// There is one attribute factory per attribute name; several, such as BBox, Id and
        /// Transform, are attached to more than one element.
        /// </summary>
        internal readonly Dalronia.Xml.AttributeFactory BBox;
        internal readonly Dalronia.Xml.AttributeFactory Label;
        internal readonly Dalronia.Xml.AttributeFactory ZIndex;
        internal readonly Dalronia.Xml.AttributeFactory Ocg;
        internal readonly Dalronia.Xml.AttributeFactory Transform;
        internal readonly Dalronia.Xml.AttributeFactory ClipRegion;
        internal readonly Dalronia.Xml.AttributeFactory Mask;
        internal readonly Dalronia.Xml.AttributeFactory PathData;
        internal readonly Dalronia.Xml.AttributeFactory Fill;
        internal readonly Dalronia.Xml.AttributeFactory FillOpacity;
        internal readonly Dalronia.Xml.AttributeFactory Stroke;
        internal readonly Dalronia.Xml.AttributeFactory StrokeOpacity;
        internal readonly Dalronia.Xml.AttributeFactory StrokeCapStyle;
        internal readonly Dalronia.Xml.AttributeFactory StrokeLineJoin;
        internal readonly Dalronia.Xml.AttributeFactory StrokeMiterLimit;
        internal readonly Dalronia.Xml.AttributeFactory StrokeLineWidth;
        internal readonly Dalronia.Xml.AttributeFactory StrokeDashArray;
        internal readonly Dalronia.Xml.AttributeFactory StrokeDashOffset;
        internal readonly Dalronia.Xml.AttributeFactory WritingMode;
        internal readonly Dalronia.Xml.AttributeFactory Unicodes;
        internal readonly Dalronia.Xml.AttributeFactory Glyphs;
        internal readonly Dalronia.Xml.AttributeFactory TextFont;
        internal readonly Dalronia.Xml.AttributeFactory Em;
        internal readonly Dalronia.Xml.AttributeFactory Rise;
        internal readonly Dalronia.Xml.AttributeFactory Kerning;
        internal readonly Dalronia.Xml.AttributeFactory WordSpacing;
        internal readonly Dalronia.Xml.AttributeFactory CharSpacing;
        internal readonly Dalronia.Xml.AttributeFactory BidiLevel;
        internal readonly Dalronia.Xml.AttributeFactory HorizontalScaling;
        internal readonly Dalronia.Xml.AttributeFactory GlyphMode;
        internal readonly Dalronia.Xml.AttributeFactory ImageLink;
        internal readonly Dalronia.Xml.AttributeFactory FormLink;
        internal readonly Dalronia.Xml.AttributeFactory Id;
        internal readonly Dalronia.Xml.AttributeFactory Uri;
        internal readonly Dalronia.Xml.AttributeFactory FontName;
        internal readonly Dalronia.Xml.AttributeFactory ElementType;
        internal readonly Dalronia.Xml.AttributeFactory WhitePoint;
        internal readonly Dalronia.Xml.AttributeFactory BlackPoint;
        internal readonly Dalronia.Xml.AttributeFactory Gamma;
        internal readonly Dalronia.Xml.AttributeFactory Matrix;
        internal readonly Dalronia.Xml.AttributeFactory Range;
        internal readonly Dalronia.Xml.AttributeFactory TileMode;
        internal readonly Dalronia.Xml.AttributeFactory PatternCell;
        internal readonly Dalronia.Xml.AttributeFactory ComponentA;
        internal readonly Dalronia.Xml.AttributeFactory ComponentB;
        internal readonly Dalronia.Xml.AttributeFactory IsRadial;
        internal readonly Dalronia.Xml.AttributeFactory SpreadMode;
        internal readonly Dalronia.Xml.AttributeFactory Stops;

        /// <summary>
        /// Each element writer wraps a registered tag and collects the children and attributes
        /// allowed for it.
        /// </summary>
        internal readonly TagWriter TextContent;
        internal readonly TagWriter Document;
        internal readonly TagWriter Pages;
        internal readonly TagWriter Page;
        internal readonly TagWriter Layers;
        internal readonly TagWriter Layer;
        internal readonly TagWriter Group;
        internal readonly TagWriter Path;
        internal readonly TagWriter Text;
        internal readonly TagWriter Bitmap;
        internal readonly TagWriter FormElement;
        internal readonly TagWriter Resources;
        internal readonly TagWriter FontElement;
        internal readonly TagWriter FormResource;
        internal readonly TagWriter ImageElement;
        internal readonly TagWriter CalGray;
        internal readonly TagWriter CalRgb;
        internal readonly TagWriter Lab;
        internal readonly TagWriter Pattern;
        internal readonly TagWriter Gradient;

		/// <summary>
		/// The constructor reads the publisher's NodeCache at once, so the publisher must already
		/// provide it.
		/// </summary>
		public SchemaDefinition(DocumentPublisher publisher)
		{
			this.publisher = publisher;

			Dalronia.Collections.TagTable tags = publisher.NodeCache;
			// The namespace is registered like any other name, and its tag is passed to each
			// element writer below.
			Tag ns = tags.Register("http://www.alt-soft/schemas/alt", 771751936);

            // TextContent uses the XML name for character data and has no namespace; it is the
            // only child of the image and font resource elements.
            TextContent = new TagWriter(null, tags.Register("#PCDATA", 1));
            Document = new TagWriter(ns, tags.Register("document", 1067));
            Pages = new TagWriter(ns, tags.Register("pages", 3301));
            Page = new TagWriter(ns, tags.Register("page", 940));
            Layers = new TagWriter(ns, tags.Register("layers", 5007));
            Layer = new TagWriter(ns, tags.Register("layer", 5006));
            Group = new TagWriter(ns, tags.Register("group", 2058));
            Path = new TagWriter(ns, tags.Register("path", 598));
            Text = new TagWriter(ns, tags.Register("text", 801));
            Bitmap = new TagWriter(ns, tags.Register("bitmap", 5008));
            // FormElement and FormResource both register "form" with id 310. The first is allowed
            // inside Group with BBox and FormLink; the second sits inside Resources with Id, BBox
            // and a Layer child.
            FormElement = new TagWriter(ns, tags.Register("form", 310));
            Resources = new TagWriter(ns, tags.Register("resources", 5009));
            // The name "font" with id 289 is also registered below for the TextFont attribute,
            // just as "image" with id 360 is for ImageLink.
            FontElement = new TagWriter(ns, tags.Register("font", 289));
            FormResource = new TagWriter(ns, tags.Register("form", 310));
            ImageElement = new TagWriter(ns, tags.Register("image", 360));
            CalGray = new TagWriter(ns, tags.Register("cal-gray", 5010));
            CalRgb = new TagWriter(ns, tags.Register("cal-rgb", 5011));
            Lab = new TagWriter(ns, tags.Register("lab", 5014));
            Pattern = new TagWriter(ns, tags.Register("pattern", 600));
            Gradient = new TagWriter(ns, tags.Register("gradient", 5015));

			// Nesting runs Document, Pages, Page, Layers, Layer, Group, and each level lists only
			// the next one. By these lists, drawn content is a child of Group only.
			Document.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Pages,
				Resources
			});
			Pages.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Page
			});
			Page.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Layers
			});
			Layers.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Layer
			});
			Layer.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Group
			});
			// Group lists itself, so groups may nest to any depth.
			Group.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Path,
				Text,
				Bitmap,
				FormElement,
				Group
			});
			Resources.AddChildren(new Dalronia.Xml.QualifiedName[] {
				FontElement,
				FormResource,
				ImageElement,
				CalGray,
				CalRgb,
				Lab,
				Pattern,
				Gradient
			});
			ImageElement.AddChildren(new Dalronia.Xml.QualifiedName[] {
				TextContent
			});
			FontElement.AddChildren(new Dalronia.Xml.QualifiedName[] {
				TextContent
			});
			// A form resource reuses the page Layer writer, so its content follows the same Layer
			// and Group rules as a page.
			FormResource.AddChildren(new Dalronia.Xml.QualifiedName[] {
				Layer
			});

            // Attributes are created with a null namespace, whereas elements use ns.
            BBox = new Dalronia.Xml.AttributeFactory(null, tags.Register("bbox", 59));
            Label = new Dalronia.Xml.AttributeFactory(null, tags.Register("label", 414));
            ZIndex = new Dalronia.Xml.AttributeFactory(null, tags.Register("z-index", 889));
            Ocg = new Dalronia.Xml.AttributeFactory(null, tags.Register("ocg", 5016));
            Transform = new Dalronia.Xml.AttributeFactory(null, tags.Register("transform", 822));
            ClipRegion = new Dalronia.Xml.AttributeFactory(null, tags.Register("clip-region", 5017));
            Mask = new Dalronia.Xml.AttributeFactory(null, tags.Register("mask", 476));
            PathData = new Dalronia.Xml.AttributeFactory(null, tags.Register("path-data", 5018));
            Fill = new Dalronia.Xml.AttributeFactory(null, tags.Register("fill", 269));
			FillOpacity = new Dalronia.Xml.AttributeFactory(null, tags.Register("fill-opacity", 270));
            Stroke = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke", 760));
			StrokeOpacity = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-opacity", 766));
			StrokeCapStyle = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-cap-style", 5019));
			StrokeLineJoin = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-line-join", 5020));
			StrokeMiterLimit = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-miter-limit", 5021));
			StrokeLineWidth = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-line-width", 5022));
			StrokeDashArray = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-dash-array", 5023));
            StrokeDashOffset = new Dalronia.Xml.AttributeFactory(null, tags.Register("stroke-dash-offset", 5024));
            WritingMode = new Dalronia.Xml.AttributeFactory(null, tags.Register("writing-mode", 878));
            Unicodes = new Dalronia.Xml.AttributeFactory(null, tags.Register("unicodes", 5037));
            Glyphs = new Dalronia.Xml.AttributeFactory(null, tags.Register("glyphs", 5029));
            TextFont = new Dalronia.Xml.AttributeFactory(null, tags.Register("font", 289));
            Em = new Dalronia.Xml.AttributeFactory(null, tags.Register("em", 230));
			Rise = new Dalronia.Xml.AttributeFactory(null, tags.Register("rise", 5034));
			Kerning = new Dalronia.Xml.AttributeFactory(null, tags.Register("kerning", 410));
			WordSpacing = new Dalronia.Xml.AttributeFactory(null, tags.Register("word-spacing", 870));
			CharSpacing = new Dalronia.Xml.AttributeFactory(null, tags.Register("char-spacing", 5025));
			BidiLevel = new Dalronia.Xml.AttributeFactory(null, tags.Register("bidi-level", 5012));
			HorizontalScaling = new Dalronia.Xml.AttributeFactory(null, tags.Register("h-scaling", 5030));
            GlyphMode = new Dalronia.Xml.AttributeFactory(null, tags.Register("glyph-mode", 5028));
            ImageLink = new Dalronia.Xml.AttributeFactory(null, tags.Register("image", 360));
            FormLink = new Dalronia.Xml.AttributeFactory(null, tags.Register("form-link", 5027));
            Id = new Dalronia.Xml.AttributeFactory(null, tags.Register("id", 357));
            Uri = new Dalronia.Xml.AttributeFactory(null, tags.Register("uri", 1439));
            FontName = new Dalronia.Xml.AttributeFactory(null, tags.Register("font-name", 5026));
            ElementType = new Dalronia.Xml.AttributeFactory(null, tags.Register("type", 827));
            WhitePoint = new Dalronia.Xml.AttributeFactory(null, tags.Register("white-point", 5039));
			BlackPoint = new Dalronia.Xml.AttributeFactory(null, tags.Register("black-point", 5013));
			Gamma = new Dalronia.Xml.AttributeFactory(null, tags.Register("gamma", 3663));
			Matrix = new Dalronia.Xml.AttributeFactory(null, tags.Register("matrix", 2274));
			Range = new Dalronia.Xml.AttributeFactory(null, tags.Register("range", 5033));
			TileMode = new Dalronia.Xml.AttributeFactory(null, tags.Register("tile-mode", 5038));
			PatternCell = new Dalronia.Xml.AttributeFactory(null, tags.Register("pattern-cell", 5032));
			// The single-letter names "a" and "b" are attached only to Gradient.
			ComponentA = new Dalronia.Xml.AttributeFactory(null, tags.Register("a", 2));
			ComponentB = new Dalronia.Xml.AttributeFactory(null, tags.Register("b", 43));
			IsRadial = new Dalronia.Xml.AttributeFactory(null, tags.Register("is-radial", 5031));
			SpreadMode = new Dalronia.Xml.AttributeFactory(null, tags.Register("spread-mode", 5035));
			Stops = new Dalronia.Xml.AttributeFactory(null, tags.Register("stops", 5036));

			// The eight stroke attributes are grouped once and shared by Path and Text.
			Dalronia.Xml.AttributeFactory[] strokeAttributes = new Dalronia.Xml.AttributeFactory[] {
				Stroke,
				StrokeOpacity,
				StrokeCapStyle,
				StrokeLineJoin,
				StrokeMiterLimit,
				StrokeLineWidth,
				StrokeDashArray,
				StrokeDashOffset
			};
			// Page takes BBox and Label, Layer only ZIndex, and Group takes Ocg, Transform,
			// ClipRegion and Mask.
			Page.AddAttributes(new Dalronia.Xml.AttributeFactory[]
			{
				BBox,
				Label
			});
			Layer.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				ZIndex
			});
			Group.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Ocg,
				Transform,
				ClipRegion,
				Mask
			});
			// Path and Text use the object array form of AddAttributes, so the stroke array can
			// sit among single factories.
			Path.AddAttributes(new object[] {
				PathData,
				Fill,
				FillOpacity,
				strokeAttributes
			});
			// Text carries Transform like Group, plus fill, the stroke group, and the glyph, font
			// and spacing attributes.
			Text.AddAttributes(new object[] {
				Transform,
				WritingMode,
				Fill,
				FillOpacity,
				strokeAttributes,
				Unicodes,
				Glyphs,
				TextFont,
				Em,
				Rise,
				Kerning,
				WordSpacing,
				CharSpacing,
				BidiLevel,
				HorizontalScaling,
				GlyphMode
			});
			// Bitmap names its image through ImageLink, registered as "image"; FormElement below
			// uses FormLink in the same way.
			Bitmap.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				BBox,
				ImageLink
			});
			FormElement.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				BBox,
				FormLink
			});
			// Font resources carry Id, Uri and FontName, and TextContent as their only child.
			FontElement.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				Uri,
				FontName
			});
			FormResource.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				BBox
			});
			// Image resources carry Id, type and Uri and may hold text content, like font
			// resources.
			ImageElement.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				ElementType,
				Uri
			});
			// The three colour-space elements share Id, WhitePoint and BlackPoint. CalGray and
			// CalRgb add Gamma, CalRgb also adds Matrix, and Lab adds Range.
			CalGray.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				WhitePoint,
				BlackPoint,
				Gamma
			});
			CalRgb.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				WhitePoint,
				BlackPoint,
				Gamma,
				Matrix
			});
			Lab.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				WhitePoint,
				BlackPoint,
				Range
			});
			// Pattern and Gradient both take Id and Transform. Pattern adds tile mode, BBox and
			// cell attributes; Gradient adds the a and b components, radial flag, spread mode and
			// stops.
			Pattern.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				Transform,
				TileMode,
				BBox,
				PatternCell
			});
			Gradient.AddAttributes(new Dalronia.Xml.AttributeFactory[] {
				Id,
				Transform,
				ComponentA,
				ComponentB,
				IsRadial,
				SpreadMode,
				Stops
			});
		}

		/// <summary>
		/// Returns the publisher given to the constructor.
		/// </summary>
		public DocumentPublisher Context
		{
			get
			{
				return publisher;
			}
		}
	}
}
