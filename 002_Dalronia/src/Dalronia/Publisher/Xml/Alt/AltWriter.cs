/*
 * Writes pages into an indented XML document: a document root holding a pages element, followed by
 * a resources element. The calls must come in order. Initialize opens document and pages on the
 * given stream. Each WritePage passes the page to the inherited page writer through the same
 * XmlTextWriter. Finish closes pages, writes resources and ends the document. WriteResources turns
 * the inherited id maps for color spaces, images, fonts and forms (the *IdMap properties, with ids
 * read through this[...]) into one element per entry. Text is written as run-length strings in
 * which each value is followed by the number of characters it covers.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using Dalronia.Configuration;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Text;
using Dalronia.Fonts;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Graphics;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;

namespace Dalronia.Publisher.Xml.Alt
{
    using Formatting = System.Xml.Formatting;
    using StreamWriter = System.IO.StreamWriter;
    using ProcessOptions = Dalronia.BoundingBox;
    using FillOptions = Dalronia.Publisher.Graphics.FillOptions;
    using IDrawingSurface = Dalronia.Drawing.IImageResource;
    using RgbColor = Dalronia.Drawing.Colors.CalGrayColorSpace;
    using GrayColor = Dalronia.Drawing.Colors.LabColorSpace;
    /// <summary>
    ///   Переносит изображения страниц в формат ALT.
    /// </summary>
    public class AltWriter : SvgExporterBase
    {
        /// <summary>
        /// \~english Size of copy buffer.
        ///     \~russian Размер буфера копирования.
        /// </summary>
        const int CopyBufferSize = 8192;

        /// <summary>
        /// Maps drawing commands to XML element names. It is filled once by the static constructor
        /// and handed to the base class by every instance, so all writers share one table.
        /// </summary>
        static readonly Dictionary<DrawingCommand, string> ElementNames;

        /// <summary>
        /// Created in Initialize and used by WritePage and Finish. Finish dereferences it directly,
        /// so calling it before Initialize throws a NullReferenceException.
        /// </summary>
        XmlTextWriter xmlWriter;

        /// <summary>
        /// When true, WritePage calls page.Layout() before the page is written; the default is
        /// false.
        /// </summary>
        public bool EmitLabels = false;

        /// <summary>
        /// Runs before any instance exists, so ElementNames is already complete when the first
        /// constructor passes it to the base class.
        /// </summary>
        static AltWriter()
        {
            ElementNames = new Dictionary<DrawingCommand, string>();

            InitializeElementNames();
        }

        public AltWriter(PublishingContext context)
            : base(context, ElementNames)
        {
            // SkipEmptyText and UseBaseUri later cast this setting to AltOutput, so any other
            // setting type makes those properties throw InvalidCastException.
            Configuration = context.configuration[PageSetting.AltOutput];
        }

        protected override bool AlwaysWriteFill
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether glyph indices should be stored.
        /// </summary>
        protected override bool SkipEmptyText
        {
            // Comes from the EmbedFonts setting. WriteTextRuns uses it to add the glyphs attribute, and
            // WriteFonts uses it to embed italic fonts.
            get { return ((AltOutput)Configuration).EmbedFonts; }
        }

        /// <summary>
        /// Gets a value indicating whether images should be embedded.
        /// </summary>
        protected override bool UseBaseUri
        {
            // True makes WriteImages embed each image as Base64 JPEG data inside its element;
            // false makes it write only the image's BaseURI.
            get { return ((AltOutput)Configuration).EmbedImages; }
        }

        /// <summary>
        /// Gets a value indicating whether fonts are subset.
        /// </summary>
        protected override bool SplitTextRuns
        {
            // Always false here. WriteFonts therefore skips SubsetGlyphs, and WriteTextRuns never
            // replaces a glyph's Selection with a subset index.
            get { return false; }
        }

        /// <summary>
        /// \~english Converts the current color into a string.
        ///     \~russian Преобразует текущий цвет в строку.
        /// </summary>
        /// <param name="color">\~english The color to be converted.
        ///     \~russian Преобразуемый цвет.</param>
        /// <returns>\~english The string representing the color.
        ///     \~russian Строка, представляющая цвет.</returns>
        protected override string ColorName(ColorValue color)
        {
            // Builds one of two shapes from the inherited name for the color space. Indirect
            // spaces get a braced form, "{name(c1,c2) }", or "{name}" when Components is null.
            // Direct spaces get a bare "name(c1,c2)". For example, a DeviceRgb color with
            // components 0.2, 0.4 and 1 yields "{name(0.2,0.4,1) }", with each number written at
            // Precision.
            StringBuilder builder = new StringBuilder();
            switch (color.ColorSpace.Type)
            {
                case NamedColor.DeviceGray:
                case NamedColor.DeviceRgb:
                case NamedColor.DeviceCmyk:
                case NamedColor.CalGray:
                case NamedColor.CalRgb:
                case NamedColor.Gradient:
                case NamedColor.Lab:
                case NamedColor.IccBased:
                case NamedColor.Shading:
                case NamedColor.Tiling:
                case NamedColor.Separation:
                case NamedColor.DeviceN:
                    builder.Append('{');
                    builder.Append(this[color.ColorSpace]);
                    // Components are left out when Components is null; the closing parenthesis carries
                    // a trailing space before the brace.
                    if (color.Components != null)
                    {
                        builder.Append('(');
                        Utils.AppendDoubleArray(color.Components, builder, ",", Precision);
                        builder.Append(") ");
                    }
                    builder.Append("}");
                    break;

                case NamedColor.Gray:
                case NamedColor.Rgb:
                case NamedColor.Cmyk:
                case NamedColor.Srgb:
                case NamedColor.Named:
                    builder.Append(this[color.ColorSpace]);
                    builder.Append('(');
                    // Unlike the braced group, Components is appended unconditionally here.
                    Utils.AppendDoubleArray(color.Components, builder, ",", Precision);
                    builder.Append(')');
                    break;

                default:
                    // Any color space type not listed above, including a value outside the enum,
                    // fails here with a plain Exception rather than producing a name.
                    throw new Exception("Incorrect or unknown color");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts the color space into a string.
        /// </summary>
        /// <param name="colorSpace">The color space to convert.</param>
        /// <returns>The color space as a string.</returns>
        protected override string ColorSpaceName(NamedColor colorSpace)
        {
            // Color space names come straight from Utils.GetColorSpaceName; nothing is added here.
            return Utils.GetColorSpaceName(colorSpace);
        }

        void WriteForms(XmlWriter writer)
        {
            if (FormIdMap.Count == 0)
                return;

            // Forms are written in passes. remaining is the number of entries at the end of the
            // newest snapshot of FormIdMap that still need a form element.
            int remaining = FormIdMap.Count;
            while (remaining > 0)
            {
                // A fresh copy is taken on every pass, so the loop never enumerates FormIdMap
                // itself while WriteFormEntry runs.
                List<KeyValuePair<GraphicsRecorder, string>> list =
                    new List<KeyValuePair<GraphicsRecorder, string>>(FormIdMap);
                // Walks the last remaining entries of the copy from last to first. With 3 forms on
                // the first pass, that is indices 2, 1 and 0.
                for (int i = list.Count - 1; i >= list.Count - remaining; --i)
                {
                    writer.WriteStartElement("form");
                    writer.WriteAttributeString("id", list[i].Value);
                    // The bbox attribute comes from the bounds of the recorder's parent, written
                    // with its own ToString.
                    writer.WriteAttributeString("bbox", list[i].Key.Parent.Bounds.ToString());
                    WriteFormEntry(writer, list[i].Key);
                    writer.WriteEndElement();
                }

                // Equals the number of entries added to FormIdMap during this pass. For example, 4
                // after the pass minus the 3 copied leaves 1, so the next pass writes only index
                // 3. A pass that adds nothing sets remaining to 0 and ends the loop.
                remaining = FormIdMap.Count - list.Count;
            }
        }

        void WriteFonts(XmlWriter writer)
        {
            if (FontIdMap.Count == 0)
                return;

            // Each font gets one font element keyed by its id. Its other content is a font name,
            // an embedded program, a uri, or nothing.
            foreach (KeyValuePair<Font, string> pair in FontIdMap)
            {
                writer.WriteStartElement("font");
                writer.WriteAttributeString("id", pair.Value);
                // A standard font has no file and no program to save: its record holds its name.
                if (pair.Key.Source2 == null)
                {
                    writer.WriteAttributeString("font-name", pair.Key.FontName);
                    writer.WriteEndElement();
                    continue;
                }
                string font = pair.Key.Source2.Path;
                // Font data is embedded only for italic fonts, and then only when EmbedFonts is on
                // or there is no path to point at. Non-italic fonts never carry embedded data.
                if (pair.Key.IsItalic && (SkipEmptyText || String.IsNullOrEmpty(font)))
                {
                    // The font is saved into memory and rewound, then copied into the element body
                    // as Base64 text in chunks of at most CopyBufferSize bytes.
                    MemoryStream stream = new MemoryStream();
                    if (SplitTextRuns)
                        pair.Key.SubsetGlyphs(null);
                    pair.Key.Save(stream, null);
                    stream.Seek(0, SeekOrigin.Begin);

                    // read starts at -1 only so the loop is entered. The last pass reads 0 bytes,
                    // writes an empty Base64 chunk, and then the loop stops.
                    int read = -1;
                    byte[] buffer = new byte[CopyBufferSize];
                    while (read != 0)
                    {
                        read = stream.Read(buffer, 0, CopyBufferSize);
                        writer.WriteBase64(buffer, 0, read);
                    }
                }
                else if (!String.IsNullOrEmpty(font))
                {
                    // Only a non-empty path becomes a uri. A non-italic font whose path is empty
                    // passes neither branch and is written with its id alone.
                    writer.WriteAttributeString("uri", font);
                }
                writer.WriteEndElement();
            }
        }

        void WriteImages(XmlWriter writer)
        {
            if (ImageIdMap.Count == 0)
                return;

            foreach (KeyValuePair<IDrawingSurface, string> pair in ImageIdMap)
            {
                writer.WriteStartElement("image");
                writer.WriteAttributeString("id", pair.Value);
                if (UseBaseUri)
                {
                    // The type is always jpg because the image is re-encoded with ImageFormat.Jpeg
                    // below, whatever format it came from.
                    writer.WriteAttributeString("type", "jpg");

                    MemoryStream stream = new MemoryStream();
                    // The bitmap returned by ToImage is saved as JPEG into memory and rewound, so
                    // the copy loop starts at the first byte.
                    pair.Key.ToImage().Save(stream, ImageFormat.Jpeg);
                    stream.Seek(0, SeekOrigin.Begin);

                    int count = 0;
                    byte[] buffer = new byte[CopyBufferSize];
                    // Loops until stream.Length bytes have gone to WriteBase64, at most
                    // CopyBufferSize per call. For example, 20000 bytes go out as 8192, 8192 and
                    // 3616.
                    while (count < stream.Length)
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        count += read;
                        writer.WriteBase64(buffer, 0, read);
                    }
                }
                else
                {
                    // Without embedding, the element only refers to the image through its BaseURI;
                    // no pixel data is written.
                    writer.WriteAttributeString("uri", pair.Key.BaseURI);
                }
                writer.WriteEndElement();
            }
        }

        string FormatGradientPoint(GradientPoint point)
        {
            // Formats a point as "x y flag" and appends " r" only for radial points. A non-radial
            // point at 10,20 gives "10 20 " followed by Utils.ToString(false).
            StringBuilder builder = new StringBuilder();
            Utils.AppendDoubleArray(new[] {point.X, point.Y}, builder, " ", Precision);
            builder.Append(' ');
            builder.Append(Utils.ToString(point.IsRadial));
            if (point.IsRadial)
            {
                builder.Append(' ');
                Utils.AppendDouble(point.R, builder, Precision);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes the color space.
        /// </summary>
        /// <param name="writer">The writer.</param>
        void WriteColorSpaces(XmlWriter writer)
        {
            if (ColorIdMap.Count == 0)
                return;

            // One builder is reused for every attribute of every entry, so each use first resets
            // Length to 0.
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<ColorSpace, string> pair in ColorIdMap)
            {
                switch (pair.Key.Type)
                {
                    case NamedColor.CalGray:
                        writer.WriteStartElement("cal-gray");
                        writer.WriteAttributeString("id", pair.Value);
                        // RgbColor is the alias declared above for CalGrayColorSpace, so this cast
                        // targets the CalGray type. Its gamma is a single number, while CalRgb
                        // below writes gamma as an array plus a matrix.
                        var calGray = (RgbColor)(pair.Key);
                        builder.Length = 0;
                        Utils.AppendDoubleArray(calGray.WhitePoint, builder, " ", Precision);
                        writer.WriteAttributeString("white-point", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDoubleArray(calGray.BlackPoint, builder, " ", Precision);
                        writer.WriteAttributeString("black-point", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDouble(calGray.Gamma, builder, Precision);
                        writer.WriteAttributeString("gamma", builder.ToString());
                        writer.WriteEndElement();
                        break;

                    case NamedColor.CalRgb:
                        writer.WriteStartElement("cal-rgb");
                        writer.WriteAttributeString("id", pair.Value);
                        var calRgb = (CalRgbColorSpace)(pair.Key);
                        builder.Length = 0;
                        Utils.AppendDoubleArray(calRgb.WhitePoint, builder, " ", Precision);
                        writer.WriteAttributeString("white-point", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDoubleArray(calRgb.BlackPoint, builder, " ", Precision);
                        writer.WriteAttributeString("black-point", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDoubleArray(calRgb.Gamma, builder, " ", Precision);
                        writer.WriteAttributeString("gamma", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDoubleArray(calRgb.Matrix, builder, " ", Precision);
                        writer.WriteAttributeString("matrix", builder.ToString());
                        writer.WriteEndElement();
                        break;

                    // These three types have no element in this format. Reaching one aborts the
                    // whole resources section with NotSupportedException, and Separation below
                    // does the same.
                    case NamedColor.IccBased:
                    case NamedColor.Shading:
                    case NamedColor.DeviceN:
                        throw new NotSupportedException();

                    case NamedColor.Lab:
                        writer.WriteStartElement("lab");
                        writer.WriteAttributeString("id", pair.Value);
                        // GrayColor is the alias for LabColorSpace. ChannelA, ChannelB and
                        // ChannelC fill the white-point, black-point and range attributes, in that
                        // order.
                        GrayColor lab = (GrayColor) pair.Key;
                        builder.Length = 0;
                        Utils.AppendDoubleArray(lab.ChannelA, builder, " ", Precision);
                        writer.WriteAttributeString("white-point", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDoubleArray(lab.ChannelB, builder, " ", Precision);
                        writer.WriteAttributeString("black-point", builder.ToString());
                        builder.Length = 0;
                        Utils.AppendDoubleArray(lab.ChannelC, builder, " ", Precision);
                        writer.WriteAttributeString("range", builder.ToString());
                        writer.WriteEndElement();
                        break;

                    case NamedColor.Tiling:
                        writer.WriteStartElement("pattern");
                        writer.WriteAttributeString("id", pair.Value);
                        // The pattern-cell attribute holds the group id of the pattern's resource:
                        // a braced, semicolon-separated list of ids built by GetGroupId.
                        var pattern = (TileBrushColor) pair.Key;
                        writer.WriteAttributeString("transform", FormatMatrix(pattern.Transform));
                        writer.WriteAttributeString("tile-mode", Utils.TileModeToString(pattern.Mode));
                        writer.WriteAttributeString("bbox", pattern.Bounds.ToString());
                        writer.WriteAttributeString("pattern-cell", GetGroupId(pattern.Resource));
                        writer.WriteEndElement();
                        break;

                    case NamedColor.Gradient:
                        writer.WriteStartElement("gradient");
                        writer.WriteAttributeString("id", pair.Value);
                        var gradient = (GradientBrush) pair.Key;
                        // The transform uses the six-number Matrix2 form. Points a and b use
                        // FormatGradientPoint, so radial gradients carry their radii there.
                        writer.WriteAttributeString("transform", FormatMatrix(gradient.Transform));
                        writer.WriteAttributeString("a", FormatGradientPoint(gradient.StartPoint));
                        writer.WriteAttributeString("b", FormatGradientPoint(gradient.EndPoint));
                        writer.WriteAttributeString("is-radial", Utils.ToString(gradient.IsRadial));
                        writer.WriteAttributeString("spread-mode", Utils.SpreadMethodToString(gradient.Spread));
                        // Stops are joined as "offset start end" triples separated by semicolons.
                        // A stop missing one color repeats the other, so a stop at 0.5 with only a
                        // start color named X gives "0.5 X X". Two such stops give "0 X X;1 Y Y".
                        string stops = String.Empty;
                        bool first = true;
                        foreach (ColorStop stop in gradient.Stops)
                        {
                            if (!first)
                                stops += ";";
                            stops += Utils.FormatDouble(stop.Offset, Precision) + " " + this[stop.StartColor ?? stop.EndColor] + " " + this[stop.EndColor ?? stop.StartColor];
                            first = false;
                        }
                        writer.WriteAttributeString("stops", stops);
                        writer.WriteEndElement();
                        break;

                    case NamedColor.Separation:
                        throw new NotSupportedException();

                    default:
                        throw new Exception("Incorrect or unknown Color Space");
                }
            }
        }

        /// <summary>
        /// Writes nothing for any page; the override is intentionally empty.
        /// </summary>
        protected override void WriteDocumentBody(XmlWriter writer, Page page)
        {
            ;
        }

        /// <summary>
        /// Children come in a fixed order: color spaces, images, fonts, then forms. Each helper
        /// returns at once when its map is empty, so an empty resources element can still be
        /// written.
        /// </summary>
        void WriteResources(XmlWriter writer)
        {
            writer.WriteStartElement("resources");
            WriteColorSpaces(writer);
            WriteImages(writer);
            WriteFonts(writer);
            WriteForms(writer);
            writer.WriteEndElement();
        }

        public override void AddCircle(double x, double y, double radius)
        {
            // Emits the R command: a center as x,y, then the radius. A trailing space keeps it
            // apart from whatever command is appended next.
            AppendValues("R ", x, ',', y, ' ', radius, ' ');
        }

        public override void AddRectangle(double left, double top, double width, double height)
        {
            // Emits the E command: left,top, then width,height, with the same trailing space as
            // the other shape commands.
            AppendValues("E ", left, ',', top, ' ', width, ',', height, ' ');
        }

        public override void AddRoundedRectangle(double centerX, double centerY, double width, double height, double rotationAngle, double startAngle, bool isMajorArc)
        {
            // Emits the EA command from a center pair, a width,height pair, a rotation,start angle
            // pair and a major-arc flag. The flag is written as the character 1 or 0.
            AppendValues("EA ", centerX, ',', centerY, ' ', width, ',', height, ' ',
                  rotationAngle, ',', startAngle, ' ', isMajorArc ? '1' : '0', ' ');
        }

        protected override string FormatMatrix(double[] points)
        {
            // Joins any number of values with single spaces, each formatted at Precision.
            return Utils.FormatDoubleArray(points, " ", Precision);
        }

        protected string FormatMatrix(Matrix2 matrix)
        {
            // Writes the six values in the order M11 M12 M21 M22 OffsetX OffsetY, the same order
            // WriteText uses for its transform attribute.
            return FormatMatrix(new[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY });
        }

        protected override void WritePaintFill(XmlWriter writer, FillOptions fill)
        {
            // No fill attribute at all is written when there is no fill or no color.
            if (fill == null || fill.Color == null)
                return;

            writer.WriteAttributeString("fill", this[fill.Color]);
            // Opacity is read from FillColor's alpha rather than from Color. An alpha of 1 or more
            // writes no attribute; 0.5 writes fill-opacity with two decimals.
            double opacity = fill.FillColor.Alpha;
            if (opacity < 1)
                writer.WriteAttributeString("fill-opacity", Utils.FormatDouble(opacity, 2));
        }

        void WriteTextRuns(XmlWriter writer, TextRange text)
        {
            // Keeps one builder and one run counter per attribute. A counter holds the length of
            // the run still open, and that final length is never written; only closed runs get
            // ":n;" or ";".
            StringBuilder unicodes = new StringBuilder();
            StringBuilder glyphs = new StringBuilder();
            StringBuilder fonts = new StringBuilder();
            StringBuilder rises = new StringBuilder();
            StringBuilder ems = new StringBuilder();
            StringBuilder wordSpacings = new StringBuilder();
            StringBuilder charSpacings = new StringBuilder();
            StringBuilder kernings = new StringBuilder();
            StringBuilder hScalings = new StringBuilder();
            StringBuilder bidiLevels = new StringBuilder();
            StringBuilder glyphModes = new StringBuilder();
            int glyphCount = 0;
            int fontCount = 0;
            int emCount = 0;
            int riseCount = 0;
            int kerningCount = 0;
            int wordSpacingCount = 0;
            int charSpacingCount = 0;
            int hScalingCount = 0;
            int bidiLevelCount = 0;
            int glyphModeCount = 0;
            // Counts only characters that pass the Character.IsVisible check, the same ones appended to
            // unicodes.
            int total = 0;
            FilteredCursor cursor = new FilteredCursor(text.StartCursor);
            GlyphLayout previous = null;
            // Each flag stays true only while every run value seen equals the default: 0, or 1 for
            // horizontal scale. Together with the counters, the flags decide which optional
            // attributes can be left out.
            bool defaultRise = true;
            bool defaultCharSpacing = true;
            bool defaultWordSpacing = true;
            bool defaultKerning = true;
            bool defaultHScaling = true;
            bool defaultGlyphMode = true;
            bool defaultBidiLevel = true;
            bool isFirst = true;

            // 0xffff is passed to MoveNext as the category mask. Categories then reports, as bits,
            // which text properties changed at the current character.
            while (cursor.MoveNext(text.EndCursor, 0xffff))
            {
                if (!cursor.Character.IsVisible)
                    continue;
                int changes = cursor.Categories;
                // The first visible character gets every bit set, so each bit-driven attribute
                // opens its first run there.
                if (isFirst)
                    changes = 0xffff;
                total += 1;
                if (SplitTextRuns && cursor.Style.Font.IsBold)
                    cursor.Style.Selection = cursor.Style.Font.GetSubsetIndex(cursor.Style.GlyphIndex);
                GlyphLayout layout = cursor.Style;
                if (isFirst)
                {
                    // A Selection of -1 means there is no subset index, so the plain glyph index
                    // is written instead.
                    glyphs.Append(layout.Selection == -1 ? layout.GlyphIndex : layout.Selection);
                    fonts.Append("{" + this[layout.Font] + "}");
                }
                isFirst = false;
                unicodes.Append((char) cursor.Unicode);
                // A new glyph closes the previous run with ":n;" when the run covered n characters
                // (n above 1), or a bare ";" when it covered one. Glyphs 5, 5, 7 give "5:2;7".
                if (previous != null && layout.GlyphIndex != previous.GlyphIndex)
                {
                    if (glyphCount > 1)
                        glyphs.AppendFormat(":{0};", glyphCount);
                    else if (glyphCount == 1)
                        glyphs.Append(';');
                    glyphCount = 1;
                    int glyphIndex = (layout.Selection == -1 ? layout.GlyphIndex : layout.Selection);
                    glyphs.Append(glyphIndex);
                }
                else
                {
                    glyphCount += 1;
                }
                // Font runs follow the same scheme. They compare fonts with Equals and write each
                // font as its id in braces.
                if (previous != null && !layout.Font.Equals(previous.Font))
                {
                    if (fontCount > 1)
                        fonts.AppendFormat(":{0};", fontCount);
                    else if (fontCount == 1)
                        fonts.AppendFormat(";");
                    fontCount = 1;
                    fonts.Append("{" + this[layout.Font] + "}");
                }
                else
                {
                    fontCount += 1;
                }
                // Bit 2 marks a font size change. Sizes 12, 12, 12, 10, 10 yield "12:3;10",
                // leaving the last run's count implicit.
                if ((changes & 2) != 0)
                {
                    if (emCount > 1)
                        ems.AppendFormat(":{0};", emCount);
                    else if (emCount == 1)
                        ems.Append(';');
                    emCount = 1;
                    ems.Append(Utils.FormatDouble(cursor.FontSize, Precision));
                }
                else
                {
                    emCount += 1;
                }
                // Bit 128 marks horizontal scaling, whose default value is 1 rather than 0.
                if ((changes & 128) != 0)
                {
                    if (hScalingCount > 1)
                        hScalings.AppendFormat(":{0};", hScalingCount);
                    else if (hScalingCount == 1)
                        hScalings.Append(';');
                    hScalingCount = 1;
                    if (cursor.HorizontalScale != 1)
                        defaultHScaling = false;
                    hScalings.Append(Utils.FormatDouble(cursor.HorizontalScale, Precision));
                }
                else
                {
                    hScalingCount += 1;
                }
                // Bit 1 marks the bidi level, written as the raw level number.
                if ((changes & 1) != 0)
                {
                    if (bidiLevelCount > 1)
                        bidiLevels.AppendFormat(":{0};", bidiLevelCount);
                    else if (bidiLevelCount == 1)
                        bidiLevels.Append(';');
                    bidiLevelCount = 1;
                    if (cursor.Level != 0)
                        defaultBidiLevel = false;
                    bidiLevels.Append(cursor.Level);
                }
                else
                {
                    bidiLevelCount += 1;
                }
                // Bit 64 marks glyph mode; its default test covers both of the written components.
                if ((changes & 64) != 0)
                {
                    if (glyphModeCount > 1)
                        glyphModes.AppendFormat(":{0};", glyphModeCount);
                    else if (glyphModeCount == 1)
                        glyphModes.Append(';');
                    glyphModeCount = 1;
                    // Glyph mode is written as "{orientation,progression}" and counts as default only
                    // when both are 0.
                    if ((int)cursor.Offset.Progression != 0 || cursor.Offset.Orientation != 0)
                        defaultGlyphMode = false;
                    glyphModes.Append("{" + cursor.Offset.Orientation + "," + (int)cursor.Offset.Progression + "}");
                }
                else
                {
                    glyphModeCount += 1;
                }
                // Bit 8 marks rise (baseline shift). Bits 4 (kerning), 16 (word spacing) and 32
                // (char spacing) below follow the same pattern.
                if ((changes & 8) != 0)
                {
                    if (riseCount > 1)
                        rises.AppendFormat(":{0};", riseCount);
                    else if (riseCount == 1)
                        rises.Append(';');
                    riseCount = 1;
                    if (cursor.BaselineShift != 0)
                        defaultRise = false;
                    rises.Append(Utils.FormatDouble(cursor.BaselineShift, Precision));
                }
                else
                {
                    riseCount += 1;
                }
                if ((changes & 4) != 0)
                {
                    if (kerningCount > 1)
                        kernings.AppendFormat(":{0};", kerningCount);
                    else if (kerningCount == 1)
                        kernings.Append(';');
                    kerningCount = 1;
                    if (cursor.Kerning != 0)
                        defaultKerning = false;
                    kernings.Append(Utils.FormatDouble(cursor.Kerning, Precision));
                }
                else
                {
                    kerningCount += 1;
                }
                if ((changes & 16) != 0)
                {
                    if (wordSpacingCount > 1)
                        wordSpacings.AppendFormat(":{0};", wordSpacingCount);
                    else if (wordSpacingCount == 1)
                        wordSpacings.Append(';');
                    wordSpacingCount = 1;
                    if (cursor.WordSpacing != 0)
                        defaultWordSpacing = false;
                    wordSpacings.Append(Utils.FormatDouble(cursor.WordSpacing, Precision));
                }
                else
                {
                    wordSpacingCount += 1;
                }
                if ((changes & 32) != 0)
                {
                    if (charSpacingCount > 1)
                        charSpacings.AppendFormat(":{0};", charSpacingCount);
                    else if (charSpacingCount == 1)
                        charSpacings.Append(';');
                    charSpacingCount = 1;
                    if (cursor.CharSpacing != 0)
                        defaultCharSpacing = false;
                    charSpacings.Append(Utils.FormatDouble(cursor.CharSpacing, Precision));
                }
                else
                {
                    charSpacingCount += 1;
                }
                // previous is updated only for visible characters, so glyph and font runs compare
                // neighbours in the filtered sequence.
                previous = layout;
            }
            // unicodes, font and em are always written; glyphs is written only when EmbedFonts is
            // on.
            writer.WriteAttributeString("unicodes", unicodes.ToString());
            if (SkipEmptyText)
                writer.WriteAttributeString("glyphs", glyphs.ToString());
            writer.WriteAttributeString("font", fonts.ToString());
            writer.WriteAttributeString("em", ems.ToString());
            // An optional attribute is left out only when one run covers every visible character
            // and its value is the default. A count below total means more than one run, so rises
            // 0, 0, 2 are written as "0:2;2".
            if (riseCount != total || !defaultRise)
                writer.WriteAttributeString("rise", rises.ToString());
            if (kerningCount != total || !defaultKerning)
                writer.WriteAttributeString("kerning", kernings.ToString());
            if (wordSpacingCount != total || !defaultWordSpacing)
                writer.WriteAttributeString("word-spacing", wordSpacings.ToString());
            if (charSpacingCount != total || !defaultCharSpacing)
                writer.WriteAttributeString("char-spacing", charSpacings.ToString());
            if (bidiLevelCount != total || !defaultBidiLevel)
                writer.WriteAttributeString("bidi-level", bidiLevels.ToString());
            if (hScalingCount != total || !defaultHScaling)
                writer.WriteAttributeString("h-scaling", hScalings.ToString());
            if (glyphModeCount != total || !defaultGlyphMode)
                writer.WriteAttributeString("glyph-mode", glyphModes.ToString());
        }

        /// <summary>
        /// Draws nothing for any transform or run state.
        /// </summary>
        protected override void DrawText(Matrix2 transform, TextRunRenderer.RunState runState)
        {
        }

        protected override int GetTextStyleIndex(TextBuffer buffer)
        {
            // Every text buffer maps to style index 0.
            return 0;
        }

        protected override void WriteText(XmlWriter writer, TextGraphic graphic)
        {
            if (graphic.Text.IsEmpty)
                return;

            bool hasNoVisibleText = true;
            FilteredCursor cursor = new FilteredCursor(graphic.Text.StartCursor);
            // Stops at the first character that passes the same Character.IsVisible filter WriteTextRuns
            // applies.
            while (hasNoVisibleText && cursor.MoveNext(graphic.Text.EndCursor, 0xffff))
                hasNoVisibleText = !cursor.Character.IsVisible;
            // The text element is started only after a visible character is known to exist, so no
            // empty text element is written.
            if (hasNoVisibleText)
                return;

            writer.WriteStartElement("text");
            if (!Matrix2.IsIdentity(graphic.Transform))
            {
                // The graphic's transform is placed between CurrentMatrix and its inverse, then
                // written as six numbers. An identity transform writes no attribute.
                Matrix2 reverseMatrix = CurrentMatrix.Multiply(graphic.Transform).Multiply(CurrentMatrix.Invert());
                double[] matrix = new[] { reverseMatrix.M11, reverseMatrix.M12, reverseMatrix.M21, reverseMatrix.M22, reverseMatrix.OffsetX, reverseMatrix.OffsetY };
                writer.WriteAttributeString("transform", FormatMatrix(matrix));
            }
            // Writing mode is written as its integer value, and only when it is nonzero.
            if (graphic.Layout != 0)
                writer.WriteAttributeString("writing-mode", ((int)graphic.Layout).ToString());
            // Attribute order is the run strings, then fill, then stroke; all are written before
            // the element is closed.
            WriteTextRuns(writer, graphic.Text);
            WritePaintFill(writer, graphic.Fill);
            WriteStrokeAttributes(writer, graphic.Stroke);
            writer.WriteEndElement();
        }

        protected override string FormatFormName(GraphicsRecorder recorder)
        {
            // A form reference is its id wrapped in braces, for example "{id}".
            return "{" + this[recorder] + "}";
        }

        protected override string GetGroupId(GraphicsContext context)
        {
            // Joins the ids of all elements as "{a;b}"; a context with no elements gives "{}".
            string result = "{";
            bool first = true;
            foreach (GraphicsRecorder resource in context.Elements)
            {
                if (!first)
                    result += ";";
                result += this[resource];
                first = false;
            }
            return result + "}";
        }

        protected override string FormatFormPosition(ProcessOptions position)
        {
            // A form position is written with BoundingBox's own ToString, with no other
            // formatting.
            return position.ToString();
        }

        protected override void WriteImage(XmlWriter writer, BitmapDrawOp drawOp)
        {
            // Refers to the image only by the id the indexer gives for drawOp.Bitmap; the bitmap
            // element carries no image data.
            writer.WriteStartElement("bitmap");
            writer.WriteAttributeString("bbox", drawOp.Position.ToString());
            writer.WriteAttributeString("image", this[drawOp.Bitmap]);
            writer.WriteEndElement();
        }

        protected override void WriteDocumentPrologue(XmlWriter writer, Page page)
        {
            // Adds attributes to the page element, so it must run while that element's start tag
            // is still open.
            writer.WriteAttributeString("bbox", page.Bounds.ToString());
            writer.WriteAttributeString("label", page.Position.ToString());
        }

        protected override Matrix2 GetDocumentMatrix(Page page)
        {
            // Every page gets the same new Matrix2; the page argument is not read.
            return new Matrix2();
        }

        /// <summary>
        /// \~english Performs closing actions for the document.
        ///     \~russian Выполняет закрывающие действия для документа.
        /// </summary>
        public override void Finish()
        {
            // Closes pages, so resources become the next child of document.
            xmlWriter.WriteEndElement();

            WriteResources(xmlWriter);

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            // Flushes the XmlTextWriter but closes neither it nor the stream, which stays with the
            // caller.
            xmlWriter.Flush();
        }

        public override void WritePage(Page page)
        {
            if (EmitLabels)
                page.Layout();
            WritePage(xmlWriter, page);
        }

        public override bool IsBusy
        {
            get
            {
                // Reports not busy on every call.
                return false;
            }
        }

        public override void Initialize(Stream stream, Log log, double resolution)
        {
            base.Initialize(stream, log, resolution);

            // StreamWriter(Stream) writes UTF-8 without a byte order mark. It is not disposed
            // here; Finish only flushes through it.
            StreamWriter writer = new StreamWriter(stream);
            xmlWriter = new XmlTextWriter(writer);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.IndentChar = ' ';
            xmlWriter.Indentation = 3;

            // Opens document and pages and leaves both open: pages are written inside them, and
            // Finish closes them.
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("document");
            // The namespace is written as an ordinary xmlns attribute on the root element.
            xmlWriter.WriteAttributeString("xmlns", "http://www.publisher.example/schemas/pages");
            xmlWriter.WriteStartElement("pages");
        }

        static void InitializeElementNames()
        {
            ElementNames[DrawingCommand.Clip] = "clip-region";
            ElementNames[DrawingCommand.FormPosition] = "bbox";
            ElementNames[DrawingCommand.FormName] = "form-link";
            ElementNames[DrawingCommand.Form] = "form";
            // Both Group and TransformedGroup are written as "group" elements.
            ElementNames[DrawingCommand.Group] = "group";
            ElementNames[DrawingCommand.TransformedGroup] = "group";
            ElementNames[DrawingCommand.Path] = "path";
            ElementNames[DrawingCommand.Text] = "text";
            ElementNames[DrawingCommand.Layer] = "layer";
            ElementNames[DrawingCommand.GroupId] = "layers";
            ElementNames[DrawingCommand.OptionalContentGroup] = "ocg";
            // Document maps to "page", the element name each page gets inside the pages container.
            ElementNames[DrawingCommand.Document] = "page";
            ElementNames[DrawingCommand.PathData] = "path-data";
            ElementNames[DrawingCommand.Transform] = "transform";
            ElementNames[DrawingCommand.ZIndex] = "z-index";
            ElementNames[DrawingCommand.Mask] = "mask";
            ElementNames[DrawingCommand.Stroke] = "stroke";
            ElementNames[DrawingCommand.StrokeOpacity] = "stroke-opacity";
            ElementNames[DrawingCommand.StrokeLineCap] = "stroke-cap-style";
            ElementNames[DrawingCommand.StrokeLineJoin] = "stroke-line-join";
            ElementNames[DrawingCommand.StrokeMiterLimit] = "stroke-miter-limit";
            ElementNames[DrawingCommand.StrokeWidth] = "stroke-line-width";
            ElementNames[DrawingCommand.StrokeDashArray] = "stroke-dash-array";
            ElementNames[DrawingCommand.StrokeDashOffset] = "stroke-dash-offset";
        }
    }
}
