using Dalronia.Collections;
using Dalronia.Components;
using Dalronia.Formatting.Attributes;
using Dalronia.Layout.Attributes;
using Dalronia.Xml;

namespace Dalronia.Layout
{
    /// <summary>
    /// The element and attribute names of the VML drawing format, as VmlProcessor and SvgRenderer
    /// (its AttributeNames) and the shape styles read them. Like Components.ComponentGroup, the
    /// fields are set by the constructor, which the Word block of PipelineConfigurator calls over
    /// the Word schema. The shape elements VmlProcessor handles are TextRunContainer names (each makes its
    /// element with its own factory); the child elements the shapes look up are plain names; the
    /// attributes the style readers (ShapeStyle, ShadowEffect) read are the parsers of their values.
    /// </summary>
    public class VmlSettings
    {
        private readonly TagTable tags;
        // VML-only names take codes from here, above the Word schema's free codes (5100 up).
        private int nextCode = 5600;

        /// <summary>
        /// The VML names in the engine's name table, for the Word formatter's pictures (w:pict): the shapes take the codes of
        /// ReportFormatter's and ContentBlock's case labels (image 360, line 442, polyline 616, rect 631, shape 696, group
        /// 2058; arc 1766, oval 2396 and roundrect 2592 by their alphabetical places) and are declared as children of w:r
        /// (w:pict, which is not declared, reads its children through w:r). Each is laid out as its style's box (VmlShape);
        /// v:shape draws its path and its v:imagedata in it (src, a wordml: name the Word formatter serves) and lays out its
        /// v:textbox's w:txbxContent (1431, the code of the Word formatter's block container case); v:rect, v:oval and
        /// v:roundrect draw the outline of the box. Only the attributes whose values a parser of the project reads as the
        /// renderer expects are declared (style, src, the size, path, fill and stroke); the others (shadow, the keywords)
        /// have no parser here and are names, dropped when parsed.
        /// </summary>
        internal VmlSettings(TagTable tags, ComponentGroup names)
        {
            this.tags = tags;
            Tag v = tags.Register("urn:schemas-microsoft-com:vml", 30 << 24);
            Tag o = tags.Register("urn:schemas-microsoft-com:office:office", 31 << 24);
            DefaultStyles = names.CssData;
            SourceAttribute = new LaxAttributeParser(null, Name("src"));
            HrefAttribute = new LaxAttributeParser(o, Name("href"));
            ImageDataTag = Element(v, "imagedata", 0, null, SourceAttribute);
            FillTag = Element(v, "fill", 0, null);
            StrokeTag = Element(v, "stroke", 0, null);
            PathTag = View = Element(v, "path", 0, null);
            Shadow = Element(v, "shadow", 0, null);
            Transform = Element(v, "textpath", 0, null);
            TextboxContentTag = Element(names.Component01.Namespace, "txbxContent", 1431, null, names.P);
            TextboxTag = Element(v, "textbox", 0, null, TextboxContentTag);
            ShapeTag = Element(v, "shape", 696, Dalronia.Layout.TextPaths.ReferencedShape.Create, DefaultStyles, ImageDataTag, FillTag, StrokeTag, PathTag, Shadow, Transform, TextboxTag);
            GroupTag = Element(v, "group", 2058, BoundsLayout.Create, DefaultStyles);
            LineTag = Element(v, "line", 442, Dalronia.Drawing.Layout3.RectangleLayout.Create, DefaultStyles);
            RectTag = Element(v, "rect", 631, VmlRect.Create, DefaultStyles);
            RoundRectTag = Element(v, "roundrect", 2592, Dalronia.Drawing.Layout3.RoundedRectangleShape.Create, DefaultStyles);
            ArcTag = Element(v, "arc", 1766, Dalronia.Drawing.Layout3.EllipseShape.Create, DefaultStyles);
            PolylineTag = Element(v, "polyline", 616, Dalronia.Drawing.Layout3.PolylineShape.Create, DefaultStyles);
            OvalTag = Element(v, "oval", 2396, VmlOval.Create, DefaultStyles);
            ImageTag = Element(v, "image", 360, VmlShape.Create, DefaultStyles);
            // v:shapetype: the path, size, fill and stroke a v:shape names by its type ("#" and the shapetype's id); it draws nothing itself.
            ShapeTypeTag = Element(v, "shapetype", 0, VmlShape.Create, FillTag, StrokeTag, PathTag, Shadow, Transform);
            names.R.AddChildren(GroupTag, ShapeTag, LineTag, RectTag, RoundRectTag, ArcTag, PolylineTag, OvalTag, ImageTag, ShapeTypeTag);
            GroupTag.AddChildren(GroupTag, ShapeTag, LineTag, RectTag, RoundRectTag, ArcTag, PolylineTag, OvalTag, ImageTag);

            OnAttribute = On = TextPathOn = Flag("on");
            FitShape = StyleAttribute("fitshape");
            FitPath = StyleAttribute("fitpath");
            Trim = StyleAttribute("trim");
            FilledAttribute = Flag("filled");
            FillOkAttribute = Flag("fillok");
            FillColorAttribute = ColorValue("fillcolor");
            StrokedAttribute = Flag("stroked");
            StrokeOkAttribute = Flag("strokeok");
            StrokeColorAttribute = ColorValue("strokecolor");
            StrokeWeightAttribute = StyleAttribute("strokeweight");
            WeightAttribute = StyleAttribute("weight");
            MiterLimitAttribute = StyleAttribute("miterlimit");
            JoinStyleAttribute = StyleAttribute("joinstyle");
            EndCapAttribute = StyleAttribute("endcap");
            TypeAttribute = Type = StyleAttribute("type");
            OpacityAttribute = Opacity = StyleAttribute("opacity");
            ColorAttribute = Color = ColorValue("color");
            Color2Attribute = StyleAttribute("color2");
            FocusAttribute = StyleAttribute("focus");
            ColorsAttribute = Value("colors");
            AngleAttribute = Value("angle");
            DashStyleAttribute = Value("dashstyle");
            Size = new LengthPairAttribute(null, Name("coordsize"));
            Position = new LengthPairAttribute(null, Name("coordorigin"));
            HeightRatios = Value("adj");
            Viewport = Value("limo");
            Overflow = new SingleValueParser(null, Name("v"));
            Auxiliary = Value("textboxrect");
            RootOverflow = new SingleValueParser(null, Name("path"));
            Offset = Value("offset");
            Offset2 = Value("offset2");
            Origin = Value("origin");
            Color2 = Value("color2");
            Matrix = Value("matrix");
            CropLeft = Value("cropleft");
            CropTop = Value("croptop");
            CropRight = Value("cropright");
            CropBottom = Value("cropbottom");
            Rotation = Value("rotation");
            Flip = Value("flip");
            TextPathString = Value("string");
            // v:roundrect's arcsize, not declared: Word writes it in 16.16 ("10923f"), which the null evaluator
            // RoundedRectangleShape reads it with gives as NaN.
            ArcSize = StyleAttribute("arcsize");
            // v:line's ends, v:polyline's points (numbers, two a point), v:arc's angles.
            StartPoint = new LengthPairAttribute(null, Name("from"));
            EndPoint = new LengthPairAttribute(null, Name("to"));
            Points = new NumberListAttributeParser(null, Name("points"));
            StartAngle = StyleAttribute("startangle");
            EndAngle = StyleAttribute("endangle");
            LineTag.AddAnnotations(StartPoint, EndPoint);
            ShapeType = Value("type");
            ShapeTag.AddAnnotation(ShapeType);
            ShapeTypeTag.AddAnnotations(new Dalronia.Xml.Layout.Attributes.IdAttribute(null, Name("id")), Size, Position, RootOverflow, FilledAttribute, FillColorAttribute, StrokedAttribute, StrokeColorAttribute, StrokeWeightAttribute);
            PolylineTag.AddAnnotation(Points);
            ArcTag.AddAnnotations(StartAngle, EndAngle);
            // A text box's inset when it gives none: 0.1in 0.05in 0.1in 0.05in (left, top, right, bottom).
            InsetAttribute = new LaxAttributeParser(null, Name("inset")) { InitialValue = new Dalronia.Xml.Attributes.ListAttribute(Inset(7.2), Inset(3.6), Inset(7.2), Inset(3.6)) };
            // The shapes' size (coordsize, coordorigin), path, fill and stroke, and those of their v:fill, v:stroke and v:path.
            GroupTag.AddAnnotations(Size, Position);
            foreach (QualifiedName shape in new QualifiedName[] { ShapeTag, LineTag, RectTag, RoundRectTag, ArcTag, PolylineTag, OvalTag, ImageTag })
                shape.AddAnnotations(Size, Position, RootOverflow, FilledAttribute, FillColorAttribute, StrokedAttribute, StrokeColorAttribute, StrokeWeightAttribute);
            FillTag.AddAnnotations(OnAttribute, ColorAttribute, OpacityAttribute);
            StrokeTag.AddAnnotations(OnAttribute, ColorAttribute, WeightAttribute, OpacityAttribute);
            PathTag.AddAnnotations(Overflow, FillOkAttribute, StrokeOkAttribute);
        }

