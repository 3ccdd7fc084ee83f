/*
 * Reads presentation, event and conditional attributes for one SVG element from an XmlReader and
 * stores each one as a typed attribute object on the holder the caller passes in. Most properties
 * are looked up first in a style-override table; only when that table lacks the key is the
 * element's XML attribute read, so a style entry beats the attribute. LoadStyleOverrides fills
 * that table from the element's BaseUri and has to run before the other Read methods for overrides
 * to apply. Without it the table stays null and only XML attributes are read. All read methods
 * share the attributeValue scratch field and the reader's current position.
 */
using System;
using System.Xml;

using Dalronia;
using Dalronia.Xml;
using Dalronia.Css;

namespace Dalronia.SVG
{
	using ColorValue = Dalronia.SVG.StopColorAttribute;
	using OpacityValue = Dalronia.SVG.OpacityAttribute;
	using CalcModeValue = Dalronia.SVG.CalcModeAttribute;
	using ValuesList = Dalronia.SVG.ValueListAttribute;
	using KeyTimesValue = Dalronia.SVG.KeyTimesAttribute;
	using KeySplinesValue = Dalronia.SVG.KeySplinesAttribute;
	using ScalarAttribute = Dalronia.SVG.CoordinateAttribute;
	using XmlSpaceValue = Dalronia.SVG.XmlSpaceAttribute;
	using PaintValue = Dalronia.SVG.PaintAttribute;
	using FillRuleValue = Dalronia.SVG.FillRuleAttribute;
	using DashArrayValue = Dalronia.SVG.DashArrayAttribute;
	using MiterLimitValue = Dalronia.SVG.MiterLimitAttribute;
	using LineCapValue = Dalronia.SVG.StrokeLinecapAttribute;
	using LineJoinValue = Dalronia.SVG.StrokeLinejoinAttribute;
	using ColorInterpolationValue = Dalronia.SVG.ColorInterpolationAttribute;
	using ColorRenderingValue = Dalronia.SVG.ColorRenderingAttribute;
	using DisplayValue = Dalronia.SVG.DisplayAttribute;
	using ImageRenderingValue = Dalronia.SVG.ImageRenderingAttribute;
	using PointerEventsValue = Dalronia.SVG.PointerEventsAttribute;
	using ShapeRenderingValue = Dalronia.SVG.ShapeRenderingAttribute;
	using TextRenderingValue = Dalronia.SVG.TextRenderingAttribute;
	using FontFamilyValue = Dalronia.Css.FontFamilyAttribute;
	using FontStretchValue = Dalronia.Css.FontStretchAttribute;
	using FontStyleValue = Dalronia.Css.FontStyleAttribute;
	using FontVariantValue = Dalronia.Css.FontVariantAttribute;
	using FontWeightValue = Dalronia.Css.FontWeightAttribute;
	using FontSizeValue = Dalronia.SVG.FontSizeAttribute;
	using TextAnchorValue = Dalronia.SVG.TextAnchorAttribute;
	using DirectionValue = Dalronia.SVG.DirectionAttribute;
	/// <summary>
	/// The element and the reader are both fixed in the constructor and no member replaces them, so
	/// one instance serves one element.
	/// </summary>
	internal class SvgAttributeReader
	{
		/// <summary>
		/// The element is passed as context to every attribute constructor. It is also the source
		/// of the FindById, BaseUri and GetResult lookups used for clip paths, overrides and
		/// inherited defaults.
		/// </summary>
		private SvgElement xmlPDFBuilder;

		/// <summary>
		/// GetAttribute reads from the node the reader is positioned on, so the reader has to stay
		/// on the element while these methods run. A missing attribute comes back as null.
		/// </summary>
		private XmlReader xmlReader;
		/// <summary>
		/// Override table keyed by property name. It is null until LoadStyleOverrides runs, and
		/// again whenever the element has no BaseUri. A key that is present wins over the XML
		/// attribute even if its value is empty, because only ContainsKey is tested.
		/// </summary>
		private CssStyle styleOverrides;
		/// <summary>
		/// Every lookup overwrites this scratch slot. After a call it holds whatever property was
		/// read last, so nothing should rely on it from one call to the next.
		/// </summary>
		private string attributeValue="";

		public SvgAttributeReader(SvgElement element,XmlReader reader)
		{
			xmlPDFBuilder = element;
			xmlReader = reader;
		}

