/*
 * Writes published pages as one SVG document through an XML text writer. RenderToStream must run
 * first: it creates the writer and opens the root svg element. ApplySource then writes a page only
 * when its NumberValue is zero or less, and Reset closes the root element, ends the document and
 * flushes. The static constructor fills a single name table, shared by all instances, that maps
 * the base writer's attribute keys to SVG names and is handed to the base class. The remaining
 * overrides give the SVG form of fills, text spans, images, form uses, colour references and the
 * defs block, naming objects through the base writer's indexer and name tables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Publisher.Drivers;

using Dalronia.Fonts;
using Dalronia.n2E9F;
using Dalronia.Text.Extended;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Drawing.Text;
using Dalronia.Text;

namespace Dalronia.Publisher.Rendering.Svg
{
  internal class SvgWriter: VectorWriterBase
  {
    /// <summary>
    /// Filled once by the static constructor before any instance exists; every SvgWriter passes
    /// this same dictionary to the base class.
    /// </summary>
    private static Dictionary<SvgAttributeKey,String> elementNames;
    /// <summary>
    /// Null until RenderToStream runs, so calling Reset or ApplySource before it fails.
    /// </summary>
    private XmlTextWriter xmlWriter;

    static SvgWriter()
    {
      elementNames = new Dictionary<SvgAttributeKey, String>();
      
      InitializeElementNames();
    }

    /// <summary>
    /// One converter per writer, used only by GetColorReference for colours that are not indexed.
    /// </summary>
    private ColorSpaceConverter colorConverter = new ColorSpaceConverter();

    public SvgWriter(ConversionContext context): 
      base(context, elementNames) {}
    
    /// <summary>
    /// Joins the values with commas at the writer's Precision inside matrix(...), so
    /// {1,0,0,-1,0,792} gives a string of the form matrix(1,0,0,-1,0,792).
    /// </summary>
    protected override string FormatMatrix( double[] values )
    {
      return "matrix(" + Utils.FormatDoubleArray(values, ",", Precision) + ")";
    }

    /// <summary>
    /// A null fill writes fill="none".
    /// </summary>
    protected override void WriteFillAttribute(XmlWriter writer, FillOptions fill)
    {
      if (fill == null)
      {
        writer.WriteAttributeString("fill", "none");
        return;
      }

      // Starts false, so colour spaces the switch does not list, and Stencil, always get a fill
      // attribute.
      bool skipFill = false;

      Double component;

      switch (fill.color.ColorSpace.Type)
      {
        case ColorSpace3.DeviceGray:
        case ColorSpace3.DeviceRGB:
        case ColorSpace3.Mask:
        case ColorSpace3.Gradient:
          skipFill = true;
          // The loop never breaks early: skipFill ends true only when every component is zero, so
          // components {0,0,0} write nothing and {0,0.5,0} write the fill.
          foreach (Double value in fill.Color.Components)
          {
            component = (Double)value;
            if (component != 0d)
            {
              skipFill = false;
            }
          }
          break;
        case ColorSpace3.Stencil:
          break;
      }

      // Returns before anything is written, so such a fill gets neither fill nor fill-opacity.
      if (skipFill)
        return;

      writer.WriteAttributeString("fill", this[fill.Color]);
      // fill-opacity is written only for an alpha below 1, so opaque colours carry just the fill
      // attribute.
      if (fill.Color.Alpha < 1d)
        writer.WriteAttributeString(
          "fill-opacity", 
          Utils.FormatDouble(fill.Color.Alpha, Precision)
        );
    }

    /// <summary>
    /// Only sets the flag; no element is written here.
    /// </summary>
    public override void EndPath()
    {
      n3F2B = true;
    }

    /// <summary>
    /// The line is not examined; every line gets the same charset value.
    /// </summary>
    protected override int GetTextCharset(Dalronia.Text.TextLine line)
    {
      return 178;
    }

    /// <summary>
    /// Writes one tspan placed at the translation part of the current matrix, using only the first
    /// entry of the style's Sizes, Scales, WordSpacings and LetterSpacings arrays.
    /// </summary>
    protected override void DrawText(AffineMatrix matrix, TextRenderer2.TextDrawStyle style)
    {
      OutputWriter.WriteStartElement("tspan");

      OutputWriter.WriteAttributeString("x", Utils.FormatDouble(CurrentMatrix.OffsetX, Precision));
      OutputWriter.WriteAttributeString("y", Utils.FormatDouble(CurrentMatrix.OffsetY, Precision));

      Font font = style.CurrentFont;
      OutputWriter.WriteAttributeString("font-family", this[font]);
      String fontStyle = Utils.FontStyleToString(font.Style);
      // Only italic and oblique are written; any other style string leaves font-style out.
      if (fontStyle == "italic" || fontStyle == "oblique")
      {
        OutputWriter.WriteAttributeString("font-style", fontStyle);
      }
      // A weight of 400 is left out, and the same holds for an n20FA value of 100 below.
      if (font.Weight != 400)
      {
        OutputWriter.WriteAttributeString("font-weight", Utils.FormatDouble((Double)font.Weight, Precision));
      }
      if (font.n20FA != 100)
      {
        OutputWriter.WriteAttributeString("font-stretch", FontStretch.ToString(font.n20FA));
      }

      OutputWriter.WriteAttributeString("font-size", Utils.FormatDouble(style.Sizes [ 0 ], Precision));
      // A nonzero first scale is written as a horizontal-only scale transform, with the vertical
      // factor fixed at 1.
      if (style.Scales[ 0 ] != 0)
      {
        OutputWriter.WriteAttributeString("transform", "scale (" + Utils.FormatDouble(style.Scales [ 0 ], Precision) + ",1)");
      }

      if (style.WordSpacings [ 0 ] != 0)
        OutputWriter.WriteAttributeString("word-spacing", Utils.FormatDouble(style.WordSpacings [ 0 ], Precision));
      if (style.LetterSpacings [ 0 ] != 0)
        OutputWriter.WriteAttributeString("letter-spacing", Utils.FormatDouble(style.LetterSpacings [ 0 ], Precision));

      // With lengthAdjust set to spacing, an SVG viewer fits the run to the measured width by
      // changing the gaps between glyphs, not the glyph shapes.
      OutputWriter.WriteAttributeString(
        "textLength", 
        Utils.FormatDouble(style.width, Precision)
      );
      OutputWriter.WriteAttributeString("lengthAdjust", "spacing");

      OutputWriter.WriteString(style.Text.ToString());
      OutputWriter.WriteEndElement();
    }

    /// <summary>
    /// Returns null for every layer and bounds.
    /// </summary>
    protected override string GetPatternId(GraphicsLayer layer, BoundingBox bounds)
    {
      return null;
    }

    /// <summary>
    /// A layer named f1 is referenced as #f1.
    /// </summary>
    protected override string GetReference(GraphicsLayer layer)
    {
      return '#' + this[layer];
    }


    /// <summary>
    /// With UseBaseUri, a use element points at the bitmap's id; otherwise an image element gets
    /// the size and the bitmap's BaseURI. Both kinds take x and y from the position's Left and
    /// Bottom.
    /// </summary>
    protected override void WriteImage(XmlWriter writer, BitmapElement image)
    {
      if (UseBaseUri)
      {
        writer.WriteStartElement("use");

        writer.WriteAttributeString(
          "xlink:href", '#' + this[image.Bitmap]
        );
      }
      else
      {
        writer.WriteStartElement("image");
        writer.WriteAttributeString(
          "height", Utils.FormatDouble(image.Position.Height, Precision)
        );
        writer.WriteAttributeString(
          "width", Utils.FormatDouble(image.Position.Width, Precision)
        );
        writer.WriteAttributeString(
          "xlink:href", image.Bitmap.BaseURI
        );
      }
      writer.WriteAttributeString(
        "x", Utils.FormatDouble(image.Position.Left, Precision)
      );
      writer.WriteAttributeString(
        "y", Utils.FormatDouble(image.Position.Bottom, Precision)
      );

      writer.WriteEndElement();
    }

    protected override void WriteUse(System.Xml.XmlWriter writer, GraphicsLayer layer, BoundingBox bounds)
    {
      writer.WriteStartElement("use");
      writer.WriteAttributeString("xlink:href", GetReference(layer));
      // The transform fits the layer's page box onto the given bounds, as computed in
      // GetUseTransform.
      writer.WriteAttributeString("transform", GetUseTransform(layer, bounds));
      writer.WriteEndElement();
    }

    /// <summary>
    /// Scales the layer's page box to the bounds and moves it to the lower-left corner of the
    /// bounds under the current matrix. For example, a 100 by 50 layer page drawn into 200 by 100
    /// bounds gives the scale factors 2 and 2.
    /// </summary>
    protected override string GetUseTransform(GraphicsLayer layer, BoundingBox bounds)
    {
      BoundingBox transformed = CurrentMatrix.Transform(bounds) as BoundingBox;
      return this.FormatMatrix
      (
        new[]
        {
          bounds.Width / layer.page.BBox.Width, 0d,
          0d, bounds.Height / layer.page.BBox.Height,
          transformed.Left, transformed.Bottom
        }
      );
    }

    protected override void WriteRootAttributes(XmlWriter writer, PublishedPage page)
    {
      // The xlink namespace is declared only when the xlink prefix is not already bound to it.
      if (writer.LookupPrefix(@"http://www.w3.org/1999/xlink") != "xlink")
        writer.WriteAttributeString(
          "xmlns:xlink", @"http://www.w3.org/1999/xlink"
        );

      // The size is written in points while the viewBox uses bare user units, so a 612 by 792 page
      // gives width 612pt and viewBox 0 0 612 792.
      String width =
        Utils.FormatDouble(page.BBox.Width, Precision),
        height = Utils.FormatDouble(page.BBox.Height, Precision);
      writer.WriteAttributeString("width", width + "pt");
      writer.WriteAttributeString("height", height + "pt");
      writer.WriteAttributeString("viewBox", "0 0 " + width + " " + height);
    }

    protected override AffineMatrix CreateRootTransform(PublishedPage page)
    {
      // Maps (x, y) to (x, Top - y), flipping the page vertically; with Top 792, the point y = 0
      // lands at 792.
      return new AffineMatrix(1d, 0d, 0d, -1d, 0d, page.BBox.Top);
    }

    public override void Reset()
    {
      // Closes the root svg element opened in RenderToStream, then ends the document and flushes
      // the text into the output stream.
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndDocument();
      xmlWriter.Flush();
    }

    public override void ApplySource(PublishedPage page)
    {
      // Pages whose NumberValue is above zero are skipped.
      if (page.NumberValue > 0)
        return;

      WritePage(xmlWriter, page);
    }

    public override void RenderToStream(Stream output, Log log, Double scale)
    {
      // The base setup runs first. The root element opened here stays open until Reset.
      base.RenderToStream(output, log, scale);

      StreamWriter streamWriter = new StreamWriter(output);
      xmlWriter = new XmlTextWriter(streamWriter);
      xmlWriter.Formatting = Formatting.Indented;
      xmlWriter.IndentChar = ' ';
      xmlWriter.Indentation = 3;

      xmlWriter.WriteStartDocument();
      xmlWriter.WriteStartElement(SvgNames.Svg, "http://www.w3.org/2000/svg");
    }

    protected override string GetFontFamily(Fonts.Font font)
    {
      return font.FontFamily;
    }

    protected override String GetImageUri(IImageResource image)
    {
      return UseBaseUri ?
        base.GetImageUri(image) :
        image.BaseURI;
    }

    protected override String GetColorReference(ColorValue color)
    {
      StringBuilder builder = (new System.Text.StringBuilder());
      ColorValue rgb;
      int i;

      // An indexed colour becomes a url(#id) reference to its definition; any other colour is
      // converted to RGB and written as #, followed by one piece from FormatHexByte per channel.
      switch (color.ColorSpace.Type)
      {
        case ColorSpace3.Indexed:
          builder.Append("url(#");
          builder.Append(this[color.ColorSpace]);
          builder.Append(")");
          break;
        default:
          // The converted colour's first three components become the hex channels.
          rgb = (colorConverter.Convert(color));

          builder.Append('#');
          for (i = 0; i < 3; i++)
            builder.Append(FormatHexByte(rgb.Components[ i ]));

          break;
      }

      return builder.ToString();
    }

    protected override String GetColorSpaceName(ColorSpace3 colorSpace)
    {
      return Utils.GetColorSpaceName(colorSpace);
    }

    protected override void WriteDefs(XmlWriter writer, PublishedPage page)
    {
      // The defs element is written only when at least one of the four name tables has entries;
      // ColorNames alone is enough to open it.
      if (ImageNames.Count > 0 ||
        FormNames.Count > 0 || ClipPathNames.Count > 0 ||
        ColorNames.Count > 0)
      {
        writer.WriteStartElement("defs");

        // The caller's matrix is saved and replaced by identity while defs are written, because
        // forms set their own matrix; it is put back before defs is closed.
        AffineMatrix currentTransform = CurrentMatrix.Clone();
        CurrentMatrix = AffineMatrix.Identity;

        MemoryStream imageStream;
        String imageFormat;
        byte[] imageBytes;

        #region clipPathes.

        // Each clip brush becomes one clipPath element with its id, holding one path per clip
        // item.
        foreach (KeyValuePair<Brush2, string>
          clipEntry in ClipPathNames)
        {
          writer.WriteStartElement("clipPath");
          writer.WriteAttributeString("id", clipEntry.Value);
          foreach (Dalronia.Drawing.Graphics.ClipPath<double>
            clipPath in clipEntry.Key.Items)
          {
            writer.WriteStartElement("path");
            writer.WriteAttributeString("d", ToPathData(clipPath));
            writer.WriteEndElement();
          }

          writer.WriteEndElement();
        }
        #endregion

        #region Images.

        foreach (KeyValuePair<IImageResource, string>
          imageEntry in ImageNames)
        {
          writer.WriteStartElement("image");
          writer.WriteAttributeString("id", imageEntry.Value);
          // Each image is defined at the origin with its own size; the use or image element
          // written by WriteImage supplies the position.
          writer.WriteAttributeString("x", "0");
          writer.WriteAttributeString("y", "0");
          writer.WriteAttributeString("height", Utils.FormatDouble(imageEntry.Key.Height, Precision));
          writer.WriteAttributeString("width", Utils.FormatDouble(imageEntry.Key.Width, Precision));

          writer.WriteStartAttribute("xlink:href");

          imageStream = new MemoryStream();
          // Each image is embedded inline as a base64 data URI, with the format returned by GetImageExtension
          // used as the MIME subtype.
          imageFormat = GetImageExtension(imageEntry.Key as LazyImage, imageStream);
          writer.WriteString("data:image/" + imageFormat + ";base64,");
          imageBytes = imageStream.ToArray();
          writer.WriteBase64(imageBytes, 0, imageBytes.Length);
          writer.WriteEndAttribute();

          writer.WriteEndElement();
        }
        #endregion

        #region Forms.

        foreach (KeyValuePair<GraphicsLayer, string>
          formEntry in FormNames)
        {
          // Each form layer becomes a nested svg element sized to its page box.
          BoundingBox bounds = formEntry.Key.page.BBox;

          writer.WriteStartElement("svg");
          writer.WriteAttributeString("id", formEntry.Value);
          writer.WriteAttributeString("height", Utils.FormatDouble(bounds.Height, Precision));
          writer.WriteAttributeString("width", Utils.FormatDouble(bounds.Width, Precision));

          // The same vertical flip as the page root, but within this form's own box.
          CurrentMatrix = new AffineMatrix(1d, 0, 0, -1, 0, bounds.Top);

          Double
            x = bounds.Left,
            y = bounds.Top;

          // Transforming (Left, Top) gives (Left, 0), so a box with Left 10 and Top 500 is placed
          // at x 10, y 0.
          CurrentMatrix.Transform(ref x, ref y);

          writer.WriteAttributeString("x", Utils.FormatDouble(x, Precision));
          writer.WriteAttributeString("y", Utils.FormatDouble(y, Precision));

          // The layer's content is written under the flipped matrix set above.
          WriteFormEntry(writer, formEntry.Key);

          writer.WriteEndElement();
        }
        #endregion

        // Restores the matrix saved before the defs, so drawing after the defs block continues
        // under the caller's transform.
        CurrentMatrix = currentTransform;
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Maps each attribute key to its SVG name; two different keys map to the same group name.
    /// </summary>
    private static void InitializeElementNames()
    {
      elementNames[SvgAttributeKey.n33C3] = SvgNames.ClipPath;
      elementNames[SvgAttributeKey.n3F23] = SvgNames.FillRule;
      elementNames[SvgAttributeKey.n33F8] = SvgNames.XlinkHref;
      elementNames[SvgAttributeKey.Form] = SvgNames.Use;
      elementNames[SvgAttributeKey.n355C] = SvgNames.Group;
      elementNames[SvgAttributeKey.n355D] = SvgNames.Group;
      elementNames[SvgAttributeKey.Path] = SvgNames.Path;
      elementNames[SvgAttributeKey.Text] = SvgNames.Text;
      elementNames[SvgAttributeKey.PathData] = SvgNames.PathData;
      elementNames[SvgAttributeKey.Transform] = SvgNames.Transform;
      elementNames[SvgAttributeKey.n33BF] = "%z-index";
      elementNames[SvgAttributeKey.n33CB] = SvgNames.Stroke;
      elementNames[SvgAttributeKey.n33CD] = SvgNames.StrokeOpacity;
      elementNames[SvgAttributeKey.n355E] = SvgNames.StrokeLineCap;
      elementNames[SvgAttributeKey.n33D3] = SvgNames.StrokeLineJoin;
      elementNames[SvgAttributeKey.n33D6] = SvgNames.StrokeMiterLimit;
      elementNames[SvgAttributeKey.n355F] = SvgNames.StrokeWidth;
      elementNames[SvgAttributeKey.n33DC] = SvgNames.StrokeDashArray;
      elementNames[SvgAttributeKey.n33DF] = SvgNames.StrokeDashOffset;
    }
  }
}