        private Tag Name(string name)
        {
            Tag tag;
            // A name another schema holds keeps its code; a new one takes the next free code.
            if (tags.TryGetValue(name, out tag) && tag.Code != 0)
                return tag;
            return tags.Register(name, ++nextCode);
        }

        private TextRunContainer Element(Tag ns, string name, int code, LayoutCallback factory, params object[] content)
        {
            TextRunContainer element = new TextRunContainer(ns, code == 0 ? Name(name) : tags.Register(name, code), null, factory);
            foreach (object item in content)
            {
                if (item is AttributeFactory)
                    element.AddAnnotation((AttributeFactory)item);
                else
                    element.AddChild((QualifiedName)item);
            }
            return element;
        }

        private static Dalronia.Xml.Attributes.NumberAttribute Inset(double points)
        {
            return new Dalronia.Xml.Attributes.NumberAttribute(points, Dalronia.Xml.Attributes.AttributeKind.Scale);
        }

        private AttributeNode StyleAttribute(string name)
        {
            return new FallbackAttributeParser(null, Name(name));
        }

        private AttributeFactory Value(string name)
        {
            return new LaxAttributeParser(null, Name(name));
        }

        // A VML boolean: f, false, t, true (ShapeStyle.ReadBoolAttribute reads the codes 2 and 3 as true).
        private AttributeFactory Flag(string name)
        {
            return new BooleanParser(null, Name(name));
        }