		/// <summary>
		/// Builds stop-color and stop-opacity, each override-first, into the pair's first and
		/// second slots. A value that is missing from both sources reaches its constructor as null.
		/// </summary>
		internal void ReadStopAttributes(ValuePair stop)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("stop-color"))
			{
				attributeValue = styleOverrides["stop-color"];
			} 
			else
			{
				attributeValue = xmlReader.GetAttribute("stop-color");
			}
			stop.first = new ColorValue(xmlPDFBuilder,attributeValue);

			if(styleOverrides != null && styleOverrides.ContainsKey("stop-opacity"))
			{
				attributeValue = styleOverrides["stop-opacity"];
			} 
			else
			{
				attributeValue = xmlReader.GetAttribute("stop-opacity");
			}
			stop.second = new OpacityValue(xmlPDFBuilder,attributeValue);
		}

		/// <summary>
		/// attributeName and attributeType are read straight from XML; overrides are never
		/// consulted here.
		/// </summary>
		internal void ReadAnimationTarget(TitledAttributeHolder target)
		{
			attributeValue = xmlReader.GetAttribute("attributeName");
			target.title = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("attributeType");
			target.description = new AttributeTypeAttribute(xmlPDFBuilder,attributeValue);
		}

		/// <summary>
		/// Animation timing and value attributes are read from XML only. from, to and by are
		/// wrapped as plain strings with no parsing, while calcMode, values, keyTimes and
		/// keySplines get their own typed wrappers.
		/// </summary>
		internal void ReadAnimationValues(PaintAttributes animation)
		{
			attributeValue = xmlReader.GetAttribute("calcMode");
			animation.paint = new CalcModeValue(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("values");
			animation.valueList = new ValuesList(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("keyTimes");
			animation.gradient = new KeyTimesValue(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("keySplines");
			animation.pattern = new KeySplinesValue(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("from");
			animation.opacity = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("to");
			animation.fillRule = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("by");
			animation.clipRule = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue);
		}

		/// <summary>
		/// The onbegin, onend, onrepeat and onload strings are read from XML only and wrapped as
		/// ScalarAttribute values in the holder's x, y, width and height slots.
		/// </summary>
		internal void ReadAnimationEvents(RectangleAttributes events)
		{
			attributeValue = xmlReader.GetAttribute("onbegin");
			events.x = new ScalarAttribute(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("onend");
			events.y = new ScalarAttribute(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("onrepeat");
			events.width = new ScalarAttribute(xmlPDFBuilder,attributeValue);
			attributeValue = xmlReader.GetAttribute("onload");
			events.height = new ScalarAttribute(xmlPDFBuilder,attributeValue);
		}

		/// <summary>
		/// Each handler string is read from XML only and is tagged with its own attribute name as
		/// the third constructor argument, whichever field of events receives it.
		/// </summary>
		internal void ReadDocumentEvents(EventHandlerAttributes events)
		{
			attributeValue = xmlReader.GetAttribute("onunload");
			events.onLoad = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onunload");
			attributeValue = xmlReader.GetAttribute("onabort");
			events.onClick = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onabort");
			attributeValue = xmlReader.GetAttribute("onerror");
			events.onMouseDown = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onerror");
			attributeValue = xmlReader.GetAttribute("onresize");
			events.onResize = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onresize");
			attributeValue = xmlReader.GetAttribute("onscroll");
			events.onMouseMove = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onscroll");
			attributeValue = xmlReader.GetAttribute("onzoom");
			events.onUnload = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onzoom");
		}

		/// <summary>
		/// Reads systemLanguage, requiredExtensions and requiredFeautures into conditions,
		/// override-first.
		/// </summary>
		internal void ReadConditionalAttributes(ConditionalAttributes conditions)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("systemLanguage"))
				attributeValue = styleOverrides["systemLanguage"];
			else
				attributeValue = xmlReader.GetAttribute("systemLanguage");
			// Only null is tested, so a missing attribute becomes the literal "true" while an
			// empty string is kept as is. Example: no systemLanguage anywhere gives "true", but
			// systemLanguage="" stays "".
			if(attributeValue==null)
				attributeValue = "true";
			conditions.systemLanguage = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"systemLanguage");
			if(styleOverrides != null && styleOverrides.ContainsKey("requiredExtensions"))
				attributeValue = styleOverrides["requiredExtensions"];
			else
				attributeValue = xmlReader.GetAttribute("requiredExtensions");
			if(attributeValue==null)
				attributeValue = "true";
			conditions.requiredExtensions = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"requiredExtensions");
			if(styleOverrides != null && styleOverrides.ContainsKey("requiredFeautures"))
				attributeValue = styleOverrides["requiredFeautures"];
			else
				attributeValue = xmlReader.GetAttribute("requiredFeautures");
			if(attributeValue==null)
				attributeValue = "true";
			conditions.requiredFeatures = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"requiredFeautures");
		}

		/// <summary>
		/// The body is empty, so the holder is accepted but nothing is read or written.
		/// </summary>
		internal void ReadVoidAttributes(EmptyGroupHolder holder)
		{
		}

		/// <summary>
		/// Resolves the clip-path reference to a ClipPathElement, then reads clip-rule.
		/// </summary>
		internal void ReadClipAttributes(PairedAttributeHolder clip)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("clip-path"))
				attributeValue = styleOverrides["clip-path"];
			else
				attributeValue = xmlReader.GetAttribute("clip-path");
			Dalronia.Xml.StringAttribute clipAttribute = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue);
			string uri = clipAttribute.Value.Trim();
			// Example: "url(#c1)" loses four characters to become "#c1)", then loses its last
			// character to become "#c1". The '#' is kept, so FindById receives "#c1". The last
			// character is dropped whatever it is, and a value without the url( prefix is looked
			// up unchanged.
			if(uri.StartsWith("url("))
			{
				uri = uri.Remove(0,4);
				uri = uri.Remove (uri.Length-1,1);
			}
			// The assignment happens only when the lookup returns a ClipPathElement; an empty
			// reference or any other element type leaves clip.pairedItem as it was.
			if(uri.Length>0 && this.xmlPDFBuilder.FindById(uri) is ClipPathElement)
			{
				clip.pairedItem = this.xmlPDFBuilder.FindById(uri) as ClipPathElement;
			}
			// clip-rule is read whether or not a clip path was found.
			if(styleOverrides != null && styleOverrides.ContainsKey("clip-rule"))
				attributeValue = styleOverrides["clip-rule"];
			else
				attributeValue = xmlReader.GetAttribute("clip-rule");
			clip.tag = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"clip-rule");
		}

		/// <summary>
		/// The mask string is wrapped as is in a MaskProperty, override-first, with no url(
		/// stripping in this method.
		/// </summary>
		internal void ReadMaskAttribute(ElementListHolder maskHolder)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("mask"))
				attributeValue = styleOverrides["mask"];
			else
				attributeValue = xmlReader.GetAttribute("mask");
			maskHolder.items = new MaskProperty(xmlPDFBuilder,attributeValue,"mask");
		}

		/// <summary>
		/// The body is empty; the context is not touched.
		/// </summary>
		internal void ReadUnusedAttributes(EmptyContextOne context)
		{
		}

		/// <summary>
		/// The body is empty; the context is not touched.
		/// </summary>
		internal void ReadNoOpAttributes(EmptyContextTwo context)
		{
		}

		/// <summary>
		/// Core attributes come from XML only: overrides never apply to id, xml:base, xml:lang or
		/// xml:space. xml:base is wrapped as a UrlAttribute, and the others as string or xml:space
		/// values.
		/// </summary>
		internal void ReadCoreAttributes(CoreAttributes core)
		{
			attributeValue = xmlReader.GetAttribute("id");
			core.id = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"id");
			attributeValue = xmlReader.GetAttribute("xml:base");
			core.language = new Dalronia.Xml.UrlAttribute(xmlPDFBuilder,attributeValue,"xml:base");
			attributeValue = xmlReader.GetAttribute("xml:lang");
			core.className = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"xml:lang");
			attributeValue = xmlReader.GetAttribute("xml:space");
			core.xmlSpace = new XmlSpaceValue(xmlPDFBuilder,attributeValue,"xml:space");
		}

		internal void LoadStyleOverrides(StyleContainer container)
		{
            // Assigning null when there is no BaseUri clears any table left from an earlier call,
            // so one element's overrides cannot carry over to the next.
            if (this.xmlPDFBuilder.BaseUri != null)
            {
				styleOverrides = xmlPDFBuilder.BaseUri.ComputeStyle(xmlReader);
			}
			else
			{
				styleOverrides = null;
			}
		}

		/// <summary>
		/// Reads color, fill, stroke and the stroke and color-handling properties, each
		/// override-first.
		/// </summary>
		internal void ReadPaintAttributes(FillAndStrokeStyle style)
		{
			// The color is kept in its own local rather than attributeValue because later reads
			// overwrite attributeValue, while the currentColor substitution below still needs the
			// color string.
			string colorAttribute = null;
			if (styleOverrides != null && styleOverrides.ContainsKey("color"))
				colorAttribute = styleOverrides["color"];
			else
				colorAttribute = xmlReader.GetAttribute("color");
			style.color = new Dalronia.Xml.XmlColorAttribute(xmlPDFBuilder, colorAttribute, "color");
			if(styleOverrides != null && styleOverrides.ContainsKey("fill"))
				attributeValue = styleOverrides["fill"];
			else
				attributeValue = xmlReader.GetAttribute("fill");
			// Example: color="red" with fill="currentColor" builds fill from "red". If color is
			// absent, the literal "currentColor" goes to PaintValue unchanged. The match is exact
			// and case-sensitive, so "CurrentColor" is not substituted.
			if (attributeValue != null && attributeValue == "currentColor" && colorAttribute != null)
				style.fill = new PaintValue(xmlPDFBuilder, colorAttribute, "fill");
			else
				style.fill = new PaintValue(xmlPDFBuilder,attributeValue,"fill");
			if(styleOverrides != null && styleOverrides.ContainsKey("fill-rule"))
				attributeValue = styleOverrides["fill-rule"];
			else
				attributeValue = xmlReader.GetAttribute("fill-rule");
			style.fillRule = new FillRuleValue(xmlPDFBuilder,attributeValue,"fill-rule");
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke"))
				attributeValue = styleOverrides["stroke"];
			else
				attributeValue = xmlReader.GetAttribute("stroke");
			// stroke follows the same currentColor rule as fill, using the same saved color
			// string.
			if (attributeValue != null && attributeValue == "currentColor" && colorAttribute != null)
				style.stroke = new PaintValue(xmlPDFBuilder, colorAttribute, "stroke");
			else
				style.stroke = new PaintValue(xmlPDFBuilder, attributeValue, "stroke");
			// The remaining stroke and color properties use the plain override-then-attribute
			// lookup with no substitution, and each is tagged with its attribute name.
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-dasharray"))
				attributeValue = styleOverrides["stroke-dasharray"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-dasharray");
			style.strokeDashArray = new DashArrayValue(xmlPDFBuilder,attributeValue,"stroke-dasharray");
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-miterlimit"))
				attributeValue = styleOverrides["stroke-miterlimit"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-miterlimit");
			style.strokeMiterLimit = new MiterLimitValue(xmlPDFBuilder,attributeValue,"stroke-miterlimit");
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-dashoffset"))
				attributeValue = styleOverrides["stroke-dashoffset"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-dashoffset");
			style.strokeDashOffset = new ScalarAttribute(xmlPDFBuilder,attributeValue,"stroke-dashoffset");
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-linecap"))
				attributeValue = styleOverrides["stroke-linecap"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-linecap");
			style.strokeLineCap = new LineCapValue(xmlPDFBuilder,attributeValue,"stroke-linecap");
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-linejoin"))
				attributeValue = styleOverrides["stroke-linejoin"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-linejoin");
			style.strokeLineJoin = new LineJoinValue(xmlPDFBuilder,attributeValue,"stroke-linejoin");
			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-width"))
				attributeValue = styleOverrides["stroke-width"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-width");
			style.strokeOpacity = new SizeAttribute(xmlPDFBuilder,attributeValue,"stroke-width");
			if(styleOverrides != null && styleOverrides.ContainsKey("color-interpolation"))
				attributeValue = styleOverrides["color-interpolation"];
			else
				attributeValue = xmlReader.GetAttribute("color-interpolation");
			style.strokeWidth = new ColorInterpolationValue(xmlPDFBuilder,attributeValue,"color-interpolation");
			if(styleOverrides != null && styleOverrides.ContainsKey("color-rendering"))
				attributeValue = styleOverrides["color-rendering"];
			else
				attributeValue = xmlReader.GetAttribute("color-rendering");
			style.opacity = new ColorRenderingValue(xmlPDFBuilder,attributeValue,"color-rendering");
		}

		/// <summary>
		/// Reads the group opacity and derives stroke and fill opacity from it when those are not
		/// given.
		/// </summary>
		internal void ReadOpacityAttributes(LengthTriple opacities)
		{
			// The group opacity is kept in a local so that both stroke-opacity and fill-opacity
			// can fall back to it after attributeValue has been overwritten.
			string opacityAttribute = null;
			if(styleOverrides != null && styleOverrides.ContainsKey("opacity"))
				opacityAttribute = styleOverrides["opacity"];
			else
				opacityAttribute = xmlReader.GetAttribute("opacity");
			opacities.start = new OpacityValue(xmlPDFBuilder,opacityAttribute,"opacity");

			if(styleOverrides != null && styleOverrides.ContainsKey("stroke-opacity"))
				attributeValue = styleOverrides["stroke-opacity"];
			else
				attributeValue = xmlReader.GetAttribute("stroke-opacity");
			// Example: opacity="0.5" with no stroke-opacity makes middle the same object as start,
			// so the stroke opacity is 0.5. With stroke-opacity="0.2", middle is built from "0.2"
			// instead.
			if((attributeValue==null || attributeValue.Length==0) && opacityAttribute != null && opacityAttribute.Length>0)
			{
				opacities.middle = opacities.start;
			}
			else
				opacities.middle = new OpacityValue(xmlPDFBuilder,attributeValue,"stroke-opacity");
			// A second fallback: whenever start is specified but the freshly built middle is not,
			// middle takes start.
			if(opacities.start.IsSpecified && !opacities.middle.IsSpecified)
				opacities.middle = opacities.start;


			if(styleOverrides != null && styleOverrides.ContainsKey("fill-opacity"))
				attributeValue = styleOverrides["fill-opacity"];
			else
				attributeValue = xmlReader.GetAttribute("fill-opacity");
			// fill-opacity follows the same two-step fallback to start and is stored in end.
			if((attributeValue==null || attributeValue.Length==0) && opacityAttribute != null && opacityAttribute.Length>0)
			{
				opacities.end = opacities.start;
			}
			else
				opacities.end = new OpacityValue(xmlPDFBuilder,attributeValue,"fill-opacity");
			if(opacities.start.IsSpecified && !opacities.end.IsSpecified)
				opacities.end = opacities.start;
		}

		/// <summary>
		/// display, image-rendering, pointer-events, shape-rendering and text-rendering come from
		/// XML only; visibility is the only property here that honours overrides.
		/// </summary>
		internal void ReadRenderingAttributes(RenderingSet rendering)
		{
			attributeValue = xmlReader.GetAttribute("display");
			rendering.clip = new DisplayValue(xmlPDFBuilder,attributeValue,"display");
			attributeValue = xmlReader.GetAttribute("image-rendering");
			rendering.mask = new ImageRenderingValue(xmlPDFBuilder,attributeValue,"image-rendering");
			attributeValue = xmlReader.GetAttribute("pointer-events");
			rendering.filter = new PointerEventsValue(xmlPDFBuilder,attributeValue,"pointer-events");
			attributeValue = xmlReader.GetAttribute("shape-rendering");
			rendering.marker = new ShapeRenderingValue(xmlPDFBuilder,attributeValue,"shape-rendering");
			attributeValue = xmlReader.GetAttribute("text-rendering");
			rendering.cursor = new TextRenderingValue(xmlPDFBuilder,attributeValue,"text-rendering");
			if(styleOverrides != null && styleOverrides.ContainsKey("visibility"))
				attributeValue = styleOverrides["visibility"];
			else
				attributeValue = xmlReader.GetAttribute("visibility");
			rendering.animation = new VisibilityValue(xmlPDFBuilder,attributeValue,"visibility");
		}

		/// <summary>
		/// Focus and mouse handler strings are read from XML only, each tagged with its own
		/// attribute name.
		/// </summary>
		internal void ReadFocusEvents(PresentationAttributes events)
		{
			attributeValue = xmlReader.GetAttribute("onfocusin");
			events.fontFamily = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onfocusin");
			attributeValue = xmlReader.GetAttribute("onfocusout");
			events.fontSize = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onfocusout");
			attributeValue = xmlReader.GetAttribute("onactivate");
			events.fontStyle = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onactivate");
			attributeValue = xmlReader.GetAttribute("onclick");
			events.fontWeight = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onclick");
			attributeValue = xmlReader.GetAttribute("onmousedown");
			events.textAnchor = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onmousedown");
			attributeValue = xmlReader.GetAttribute("onmouseup");
			events.textDecoration = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onmouseup");
			attributeValue = xmlReader.GetAttribute("onmouseover");
			events.letterSpacing = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onmouseover");
			attributeValue = xmlReader.GetAttribute("onmousemove");
			events.wordSpacing = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onmousemove");
			attributeValue = xmlReader.GetAttribute("onmouseout");
			events.dominantBaseline = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onmouseout");
			attributeValue = xmlReader.GetAttribute("onload");
			events.direction = new Dalronia.Xml.StringAttribute(xmlPDFBuilder,attributeValue,"onload");
		}

		/// <summary>
		/// Replaces the caller's variable through ref with a new BooleanAttribute built from the
		/// override-first value, so any previous object in that variable is discarded.
		/// </summary>
		internal void ReadExternalResourcesRequired(ref Dalronia.Xml.BooleanAttribute externalResources)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("externalResourcesRequired"))
				attributeValue = styleOverrides["externalResourcesRequired"];
			else
				attributeValue = xmlReader.GetAttribute("externalResourcesRequired");
			externalResources = new Dalronia.Xml.BooleanAttribute(xmlPDFBuilder,attributeValue);
		}

		internal void ReadFontAttributes(ElementDefinition font)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("font-family"))
				attributeValue = styleOverrides["font-family"];
			else
				attributeValue = xmlReader.GetAttribute("font-family");
			// An absent or empty font-family falls back to the value from
			// xmlPDFBuilder.GetResult(). In this method only family and weight get that fallback;
			// stretch, style, variant and size do not.
			if(attributeValue==null || attributeValue.Length==0)
			{
				PresentationAttributeParser pageStyle = xmlPDFBuilder.GetResult();
				attributeValue = pageStyle.Get("font-family");
			}
			font.name = new FontFamilyValue(xmlPDFBuilder,attributeValue,"font-family");
			if(styleOverrides != null && styleOverrides.ContainsKey("font-stretch"))
				attributeValue = styleOverrides["font-stretch"];
			else
				attributeValue = xmlReader.GetAttribute("font-stretch");
			font.label = new FontStretchValue(xmlPDFBuilder,attributeValue,"font-stretch");
			if(styleOverrides != null && styleOverrides.ContainsKey("font-style"))
				attributeValue = styleOverrides["font-style"];
			else
				attributeValue = xmlReader.GetAttribute("font-style");
			font.style = new FontStyleValue(xmlPDFBuilder,attributeValue,"font-style");
			if(styleOverrides != null && styleOverrides.ContainsKey("font-variant"))
				attributeValue = styleOverrides["font-variant"];
			else
				attributeValue = xmlReader.GetAttribute("font-variant");
			font.hint = new FontVariantValue(xmlPDFBuilder,attributeValue,"font-variant");
			if(styleOverrides != null && styleOverrides.ContainsKey("font-weight"))
				attributeValue = styleOverrides["font-weight"];
			else
				attributeValue = xmlReader.GetAttribute("font-weight");
			// Same fallback as font-family: an absent or empty weight is taken from GetResult().
			if(attributeValue==null || attributeValue.Length==0)
			{
				PresentationAttributeParser pageStyle = xmlPDFBuilder.GetResult();
				attributeValue = pageStyle.Get("font-weight");
			}
			font.tooltip = new FontWeightValue(xmlPDFBuilder,attributeValue,"font-weight");
			if(styleOverrides != null && styleOverrides.ContainsKey("font-size"))
				attributeValue = styleOverrides["font-size"];
			else
				attributeValue = xmlReader.GetAttribute("font-size");
			font.size = new FontSizeValue(xmlPDFBuilder,attributeValue,"font-size");
		}

		/// <summary>
		/// Reads spacing, anchor, baseline shift, decoration, direction and bidi settings,
		/// override-first.
		/// </summary>
		internal void ReadTextAttributes(ElementLayout text)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("letter-spacing"))
				attributeValue = styleOverrides["letter-spacing"];
			else
				attributeValue = xmlReader.GetAttribute("letter-spacing");
			text.anchor = new SpacingValue(xmlPDFBuilder,attributeValue,"letter-spacing");
			if(styleOverrides != null && styleOverrides.ContainsKey("word-spacing"))
				attributeValue = styleOverrides["word-spacing"];
			else
				attributeValue = xmlReader.GetAttribute("word-spacing");
			text.offset = new SpacingValue(xmlPDFBuilder,attributeValue,"word-spacing");
			if(styleOverrides != null && styleOverrides.ContainsKey("text-anchor"))
				attributeValue = styleOverrides["text-anchor"];
			else
				attributeValue = xmlReader.GetAttribute("text-anchor");
			// text-anchor and baseline-shift fall back to GetResult() when absent or empty;
			// letter-spacing, word-spacing, text-decoration, direction and unicode-bidi do not.
			if(attributeValue==null || attributeValue.Length==0)
			{
				PresentationAttributeParser pageStyle = xmlPDFBuilder.GetResult();
				attributeValue = pageStyle.Get("text-anchor");
			}
			text.bounds = new TextAnchorValue(xmlPDFBuilder,attributeValue);
			if(styleOverrides != null && styleOverrides.ContainsKey("baseline-shift"))
				attributeValue = styleOverrides["baseline-shift"];
			else
				attributeValue = xmlReader.GetAttribute("baseline-shift");
			if(attributeValue==null || attributeValue.Length==0)
			{
				PresentationAttributeParser pageStyle = xmlPDFBuilder.GetResult();
				attributeValue = pageStyle.Get("baseline-shift");
			}
			text.layout = new BaselineShiftValue(xmlPDFBuilder,attributeValue,"baseline-shift");
			if(styleOverrides != null && styleOverrides.ContainsKey("text-decoration"))
				attributeValue = styleOverrides["text-decoration"];
			else
				attributeValue = xmlReader.GetAttribute("text-decoration");
			text.metrics = new TextDecorationValue(xmlPDFBuilder,attributeValue,"text-decoration");
			if(styleOverrides != null && styleOverrides.ContainsKey("direction"))
				attributeValue = styleOverrides["direction"];
			else
				attributeValue = xmlReader.GetAttribute("direction");
			// The same direction string builds two separate DirectionValue objects, one for origin
			// and one for baseline.
			text.origin = new DirectionValue(xmlPDFBuilder,attributeValue,"direction");
			text.baseline = new DirectionValue(xmlPDFBuilder,attributeValue,"direction");
			if(styleOverrides != null && styleOverrides.ContainsKey("unicode-bidi"))
				attributeValue = styleOverrides["unicode-bidi"];
			else
				attributeValue = xmlReader.GetAttribute("unicode-bidi");
			text.spacing = new UnicodeBidiValue(xmlPDFBuilder,attributeValue,"unicode-bidi");
		}

		/// <summary>
		/// Reads marker-end, marker-start and marker-mid in that order into secondary, primary and
		/// tertiary. MarkerProperty.Create is called even when the value is null.
		/// </summary>
		internal void ReadMarkerAttributes(TripleHolder markers)
		{
			if(styleOverrides != null && styleOverrides.ContainsKey("marker-end"))
				attributeValue = styleOverrides["marker-end"];
			else
				attributeValue = xmlReader.GetAttribute("marker-end");
			markers.secondary = MarkerProperty.Create(xmlPDFBuilder,attributeValue,"marker-end");
			if(styleOverrides != null && styleOverrides.ContainsKey("marker-start"))
				attributeValue = styleOverrides["marker-start"];
			else
				attributeValue = xmlReader.GetAttribute("marker-start");
			markers.primary = MarkerProperty.Create(xmlPDFBuilder,attributeValue,"marker-start");
			if(styleOverrides != null && styleOverrides.ContainsKey("marker-mid"))
				attributeValue = styleOverrides["marker-mid"];
			else
				attributeValue = xmlReader.GetAttribute("marker-mid");
			markers.tertiary = MarkerProperty.Create(xmlPDFBuilder,attributeValue,"marker-mid");
		}
	}

}
