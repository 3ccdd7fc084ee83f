/*
 * Renders pages as an indented XML document. BeginDocument opens a document element with a pages
 * element inside it, each WritePage writes one page through the inherited n1ED4, and
 * FinishDocument closes pages, appends a resources element and ends the document. Color spaces,
 * images, fonts and forms registered in the inherited maps during page output are written only at
 * the end, each as an element carrying the id string stored in its map. The override hooks turn
 * colors, matrices, text and bitmaps into attribute strings, and per-glyph text properties are
 * packed into run-length lists. BeginDocument must run before the other writing methods because it
 * creates the shared xmlWriter.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;

using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Xml.Alt
{
    class AltXmlRenderer : ContentRenderer
    {        
        /// <summary>
        /// Chunk size in bytes for copying saved font and image data from a MemoryStream into
        /// base64 output.
        /// </summary>
        const int BufferSize = 8192;
        /// <summary>
        /// Shared by all instances: filled once by the static constructor and handed to the base
        /// constructor, so a change here affects every renderer.
        /// </summary>
        static readonly Dictionary<ElementKind, string> ElementNames;  
        /// <summary>
        /// Created in BeginDocument and used by WritePage and FinishDocument. It is null until
        /// BeginDocument runs, so those calls fail before then.
        /// </summary>
        XmlTextWriter xmlWriter;        

        /// <summary>
        /// When true, WritePage calls page.BuildContent before writing the page; HasPageLabels
        /// still reports false either way.
        /// </summary>
        public bool EnableLabels;

        /// <summary>
        /// Runs before the first instance is built, so the table is complete when the instance
        /// constructor passes it to the base.
        /// </summary>
        static AltXmlRenderer() 
        {
            ElementNames = new Dictionary<ElementKind, string>();
            InitElementNames();
        }

        public AltXmlRenderer(RenderContext context) : base(context, ElementNames)
        {
            // EmbedFonts and EmbedImages cast this setting to AltOutputSettings. The value stored
            // under PageSetting.Background must have that type, or those getters throw.
            Configuration = context.settings[Dalronia.Configuration.PageSetting.Background];
        }

        protected override bool SupportsClipping
        {
            get
            {
                return true;
            }
        }

        protected override bool EmbedFonts
        {
            get 
            { 
              return ((Dalronia.Publisher.Configuration.AltOutputSettings)Configuration).EmbedFonts; 
            }
        }

        protected override bool EmbedImages 
        {
            get
            {
               return ((Dalronia.Publisher.Configuration.AltOutputSettings)Configuration).EmbedImages; 
            }
        }

        /// <summary>
        /// Because this is false, WriteFonts skips its n21A5(null) call and WriteTextAttributes
        /// skips its n353E glyph-index remap.
        /// </summary>
        protected override bool ResetFontSubsets
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one of two forms from the string the inherited indexer gives for the color space.
        /// Device, calibrated, Indexed, Lab, ICC, Shading, Pattern, Separation and DeviceN colors
        /// become {space(c1,c2,...) }, and the component list is left out when Components is null.
        /// Image, Mask, Stencil and Gradient become space(c1,c2,...) without braces. For example,
        /// an RGB color with components 1, 0, 0 and space string S gives {S(1,0,0) }, with each
        /// number as FormatDoubleArray renders it at Precision. Any other type throws.
        /// </summary>
        protected override string FormatColor(Dalronia.Drawing.Colors.ColorValue color)
        {
            StringBuilder result = new StringBuilder();

            switch (color.ColorSpace.Type)
            {
                case Dalronia.Drawing.Colors.ColorSpace3.DeviceGray:
                case Dalronia.Drawing.Colors.ColorSpace3.DeviceRGB:
                case Dalronia.Drawing.Colors.ColorSpace3.DeviceCMYK:
                case Dalronia.Drawing.Colors.ColorSpace3.CalGray:
                case Dalronia.Drawing.Colors.ColorSpace3.CalRGB:
                case Dalronia.Drawing.Colors.ColorSpace3.Indexed:
                case Dalronia.Drawing.Colors.ColorSpace3.Lab:
                case Dalronia.Drawing.Colors.ColorSpace3.ICCBased:
                case Dalronia.Drawing.Colors.ColorSpace3.Shading:
                case Dalronia.Drawing.Colors.ColorSpace3.Pattern:
                case Dalronia.Drawing.Colors.ColorSpace3.Separation:
                case Dalronia.Drawing.Colors.ColorSpace3.DeviceN:
                    result.Append('{');
                    result.Append(this[color.ColorSpace]);

                    if (color.Components != null)
                    {
                        result.Append('(');
                        Utils.FormatDoubleArray(color.Components, result, ",", Precision);
                        // The closing parenthesis is followed by a space, which ends up just
                        // before the closing brace.
                        result.Append(") ");
                    }

                    result.Append("}");

                    break;
                case Dalronia.Drawing.Colors.ColorSpace3.Image:
                case Dalronia.Drawing.Colors.ColorSpace3.Mask:
                case Dalronia.Drawing.Colors.ColorSpace3.Stencil:
                case Dalronia.Drawing.Colors.ColorSpace3.Gradient:
                    result.Append(this[color.ColorSpace]);
                    result.Append('(');
                    // Unlike the branch above, Components is not null-checked here, so these spaces
                    // always carry components.
                    Utils.FormatDoubleArray(color.Components, result, ",", Precision);
                    result.Append(')');                    
                        
                    break;
                default:
                    throw new System.Exception("Incorrect or unknown color");
            }

            return result.ToString();
        }

        /// <summary>
        /// Delegates entirely to Utils.n3507; no instance state takes part.
        /// </summary>
        protected override string FormatColorSpace(Dalronia.Drawing.Colors.ColorSpace3 colorSpace)
        {
            return Utils.n3507(colorSpace);
        }

        /// <summary>
        /// Writing a form can register further forms in FormIdMap. Each pass writes only the entries
        /// added since the previous snapshot, and the loop ends once a pass adds nothing. This
        /// relies on new entries enumerating after the existing ones.
        /// </summary>
        void WriteForms(System.Xml.XmlWriter writer)
        {
            if (FormIdMap.Count == 0)
            {
                return;
            }

            int count = FormIdMap.Count;

            while (count > 0)
            {
                // Copies the map into a list so the newest count entries can be reached by
                // position, while writing a form may still add to FormIdMap.
                List<KeyValuePair<PageObject, string>> list = new List<KeyValuePair<PageObject,string>>(FormIdMap);

                // Walks the last count entries from newest to oldest. Example: 3 entries on the
                // first pass write indexes 2, 1, 0. If that adds 2 forms, the next pass copies 5
                // entries and writes indexes 4 and 3, and a pass that adds none sets count to 0.
                for (int i = list.Count - 1; i >= list.Count - count; i--)
                {
                    writer.WriteStartElement("form");

                    writer.WriteAttributeString("id", list[i].Value);
                    // The bbox comes from the form object's Parent, not from the object itself.
                    writer.WriteAttributeString("bbox", list[i].Key.Parent.BBox.ToString());
                    // Called between the start and end tags, so whatever n350D writes for the form
                    // object lands inside this form element.
                    n350D(writer, list[i].Key);
                    
                    writer.WriteEndElement();
                }

                count = FormIdMap.Count - list.Count;
            }
        }

        void WriteFonts(XmlWriter writer)
        {
            if (n350F.Count == 0)
            {
                return;
            }

            // Each font in n350F gets one font element with its id, and the checks below decide
            // whether its data is embedded, linked by uri, or left out.
            foreach (KeyValuePair<Dalronia.Fonts.Font, string> i in n350F)
            {
                writer.WriteStartElement("font");
                writer.WriteAttributeString("id", i.Value);

                string path = i.Key.n2146.Path;

                // Data is embedded only when n21A0 is set and either EmbedFonts is on or there is
                // no path to link. Otherwise a path yields a uri attribute, and with no path the
                // element carries only its id.
                if (i.Key.n21A0 && (EmbedFonts || string.IsNullOrEmpty(path)))
                {
                    MemoryStream ms = new MemoryStream();

                    if (ResetFontSubsets)
                    {
                        i.Key.n21A5(null);
                    }

                    // The font is saved to memory and rewound so the whole saved data can be read
                    // from its start.
                    i.Key.Save(ms, null);                    
                    ms.Seek(0, SeekOrigin.Begin);

                    // Starting at -1 makes the loop run at least once. It ends after a Read
                    // returns 0, so the last WriteBase64 call gets a zero count.
                    int kby = -1;
                    byte[] buffer = new byte[BufferSize];

                    while (kby != 0)
                    {
                        kby = ms.Read(buffer, 0, BufferSize);
                        writer.WriteBase64(buffer, 0, kby);
                    }
                }
                else if (!string.IsNullOrEmpty(path))
                {
                    writer.WriteAttributeString("uri", path);
                }

                writer.WriteEndElement();
            }
        }

        void WriteImages(XmlWriter writer)
        {
            if (n3512.Count == 0)
            {
                return;
            }
            
            // Writes one image element per n3512 entry, either embedded as base64 or pointing at
            // BaseURI.
            foreach (KeyValuePair<Dalronia.Drawing.IImageResource, string> i in n3512)
            {
                writer.WriteStartElement("image");
                writer.WriteAttributeString("id", i.Value);

                if (EmbedImages)
                {
                    // The type is always jpg because embedded data is re-encoded as JPEG through
                    // ToImage, whatever format the resource started in.
                    writer.WriteAttributeString("type", "jpg");

                    MemoryStream ms = new MemoryStream();
                    i.Key.ToImage().Save(ms, ImageFormat.Jpeg);
                    ms.Seek(0, SeekOrigin.Begin);
                    
                    int rby = 0;
                    byte[] buf = new byte[BufferSize];

                    // Reads in BufferSize chunks until the total read reaches the stream length;
                    // for example, 20000 bytes take reads of 8192, 8192 and 3616.
                    while (rby < ms.Length)
                    {
                        int count = ms.Read(buf, 0, buf.Length);
                        rby += count;

                        writer.WriteBase64(buf, 0, count);
                    }
                }
                else
                {
                    writer.WriteAttributeString("uri", i.Key.BaseURI);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Produces X and Y at Precision joined by a space, then the text Utils.ToString gives for
        /// n3406, and adds R only when n3406 is true. For example, X 0.5, Y 0.25, n3406 true and R
        /// 10 give 0.5 0.25, the flag text, then 10, all separated by spaces.
        /// </summary>
        string FormatColorPoint(Dalronia.Drawing.Colors.ColorTriple point)
        {
            StringBuilder result = new StringBuilder();
            Utils.FormatDoubleArray(new double[] { point.X, point.Y }, result, " ", Precision);
            result.Append(' ');
            result.Append(Utils.ToString(point.n3406));

            if (point.n3406)
            {
                result.Append(' ');
                Utils.FormatDouble(point.R, result, Precision);
            }

            return result.ToString();
        }

        void WriteColorSpaces(System.Xml.XmlWriter writer)
        {
            if (n3517.Count == 0)
            {
                return;
            }

            // Reused for every attribute, and each use first sets Length to 0. Without that reset,
            // the previous attribute's text would carry into the next one.
            StringBuilder buffer = new StringBuilder();

            foreach (KeyValuePair<Dalronia.Drawing.Colors.ColorSpace2, string> i in n3517)
            {
                // Only CalGray, CalRGB, Lab, Pattern and Indexed produce elements. ICCBased,
                // Shading, DeviceN and Separation throw NotSupportedException, and every other
                // type, the Device spaces included, reaches default and throws, so n3517 must hold
                // only the handled types.
                Dalronia.Drawing.Colors.ColorSpace3 type = i.Key.Type;

                switch (type)
                {
                    case Dalronia.Drawing.Colors.ColorSpace3.CalGray:
                        writer.WriteStartElement("cal-gray");
                        writer.WriteAttributeString("id", i.Value);

                        Dalronia.Drawing.Colors.CalGray calGray = (Dalronia.Drawing.Colors.CalGray)i.Key;

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(calGray.WhitePoint, buffer, " ", Precision);
                        writer.WriteAttributeString("white-point", buffer.ToString());
                        
                        buffer.Length = 0;
                        Utils.FormatDoubleArray(calGray.BlackPoint, buffer, " ", Precision);
                        writer.WriteAttributeString("black-point", buffer.ToString());

                        buffer.Length = 0;
                        // CalGray writes a single gamma value, while CalRGB below writes an array
                        // of gammas and also a matrix.
                        Utils.FormatDouble(calGray.Gamma, buffer, Precision);
                        writer.WriteAttributeString("gamma", buffer.ToString());

                        writer.WriteEndElement();

                        break;

                    case Dalronia.Drawing.Colors.ColorSpace3.CalRGB:
                        writer.WriteStartElement("cal-rgb");
                        writer.WriteAttributeString("id", i.Value);

                        Dalronia.Drawing.Colors.CalRGB calRgb = (Dalronia.Drawing.Colors.CalRGB)i.Key;

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(calRgb.WhitePoint, buffer, " ", Precision);
                        writer.WriteAttributeString("white-point", buffer.ToString());

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(calRgb.BlackPoint, buffer, " ", Precision);
                        writer.WriteAttributeString("black-point", buffer.ToString());

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(calRgb.Gamma, buffer, " ", Precision);
                        writer.WriteAttributeString("gamma", buffer.ToString());

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(calRgb.Matrix, buffer, " ", Precision);
                        writer.WriteAttributeString("matrix", buffer.ToString());

                        writer.WriteEndElement();

                        break;

                    case Dalronia.Drawing.Colors.ColorSpace3.ICCBased:
                    case Dalronia.Drawing.Colors.ColorSpace3.Shading:
                    case Dalronia.Drawing.Colors.ColorSpace3.DeviceN:
                        throw new NotSupportedException();

                    case Dalronia.Drawing.Colors.ColorSpace3.Lab:
                        writer.WriteStartElement("lab");
                        writer.WriteAttributeString("id", i.Value);

                        Dalronia.Drawing.Colors.Lab lab = (Dalronia.Drawing.Colors.Lab)i.Key;

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(lab.WhitePoint, buffer, " ", Precision);
                        writer.WriteAttributeString("white-point", buffer.ToString());

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(lab.BlackPoint, buffer, " ", Precision);
                        writer.WriteAttributeString("black-point", buffer.ToString());

                        buffer.Length = 0;
                        Utils.FormatDoubleArray(lab.Range, buffer, " ", Precision);
                        writer.WriteAttributeString("range", buffer.ToString());

                        writer.WriteEndElement();

                        break;

                    case Dalronia.Drawing.Colors.ColorSpace3.Pattern:
                        writer.WriteStartElement("pattern");
                        writer.WriteAttributeString("id", i.Value);

                        Dalronia.Drawing.Colors.PatternColorSpace pattern = (Dalronia.Drawing.Colors.PatternColorSpace)i.Key;

                        // The pattern element carries its transform, its tile mode, a bbox text
                        // taken from pattern.Matrix, and the layer list built by
                        // FormatPatternCell.
                        writer.WriteAttributeString("transform", FormatMatrix(pattern.Transform));
                        writer.WriteAttributeString("tile-mode", Utils.n351B(pattern.Tiling));
                        writer.WriteAttributeString("bbox", pattern.Matrix.ToString());
                        writer.WriteAttributeString("pattern-cell", FormatPatternCell(pattern.Pattern));

                        writer.WriteEndElement();

                        break;

                    case Dalronia.Drawing.Colors.ColorSpace3.Indexed:
                        writer.WriteStartElement("gradient");
                        writer.WriteAttributeString("id", i.Value);

                        // The Indexed case writes a gradient element from the key cast to
                        // StitchingFunction, so such keys must be StitchingFunction objects or the
                        // cast throws. Its bounds go through FormatColorPoint, and HasSeparation
                        // feeds is-radial.
                        Dalronia.Drawing.Colors.StitchingFunction gradient = (Dalronia.Drawing.Colors.StitchingFunction)i.Key;

                        writer.WriteAttributeString("transform", FormatMatrix(gradient.Transform));
                        writer.WriteAttributeString("a", FormatColorPoint(gradient.LowerBound));
                        writer.WriteAttributeString("b", FormatColorPoint(gradient.UpperBound));
                        writer.WriteAttributeString("is-radial", Utils.ToString(gradient.HasSeparation));
                        writer.WriteAttributeString("spread-mode", Utils.n351F(gradient.Function));

                        string stops = string.Empty;
                        bool first = true;

                        // Stops are joined with ';', each written as position, start color and out
                        // color separated by spaces. For example, two stops give p1 s1 o1;p2 s2
                        // o2, with the colors as the inherited indexer yields them.
                        foreach (Dalronia.Drawing.Colors.ColorStop j in gradient.Stops)
                        {
                            if (!first)
                            {
                                stops += ";";
                            }

                            stops += Utils.FormatDouble(j.Position, Precision) + " " + this[j.StartColor] + " " + this[j.Out];

                            first = false;
                        }

                        writer.WriteAttributeString("stops", stops);

                        writer.WriteEndElement();

                        break;

                    case Dalronia.Drawing.Colors.ColorSpace3.Separation:

                        throw new NotSupportedException();

                    default:
                        throw new System.Exception("Incorrect or unknown Color Space");
                }
            }
        }

        /// <summary>
        /// Left empty, so this override adds nothing to a page's content.
        /// </summary>
        protected override void WritePageContent(XmlWriter writer, PageInfo page)
        {
        }

        void WriteResources(XmlWriter writer)
        {
            // Each writer below returns early when its map is empty, so resources can come out as
            // an empty element.
            writer.WriteStartElement("resources");

            WriteColorSpaces(writer);
            WriteImages(writer);
            WriteFonts(writer);
            WriteForms(writer);

            writer.WriteEndElement();
        }

        public override void DrawCircle(double x, double y, double r)
        {
            // Each shape is a letter code followed by coordinates, with pairs joined by ',' and
            // groups closed by a space. The numbers reach AppendValues as doubles, so their text
            // depends on how it formats them.
            AppendValues(new object[] { "R ", x, ',', y, ' ', r, ' ' });
        }

        public override void DrawEllipse(double x, double y, double radiusX, double radiusY)
        {
            AppendValues(new object[] { "E ", x, ',', y, ' ', radiusX, ',', radiusY, ' ' });
        }

        public override void DrawEllipticArc(double x, double y, double radiusX, double radiusY, double startAngle, double endAngle, bool clockwise)
        {
            // The direction becomes the character '1' for clockwise and '0' otherwise, placed
            // after the angle pair.
            AppendValues(new object[] { "EA ", x, ',', y, ' ', radiusX, ',', radiusY, ' ', startAngle, ',', endAngle, ' ', (clockwise ? '1' : '0'), ' ' });
        }

        protected override string FormatMatrix(double[] matrix)
        {
            return Utils.FormatDoubleArray(matrix, " ", Precision);
        }

        protected string FormatMatrix(Dalronia.Drawing.AffineMatrix matrix)
        {
            // Flattens the matrix into the six-number order M11 M12 M21 M22 OffsetX OffsetY used
            // by every transform attribute here.
            return FormatMatrix(new double[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY });
        }

        /// <summary>
        /// Writes nothing when there is no fill or no color. Opacity is written only for alpha
        /// below 1, so fully opaque fills carry just the color.
        /// </summary>
        protected override void WriteFill(XmlWriter writer, Dalronia.Publisher.Rendering.Graphics.FillOptions fill)
        {
            if (fill == null || fill.Color == null)
            {
                return;
            }

            writer.WriteAttributeString("fill", this[fill.Color]);

            if (fill.color.Alpha < 1.0)
            {
                // Opacity uses a fixed precision argument of 2 instead of Precision.
                writer.WriteAttributeString("fill-opacity", Utils.FormatDouble(fill.color.Alpha, 2));
            }
        }

        /// <summary>
        /// Packs per-glyph text properties into run-length lists. Entries are separated by ';', and
        /// a value that holds for n &gt; 1 consecutive glyphs gets ':n' when its run closes. Each
        /// bound counter holds the length of the open run. A new value closes the run (':n;' for n
        /// &gt; 1, ';' for n = 1), appends itself and restarts the count at 1. The final run of
        /// each list stays open and gets no count.
        /// </summary>
        void WriteTextAttributes(XmlWriter writer, Dalronia.Text.TextRange range)
        {
            StringBuilder unicodes = new StringBuilder();
            StringBuilder glyphs = new StringBuilder();
            StringBuilder fonts = new StringBuilder();
            StringBuilder rises = new StringBuilder();
            StringBuilder ems = new StringBuilder();
            StringBuilder kernings = new StringBuilder();
            StringBuilder wordSpacings = new StringBuilder();
            StringBuilder charSpacings = new StringBuilder();
            StringBuilder bidiLevels = new StringBuilder();
            StringBuilder hs = new StringBuilder();
            StringBuilder glyphModes = new StringBuilder();

            int boundBy = 0;
            int boundFont = 0;
            int boundEm = 0;
            int boundRise = 0;
            int boundKerning = 0;
            int boundWordSpacing = 0;
            int boundCharSpacing = 0;
            int boundBidiLevel = 0;
            int boundH = 0;
            int boundMode = 0;
            // Counts the glyphs processed; a bound counter equal to it means a single run covered
            // the whole range.
            int all = 0;
            
            Dalronia.Text.TextEnumerator iterator = new Dalronia.Text.TextEnumerator(range.startCursor);
            Dalronia.Fonts.GlyphMetrics last = null;

            // Each of these turns false once a value differs from its default: 0, 1.0 for
            // h-scaling, or default orientation with zero progression for glyph mode. Once false,
            // the matching optional attribute is always written.
            bool con = true;
            bool wsCon = true;
            bool cs = true;
            bool dx = true;
            bool bidi = true;
            bool hScaling = true;
            bool mode = true;
            // True only for the first glyph, which must start every list.
            bool prop = true;
           
            while (iterator.MoveNext(range.endCursor, 0xFFFF))
            {                
                // Only positions where n34A2.n353A holds count as glyphs; all others are skipped
                // without touching any list or counter.
                if (iterator.n34A2.n353A)
                {
                    // The bits of n353C mark which properties change at this glyph. On the first
                    // glyph every bit is forced on so each list receives its initial value.
                    int flags = iterator.n353C;

                    if (prop)
                    {
                        flags = 0xFFFF;
                    }

                    all++;

                    if (ResetFontSubsets && iterator.n1417.Font.n21A2)
                    {
                        iterator.n1417.UserIndex = iterator.n1417.Font.n353E(iterator.n1417.GlyphId);
                    }

                    Dalronia.Fonts.GlyphMetrics current = iterator.n1417;

                    // On the first glyph, the glyph and font lists get their first entries here,
                    // because the change tests below need a previous glyph. A UserIndex of -1
                    // falls back to GlyphId.
                    if (prop)
                    {
                        glyphs.Append(current.UserIndex == -1 ? current.GlyphId : current.UserIndex);
                        fonts.Append("{" + this[current.Font] + "}");
                    }

                    prop = false;

                    unicodes.Append((char)iterator.Unicode);

                    // A glyph run changes on a different GlyphId. Example: ids 5, 5, 7 write '5'
                    // with run 1, then run 2, then ':2;' plus '7', ending as '5:2;7'.
                    if (last != null && current.GlyphId != last.GlyphId)
                    {
                        if (boundBy > 1)
                        {
                            glyphs.AppendFormat(":{0};", boundBy);
                        }
                        else if (boundBy == 1)
                        {
                            glyphs.Append(';');
                        }

                        boundBy = 1;

                        int index = current.UserIndex;
                        
                        if (index == -1)
                        {
                            index = current.GlyphId;
                        }

                        glyphs.Append(index);
                    }
                    else
                    {
                        boundBy++;
                    }

                    // A font run changes when Font.Equals fails against the previous glyph's font;
                    // entries are the inherited indexer's font string in braces.
                    if (last != null && !current.Font.Equals(last.Font))
                    {
                        if (boundFont > 1)
                        {
                            fonts.AppendFormat(":{0};", boundFont);
                        }
                        else if (boundFont == 1)
                        {
                            fonts.AppendFormat(";");
                        }

                        boundFont = 1;
                        fonts.Append("{" + this[current.Font] + "}");
                    }
                    else
                    {
                        boundFont++;
                    }

                    // From here on, runs are driven by the n353C bits instead of by comparing
                    // values, so a set bit starts a new entry even when the value is unchanged.
                    if ((flags & (int)Dalronia.Text.n300D.n354E) != 0)
                    {
                        if (boundEm > 1)
                        {
                            ems.AppendFormat(":{0};", boundEm);
                        }
                        else if (boundEm == 1)
                        {
                            ems.Append(';');
                        }

                        boundEm = 1;
                        // Em values come from n1F71; the em attribute is always written and has no
                        // default flag.
                        ems.Append(Utils.FormatDouble(iterator.n1F71, Precision));
                    }
                    else
                    {
                        boundEm++;
                    }

                    if ((flags & (int)Dalronia.Text.n300D.n354F) != 0)
                    {
                        if (boundH > 1)
                        {
                            hs.AppendFormat(":{0};", boundH);
                        }
                        else if (boundH == 1)
                        {
                            hs.Append(';');
                        }

                        boundH = 1;

                        // Any h-scaling other than 1.0 means the h-scaling attribute will be
                        // written.
                        if (iterator.n33F2 != 1.0)
                        {
                            hScaling = false;
                        }

                        hs.Append(Utils.FormatDouble(iterator.n33F2, Precision));
                    }
                    else
                    {
                        boundH++;
                    }

                    if ((flags & (int)Dalronia.Text.n300D.Unicodes) != 0)
                    {
                        if (boundBidiLevel > 1)
                        {
                            bidiLevels.AppendFormat(":{0};", boundBidiLevel);
                        }
                        else if (boundBidiLevel == 1)
                        {
                            bidiLevels.Append(';');
                        }

                        boundBidiLevel = 1;

                        // Bidi entries, driven by the Unicodes bit, hold n33EF; any nonzero level
                        // means bidi-level will be written.
                        if (iterator.n33EF != 0)
                        {
                            bidi = false;
                        }

                        bidiLevels.Append(iterator.n33EF);
                    }
                    else
                    {
                        boundBidiLevel++;
                    }

                    if ((flags & (int)Dalronia.Text.n300D.n3551) != 0)
                    {
                        if (boundMode > 1)
                        {
                            glyphModes.AppendFormat(":{0};", boundMode);
                        }
                        else if (boundMode == 1)
                        {
                            glyphModes.Append(';');
                        }

                        boundMode = 1;

                        if (iterator.Offset.Progression != 0 || iterator.Offset.Orientation != Dalronia.Drawing.Text.GlyphOrientation.Default)
                        {
                            mode = false;
                        }

                        // Each mode entry is {orientation,progression}, with the orientation as
                        // its enum text and the progression as an integer.
                        glyphModes.Append("{" + iterator.Offset.Orientation + "," + (int)iterator.Offset.Progression + "}");
                    }
                    else
                    {
                        boundMode++;
                    }

                    // Rise, kerning, word spacing and char spacing below follow the same pattern
                    // with their own bit and value, each flag turning false on a nonzero value.
                    if ((flags & (int)Dalronia.Text.n300D.n3545) != 0)
                    {
                        if (boundRise > 1)
                        {
                            rises.AppendFormat(":{0};", boundRise);
                        }
                        else if (boundRise == 1)
                        {
                            rises.Append(';');
                        }

                        boundRise = 1;

                        if (iterator.n3546 != 0)
                        {
                            con = false;
                        }

                        rises.Append(Utils.FormatDouble(iterator.n3546, Precision));
                    }
                    else
                    {
                        boundRise++;
                    }

                    if ((flags & (int)Dalronia.Text.n300D.n33EB) != 0)
                    {
                        if (boundKerning > 1)
                        {
                            kernings.AppendFormat(":{0};", boundKerning);
                        }
                        else if (boundKerning == 1)
                        {
                            kernings.Append(';');
                        }

                        boundKerning = 1;

                        if (iterator.n21A7 != 0)
                        {
                            dx = false;
                        }

                        kernings.Append(Utils.FormatDouble(iterator.n21A7, Precision));
                    }
                    else
                    {
                        boundKerning++;
                    }

                    if ((flags & (int)Dalronia.Text.n300D.n3547) != 0)
                    {
                        if (boundWordSpacing > 1)
                        {
                            wordSpacings.AppendFormat(":{0};", boundWordSpacing);
                        }
                        else if (boundWordSpacing == 1)
                        {
                            wordSpacings.Append(';');
                        }

                        boundWordSpacing = 1;

                        if (iterator.n33E9 != 0)
                        {
                            wsCon = false;
                        }

                        wordSpacings.Append(Utils.FormatDouble(iterator.n33E9, Precision));
                    }
                    else
                    {
                        boundWordSpacing++;
                    }

                    if ((flags & (int)Dalronia.Text.n300D.n3548) != 0)
                    {
                        if (boundCharSpacing > 1)
                        {
                            charSpacings.AppendFormat(":{0};", boundCharSpacing);
                        }
                        else if (boundCharSpacing == 1)
                        {
                            charSpacings.Append(';');
                        }

                        boundCharSpacing = 1;

                        if (iterator.n33EC != 0)
                        {
                            cs = false;
                        }

                        charSpacings.Append(Utils.FormatDouble(iterator.n33EC, Precision));
                    }
                    else
                    {
                        boundCharSpacing++;
                    }

                    // Kept for the GlyphId and Font comparisons at the next glyph.
                    last = current;
                }
            }

            // One char per glyph, each Unicode value cast to char.
            writer.WriteAttributeString("unicodes", unicodes.ToString());

            // Glyph indexes are written only when fonts are embedded.
            if (EmbedFonts)
            {
                writer.WriteAttributeString("glyphs", glyphs.ToString());
            }

            writer.WriteAttributeString("font", fonts.ToString());
            writer.WriteAttributeString("em", ems.ToString());

            // An optional list is left out only when one run covered all glyphs and its value was
            // the default. Example: rises of 0 set at the first glyph and never again leave
            // boundRise equal to all and con true, so no rise attribute is written. With no
            // glyphs, all and every counter are 0, so only empty unicodes, font and em attributes
            // (and glyphs when embedding) appear.
            if (boundRise != all || !con)
            {
                writer.WriteAttributeString("rise", rises.ToString());
            }

            if (boundKerning != all || !dx)
            {
                writer.WriteAttributeString("kerning", kernings.ToString());
            }

            if (boundWordSpacing != all || !wsCon)
            {
                writer.WriteAttributeString("word-spacing", wordSpacings.ToString());
            }

            if (boundCharSpacing != all || !cs)
            {
                writer.WriteAttributeString("char-spacing", charSpacings.ToString());
            }

            if (boundBidiLevel != all || !bidi)
            {
                writer.WriteAttributeString("bidi-level", bidiLevels.ToString());
            }

            if (boundH != all || !hScaling)
            {
                writer.WriteAttributeString("h-scaling", hs.ToString());
            }

            if (boundMode != all || !mode)
            {
                writer.WriteAttributeString("glyph-mode", glyphModes.ToString());
            }
        }

        protected override void DrawText(Dalronia.Drawing.AffineMatrix transform, Dalronia.Drawing.Text.TextRenderer2.TextDrawStyle style)
        {
        }

        protected override int GetTextRise(Dalronia.Text.TextLine line)
        {
            return 0;
        }

        protected override void WriteText(XmlWriter writer, Dalronia.Publisher.Rendering.Graphics.TextElement text)
        {
            // Empty text, or text without any glyph position, writes no element at all.
            if (text.Text.IsEmpty)
            {
                return;
            }

            bool con = true;

            Dalronia.Text.TextEnumerator iterator = new Dalronia.Text.TextEnumerator(text.Text.startCursor);

            // Stops at the first position where n34A2.n353A holds; con stays true only when none
            // does.
            while (con && iterator.MoveNext(text.Text.endCursor, 0xFFFF))
            {
                con = !iterator.n34A2.n353A;
            }

            if (con)
            {
                return;
            }

            writer.WriteStartElement("text");            

            // A transform attribute is written only when AffineMatrix.n3550 returns false for the
            // text transform.
            if (!Dalronia.Drawing.AffineMatrix.n3550(text.Transform))
            {
                // Conjugates the text transform by CurrentMatrix (CurrentMatrix × T × CurrentMatrix⁻¹), which expresses it
                // in the coordinate system the page output uses.
                Dalronia.Drawing.AffineMatrix transform = this.CurrentMatrix.Multiply(text.Transform).Multiply(this.CurrentMatrix.Invert());
                double[] matrix = new double[] { transform.M11, transform.M12, transform.M21, transform.M22, transform.OffsetX, transform.OffsetY };
                
                writer.WriteAttributeString("transform", FormatMatrix(matrix));
            }

            // A nonzero Style is written as its integer value.
            if ((int)text.Style != 0)
            {
                writer.WriteAttributeString("writing-mode", ((int)text.Style).ToString());
            }

            // These run after WriteStartElement and before WriteEndElement, so their output
            // belongs to this text element; n3552 receives text.Stroke.
            WriteTextAttributes(writer, text.Text);
            WriteFill(writer, text.Fill);
            n3552(writer, text.Stroke);

            writer.WriteEndElement();
        }

        protected override string FormatFontReference(PageObject obj)
        {
            // Uses the same brace form as the entries of the font list in WriteTextAttributes.
            return "{" + this[obj] + "}";
        }

        /// <summary>
        /// Joins the inherited indexer's strings for the layers with ';' inside braces. For
        /// example, layers A and B give {A;B}, and no layers give {}.
        /// </summary>
        protected override string FormatPatternCell(PatternDefinition cell)
        {
            string result = "{";
            bool first = true;

            foreach (PageObject i in cell.Layers)
            {
                if (!first)
                {
                    result += ";";
                }

                result += this[i];
                first = false;
            }

            return result + "}";
        }

        protected override string FormatPropertyValue(PageObject obj, PropertyValue value)
        {
            // Uses only value.ToString; obj takes no part.
            return value.ToString();
        }

        protected override void WriteBitmap(XmlWriter writer, Dalronia.Publisher.Rendering.Graphics.BitmapElement bitmap)
        {
            writer.WriteStartElement("bitmap");

            writer.WriteAttributeString("bbox", bitmap.Position.ToString());
            writer.WriteAttributeString("image", this[bitmap.Bitmap]);

            writer.WriteEndElement();
        }

        protected override void WritePageAttributes(XmlWriter writer, PageInfo page)
        {
            writer.WriteAttributeString("bbox", page.BBox.ToString());
            // The label is the page number as text.
            writer.WriteAttributeString("label", page.Number.ToString());
        }

        protected override Dalronia.Drawing.AffineMatrix CreateIdentityMatrix(PageInfo page)
        {
            // Ignores page and returns a default-constructed AffineMatrix.
            return new Dalronia.Drawing.AffineMatrix();
        }

        public override void FinishDocument()
        {
            // Closes the pages element opened in BeginDocument, so resources follows all pages as
            // a sibling inside document.
            xmlWriter.WriteEndElement();
            WriteResources(xmlWriter);
            // Closes document; this must run once, after the last WritePage.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            // Flush passes buffered text on to the output stream, which is not closed here.
            xmlWriter.Flush();
        }

        public override void WritePage(PageInfo page)
        {
            // BuildContent runs before the page is handed to n1ED4.
            if (EnableLabels)
            {
                page.BuildContent();
            }

            // Every page goes through the one shared xmlWriter, inside the pages element.
            n1ED4(xmlWriter, page);
        }

        public override bool HasPageLabels
        {
            get
            {
                return false;
            }
        }

        public override void BeginDocument(System.IO.Stream output, Log log, double resolution)
        {
            // The base runs first; the StreamWriter then wraps the same output stream with its
            // default encoding.
            base.BeginDocument(output, log, resolution);

            StreamWriter writer = new StreamWriter(output);

            xmlWriter = new XmlTextWriter(writer);
            // Indented output with three spaces per level.
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.IndentChar = ' ';
            xmlWriter.Indentation = 3;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("document");
            // The namespace is written as a plain xmlns attribute on the root element.
            xmlWriter.WriteAttributeString("xmlns", "http://www.docs.example/schemas/page");
            // Both document and pages stay open here; FinishDocument closes them.
            xmlWriter.WriteStartElement("pages");
        }

        /// <summary>
        /// Fills the table passed to the base constructor; n355C and n355D both map to 'group'.
        /// </summary>
        static void InitElementNames()
        {
            ElementNames[ElementKind.n33C3] = "clip-region";
            ElementNames[ElementKind.n355B] = "bbox";
            ElementNames[ElementKind.n33F8] = "form-link";
            ElementNames[ElementKind.Form] = "form";
            ElementNames[ElementKind.n355C] = "group";
            ElementNames[ElementKind.n355D] = "group";
            ElementNames[ElementKind.Path] = "path";
            ElementNames[ElementKind.Text] = "text";
            ElementNames[ElementKind.n33A7] = "layer";
            ElementNames[ElementKind.n33A4] = "layers";
            ElementNames[ElementKind.n33C2] = "ocg";
            ElementNames[ElementKind.Page] = "page";
            ElementNames[ElementKind.PathData] = "path-data";
            ElementNames[ElementKind.Transform] = "transform";
            ElementNames[ElementKind.n33BF] = "z-index";
            ElementNames[ElementKind.Mask] = "mask";
            ElementNames[ElementKind.n33CB] = "stroke";
            ElementNames[ElementKind.n33CD] = "stroke-opacity";
            ElementNames[ElementKind.n355E] = "stroke-cap-style";
            ElementNames[ElementKind.n33D3] = "stroke-line-join";
            ElementNames[ElementKind.n33D6] = "stroke-miter-limit";
            ElementNames[ElementKind.n355F] = "stroke-line-width";
            ElementNames[ElementKind.n33DC] = "stroke-dash-array";
            ElementNames[ElementKind.n33DF] = "stroke-dash-offset";
        }
    }
}