        private AttributeFactory ColorValue(string name)
        {
            return new Dalronia.Xml.Css.Attributes.ColorValueAttribute(null, Name(name), null);
        }

        // The shape elements VmlProcessor handles, in its order.
        internal readonly TextRunContainer GroupTag;
        internal readonly TextRunContainer ShapeTag;
        internal readonly TextRunContainer LineTag;
        internal readonly TextRunContainer RectTag;
        internal readonly TextRunContainer RoundRectTag;
        internal readonly TextRunContainer ArcTag;
        internal readonly TextRunContainer PolylineTag;
        internal readonly TextRunContainer OvalTag;
        internal readonly TextRunContainer ImageTag;
        internal readonly TextRunContainer ShapeTypeTag;

        /// <summary>The style attribute VmlProcessor resolves the CSS styles through.</summary>
        internal readonly AttributeFactory DefaultStyles;

        // Child elements of a shape.
        internal readonly QualifiedName FillTag;
        internal readonly QualifiedName StrokeTag;
        internal readonly QualifiedName PathTag;
        internal readonly QualifiedName Shadow;
        internal readonly QualifiedName Transform;
        internal readonly QualifiedName View;
        internal readonly QualifiedName ImageDataTag;
        internal readonly QualifiedName TextboxTag;
        internal readonly QualifiedName TextboxContentTag;

        // Attributes the style readers read.
        internal readonly AttributeFactory OnAttribute;
        internal readonly AttributeFactory FilledAttribute;
        internal readonly AttributeFactory FillOkAttribute;
        internal readonly AttributeFactory FillColorAttribute;
        internal readonly AttributeFactory StrokedAttribute;
        internal readonly AttributeFactory StrokeOkAttribute;
        internal readonly AttributeFactory StrokeColorAttribute;
        internal readonly AttributeNode StrokeWeightAttribute;
        internal readonly AttributeNode WeightAttribute;
        internal readonly AttributeNode MiterLimitAttribute;
        internal readonly AttributeNode JoinStyleAttribute;
        internal readonly AttributeNode EndCapAttribute;
        internal readonly AttributeNode TypeAttribute;
        internal readonly AttributeNode OpacityAttribute;
        internal readonly AttributeFactory ColorAttribute;
        internal readonly AttributeNode Color2Attribute;
        internal readonly AttributeNode FocusAttribute;
        internal readonly AttributeFactory On;
        internal readonly AttributeNode Type;
        internal readonly AttributeNode Opacity;
        internal readonly AttributeFactory Color;
        internal readonly AttributeFactory TextPathOn;
        internal readonly AttributeNode FitShape;
        internal readonly AttributeNode FitPath;
        internal readonly AttributeNode Trim;

        // Attributes read as values.
        internal readonly AttributeFactory ColorsAttribute;
        internal readonly AttributeFactory AngleAttribute;
        internal readonly AttributeFactory DashStyleAttribute;
        internal readonly AttributeFactory Size;
        internal readonly AttributeFactory Position;
        internal readonly AttributeFactory HeightRatios;
        internal readonly AttributeFactory Viewport;
        internal readonly AttributeFactory Overflow;
        internal readonly AttributeFactory Auxiliary;
        internal readonly AttributeFactory RootOverflow;
        internal readonly AttributeFactory Offset;
        internal readonly AttributeFactory Offset2;
        internal readonly AttributeFactory Origin;
        internal readonly AttributeFactory Color2;
        internal readonly AttributeFactory Matrix;
        internal readonly AttributeFactory SourceAttribute;
        internal readonly AttributeFactory HrefAttribute;
        internal readonly AttributeFactory CropLeft;
        internal readonly AttributeFactory CropTop;
        internal readonly AttributeFactory CropRight;
        internal readonly AttributeFactory CropBottom;
        internal readonly AttributeFactory Rotation;
        internal readonly AttributeFactory Flip;
        internal readonly AttributeFactory TextPathString;
        internal readonly AttributeFactory InsetAttribute;
        internal readonly AttributeFactory ArcSize;
        internal readonly AttributeFactory StartPoint;
        internal readonly AttributeFactory EndPoint;
        internal readonly AttributeFactory Points;
        internal readonly AttributeFactory StartAngle;
        internal readonly AttributeFactory EndAngle;
        internal readonly AttributeFactory ShapeType;
    }
}
