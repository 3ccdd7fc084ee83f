/*
 * Collects the named resources that PDF content streams refer to: fonts, form XObjects, images,
 * graphics states, color spaces and optional content. It writes each resource dictionary, and it
 * writes the objects behind those names when the writer reaches them. Each GetName overload gives
 * a key a per-dictionary name the first time it is seen. It asks the shared PdfWriter for an
 * indirect reference and, when that reference is new, attaches a Writing callback that later emits
 * the object; asking again for the same key returns the stored name. Nested content such as
 * soft-mask groups, group forms and tiling patterns gets its own PdfResources instance. That
 * instance's dictionary is written only after its content has been rendered, because rendering is
 * what fills it. Stream lengths go into separate indirect objects written after each stream, once
 * the byte count is known.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Fonts;
using Dalronia.PDF.Input;
using Dalronia.PDF.Input.CosLevel;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Graphics;
using n226D.n226E;
using Font = Dalronia.Fonts.Font;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Marshal = System.Runtime.InteropServices.Marshal;
namespace Dalronia.PDF
{
    /// <summary>
    /// One instance backs one /Resources dictionary and is itself the writer key for that
    /// dictionary object. Name counters are per instance, so a name such as /F0 is unique only
    /// within that dictionary.
    /// </summary>
    internal class PdfResources
    {
        /// <summary>
        /// Maps each font to its resource name ("/F" plus the count at insertion) and to the
        /// writer's indirect reference for it.
        /// </summary>
        private readonly TagMap<IFontDescriptor, KeyValuePair<string, PDFIndirect>> fonts = new TagMap<IFontDescriptor, KeyValuePair<string, PDFIndirect>>();
        /// <summary>
        /// Keyed by object so that imported pages (PDFGrCustomObj) and group forms (FormElement)
        /// share one map and one "/Form" counter, and both land under /XObject.
        /// </summary>
        private readonly TagMap<object, KeyValuePair<string, PDFIndirect>> forms = new TagMap<object, KeyValuePair<string, PDFIndirect>>();
        /// <summary>
        /// Graphics states keyed by state; their names depend on whether the state carries a mask,
        /// as built in GetName(SoftMaskState).
        /// </summary>
        private readonly TagMap<SoftMaskState, KeyValuePair<string, PDFIndirect>> graphicsStates = new TagMap<SoftMaskState, KeyValuePair<string, PDFIndirect>>();
        private readonly TagMap<BitmapElement, KeyValuePair<string, PDFIndirect>> images = new TagMap<BitmapElement, KeyValuePair<string, PDFIndirect>>();
        /// <summary>
        /// Holds ordinary color spaces and pattern-like ones alike; WriteResources later splits
        /// them into /ColorSpace and /Pattern by type.
        /// </summary>
        private readonly TagMap<ColorSpace2, KeyValuePair<string, PDFIndirect>> colorSpaces = new TagMap<ColorSpace2, KeyValuePair<string, PDFIndirect>>();
        private readonly TagMap<IVisibilityFilter, KeyValuePair<string, PDFIndirect>> optionalContents = new TagMap<IVisibilityFilter, KeyValuePair<string, PDFIndirect>>();
        internal readonly List<StreamGraphicsElement> deferredPatterns = new List<StreamGraphicsElement>();
        /// <summary>
        /// Shared writer; every reference and object number comes from it, so nested PdfResources
        /// instances built on the same writer share its object table.
        /// </summary>
        private readonly PdfWriter writer;
        private readonly PdfRenderer renderer;

        /// <summary>
        /// The renderer is taken from the writer so that nested content can be rendered into the
        /// same output.
        /// </summary>
        public PdfResources(PdfWriter output)
        {
            writer = output;
            renderer = output.Renderer;
        }

        /// <summary>
        /// Writing callback for font references. A value that is not a Font writes nothing.
        /// </summary>
        private static void WriteFont(PdfWriter output, object value)
        {
            Font font = value as Font;
            if (font == null)
            {
                return;
            }

            // Standard fonts are described only by name, with WinAnsiEncoding and no embedded font
            // program, and the object is ended here.
            if (Font.IsStandardFont(font))
            {
                output.BeginDictionary();
                output.Dictionary.AddValue("/Type", "/Font");
                output.Dictionary.AddValue("/Subtype", "/Type1");
                output.Dictionary.AddValue("/Encoding", "/WinAnsiEncoding");
                output.Dictionary.AddValue("/BaseFont", "/" + font.FontName);
                output.Dictionary.Close();
                output.EndObject();
                return;
            }
            // The font is made current on the renderer before stamping and before handing off to
            // PdfFontWriter, which writes the rest of the object.
            output.Renderer.currentFont = font;
            if (output.Settings.StampFonts)
                font.Stamp(output.Renderer);
            PdfFontWriter.WriteFont(font, output);
        }

        /// <summary>
        /// Writing callback for a soft mask. It first finishes the /Mask dictionary (luminosity
        /// type) whose /G points to the canvas layers, then begins that object itself and writes it
        /// as a transparency-group form XObject with its own resources.
        /// </summary>
        private void WriteSoftMask(PdfWriter output, object value)
        {
            StateTrackingCanvas canvas = (StateTrackingCanvas)value;
            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/Mask");
            output.Dictionary.AddName("/S", "/Luminosity");
            // canvas.Layers is both the /G target here and the key passed to BeginObject below, so
            // the reference resolves to the form written next.
            output.Dictionary.AddReference("/G", canvas.Layers);
            output.Dictionary.Close();
            output.EndObject();

            // A fresh resources instance collects the names used while the mask content renders;
            // its dictionary is written after the form object is closed.
            PdfResources resources = new PdfResources(output);
            output.BeginObject(canvas.Layers);
            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/XObject");
            output.Dictionary.AddName("/Subtype", "/Form");
            output.Dictionary.AddRectangle("/BBox", canvas.BBox);
            output.Dictionary.OpenDictionary("/Group");
            output.Dictionary.AddName("/S", "/Transparency");
            // Queues the writer's shared sRGB color space for output through WriteColorSpace the
            // first time it is requested; later requests find the reference not new and add no
            // second handler.
            PDFIndirect reference = output.GetReference(output.SrgbColorSpace);
            if (reference.IsNew)
                reference.Writing += WriteColorSpace;

            output.Dictionary.AddName("/CS", "/DeviceGray");
            output.Dictionary.Close();
            output.Dictionary.AddReference("/Resources", resources);
            // A plain object serves as the key of the indirect /Length object; its value is known
            // only after the stream is written.
            object length = new object();
            output.Dictionary.AddReference("/Length", length);

            output.Dictionary.Close();
            // RenderContent writes the stream and returns its byte size; this is also where
            // resource names get registered in the nested dictionary.
            long size = renderer.RenderContent(canvas.Layers, resources);
            output.EndObject();
            // Must come after rendering and after the form object ends, or the nested dictionary
            // would be written empty or inside the open object.
            resources.WriteResources();

            // The deferred length object receives the size counted above.
            output.BeginObject(length);
            output.WriteNumber(size);
            output.EndObject();
        }

        /// <summary>
        /// Writing callback that copies the page of an imported PDFGrCustomObj as a form XObject,
        /// reusing its resources and its content bytes. A value of any other type writes nothing.
        /// </summary>
        internal void WriteFormXObject(PdfWriter output, object value)
        {
            PDFGrCustomObj form = value as PDFGrCustomObj;
            if (form == null)
                return;

            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/XObject");
            output.Dictionary.AddName("/Subtype", "/Form");
            output.Dictionary.AddRectangle("/BBox", form.Bounds);
            PDFObject entry;
            // The entry under key 227, when present, is resolved and written as its own object
            // through PDFDirect.Save, then referenced as /Resources.
            form.Page.Entries.TryGetValue(227, out entry);
            if (entry != null)
            {
                PDFIndirect reference = output.GetReference(entry.Resolve());
                if (reference.IsNew)
                    reference.Writing += PDFDirect.Save;
                output.Dictionary.AddReference("/Resources", reference);
            }
            object length = new object();
            output.Dictionary.AddReference("/Length", length);
            // Content under key 50 can be a single stream or an array of streams; the two cases
            // are handled below.
            PDFObject content = form.Page[50].Resolve();

            PDFStream stream = null;
            // A single stream keeps its encoded bytes, so its filter entry (key 92) is copied as
            // raw text into the open dictionary so readers decode it the same way.
            if (content is PDFStream)
            {
                stream = content as PDFStream;
                stream.Entries.TryGetValue(92, out entry);
                if (entry != null)
                {
                    output.Write("\n");
                    output.Write("/Filter");
                    output.Write(" ");
                    entry.Save(output);
                }
            }

            // A one-element array is treated like a single stream. Longer arrays have their
            // decoded data appended into a new stream, and no /Filter entry is written for that
            // case.
            if (content is PDFArray)
            {
                PDFArray array = content as PDFArray;
                if (array.Count == 1)
                {
                    stream = array[0].Resolve() as PDFStream;
                    stream.Entries.TryGetValue(92, out entry);
                    if (entry != null)
                    {
                        output.Write("\n");
                        output.Write("/Filter");
                        output.Write(" ");
                        entry.Save(output);
                    }
                }
                else
                {
                    stream = new PDFStream((PDFDocument)null);

                    foreach (PDFObject item in content as PDFArray)
                        stream.Append(((PDFStream)item.Resolve()).GetData());
                }
            }

            output.Dictionary.Close();

            {
                // The content bytes are written after the dictionary closes; the returned size
                // fills the deferred /Length object.
                long size = output.WriteStream(stream.Stream, true, true);
                output.EndObject();

                output.BeginObject(length);
                output.WriteNumber(size);
                // A carriage return is appended to the buffer after the length number, before the
                // object ends.
                output.Buffer.Append('\r');
                output.EndObject();
            }
        }

        /// <summary>
        /// Writing callback for group forms: renders the FormElement's form into a form XObject
        /// sized to the page BBox, with its own nested resources and a deferred length.
        /// </summary>
        internal void WriteGroupForm(PdfWriter output, object value)
        {
            PdfResources resources = new PdfResources(output);

            FormElement element = (FormElement)value;
            output.BeginDictionary();
            // The stream filter is chosen for ObjectKind.File before WriteFilter emits its
            // dictionary entries.
            output.SetStreamFilter(ObjectKind.File);
            output.WriteFilter();
            output.Dictionary.AddName("/Type", "/XObject");
            output.Dictionary.AddName("/Subtype", "/Form");
            output.Dictionary.AddRectangle("/BBox", element.Form.Page.BBox);
            output.Dictionary.AddReference("/Resources", resources);
            object length = new object();
            output.Dictionary.AddReference("/Length", length);
            output.Dictionary.Close();
            // Rendering fills the nested resources; WriteResources follows once the form object is
            // closed, as in WriteSoftMask.
            long size = renderer.RenderContent(element.Form, resources);
            output.EndObject();
            resources.WriteResources();

            output.BeginObject(length);
            output.WriteNumber(size);
            output.Buffer.Append('\r');
            output.EndObject();
        }

        /// <summary>
        /// Writing callback for graphics states. When the state has a mask, the mask object is
        /// queued through WriteSoftMask, which casts it to StateTrackingCanvas. The state then
        /// writes its own dictionary.
        /// </summary>
        private void WriteGraphicsState(PdfWriter output, object value)
        {
            SoftMaskState state = (SoftMaskState)value;
            if (state.Mask != null)
            {
                PDFIndirect reference = output.GetReference(state.Mask);
                if (reference.IsNew)
                    reference.Writing += WriteSoftMask;
            }
            state.Save(output);
            output.EndObject();
        }

        /// <summary>
        /// Attaches the writer for optional content by type: groups get an OCG dictionary and any
        /// other filter gets a membership dictionary.
        /// </summary>
        internal void RegisterOptionalContent(IVisibilityFilter filter)
        {
            PDFIndirect reference = writer.GetReference(filter);
            if (filter is OptionalContentGroup)
            {
                reference.Writing += WriteOptionalContentGroup;
                return;
            }
            reference.Writing += WriteOptionalContentMembership;
        }

        /// <summary>
        /// Writes an /OCG dictionary. Every /Usage sub-entry except /View is written only when it
        /// differs from the default.
        /// </summary>
        private static void WriteOptionalContentGroup(PdfWriter output, object value)
        {
            OptionalContentGroup group = (OptionalContentGroup)value;

            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/OCG");
            output.Dictionary.AddString("/Name", group.Name);
            output.Dictionary.AddName("/Intent", "/" + group.Intent);
            output.Dictionary.OpenDictionary("/Usage");
            // /CreatorInfo needs both a creator and a content type; either one missing drops the
            // whole entry.
            if (!string.IsNullOrEmpty(group.Creator) && !string.IsNullOrEmpty(group.ContentType))
            {
                output.Dictionary.OpenDictionary("/CreatorInfo");
                output.Dictionary.AddString("/Creator", group.Creator);
                output.Dictionary.AddString("/Subtype", group.ContentType);
                output.Dictionary.Close();
            }
            if (!string.IsNullOrEmpty(group.Language))
            {
                output.Dictionary.OpenDictionary("/Language");
                output.Dictionary.AddString("/Lang", group.Language);
                // Whenever a language is given, it is marked as not preferred.
                output.Dictionary.AddName("/Preferred", "/OFF");
                output.Dictionary.Close();
            }
            if (!group.Exportable)
            {
                output.Dictionary.OpenDictionary("/Export");
                output.Dictionary.AddName("/ExportState", "/OFF");
                output.Dictionary.Close();
            }
            // /Zoom appears only when a bound differs from its default of 0 or +infinity, and each
            // bound is written separately. For example, MinZoom 0 and MaxZoom 4 give /Zoom << /max
            // 4 >>.
            if (group.MinZoom != 0 || group.MaxZoom != float.PositiveInfinity)
            {
                output.Dictionary.OpenDictionary("/Zoom");
                if (group.MinZoom != 0)
                {
                    output.Dictionary.AddNumber("/min", group.MinZoom);
                }
                if (group.MaxZoom != float.PositiveInfinity)
                {
                    output.Dictionary.AddNumber("/max", group.MaxZoom);
                }
                output.Dictionary.Close();
            }
            if (!string.IsNullOrEmpty(group.PrintSubtype) || !group.Printable)
            {
                output.Dictionary.OpenDictionary("/Print");
                if (!string.IsNullOrEmpty(group.PrintSubtype))
                {
                    // The subtype is made into a name by adding a slash only when it lacks one, so
                    // "Print" and "/Print" both become /Print.
                    string subtype = group.PrintSubtype[0].Equals('/') ? group.PrintSubtype : '/' + group.PrintSubtype;
                    output.Dictionary.AddName("/Subtype", subtype);
                }
                if (!group.Printable)
                {
                    output.Dictionary.AddName("/PrintState", "/OFF");
                }
                output.Dictionary.Close();
            }
            // /View is always written, ON or OFF, unlike the optional entries above.
            output.Dictionary.OpenDictionary("/View");
            if (!group.Visible)
            {
                output.Dictionary.AddName("/ViewState", "/OFF");
            }
            else
            {
                output.Dictionary.AddName("/ViewState", "/ON");
            }
            output.Dictionary.Close();

            if (!string.IsNullOrEmpty(group.User))
            {
                output.Dictionary.OpenDictionary("/User");
                // UserType is written as a name, so its text must already be a valid name without
                // the slash.
                output.Dictionary.AddName("/Type", "/" + group.UserType);
                output.Dictionary.AddString("/Name", group.User);
                output.Dictionary.Close();
            }

            // The first Close ends /Usage and the second ends the OCG dictionary itself.
            output.Dictionary.Close();
            output.Dictionary.Close();
            output.EndObject();
        }

        /// <summary>
        /// Writes an /OCMD dictionary. /OCGs lists every group found anywhere in the expression
        /// tree. Simple modes map to /P, composite modes write a /VE array instead, and an
        /// unrecognized mode throws.
        /// </summary>
        private static void WriteOptionalContentMembership(PdfWriter output, object value)
        {
            var expression = (VisibilityExpression)value;

            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/OCMD");
            output.Dictionary.OpenArray("/OCGs");
            WriteGroupReferences(output, expression);
            output.Array.Close();
            switch (expression.Mode)
            {
                case VisibilityExpression.ExpressionMode.AnyOn:
                    output.Dictionary.AddName("/P", "/AnyOn");
                    break;
                case VisibilityExpression.ExpressionMode.AnyOff:
                    output.Dictionary.AddName("/P", "/AnyOff");
                    break;
                case VisibilityExpression.ExpressionMode.AllOn:
                    output.Dictionary.AddName("/P", "/AllOn");
                    break;
                case VisibilityExpression.ExpressionMode.AllOff:
                    output.Dictionary.AddName("/P", "/AllOff");
                    break;
                case VisibilityExpression.ExpressionMode.Transient:
                case VisibilityExpression.ExpressionMode.Inverted:
                case VisibilityExpression.ExpressionMode.Composite:
                    output.Dictionary.OpenArray("/VE");
                    WriteVisibilityExpression(output, expression);
                    output.Array.Close();
                    break;
                default:
                    throw new InvalidOperationException("Unknown expression operation.");
            }

            output.Dictionary.Close();
            output.EndObject();
        }

        /// <summary>
        /// Builds one /VE level after normalizing the expression: an array whose first item is the
        /// mode's name (for example Inverted gives /Inverted). Groups follow as references, and
        /// sub-expressions are recursed into as nested arrays.
        /// </summary>
        private static void WriteVisibilityExpression(PdfWriter output, VisibilityExpression expression)
        {
            expression.Normalize();
            output.Array.OpenArray();
            output.Array.AddName("/" + expression.Mode);
            foreach (IVisibilityFilter item in expression.Items)
            {
                if (item is OptionalContentGroup)
                {
                    output.Array.AddReference(item);
                    continue;
                }

                // Any item that is not a group is taken to be a VisibilityExpression.
                WriteVisibilityExpression(output, item as VisibilityExpression);
            }

            output.Array.Close();
        }

        /// <summary>
        /// Flattens the tree depth-first into the open /OCGs array. Groups are added in the order
        /// met, and no repeats are removed.
        /// </summary>
        private static void WriteGroupReferences(PdfWriter output, VisibilityExpression expression)
        {
            foreach (IVisibilityFilter item in expression.Items)
            {
                if (item is OptionalContentGroup)
                {
                    output.Array.AddReference(item);
                    continue;
                }

                WriteGroupReferences(output, item as VisibilityExpression);
            }
        }

        /// <summary>
        /// Reads the alpha of the pixel at offset within locked bitmap data and moves offset past
        /// that pixel.
        /// </summary>
        private delegate void PixelReader(BitmapData data, ref int offset, out byte alpha);

        /// <summary>
        /// Alpha readers keyed by GDI+ pixel format, used by the alpha branch of WriteImage.
        /// </summary>
        private static readonly Dictionary<PixelFormat, PixelReader> pixelReaders;

        /// <summary>
        /// Only five formats get readers. The premultiplied formats share the straight-alpha
        /// readers because only the alpha channel is read, and premultiplying does not change it.
        /// </summary>
        static PdfResources()
        {
            pixelReaders = new Dictionary<PixelFormat, PixelReader>();
            pixelReaders[PixelFormat.Format16bppArgb1555] = ReadArgb1555Alpha;
            pixelReaders[PixelFormat.Format32bppArgb] = ReadArgb32Alpha;
            pixelReaders[PixelFormat.Format32bppPArgb] = ReadArgb32Alpha;
            pixelReaders[PixelFormat.Format64bppArgb] = ReadArgb64Alpha;
            pixelReaders[PixelFormat.Format64bppPArgb] = ReadArgb64Alpha;
        }

        private static void ReadArgb1555Alpha(BitmapData data, ref int offset, out byte alpha)
        {
            // The pixel becomes fully clear or fully opaque, from bit 0x80 of its second byte, so
            // this format never reports semi-transparency. Each pixel takes 2 bytes.
            alpha = (byte)((Marshal.ReadByte(data.Scan0, offset + 1) & 0x80) == 0 ? 0 : 0xff);
            offset += 2;
        }

        /// <summary>
        /// 32-bit ARGB is stored as B, G, R, A in memory, so alpha is the fourth byte of each
        /// 4-byte pixel.
        /// </summary>
        private static void ReadArgb32Alpha(BitmapData data, ref int offset, out byte alpha)
        {
            alpha = Marshal.ReadByte(data.Scan0, offset + 3);
            offset += 4;
        }

        private static void ReadArgb64Alpha(BitmapData data, ref int offset, out byte alpha)
        {
            // Pixels take 8 bytes, and alpha is the last 16-bit channel, scaled from GDI+'s 0 to
            // 8192 range down to a byte.
            alpha = (byte)(Marshal.ReadInt16(data.Scan0, offset + 6) * 255 / 8192);
            offset += 8;
        }

        /// <summary>
        /// Writing callback for image XObjects. It resamples when the settings ask for it, then
        /// writes alpha as an /SMask or 1-bit /Mask. It writes palette images as indexed data, and
        /// it writes all other pixel data as passthrough TIFF/JPEG or Flate samples. Nothing is
        /// written when either placed dimension is zero or negative.
        /// </summary>
        private static void WriteImage(PdfWriter output, object value)
        {
            BitmapElement element = (BitmapElement)value;

            if (element.Position.Width > 0 && element.Position.Height > 0)
            {
                // Effective resolution in pixels per inch at the placed size. For example, 600
                // pixels placed 144 points wide give 600 * 72 / 144 = 300.
                double resolutionX = (element.Bitmap.PixelWidth * 72) / element.Position.Width;
                double resolutionY = (element.Bitmap.PixelHeight * 72) / element.Position.Height;
                bool resampled;
                // The settings may lower either resolution and report whether the image must be
                // resampled.
                resampled = output.Settings.AdjustResolution(element.Bitmap.GetImage(), ref resolutionX, ref resolutionY);

                // A resized copy is made when resampling is needed or the image is not a Bitmap,
                // as long as both target sizes come to at least one pixel. For example, 150 dpi
                // over 144 points gives 300 pixels. Otherwise the original image is used as is.
                Bitmap bitmap = (resampled || !(element.Bitmap.GetImage() is Bitmap)) && (int)(resolutionX * element.Position.Width / 72) > 0 && (int)(resolutionY * element.Position.Height / 72) > 0 ?
                    new Bitmap(element.Bitmap.GetImage(), (int)(resolutionX * element.Position.Width / 72), (int)(resolutionY * element.Position.Height / 72)) :
                    (Bitmap)element.Bitmap.GetImage();

                output.BeginDictionary();
                output.Dictionary.AddName("/Type", "/XObject");
                output.Dictionary.AddName("/Subtype", "/Image");

                // The two transparency flags record what the palette or pixel scan found.
                // needsData stays true until the indexed path has written all the color data.
                bool hasTransparent = false;
                bool hasSemiTransparent = false;
                bool needsData = true;

                int width = bitmap.Width;
                int height = bitmap.Height;

                ImageStreamEncoder encoder = null;

                // Palette images take this path unless transparency is disabled. Palette images
                // with transparency disabled skip straight to the generic color path below.
                if (bitmap.Palette.Entries.Length > 0 && !output.Settings.DisableTransparency)
                {
                    ImageStreamEncoder paletteEncoder = null;
                    Hashtable colorIndexes = null;
                    double[] paletteValues = null;

                    // When the settings choose indexed output, a palette encoder, a color-to-index
                    // table and the normalized palette array are prepared.
                    bool indexed = output.Settings.UseIndexedColors(bitmap);
                    if (indexed)
                    {
                        paletteEncoder = new ImageStreamEncoder(ConfigScope.Flate, bitmap, 2048);
                        colorIndexes = new Hashtable();
                        paletteValues = new double[bitmap.Palette.Entries.Length * 3];
                    }

                    for (int i = 0; i < bitmap.Palette.Entries.Length; i++)
                    {
                        Color color = bitmap.Palette.Entries[i];
                        if (indexed)
                        {
                            paletteEncoder.AddPaletteColor(color);
                            // Maps each palette color to its index for the pixel loops below; a
                            // color listed twice keeps its later index.
                            colorIndexes[color] = i;

                            // Components are divided by 256, not 255. WriteIndexed multiplies by
                            // 256 again, so 128 becomes 0.5 and returns as 128, and 255 returns as
                            // 255.
                            paletteValues[3 * i] = color.R / 256.0;
                            paletteValues[3 * i + 1] = color.G / 256.0;
                            paletteValues[3 * i + 2] = color.B / 256.0;
                        }

                        // A fully clear palette entry marks the image for a 1-bit mask, and any
                        // other non-opaque entry marks it for a soft mask.
                        if (color.A == 0)
                        {
                            hasTransparent = true; // has transparent pixels
                        }
                        else if (color.A != 255)
                        {
                            hasSemiTransparent = true; // semi-transparent

                            // Without indexed output, nothing more is needed from the palette once
                            // a semi-transparent entry is found.
                            if (!indexed)
                                break;
                        }
                    }

                    if (indexed)
                    {
                        // The indexed space wraps the palette over DeviceRGB and is written
                        // through WriteIndexed when its reference is new.
                        IndexedColorSpace indexedSpace = new IndexedColorSpace(paletteValues, DeviceRGB.Instance);
                        PDFIndirect reference = output.GetReference(indexedSpace);
                        if (reference.IsNew)
                            reference.Writing += WriteIndexed;
                        output.Dictionary.AddReference("/ColorSpace", reference);
                    }

                    // Soft mask
                    if (hasSemiTransparent)
                    {
                        // The soft mask holds one alpha byte per pixel, read with GetPixel; the
                        // same pass writes the palette indexes when indexed output is on. If the
                        // conformance does not allow transparency, no mask is written.
                        if (output.Renderer.Conformance.SupportsTransparency)
                        {
                            var alphaEncoder = new ImageStreamEncoder(output.Settings.GetCompression(bitmap), bitmap, 2048);

                            if (indexed)
                            {
                                if (needsData)
                                    encoder = new ImageStreamEncoder(output.Settings.GetCompression(bitmap), bitmap, 2048);
                            }

                            for (int i = 0; i < height; i++)
                            {
                                for (int j = 0; j < width; j++)
                                {
                                    Color color = bitmap.GetPixel(j, i);
                                    alphaEncoder.WriteByte(color.A);
                                    if (indexed)
                                    {
                                        if (needsData)
                                            encoder.WriteIndex((int)colorIndexes[color], bitmap.PixelFormat);
                                    }
                                }
                                // Indexed rows are closed one by one so each row starts on a fresh
                                // boundary in the encoder.
                                if (indexed)
                                {
                                    if (needsData)
                                        encoder.EndRow();
                                }
                            }
                            // The soft mask is an 8-bit DeviceGray image with the same pixel size
                            // as the picture.
                            Dictionary<string, string> maskEntries = new Dictionary<string, string>() {
                                {"/Type", "/XObject"}, 
                                {"/Subtype", "/Image"}, 
                                {"/Width", bitmap.Width.ToString()}, 
                                {"/Height", bitmap.Height.ToString()},
                                {"/Filter", "/FlateDecode"}, 
                                {"/ColorSpace", "/DeviceGray"}, 
                                {"/BitsPerComponent", "8"}
                            };

                            var maskStream = new ImageSoftMaskStream(maskEntries, alphaEncoder.GetOutput());
                            PDFIndirect reference = output.GetReference(maskStream);
                            if (reference.IsNew)
                                reference.Writing += ImageSoftMaskStream.Write;
                            output.Dictionary.AddReference("/SMask", reference);
                        }
                        else if (indexed)
                        {
                            encoder = new ImageStreamEncoder(output.Settings.GetCompression(bitmap), bitmap, 2048);
                            for (int i = 0; i < height; i++)
                            {
                                for (int j = 0; j < width; j++)
                                {
                                    encoder.WriteIndex((int)colorIndexes[bitmap.GetPixel(j, i)], bitmap.PixelFormat);
                                }
                                encoder.EndRow();
                            }
                        }
                    }
                    // Mask
                    else if (hasTransparent)
                    {
                        // The 1-bit mask uses a set bit for each fully clear pixel and is always
                        // Flate compressed. Every row is closed so rows are byte-aligned.
                        ImageStreamEncoder maskEncoder = new ImageStreamEncoder(ConfigScope.Flate, bitmap, 2048);
                        if (indexed)
                        {
                            if (needsData)
                                encoder = new ImageStreamEncoder(output.Settings.GetCompression(bitmap), bitmap, 2048);
                        }
                        for (int i = 0; i < height; i++)
                        {
                            for (int j = 0; j < width; j++)
                            {
                                Color color = bitmap.GetPixel(j, i);
                                maskEncoder.WriteBit(color.A == 0);
                                if (indexed)
                                {
                                    if (needsData)
                                        encoder.WriteIndex((int)colorIndexes[color], bitmap.PixelFormat);
                                }
                            }
                            maskEncoder.EndRow();

                            if (indexed)
                            {
                                if (needsData)
                                    encoder.EndRow();
                            }
                        }

                        // /ImageMask with one bit per component makes this a stencil mask attached
                        // through /Mask.
                        Dictionary<string, string> maskEntries = new Dictionary<string, string>() {
                            {"/Type", "/XObject"}, 
                            {"/Subtype", "/Image"}, 
                            {"/Width", bitmap.Width.ToString()}, 
                            {"/Height", bitmap.Height.ToString()},
                            {"/ImageMask", "true"},
                            {"/Filter", "/FlateDecode"}, 
                            {"/BitsPerComponent", "1"}};
                        var maskStream = new ImageSoftMaskStream(maskEntries, maskEncoder.GetOutput());
                        PDFIndirect reference = output.GetReference(maskStream);
                        if (reference.IsNew)
                            reference.Writing += ImageSoftMaskStream.Write;
                        output.Dictionary.AddReference("/Mask", maskStream);
                    }
                    else
                    {
                        // Opaque palette images need only their index data.
                        if (indexed)
                        {
                            if (needsData)
                            {
                                encoder = new ImageStreamEncoder(output.Settings.GetCompression(bitmap), bitmap, 2048);
                                for (int i = 0; i < height; i++)
                                {
                                    for (int j = 0; j < width; j++)
                                    {
                                        encoder.WriteIndex((int)colorIndexes[bitmap.GetPixel(j, i)], bitmap.PixelFormat);
                                    }
                                    encoder.EndRow();
                                }
                            }
                        }
                    }

                    // Indexed data is now complete, so its own entries are written here. Bits per
                    // component follow the pixel format: 1 for 1bpp, 4 for 4bpp and 8 otherwise.
                    // needsData is then cleared so the generic path below is skipped.
                    if (indexed)
                    {
                        if (needsData)
                        {
                            switch (bitmap.PixelFormat)
                            {
                                case PixelFormat.Format1bppIndexed:
                                    output.Dictionary.AddNumber("/BitsPerComponent", 1);
                                    break;
                                case PixelFormat.Format4bppIndexed:
                                    output.Dictionary.AddNumber("/BitsPerComponent", 4);
                                    break;
                                default:
                                    output.Dictionary.AddNumber("/BitsPerComponent", 8);
                                    break;
                            }
                            output.Dictionary.AddNumber("/Width", bitmap.Width);
                            output.Dictionary.AddNumber("/Height", bitmap.Height);

                            ConfigScope compression = output.Settings.GetCompression(bitmap);
                            // A /Filter entry is added only when the chosen compression is Flate.
                            if (compression != ConfigScope.None && compression == ConfigScope.Flate)
                                output.Dictionary.AddName("/Filter", "/FlateDecode");
                            needsData = false;
                        }
                    }
                }
                else if (Image.IsAlphaPixelFormat(bitmap.PixelFormat) && !output.Settings.DisableTransparency)
                {
                    PixelReader readAlpha = pixelReaders[bitmap.PixelFormat];
                    ImageStreamEncoder maskEncoder = new ImageStreamEncoder(ConfigScope.Flate, bitmap, 2048);

                    {
                        // About 2048 pixels are locked per chunk. For example, width 500 gives 4
                        // rows; width 3000 gives 0, which is raised to 1.
                        int rowsPerChunk = 2048 / width;
                        if (rowsPerChunk == 0) rowsPerChunk = 1;
                        int i = 0;
                        while (i < bitmap.Height)
                        {
                            // The last chunk may be shorter: height 10 with 4 rows per chunk locks
                            // 4, 4 and then 2 rows.
                            int rows = Math.Min(rowsPerChunk, height - i);
                            BitmapData data = bitmap.LockBits
                                (new Rectangle(0, i, bitmap.Width, rows),
                                ImageLockMode.ReadOnly, bitmap.PixelFormat);

                            int offset = 0;
                            // Once a semi-transparent pixel is found, the remaining chunks are
                            // still locked but none of their rows are read. The partial 1-bit mask
                            // is then replaced by the soft mask below.
                            for (int j = 0; j < rows && !hasSemiTransparent; j++)
                            {
                                // Rows are located by Stride because locked rows may be padded
                                // beyond width times pixel size.
                                offset = j * data.Stride;
                                for (int k = 0; k < width; k++)
                                {
                                    byte alpha;
                                    readAlpha(data, ref offset, out alpha);
                                    if (alpha == 0)
                                    {
                                        maskEncoder.WriteBit(true);
                                        hasTransparent = true; // has transparent pixels    
                                    }
                                    else if (alpha == 255)
                                    {
                                        maskEncoder.WriteBit(false);
                                    }
                                    else
                                    {
                                        hasSemiTransparent = true; // semi-transparent
                                        break;
                                    }
                                }
                                maskEncoder.EndRow();
                            }

                            bitmap.UnlockBits(data);

                            i += rowsPerChunk;
                        }
                    }

                    // SMask
                    if (hasSemiTransparent)
                    {
                        if (output.Renderer.Conformance.SupportsTransparency)
                        {
                            maskEncoder = new ImageStreamEncoder(ConfigScope.Flate, bitmap, 2048);

                            int rowsPerChunk = 2048 / width;
                            if (rowsPerChunk == 0) rowsPerChunk = 1;
                            int i = 0;
                            while (i < bitmap.Height)
                            {
                                int rows = Math.Min(rowsPerChunk, height - i);
                                BitmapData data = bitmap.LockBits
                                    (new Rectangle(0, i, bitmap.Width, rows),
                                    ImageLockMode.ReadOnly, bitmap.PixelFormat);

                                int offset = 0;
                                for (int j = 0; j < rows; j++)
                                {
                                    offset = j * data.Stride;
                                    for (int k = 0; k < width; k++)
                                    {
                                        byte alpha;
                                        readAlpha(data, ref offset, out alpha);
                                        maskEncoder.WriteByte(alpha);
                                    }
                                }

                                bitmap.UnlockBits(data);

                                i += rowsPerChunk;
                            }
                            var maskEntries = new Dictionary<string, string>() {
                                {"/Type", "/XObject"}, 
                                {"/Subtype", "/Image"}, 
                                {"/Width", bitmap.Width.ToString()}, 
                                {"/Height", bitmap.Height.ToString()},
                                {"/Filter", "/FlateDecode"}, 
                                {"/ColorSpace", "/DeviceGray"}, 
                                {"/BitsPerComponent", "8"}};
                            var maskStream = new ImageSoftMaskStream(maskEntries, maskEncoder.GetOutput());
                            PDFIndirect reference = output.GetReference(maskStream);
                            if (reference.IsNew)
                                reference.Writing += ImageSoftMaskStream.Write;
                            output.Dictionary.AddReference("/SMask", reference);
                        }
                    }
                    // Mask
                    else if (hasTransparent && output.Renderer.Conformance.SupportsTransparency)
                    {
                        var maskEntries = new Dictionary<string, string>() {
                            {"/Type", "/XObject"}, 
                            {"/Subtype", "/Image"}, 
                            {"/Width", bitmap.Width.ToString()}, 
                            {"/Height", bitmap.Height.ToString()},
                            {"/Filter", "/FlateDecode"},
                            {"/ImageMask", "true"},
                            {"/BitsPerComponent", "1"}};
                        ImageSoftMaskStream maskStream = new ImageSoftMaskStream(maskEntries, maskEncoder.GetOutput());
                        PDFIndirect reference = output.GetReference(maskStream);
                        if (reference.IsNew)
                            reference.Writing += ImageSoftMaskStream.Write;
                        output.Dictionary.AddReference("/Mask", reference);
                    }
                }

                // Color data for every image the indexed path did not fully write.
                if (needsData)
                {
                    bool isCmykImage = IsCmyk(element);
                    // The RGB and gray tests read GDI+ color-space flags of the source image.
                    bool isRgbImage = !(element.Bitmap.GetImage().Flags & (int)ImageFlags.ColorSpaceRgb).Equals(0);
                    // CMYK or RGB output counts only under a non-default conformance, so default
                    // output never forces a color conversion.
                    bool cmykOutput = !(output.Renderer.Conformance is DefaultConformance) && output.Renderer.Conformance.ColorSpace == "CMYK";
                    bool rgbOutput = !(output.Renderer.Conformance is DefaultConformance) && output.Renderer.Conformance.ColorSpace == "RGB";
                    bool isTiff = element.Bitmap.Format == ImageFormat.Tiff;
                    bool isJpeg = element.Bitmap.Format == ImageFormat.Jpeg;
                    bool isGray = IsGrayscale(element);
                    bool hasTag = element.Bitmap.GetImage().Tag != null;

                    // The original TIFF or JPEG bytes are reused only when the image's color model
                    // suits the output (default conformance, matching RGB or CMYK, or gray) and
                    // the image has no Tag. For example, a CMYK JPEG under RGB conformance is not
                    // reused.
                    if ((output.Renderer.Conformance is DefaultConformance ||
                        (rgbOutput && isRgbImage) || (cmykOutput && isCmykImage) || isGray) && !hasTag)
                    {
                        if (isTiff)
                        {
                            encoder = CreateTiffEncoder(output, element);
                        }

                        if (isJpeg)
                        {
                            encoder = CreateJpegEncoder(output, element);
                        }
                    }

                    // PreferJpeg re-encodes non-JPEG sources through JpegImage; a failure returns
                    // null and falls through to Flate.
                    if (encoder == null && output.Settings.PreferJpeg)
                    {
                        encoder = CreateJpegEncoder(output, element);
                    }

                    // Flate fallback. Each pixel becomes 1 byte for gray, 4 for CMYK output or 3
                    // for RGB, matching the /ColorSpace chosen below.
                    if (encoder == null)
                    {
                        encoder = new ImageStreamEncoder(ConfigScope.Flate, bitmap, 2048);
                        output.Dictionary.AddName("/Filter", "/FlateDecode");

                        WriteImage(output, bitmap, encoder, height, width, cmykOutput, isGray);
                        output.Dictionary.AddNumber("/Width", bitmap.Width);
                        output.Dictionary.AddNumber("/Height", bitmap.Height);

                        // The color space is chosen in order: gray, CMYK output, RGB output,
                        // DeviceRGB when the color model is 0, and otherwise a reference to the
                        // writer's sRGB space.
                        if (isGray)
                        {
                            output.Dictionary.AddName("/ColorSpace", "/DeviceGray");
                        }
                        else if (cmykOutput)
                        {
                            output.Dictionary.AddName("/ColorSpace", "/DeviceCMYK");
                        }
                        else if (rgbOutput)
                        {
                            output.Dictionary.AddName("/ColorSpace", "/DeviceRGB");
                        }
                        else if ((int)output.Renderer.Conformance.ColorModel == 0)
                        {
                            output.Dictionary.AddName("/ColorSpace", "/DeviceRGB");
                        }
                        else
                        {
                            output.Dictionary.AddReference("/ColorSpace", output.SrgbColorSpace);
                        }
                        output.Dictionary.AddNumber("/BitsPerComponent", 8);
                    }
                }

                {
                    // Every branch reaches this point with an encoder that has written its
                    // dictionary entries; the length again goes into a deferred object.
                    object length = new object();

                    output.Dictionary.AddReference("/Length", length);

                    output.Dictionary.Close();

                    // Flush pushes any buffered bytes into the output before it is read.
                    encoder.Flush();

                    {
                        long size = output.WriteStream(encoder.GetOutput(), false, true);
                        output.EndObject();

                        output.BeginObject(length);
                        output.WriteNumber(size);

                        output.EndObject();

                        // Only a resampled copy made by this method is disposed. The element's own
                        // image is given back through Release instead.
                        if (!ReferenceEquals(element.Bitmap.GetImage(), bitmap))
                        {
                            bitmap.Dispose();
                        }

                        element.Bitmap.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the GDI+ gray color-space flag of the source image.
        /// </summary>
        private static bool IsGrayscale(BitmapElement element)
        {
            return !(element.Bitmap.GetImage().Flags & (int)ImageFlags.ColorSpaceGray).Equals(0);
        }

        /// <summary>
        /// Builds a DCT encoder and writes the image entries for it into the open dictionary.
        /// Non-JPEG sources are converted through JpegImage, and null is returned if that fails;
        /// JPEG sources are copied byte for byte.
        /// </summary>
        private static ImageStreamEncoder CreateJpegEncoder(PdfWriter output, BitmapElement element)
        {
            ImageStreamEncoder encoder;

            {
                MemoryStream data = new MemoryStream();

                if (element.Bitmap.Format != ImageFormat.Jpeg)
                {
                    JpegImage jpeg;

                    try
                    {
                        jpeg = new JpegImage(element.Bitmap.Stream);
                    }
                    catch (Exception)
                    {
                        return null;
                    }

                    jpeg.WriteTo(data);

                    output.Dictionary.AddNumber("/Width", jpeg.Width);
                    output.Dictionary.AddNumber("/Height", jpeg.Height);
                    output.Dictionary.AddName("/Filter", "/DCTDecode");
                    if (jpeg.JpegColorSpace == JpegColorSpace.Cmyk)
                    {
                        // A Decode array of 1 0 for each of the four channels inverts every CMYK
                        // component.
                        output.Dictionary.OpenArray("/Decode");
                        output.Array.AddNumbers(new double[] { 1, 0, 1, 0, 1, 0, 1, 0 });
                        output.Array.Close();

                        output.Dictionary.AddName("/ColorSpace", "/DeviceCMYK");
                    }
                    else if (jpeg.JpegColorSpace == JpegColorSpace.Gray)
                    {
                        output.Dictionary.AddName("/ColorSpace", "/DeviceGray");
                    }
                    else
                    {
                        output.Dictionary.AddName("/ColorSpace", "/DeviceRGB");
                    }

                    output.Dictionary.AddNumber("/BitsPerComponent", jpeg.BitsPerComponent);
                }
                else
                {
                    // The whole source is read from position 0, and then its position is put back
                    // so other readers of the stream are not moved.
                    Stream source = element.Bitmap.Stream;
                    long position = source.Position;
                    source.Position = 0;
                    byte[] bytes = new byte[source.Length];
                    source.Read(bytes, 0, (int)source.Length);
                    source.Position = position;
                    data.Write(bytes, 0, bytes.Length);

                    // Size comes from the bitmap's pixel size, and bits per component is fixed at
                    // 8 for copied JPEGs.
                    output.Dictionary.AddNumber("/Width", element.Bitmap.PixelWidth);
                    output.Dictionary.AddNumber("/Height", element.Bitmap.PixelHeight);
                    output.Dictionary.AddName("/Filter", "/DCTDecode");

                    if (IsCmyk(element))
                    {
                        output.Dictionary.OpenArray("/Decode");
                        output.Array.AddNumbers(new double[] { 1, 0, 1, 0, 1, 0, 1, 0 });
                        output.Array.Close();

                        output.Dictionary.AddName("/ColorSpace", "/DeviceCMYK");
                    }
                    else if (IsGrayscale(element))
                    {
                        output.Dictionary.AddName("/ColorSpace", "/DeviceGray");
                    }
                    else
                    {
                        output.Dictionary.AddName("/ColorSpace", "/DeviceRGB");
                    }

                    output.Dictionary.AddNumber("/BitsPerComponent", 8);
                }

                // The buffer is rewound so the encoder reads it from the start.
                data.Position = 0;
                encoder = new ImageStreamEncoder(ConfigScope.Dct,
                    (System.Drawing.Bitmap)element.Bitmap.GetImage(), data);
            }
            return encoder;
        }

        /// <summary>
        /// Reads raw image data from a TIFF source for passthrough. Null, from an empty read or any
        /// exception, makes the caller fall back. Image attributes are written only on success.
        /// </summary>
        private static ImageStreamEncoder CreateTiffEncoder(PdfWriter output, BitmapElement element)
        {
            ImageStreamEncoder encoder = null;
            long position = element.Bitmap.Stream.Position;

            // The reader is built at position 0, and the stream position is restored immediately
            // after.
            element.Bitmap.Stream.Position = 0;
            PdfImageStreams.TiffImageReader reader = new PdfImageStreams.TiffImageReader(element.Bitmap.Stream);
            element.Bitmap.Stream.Position = position;


            try
            {
                MemoryStream ms = reader.ReadImageData();
                if (ms != null)
                {
                    encoder = new ImageStreamEncoder(ConfigScope.None,
                        (System.Drawing.Bitmap)element.Bitmap.GetImage(), ms);

                    reader.WriteImageAttributes(output);
                }
            }
            catch (Exception)
            {
                encoder = null;
            }
            return encoder;
        }

        /// <summary>
        /// True when GDI+ reports a CMYK or YCCK color space, or when the image's pixel format
        /// equals the value checked below.
        /// </summary>
        private static bool IsCmyk(BitmapElement element)
        {
            ImageFlags flags = (ImageFlags)element.Bitmap.GetImage().Flags;
            ImageFlags cmyk = flags & ImageFlags.ColorSpaceCmyk;
            ImageFlags ycck = flags & ImageFlags.ColorSpaceYcck;

            if (cmyk == ImageFlags.ColorSpaceCmyk || ycck == ImageFlags.ColorSpaceYcck)
            {
                return true;
            }
            if (element.Bitmap.GetImage().PixelFormat == (PixelFormat)8207)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes raw samples row by row. Each row is locked, copied into 32-bit words and decoded
        /// through the format's PixelFormatBase. If that format reports NotImplementedException,
        /// every pixel is re-read with GetPixel instead.
        /// </summary>
        private static void WriteImage(PdfWriter output, Bitmap bitmap, ImageStreamEncoder encoder, int rows, int columns, bool toCmyk,
            bool toGray)
        {
            try
            {
                Dalronia.Drawing.Pixels.PixelFormatBase format = (Dalronia.Drawing.Pixels.PixelFormatBase)bitmap.PixelFormat;
                Dalronia.Drawing.Pixels.Pixel pixel = new Dalronia.Drawing.Pixels.Pixel();

                for (int i = 0; i < rows; i++)
                {
                    BitmapData data = bitmap.LockBits(new Rectangle(0, i, bitmap.Width, 1), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                    byte[] bytes = new byte[data.Stride];
                    Marshal.Copy(data.Scan0, bytes, 0, data.Stride);
                    uint[] words = ToUInt32Array(bytes);
                    int offset = 0;
                    for (int j = 0; j < columns; j++)
                    {
                        format.ReadPixel(words, ref offset, pixel);

                        if (toGray)
                        {
                            // Gray is the plain average of the three components, for example (200
                            // + 100 + 30) / 3 = 110.
                            encoder.WriteByte((byte)((pixel.Component1 + pixel.Component2 + pixel.Component3) / 3d));
                        }
                        else
                            if (toCmyk)
                            {
                                // RGB is normalized to 0..1 and converted by the conformance. The
                                // four results are scaled by 255 and truncated, so 0.5 becomes
                                // 127.
                                var converted = output.Renderer.Conformance.ConvertColor(new ColorValue(DeviceRGB.Instance, new double[] { pixel.Component1 / 255d, pixel.Component2 / 255d, pixel.Component3 / 255d }));
                                encoder.WriteByte((byte)(converted.Values[0] * 255));
                                encoder.WriteByte((byte)(converted.Values[1] * 255));
                                encoder.WriteByte((byte)(converted.Values[2] * 255));
                                encoder.WriteByte((byte)(converted.Values[3] * 255));
                            }
                            else
                            {
                                encoder.WriteByte((byte)pixel.Component1);
                                encoder.WriteByte((byte)pixel.Component2);
                                encoder.WriteByte((byte)pixel.Component3);
                            }
                    }
                    bitmap.UnlockBits(data);
                }
            }
            catch (NotImplementedException)
            {
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < columns; j++)
                    {
                        Color color = bitmap.GetPixel(j, i);

                        if (toGray)
                        {
                            encoder.WriteByte((byte)((color.R + color.G + color.B) / 3d));
                        }
                        else
                            if (toCmyk)
                            {
                                var converted = output.Renderer.Conformance.ConvertColor(new ColorValue(DeviceRGB.Instance, new double[] { color.R / 255d, color.G / 255d, color.B / 255d }));
                                encoder.WriteByte((byte)(converted.Values[0] * 255));
                                encoder.WriteByte((byte)(converted.Values[1] * 255));
                                encoder.WriteByte((byte)(converted.Values[2] * 255));
                                encoder.WriteByte((byte)(converted.Values[3] * 255));
                            }
                            else
                            {
                                encoder.WriteByte(color.R);
                                encoder.WriteByte(color.G);
                                encoder.WriteByte(color.B);
                            }
                    }
                }
            }

        }

        /// <summary>
        /// Packs bytes into little-endian 32-bit words, so bytes 10 20 30 40 (hex) become
        /// 0x40302010. Trailing bytes past a multiple of four are dropped, but GDI+ strides are
        /// 4-byte aligned.
        /// </summary>
        private static uint[] ToUInt32Array(byte[] bytes)
        {
            uint[] words = new uint[bytes.Length / 4];
            for (int i = 0; i < words.Length; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    words[i] |= (uint)bytes[i * 4 + j] << j * 8;
                }
            }
            return words;
        }

        /// <summary>
        /// Writing callback for color-space references, chosen by Type. Gradient writes the RGB ICC
        /// profile, Indexed a shading pattern, Pattern a tiling pattern and Bitmap a separation.
        /// Any type not listed writes nothing.
        /// </summary>
        private void WriteColorSpace(PdfWriter output, object value)
        {
            var colorSpace = (ColorSpace2)value;

            switch (colorSpace.Type)
            {
                case ColorSpace3.Gradient:
                    WriteRgbIccProfile(output, null);
                    break;
                case ColorSpace3.CalRGB:
                    WriteCalRgb(output, colorSpace);
                    break;
                case ColorSpace3.CalGray:
                    WriteCalGray(output, colorSpace);
                    break;
                case ColorSpace3.Lab:
                    WriteLab(output, colorSpace);
                    break;
                case ColorSpace3.Indexed:
                    WriteShadingPattern(output, colorSpace);
                    break;
                case ColorSpace3.Pattern:
                    WriteTilingPattern(output, colorSpace);
                    break;
                case ColorSpace3.Bitmap:
                    WriteSeparation(output, colorSpace);
                    break;
                case ColorSpace3.ICCBased:
                    WriteIccBased(output, colorSpace);
                    break;
                case ColorSpace3.DeviceCMYK:
                    WriteCmykIccProfile(output, colorSpace);
                    break;
            }
        }

        /// <summary>
        /// Writes [/ICCBased ref] and then the referenced profile stream, with /N equal to the
        /// component count and a deferred length.
        /// </summary>
        private void WriteIccBased(PdfWriter output, ColorSpace2 colorSpace)
        {
            ICCBased iccBased = (ICCBased)colorSpace;
            output.BeginArray();
            output.Array.AddName("/ICCBased");
            output.Array.AddReference(iccBased.Profile);
            output.Array.Close();
            output.EndObject();

            output.BeginObject(iccBased.Profile);
            output.BeginDictionary();
            output.SetStreamFilter(ObjectKind.File);
            output.WriteFilter();
            output.Dictionary.AddNumber("/N", iccBased.ComponentCount);
            object length = new object();
            output.Dictionary.AddReference("/Length", length);

            output.WriteFilter();
            output.Dictionary.Close();
            output.BeginStreamData(false);
            long size = output.WriteStream(iccBased.Profile.GetData(), false, true);
            output.EndStreamData();
            output.EndObject();

            output.BeginObject(length);
            output.WriteNumber(size);
            output.EndObject();
        }

        /// <summary>
        /// Writes [/ICCBased ref] with a four-component profile stream taken from the conformance's
        /// output profile. The profile data stream is closed once copied.
        /// </summary>
        private void WriteCmykIccProfile(PdfWriter output, ColorSpace2 colorSpace)
        {
            object length = new object();
            object profile = new object();
            long size = 4000;

            // Write ICC Profile
            output.BeginArray();
            output.Array.AddName("/ICCBased");
            output.Array.AddReference(profile);
            output.Array.Close();
            output.EndObject();

            output.BeginObject(profile);
            output.BeginDictionary();
            output.SetStreamFilter(ObjectKind.File);
            output.WriteFilter();
            output.Dictionary.AddNumber("/N", 4);
            output.Dictionary.AddReference("/Length", length);
            output.Dictionary.Close();

            {
                output.BeginStream();
                size = output.WriteStream(output.Renderer.Conformance.OutputProfile.Data, false, true);
                output.EndStream();
                output.Renderer.Conformance.OutputProfile.Data.Close();
            }
            output.EndObject();

            output.BeginObject(length);
            output.WriteNumber(size);

            output.EndObject();
        }

        /// <summary>
        /// Writes [/Indexed /base hival ref], with hival equal to ComponentCount minus one,
        /// followed by the palette as a stream.
        /// </summary>
        private static void WriteIndexed(PdfWriter output, object value)
        {
            var indexed = (IndexedColorSpace)value;
            output.BeginArray();
            output.Array.AddName("/Indexed");
            output.Array.AddName("/" + indexed.BaseColorSpace.Type);
            output.Array.AddNumber((indexed.ComponentCount - 1));
            output.Array.AddReference(indexed.Palette);
            output.Array.Close();
            output.EndObject();

            output.BeginObject(indexed.Palette);
            output.BeginDictionary();
            object length = new object();
            output.Dictionary.AddReference("/Length", length);
            output.SetStreamFilter(ObjectKind.Content);
            output.WriteFilter();
            output.Dictionary.Close();

            {
                MemoryStream palette = new MemoryStream(indexed.Palette.Length);
                for (int i = 0; i < indexed.Palette.Length; i++)
                {
                    // Palette values go back to bytes by multiplying by 256, the inverse of the
                    // division in WriteImage. For example, 0.5 becomes 128.
                    palette.WriteByte((byte)(indexed.Palette[i] * 256));
                }
                long size = output.WriteStream(palette, false, true);
                output.EndObject();

                output.BeginObject(length);
                output.WriteNumber(size);
                output.EndObject();
            }
        }

        /// <summary>
        /// Writes a /Separation space with a linear tint function.
        /// </summary>
        private void WriteSeparation(PdfWriter output, ColorSpace2 colorSpace)
        {
            ColorDefinition definition = (ColorDefinition)colorSpace;

            // The colorant name is cleaned up: trimmed, with one leading and one trailing single
            // quote removed and spaces escaped. For example, " 'Spot Red' " becomes Spot#20Red.
            string name = definition.Alias;
            name = name.Trim();
            if (name.StartsWith("'"))
            {
                name = name.Remove(0, 1);
            }
            if (name.EndsWith("'"))
            {
                name = name.Remove(name.Length - 1, 1);
            }
            name = name.Replace(" ", "#20");

            object function = new object();

            output.BeginArray();
            output.Array.AddName("/Separation");
            output.Array.AddName("/" + name);
            // The alternate space follows the definition's Name: "#CMYK", "#RGB", or gray for
            // anything else.
            switch (definition.Name)
            {
                case "#CMYK":
                    output.Array.AddName("/DeviceCMYK");
                    break;
                case "#RGB":
                    output.Array.AddName("/DeviceRGB");
                    break;
                default:
                    output.Array.AddName("/DeviceGray");
                    break;
            }
            output.Array.AddReference(function);
            output.Array.Close();
            output.EndObject();

            output.BeginObject(function);
            output.BeginDictionary();

            int outputCount, functionType;
            double[] c0, c1, domain, range;

            // A type 2 function with N 1 blends linearly from zero to the definition's components.
            // For example, CMYK components 0, 1, 1, 0 at tint 0.5 give 0, 0.5, 0.5, 0.
            switch (definition.Name)
            {
                case "#CMYK":
                    outputCount = 4;
                    c0 = new double[] { 0, 0, 0, 0 };
                    c1 = new double[] { definition.Components[0], definition.Components[1], definition.Components[2], definition.Components[3] };
                    functionType = 2;
                    domain = new double[] { 0, 1 };
                    range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
                    break;
                case "#RGB":
                    outputCount = 3;
                    c0 = new double[] { 0, 0, 0 };
                    c1 = new double[] { definition.Components[0], definition.Components[1], definition.Components[2] };
                    functionType = 2;
                    domain = new double[] { 0, 1 };
                    range = new double[] { 0, 1, 0, 1, 0, 1 };
                    break;
                default:
                    outputCount = 1;
                    c0 = new double[] { 0 };
                    c1 = new double[] { definition.Components[0] };
                    functionType = 2;
                    domain = new double[] { 0, 1 };
                    range = new double[] { 0, 1 };
                    break;
            }

            output.Dictionary.AddNumberArray("/C0", c0);
            output.Dictionary.AddNumberArray("/C1", c1);
            output.Dictionary.AddNumberArray("/Range", range);
            output.Dictionary.AddNumberArray("/Domain", domain);
            output.Dictionary.AddNumber("/N", 1);
            output.Dictionary.AddNumber("/FunctionType", functionType);
            output.Dictionary.Close();

            output.EndObject();
        }

        /// <summary>
        /// Writes a colored tiling pattern whose step equals the BBox size, so tiles meet edge to
        /// edge. The cell content is rendered with its own resources, which are written after the
        /// pattern object.
        /// </summary>
        private void WriteTilingPattern(PdfWriter output, ColorSpace2 colorSpace)
        {
            PatternColorSpace pattern = (PatternColorSpace)colorSpace;

            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/Pattern");
            output.Dictionary.AddMatrix("/Matrix", pattern.Transform);
            output.Dictionary.AddNumber("/PatternType", 1);
            output.Dictionary.AddNumber("/PaintType", 1);
            output.Dictionary.AddNumber("/TilingType", 1);
            output.Dictionary.AddNumber("/XStep", pattern.Pattern.BBox.Width);
            output.Dictionary.AddNumber("/YStep", pattern.Pattern.BBox.Height);
            output.Dictionary.AddRectangle("/BBox", pattern.Pattern.BBox);

            PdfResources resources = new PdfResources(output);
            output.Dictionary.AddReference("/Resources", resources);

            object length = new object();
            output.Dictionary.AddReference("/Length", length);

            output.Dictionary.Close();

            long size = renderer.RenderContent(pattern.Pattern.Layers, resources);
            output.EndObject();
            resources.WriteResources();

            output.BeginObject(length);
            output.WriteNumber(size);
            output.EndObject();

            // A carriage return follows the ended length object.
            output.Buffer.Append('\r');
        }

        /// <summary>
        /// Writes a shading pattern over a stitched gradient. The shading is radial when the upper
        /// bound HasSeparation, starting at radius 0 and ending at UpperBound.R, and axial
        /// otherwise. The shading object and the function object are deferred through placeholder
        /// keys.
        /// </summary>
        private void WriteShadingPattern(PdfWriter output, ColorSpace2 colorSpace)
        {
            StitchingFunction gradient = (StitchingFunction)colorSpace;

            output.BeginDictionary();
            output.Dictionary.AddName("/Type", "/Pattern");
            output.Dictionary.AddNumber("/PatternType", 2);
            output.Dictionary.AddMatrix("/Matrix", gradient.Transform);
            object shading = new object();
            output.Dictionary.AddReference("/Shading", shading);
            output.Dictionary.Close();
            output.EndObject();

            output.BeginObject(shading);
            output.BeginDictionary();

            if (gradient.UpperBound.HasSeparation)
            {
                output.Dictionary.AddNumber("/ShadingType", 3);
                output.Dictionary.AddNumberArray("/Coords", new double[] { gradient.LowerBound.X, gradient.LowerBound.Y, 0, gradient.UpperBound.X, gradient.UpperBound.Y, gradient.UpperBound.R });
            }
            else
            {
                output.Dictionary.AddNumber("/ShadingType", 2);
                output.Dictionary.AddNumberArray("/Coords", new double[] { gradient.LowerBound.X, gradient.LowerBound.Y, gradient.UpperBound.X, gradient.UpperBound.Y });
            }

            // At least one stop is needed, since stops[0] picks the color space. For example,
            // stops at 0, 0.4 and 1 give two sub-functions, /Bounds [0.4] and /Encode [0 1 0 1].
            IList<ColorStop> stops = gradient.MergeStops();

            // The first stop's output color decides the space for the whole shading: DeviceGray,
            // DeviceCMYK, or a referenced color space written through WriteColorSpace.
            if (output.Renderer.Conformance.ToOutputColor(stops[0].Out).ColorSpace is DeviceGray)
            {
                output.Dictionary.AddName("/ColorSpace", "/DeviceGray");
            }
            else
                if (output.Renderer.Conformance.ToOutputColor(stops[0].Out).ColorSpace is DeviceCMYK)
                {
                    output.Dictionary.AddName("/ColorSpace", "/DeviceCMYK");
                }
                else
                {
                    PDFIndirect reference = output.GetReference(stops[0].Out.ColorSpace);
                    if (reference.IsNew)
                        reference.Writing += WriteColorSpace;
                    output.Dictionary.AddReference("/ColorSpace", reference);
                }

            object function = new object();
            output.Dictionary.AddReference("/Function", function);
            output.Dictionary.Close();
            output.EndObject();

            output.BeginObject(function);
            output.BeginDictionary();

            output.Dictionary.AddNumber("/FunctionType", 3);
            output.Dictionary.OpenArray("/Domain");
            output.Array.AddNumbers(new double[] {0, 1});
            output.Array.Close();
            output.Dictionary.OpenArray("/Functions");
            for (int i = 0; i < stops.Count - 1; i++)
            {
                output.Array.AddReference(stops[i]);
            }
            output.Array.Close();
            output.Dictionary.OpenArray("/Bounds");
            for (int i = 1; i < stops.Count - 1; i++)
            {
                output.Array.AddNumber(stops[i].Position);
            }
            output.Array.Close();
            output.Dictionary.OpenArray("/Encode");
            for (int i = 0; i < stops.Count - 1; i++)
            {
                output.Array.AddNumbers(new double[]{0, 1});
            }
            output.Array.Close();
            output.Dictionary.Close();
            output.EndObject();

            // Each stop except the last becomes the key of a type 2 function object referenced
            // from /Functions above.
            for (int i = 0; i < stops.Count - 1; i++)
            {
                output.BeginObject(stops[i]);
                output.BeginDictionary();
                output.Dictionary.AddNumber("/FunctionType", 2);
                output.Dictionary.OpenArray("/Domain");
                output.Array.AddNumbers(new double[] {0, 1});
                output.Array.Close();
                output.Dictionary.OpenArray("/C0");
                output.Array.AddNumbers(output.Renderer.Conformance.ToOutputColor(stops[i].Out).Values);
                output.Array.Close();
                output.Dictionary.OpenArray("/C1");
                // C0 uses this stop's Out color and C1 uses the next stop's StartColor, so a stop
                // can end one segment and start the next in different colors.
                output.Array.AddNumbers(output.Renderer.Conformance.ToOutputColor(stops[i + 1].StartColor).Values);
                output.Array.Close();
                output.Dictionary.AddNumber("/N", 1);
                output.Dictionary.Close();
                output.EndObject();
            }
        }

        /// <summary>
        /// Lab, CalGray and CalRGB are written inline as [name &lt;&lt; parameters &gt;&gt;] with
        /// no further objects.
        /// </summary>
        private static void WriteLab(PdfWriter output, ColorSpace2 colorSpace)
        {
            output.BeginArray();
            Lab lab = (Lab)colorSpace;
            output.Array.AddName("/Lab");
            output.Array.OpenDictionary();
            output.Dictionary.AddNumberArray("/WhitePoint", lab.WhitePoint);
            output.Dictionary.AddNumberArray("/BlackPoint", lab.BlackPoint);
            output.Dictionary.AddNumberArray("/Range", lab.Range);
            output.Dictionary.Close();
            output.Array.Close();
            output.EndObject();
        }

        private static void WriteCalGray(PdfWriter output, ColorSpace2 colorSpace)
        {
            output.BeginArray();
            CalGray calGray = (CalGray)colorSpace;
            output.Array.AddName("/CalGray");
            output.Array.OpenDictionary();
            output.Dictionary.AddNumberArray("/WhitePoint", calGray.WhitePoint);
            output.Dictionary.AddNumberArray("/BlackPoint", calGray.BlackPoint);
            output.Dictionary.AddNumber("/Gamma", calGray.Gamma);
            output.Dictionary.Close();
            output.Array.Close();
            output.EndObject();
        }

        private static void WriteCalRgb(PdfWriter output, ColorSpace2 colorSpace)
        {
            output.BeginArray();
            CalRGB calRgb = (CalRGB)colorSpace;
            output.Array.AddName("/CalRGB");
            output.Array.OpenDictionary();
            output.Dictionary.AddNumberArray("/WhitePoint", calRgb.WhitePoint);
            output.Dictionary.AddNumberArray("/BlackPoint", calRgb.BlackPoint);
            output.Dictionary.AddNumberArray("/Gamma", calRgb.Gamma);
            output.Dictionary.AddNumberArray("/Matrix", calRgb.Matrix);
            output.Dictionary.Close();
            output.Array.Close();
            output.EndObject();
        }

        /// <summary>
        /// Writes an ICCBased RGB space. The profile is chosen in order: the conformance's RGB
        /// output profile, then the named registry profile loaded from an embedded resource, then
        /// the embedded sRGB resource. Value is unused; it only fits the callback signature.
        /// </summary>
        internal static void WriteRgbIccProfile(PdfWriter output, object value)
        {
            PdfDocument.ColorProfile profile = null;
            // A blank registry name or "custom" means no registry profile is looked up.
            if (!string.IsNullOrEmpty(output.Settings.RegistryName) && output.Settings.RegistryName != "custom")
            {
                profile = PdfDocument.IccProfileRegistry.Profiles[output.Settings.RegistryName];
            }
            object length = new object();
            object profileObject = new object();
            long size = 4000;

            output.BeginArray();
            output.Array.AddName("/ICCBased");
            output.Array.AddReference(profileObject);
            output.Array.Close();
            output.EndObject();

            output.BeginObject(profileObject);
            output.BeginDictionary();
            output.SetStreamFilter(ObjectKind.File);
            output.WriteFilter();
            output.Dictionary.AddNumber("/N", 3);
            output.Dictionary.AddReference("/Length", length);
            output.Dictionary.Close();
            output.BeginStream();
            if (output.Renderer.Conformance.OutputProfile != null && output.Renderer.Conformance.OutputProfile.ColorSpace.Equals("RGB"))
            {
                size = output.WriteStream(output.Renderer.Conformance.OutputProfile.Data, false, true);
            }
            else
                if (profile != null)
                {
                    // Every embedded resource whose name ends with the profile name plus ".icc" is
                    // written into the stream.
                    foreach (var resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                    {
                        if (resourceName.EndsWith(profile.Name + ".icc"))
                        {
                            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                            {
                                size = output.WriteStream(stream, false, true);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                    {
                        if (resourceName.EndsWith("sRGB_IEC61966-2.1.icc"))
                        {
                            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                            {
                                size = output.WriteStream(stream, false, true);
                            }
                        }
                    }
                }
            output.EndStream();
            output.EndObject();

            output.BeginObject(length);
            output.WriteNumber(size);

            output.EndObject();
        }

        /// <summary>
        /// Returns the stable name of an imported page form, for example /Form0, attaching
        /// WriteFormXObject when the writer's reference is new.
        /// </summary>
        public string GetName(PDFGrCustomObj form)
        {
            if (!forms.ContainsKey(form))
            {
                string name = "/Form" + forms.Count;
                PDFIndirect reference = writer.GetReference(form);
                if (reference.IsNew)
                    reference.Writing += WriteFormXObject;
                forms.Add(form, new KeyValuePair<string, PDFIndirect>(name, reference));
            }
            return forms[form].Key;
        }

        public string GetName(IVisibilityFilter filter)
        {
            if (!optionalContents.ContainsKey(filter))
            {
                // Optional content names are just the running count, for example /0 and /1, used
                // under /Properties.
                string name = "/" + optionalContents.Count;
                PDFIndirect reference = writer.GetReference(filter);
                if (reference.IsNew)
                {
                    if (filter is OptionalContentGroup)
                    {
                        reference.Writing += WriteOptionalContentGroup;
                    }
                    else
                    {
                        reference.Writing += WriteOptionalContentMembership;
                    }
                }
                optionalContents.Add(filter, new KeyValuePair<string, PDFIndirect>(name, reference));
            }
            return optionalContents[filter].Key;
        }

        public string GetName(ColorSpace2 colorSpace)
        {
            if (!colorSpaces.ContainsKey(colorSpace))
            {
                string name;
                // The writer's sRGB space always gets /sRGB. Other spaces get /C plus the count,
                // which includes sRGB, so registering sRGB first makes the next name /C1.
                if (!colorSpace.Equals(writer.SrgbColorSpace))
                {
                    name = "/C" + colorSpaces.Count;
                }
                else
                {
                    name = "/sRGB";
                }
                PDFIndirect reference = writer.GetReference(colorSpace);
                if (reference.IsNew)
                    reference.Writing += WriteColorSpace;
                colorSpaces.Add(colorSpace, new KeyValuePair<string, PDFIndirect>(name, reference));
            }
            return colorSpaces[colorSpace].Key;
        }

        public string GetName(IFontDescriptor font)
        {
            if (!fonts.ContainsKey(font))
            {
                string name = "/F" + fonts.Count;
                PDFIndirect reference = writer.GetReference(font);
                if (reference.IsNew)
                    reference.Writing += WriteFont;
                fonts.Add(font, new KeyValuePair<string, PDFIndirect>(name, reference));
            }
            return fonts[font].Key;
        }

        /// <summary>
        /// Shares the forms map with the page overload, so numbering continues across both kinds.
        /// </summary>
        public string GetName(FormElement element)
        {
            if (!forms.ContainsKey(element))
            {
                string name = "/Form" + forms.Count;
                PDFIndirect reference = writer.GetReference(element);
                if (reference.IsNew)
                    reference.Writing += WriteGroupForm;
                forms.Add(element, new KeyValuePair<string, PDFIndirect>(name, reference));
            }
            return forms[element].Key;
        }

        /// <summary>
        /// A state with a mask is named /Mask, the count and an underscore, then its Name; for
        /// example count 2 and Name GS give /Mask2_GS. A state without a mask is named from its
        /// Name alone.
        /// </summary>
        public string GetName(SoftMaskState state)
        {
            if (!graphicsStates.ContainsKey(state))
            {
                StringBuilder name = new StringBuilder();
                if (state.Mask != null)
                {
                    name.Append("/Mask" + graphicsStates.Count + '_');
                }
                else
                {
                    name.Append('/');
                }
                name.Append(state.Name);
                PDFIndirect reference = writer.GetReference(state);
                if (reference.IsNew)
                    reference.Writing += WriteGraphicsState;
                graphicsStates.Add(state, new KeyValuePair<string, PDFIndirect>(name.ToString(), reference));
            }
            return graphicsStates[state].Key;
        }

        public string GetName(BitmapElement image)
        {
            if (!images.ContainsKey(image))
            {
                string name = "/Im" + images.Count;
                PDFIndirect reference = writer.GetReference(image);
                if (reference.IsNew)
                    reference.Writing += WriteImage;
                images.Add(image, new KeyValuePair<string, PDFIndirect>(name, reference));
            }
            return images[image].Key;
        }

        /// <summary>
        /// True only when no name of any kind has been handed out, so there is nothing to list.
        /// </summary>
        public bool IsEmpty()
        {
            if (fonts.Count != 0)
            {
                return false;
            }
            if (forms.Count != 0)
            {
                return false;
            }
            if (images.Count != 0)
            {
                return false;
            }
            if (graphicsStates.Count != 0)
            {
                return false;
            }
            if (colorSpaces.Count != 0)
            {
                return false;
            }
            if (optionalContents.Count != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes this dictionary as the object keyed by this instance, matching the "/Resources"
        /// references made elsewhere. /ProcSet is always present, and every other group appears
        /// only when it has entries.
        /// </summary>
        public void WriteResources()
        {
            writer.BeginObject(this);
            writer.BeginDictionary();

            writer.Dictionary.OpenArray("/ProcSet");
            writer.Array.AddName("/PDF");
            writer.Array.AddName("/Text");
            writer.Array.AddName("/ImageB");
            writer.Array.AddName("/ImageC");
            writer.Array.AddName("/ImageI");
            writer.Array.Close();

            if (colorSpaces.Count != 0)
            {
                bool opened = false;
                foreach (ColorSpace2 colorSpace in colorSpaces.Keys)
                {
                    // Pattern and Indexed types are written by WriteColorSpace as pattern
                    // dictionaries, so they are listed under /Pattern instead of /ColorSpace.
                    if (colorSpace.Type != ColorSpace3.Pattern && colorSpace.Type != ColorSpace3.Indexed)
                    {
                        if (!opened)
                        {
                            writer.Dictionary.OpenDictionary("/ColorSpace");
                            opened = true;
                        }
                        writer.Dictionary.AddReference(colorSpaces[colorSpace].Key, colorSpace);
                    }
                }
                if (opened)
                {
                    writer.Dictionary.Close();
                }
            }
            if (colorSpaces.Count != 0)
            {
                bool opened = false;
                foreach (ColorSpace2 pattern in colorSpaces.Keys)
                {
                    if (pattern.Type == ColorSpace3.Pattern || pattern.Type == ColorSpace3.Indexed)
                    {
                        if (!opened)
                        {
                            writer.Dictionary.OpenDictionary("/Pattern");
                            opened = true;
                        }
                        writer.Dictionary.AddReference(colorSpaces[pattern].Key, pattern);
                    }
                }
                if (opened)
                {
                    writer.Dictionary.Close();
                }
            }

            if (fonts.Count != 0)
            {
                writer.Dictionary.OpenDictionary("/Font");
                foreach (IFontDescriptor font in fonts.Keys)
                {
                    writer.Dictionary.AddReference(fonts[font].Key, font);
                }
                writer.Dictionary.Close();
            }

            if (images.Count != 0 || forms.Count != 0)
            {
                // Images are listed first, then both kinds of form, in one /XObject dictionary.
                writer.Dictionary.OpenDictionary("/XObject");
                foreach (BitmapElement image in images.Keys)
                {
                    writer.Dictionary.AddReference(images[image].Key, image);
                }
                foreach (object form in forms.Keys)
                {
                    writer.Dictionary.AddReference(forms[form].Key, form);
                }
                writer.Dictionary.Close();
            }

            if (graphicsStates.Count != 0)
            {
                writer.Dictionary.OpenDictionary("/ExtGState");
                foreach (SoftMaskState state in graphicsStates.Keys)
                {
                    writer.Dictionary.AddReference(graphicsStates[state].Key, state);
                }
                writer.Dictionary.Close();
            }

            if (optionalContents.Count != 0)
            {
                writer.Dictionary.OpenDictionary("/Properties");
                foreach (IVisibilityFilter filter in optionalContents.Keys)
                {
                    writer.Dictionary.AddReference(optionalContents[filter].Key, filter);
                }
                writer.Dictionary.Close();
            }

            writer.Dictionary.Close();
            writer.EndObject();
        }
    }
}
