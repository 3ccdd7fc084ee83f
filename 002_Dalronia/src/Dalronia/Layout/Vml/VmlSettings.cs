using Dalronia.Components;
using Dalronia.Xml;

namespace Dalronia.Layout
{
    /// <summary>
    /// The element and attribute names of the VML drawing format, as VmlProcessor and SvgRenderer
    /// (its AttributeNames) and the shape styles read them. Like Components.ComponentGroup, the
    /// fields are declared here and set by whoever registers the format; none has a value of its
    /// own. The shape elements VmlProcessor handles are TextRunContainer names (each makes its
    /// element with its own factory); the child elements the shapes look up are plain names; the
    /// attributes the style readers (ShapeStyle, ShadowEffect) read are AttributeNode parsers.
    /// </summary>
    public class VmlSettings
    {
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

        /// <summary>The style attribute VmlProcessor resolves the CSS styles through.</summary>
        internal readonly AttributeFactory DefaultStyles;

        // Child elements of a shape.
        internal readonly QualifiedName FillTag;
        internal readonly QualifiedName StrokeTag;
        internal readonly QualifiedName PathTag;
        internal readonly QualifiedName Shadow;
        internal readonly QualifiedName Transform;
        internal readonly QualifiedName View;
        internal readonly QualifiedName n829E;
        internal readonly QualifiedName n82A9;
        internal readonly QualifiedName n8508;

        // Attributes the style readers read.
        internal readonly AttributeNode OnAttribute;
        internal readonly AttributeNode FilledAttribute;
        internal readonly AttributeNode FillOkAttribute;
        internal readonly AttributeNode FillColorAttribute;
        internal readonly AttributeNode StrokedAttribute;
        internal readonly AttributeNode StrokeOkAttribute;
        internal readonly AttributeNode StrokeColorAttribute;
        internal readonly AttributeNode StrokeWeightAttribute;
        internal readonly AttributeNode WeightAttribute;
        internal readonly AttributeNode MiterLimitAttribute;
        internal readonly AttributeNode JoinStyleAttribute;
        internal readonly AttributeNode EndCapAttribute;
        internal readonly AttributeNode TypeAttribute;
        internal readonly AttributeNode OpacityAttribute;
        internal readonly AttributeNode ColorAttribute;
        internal readonly AttributeNode Color2Attribute;
        internal readonly AttributeNode FocusAttribute;
        internal readonly AttributeNode On;
        internal readonly AttributeNode Type;
        internal readonly AttributeNode Opacity;
        internal readonly AttributeNode Color;
        internal readonly AttributeNode n77BD;
        internal readonly AttributeNode n79B6;
        internal readonly AttributeNode n7600;
        internal readonly AttributeNode n7601;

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
        internal readonly AttributeFactory n795A;
        internal readonly AttributeFactory n5FB7;
        internal readonly AttributeFactory n7500;
        internal readonly AttributeFactory n7503;
        internal readonly AttributeFactory n7502;
        internal readonly AttributeFactory n74FF;
        internal readonly AttributeFactory n7891;
        internal readonly AttributeFactory n7607;
        internal readonly AttributeFactory n7977;
        internal readonly AttributeFactory n76C8;
    }
}
