/*
 * Collects the resources used by one PDF content stream (fonts, form and image XObjects, graphics
 * states, color spaces and optional-content properties) and gives each a resource name the first
 * time it is requested. Each GetName call asks the writer for a deferred indirect reference and,
 * if that object is still unresolved, attaches a static or instance handler that emits the object
 * when the writer gets to it. WriteResourceDictionary then writes the /Resources dictionary as the
 * object keyed by this instance, referencing the collected objects by identity. Nested content
 * (forms, tiling patterns, soft-mask groups) gets its own PdfResources: its stream is written
 * first, then its resource dictionary, then a separate object holding the stream length. Image
 * writing turns GDI+ bitmaps into image XObjects, with indexed color, 1-bit or 8-bit masks, JPEG
 * or Flate data and optional gray or CMYK conversion.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Rendering;
using Dalronia.Fonts;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Graphics;
using TreeSource = Dalronia.Drawing.OptionalContent.OptionalContentGroup;
using IVisibilityRule = Dalronia.Drawing.OptionalContent.IVisibilityFilter;
using VisibilityExpression = Dalronia.Drawing.OptionalContent.VisibilityExpression;
using GrayscaleColorSpace = Dalronia.Drawing.Colors.DeviceGray;

namespace Dalronia.Pdf
{
	/// <summary>
	/// One instance corresponds to one resource dictionary; callers reference the instance itself
	/// (AddReference("/Resources", resources)) and WriteResourceDictionary begins the object under
	/// that same key.
	/// </summary>
	internal class PdfResources
	{
		#region Variables

		/// <summary>
		/// Writer through which every deferred object and the resource dictionary itself are
		/// emitted.
		/// </summary>
		private readonly PdfWriter writer;
		/// <summary>
		/// Cached from writer.DocumentWriter in the constructor; used to write the content streams
		/// of forms, patterns and soft-mask groups.
		/// </summary>
		private readonly PdfDocumentWriter documentWriter;

		/// <summary>
		/// Each map pairs the resource name handed out by GetName with the deferred write from
		/// writer.GetReference. Names are numbered by the map's Count at insertion, so they stay
		/// unique within one instance.
		/// </summary>
		private readonly ChainedDictionary<IFontDescriptor, KeyValuePair<string, DeferredWrite>>
			fonts = new ChainedDictionary<IFontDescriptor, KeyValuePair<string, DeferredWrite>>();

		/// <summary>
		/// Form XObjects, named "/Form0", "/Form1" and so on, written by WriteForm.
		/// </summary>
		private readonly ChainedDictionary<FormGraphic, KeyValuePair<string, DeferredWrite>>
			forms = new ChainedDictionary<FormGraphic, KeyValuePair<string, DeferredWrite>>();

		/// <summary>
		/// Graphics-state dictionaries, listed under /ExtGState and written by WriteGraphicsState.
		/// </summary>
		private readonly ChainedDictionary<TransparencyState, KeyValuePair<string, DeferredWrite>>
			graphicsStates = new ChainedDictionary<TransparencyState, KeyValuePair<string, DeferredWrite>>();

		/// <summary>
		/// Image XObjects, named "/Im0", "/Im1" and so on, written by WriteImage.
		/// </summary>
		private readonly ChainedDictionary<BitmapDrawOp, KeyValuePair<string, DeferredWrite>>
			images = new ChainedDictionary<BitmapDrawOp, KeyValuePair<string, DeferredWrite>>();

		/// <summary>
		/// Holds both real color spaces and pattern brushes (Tiling, Gradient);
		/// WriteResourceDictionary sorts them into /ColorSpace and /Pattern.
		/// </summary>
		private readonly ChainedDictionary<ColorSpace, KeyValuePair<string, DeferredWrite>>
			colorSpaces = new ChainedDictionary<ColorSpace, KeyValuePair<string, DeferredWrite>>();

		/// <summary>
		/// Optional-content groups and membership dictionaries, listed under /Properties.
		/// </summary>
		private readonly ChainedDictionary<IVisibilityRule, KeyValuePair<string, DeferredWrite>>
			properties = new ChainedDictionary<IVisibilityRule, KeyValuePair<string, DeferredWrite>>();

		/// <summary>
		/// Maps a GDI+ pixel format with alpha to a reader that pulls one pixel's alpha from locked
		/// bitmap memory and advances the byte position. Only the five formats registered in the
		/// constructor have a reader.
		/// </summary>
		private static Hashtable pixelReaders;

		#endregion Variables


		#region Public functions

		/// <summary>
		/// Every construction reassigns the shared static pixelReaders table with the same five
		/// entries.
		/// </summary>
		public PdfResources(PdfWriter writer)
		{
			this.writer = writer;
			this.documentWriter = writer.DocumentWriter;
			pixelReaders = new Hashtable();
			// 16-bit 1555 pixels carry a single alpha bit, so their reader yields only 0 or 255.
			pixelReaders[System.Drawing.Imaging.PixelFormat.Format16bppArgb1555] =
				new PixelReader(ReadAlpha1555);
			pixelReaders[System.Drawing.Imaging.PixelFormat.Format32bppArgb] =
				new PixelReader(ReadAlpha32);
			pixelReaders[System.Drawing.Imaging.PixelFormat.Format32bppPArgb] =
				new PixelReader(ReadAlpha32);
			pixelReaders[System.Drawing.Imaging.PixelFormat.Format64bppArgb] =
				new PixelReader(ReadAlpha64);
			pixelReaders[System.Drawing.Imaging.PixelFormat.Format64bppPArgb] =
				new PixelReader(ReadAlpha64);
		}

		/// <summary>
		/// Handler for deferred font objects, called when the writer reaches the font's object.
		/// Fonts of kind Named become a non-embedded Type1 font dictionary with WinAnsiEncoding and
		/// return right away. Any other font goes through glyph subsetting and FontEmbedder.Embed.
		/// </summary>
		private static void WriteFont(PdfWriter writer, object item)
		{
			Dalronia.Fonts.Font f = item as Dalronia.Fonts.Font;
			if (f.Kind2 == FontTableTag.Named)
			{
				// The object is begun by the deferred write that calls this handler.
				writer.BeginDictionary();
				writer.Dictionary.AddEntry("/Type", "/Font");
				writer.Dictionary.AddEntry("/Subtype", "/Type1");
				writer.Dictionary.AddEntry("/Encoding", "/WinAnsiEncoding");
				writer.Dictionary.AddEntry("/BaseFont", "/" + f.FullName);
				writer.Dictionary.Close();
				writer.EndObject();
				return;
			}
			// The document writer's current font is set before subsetting, and subsetting runs
			// before embedding; that order is kept here.
			writer.DocumentWriter.currentFont = f;
			f.SubsetGlyphs(writer.DocumentWriter);
			FontEmbedder.Embed(f, writer);
		}

		/// <summary>
		/// Handler for a soft mask referenced from a graphics state. It writes a /Luminosity mask
		/// dictionary whose /G points to graphics.Elements, then writes that referenced object as a
		/// transparency-group form XObject with its own child resources. The order is mask object,
		/// group stream object, the group's resource dictionary, and last the length object,
		/// because the length is only known once the stream is written.
		/// </summary>
		private void WriteSoftMask(PdfWriter writer, object item)
		{
			GraphicsContext graphics = (GraphicsContext)item;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/Mask");
			writer.Dictionary.AddName("/S", "/Luminosity");
			writer.Dictionary.AddReference("/G", graphics.Elements);
			writer.Dictionary.Close();
			writer.EndObject();
		
			// Child resources collect whatever the group's elements use; their dictionary is
			// written only after the stream has filled them.
			PdfResources elementResources = new PdfResources(writer);
			// The group object is keyed by graphics.Elements, which is the same key the /G
			// reference above used.
			writer.BeginObject(graphics.Elements);
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/XObject");
			writer.Dictionary.AddName("/Subtype", "/Form");
			writer.Dictionary.AddRectangle("/BBox", graphics.Bounds);
			writer.Dictionary.BeginDictionary("/Group");
			writer.Dictionary.AddName("/S", "/Transparency");
			// Requests the calibrated RGB color space object and attaches WriteColorSpace when
			// nothing has written it yet.
			DeferredWrite objectInfo = writer.GetReference(writer.CalibratedRgb);
			if (objectInfo.IsUnresolved)
				objectInfo.OnWrite += WriteColorSpace;
			writer.Dictionary.AddName("/CS", "/DeviceGray");
			writer.Dictionary.Close();
		
			writer.Dictionary.AddReference("/Resources", elementResources);
			// A fresh object serves only as the identity key for the indirect /Length object
			// written at the end of this method.
			object length = new object();
			writer.Dictionary.AddReference("/Length", length);
			writer.Dictionary.Close();
			// Writes the elements' content into the stream and returns the start offset, from
			// which WriteLength later works out the byte count.
			long oOStart = documentWriter.WriteStreamCollection(graphics.Elements, elementResources);
			writer.EndObject();
		
			elementResources.WriteResourceDictionary();
		
			writer.BeginObject(length);
			writer.WriteLength(oOStart);
			writer.EndObject();
		}

		/// <summary>
		/// Handler for a form XObject: dictionary with the parent's bounds as /BBox, stream content
		/// from WriteStreamItem, then the child resource dictionary, then the indirect length
		/// object. The object itself is begun by the deferred write that calls this handler.
		/// </summary>
		private void WriteForm(PdfWriter writer, object item)
		{
			PdfResources resources = new PdfResources(writer);
			FormGraphic formXObject = (FormGraphic)item;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/XObject");
			writer.Dictionary.AddName("/Subtype", "/Form");
			writer.Dictionary.AddRectangle("/BBox", formXObject.Form.Parent.Bounds);
			writer.Dictionary.AddReference("/Resources", resources);
			object length = new object();
			writer.Dictionary.AddReference("/Length", length);
			writer.Dictionary.Close();
			long oOStart = documentWriter.WriteStreamItem(formXObject.Form, resources);
			writer.EndObject();
			resources.WriteResourceDictionary();
			writer.BeginObject(length);
			writer.WriteLength(oOStart);
			// A carriage return is appended after the length value, before its object is closed.
			writer.Output.Append('\r');
			writer.EndObject();
		}

		/// <summary>
		/// Handler for a graphics-state object. If the state has a soft mask, the mask's reference
		/// gets WriteSoftMask so the mask group is emitted as its own object. gs.Save then writes
		/// the dictionary into the object the deferred write has already begun.
		/// </summary>
		private void WriteGraphicsState(PdfWriter writer, object item)
		{
			TransparencyState gs = (TransparencyState)item;

			if (gs.SoftMask != null)
			{
				DeferredWrite graphicsInfo = writer.GetReference(gs.SoftMask);
				graphicsInfo.OnWrite += WriteSoftMask;
			}
			gs.Save(writer);
			writer.EndObject();
		}

		/// <summary>
		/// Registers the writer for an optional-content rule without giving it a resource name:
		/// groups get the OCG handler and every other rule gets the OCMD handler.
		/// </summary>
		internal void AddOptionalContent(IVisibilityRule ocg)
		{
			DeferredWrite oc = writer.GetReference(ocg);
			if (ocg is TreeSource)
				oc.OnWrite += WriteOptionalContentGroup;
			else
				oc.OnWrite += WriteOptionalContentMembership;
		}

		/// <summary>
		/// Writes an /OCG dictionary. /Usage always appears, but each of its sub-dictionaries only
		/// when it differs from the default. /CreatorInfo needs both Creator and ContentType. /Zoom
		/// lists only the bounds that are set: MinZoom 0.5 with MaxZoom at +infinity gives &lt;&lt;
		/// /min 0.5 &gt;&gt;. /View is always written, with /ON or /OFF.
		/// </summary>
		private static void WriteOptionalContentGroup(PdfWriter writer, object item)
		{
			TreeSource ocg = (TreeSource)item;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/OCG");
			writer.Dictionary.AddString("/Name", ocg.Name);
			writer.Dictionary.AddName("/Intent", "/" + ocg.Intent);
			writer.Dictionary.BeginDictionary("/Usage");
			if (!string.IsNullOrEmpty(ocg.Creator) && !string.IsNullOrEmpty(ocg.ContentType))
			{
				writer.Dictionary.BeginDictionary("/CreatorInfo");
				writer.Dictionary.AddString("/Creator", ocg.Creator);
				writer.Dictionary.AddString("/Subtype", ocg.ContentType);
				writer.Dictionary.Close();
			}
			if (!string.IsNullOrEmpty(ocg.Language))
			{
				writer.Dictionary.BeginDictionary("/Language");
				writer.Dictionary.AddString("/Lang", ocg.Language);
				writer.Dictionary.AddName("/Preferred", "/OFF");
				writer.Dictionary.Close();
			}
			if (!ocg.Exportable)
			{
				writer.Dictionary.BeginDictionary("/Export");
				writer.Dictionary.AddName("/ExportState", "/OFF");
				writer.Dictionary.Close();
			}
			if (ocg.MinZoom != 0 || ocg.MaxZoom != float.PositiveInfinity)
			{
				writer.Dictionary.BeginDictionary("/Zoom");
				if (ocg.MinZoom != 0)
					writer.Dictionary.AddNumber("/min", ocg.MinZoom);
				if (ocg.MaxZoom != float.PositiveInfinity)
					writer.Dictionary.AddNumber("/max", ocg.MaxZoom);
				writer.Dictionary.Close();
			}
			if (!string.IsNullOrEmpty(ocg.PrintSubtype) || !ocg.Printable)
			{
				writer.Dictionary.BeginDictionary("/Print");
				if (!string.IsNullOrEmpty(ocg.PrintSubtype))
					writer.Dictionary.AddName("/Subtype", "/" + ocg.PrintSubtype);
				if (!ocg.Printable)
					writer.Dictionary.AddName("/PrintState", "/OFF");
				writer.Dictionary.Close();
			}
			writer.Dictionary.BeginDictionary("/View");
			if (!ocg.Visible)
				writer.Dictionary.AddName("/ViewState", "/OFF");
			else
				writer.Dictionary.AddName("/ViewState", "/ON");
			writer.Dictionary.Close();
			if (!string.IsNullOrEmpty(ocg.User))
			{
				writer.Dictionary.BeginDictionary("/User");
				writer.Dictionary.AddName("/Type", "/" + ocg.UserType);
				writer.Dictionary.AddString("/Name", ocg.User);
				writer.Dictionary.Close();
			}
			// The first Close ends /Usage and the second ends the OCG dictionary itself.
			writer.Dictionary.Close();
			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes an /OCMD dictionary. /OCGs lists every group found anywhere in the expression
		/// tree. The four simple operations become a /P policy, while And, Or and Not are written
		/// as a /VE array. Any other operation throws, which leaves the object unfinished.
		/// </summary>
		private static void WriteOptionalContentMembership(PdfWriter writer, object item)
		{
			VisibilityExpression ocmd = (VisibilityExpression)item;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/OCMD");
			writer.Dictionary.BeginArray("/OCGs");
			WriteGroups(writer, ocmd);
			writer.Array.Close();
			switch (ocmd.Operation)
			{
			case VisibilityExpression.VisibilityOperation.AnyOn:
				writer.Dictionary.AddName("/P", "/AnyOn");
				break;
			case VisibilityExpression.VisibilityOperation.AnyOff:
				writer.Dictionary.AddName("/P", "/AnyOff");
				break;
			case VisibilityExpression.VisibilityOperation.AllOn:
				writer.Dictionary.AddName("/P", "/AllOn");
				break;
			case VisibilityExpression.VisibilityOperation.AllOff:
				writer.Dictionary.AddName("/P", "/AllOff");
				break;
			case VisibilityExpression.VisibilityOperation.And:
			case VisibilityExpression.VisibilityOperation.Or:
			case VisibilityExpression.VisibilityOperation.Not:
				writer.Dictionary.BeginArray("/VE");
				WriteVisibilityExpression(writer, ocmd);
				writer.Array.Close();
				break;
			default:
				throw new InvalidOperationException("Unknown expression operation.");
			}
			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Normalizes the expression, then writes it as an array whose first element is the
		/// operation name taken from the enum's text, e.g. "/And". Groups become references and
		/// nested expressions recurse into nested arrays.
		/// </summary>
		private static void WriteVisibilityExpression(PdfWriter writer, VisibilityExpression ocmd)
		{
			ocmd.Normalize();
			writer.Array.BeginArray();
			writer.Array.AddName("/" + ocmd.Operation);
			foreach (IVisibilityRule rule in ocmd.Items)
			{
				if (rule is TreeSource)
					writer.Array.AddReference(rule);
				else
					WriteVisibilityExpression(writer, rule as VisibilityExpression);
			}
			writer.Array.Close();
		}

		/// <summary>
		/// Depth-first walk adding a reference for each group in the tree. Nothing removes
		/// duplicates, so a group that appears twice is listed twice.
		/// </summary>
		private static void WriteGroups(PdfWriter writer, VisibilityExpression ocmd)
		{
			foreach (IVisibilityRule rule in ocmd.Items)
			{
				if (rule is TreeSource)
					writer.Array.AddReference(rule);
				else
					WriteGroups(writer, rule as VisibilityExpression);
			}
		}

		/// <summary>
		/// Tests bit 0x80 of the byte at pos: set gives 255, clear gives 0. It then steps over the
		/// 2-byte pixel.
		/// </summary>
		private static void ReadAlpha1555(BitmapData bd, ref int pos,
			out byte alpha)
		{
			alpha = (byte)(((Marshal.ReadByte(bd.Scan0, pos) & 0x80) == 0) ? 0 : 0xFF);
			pos += 2;
		}

		/// <summary>
		/// GDI+ stores 32-bit ARGB pixels in memory as B, G, R, A, so the alpha is the byte at
		/// offset 3. The position then moves on by 4 bytes.
		/// </summary>
		private static void ReadAlpha32(BitmapData bd, ref int pos,
			out byte alpha)
		{
			alpha = Marshal.ReadByte(bd.Scan0, pos + 3);
			pos += 4;
		}

		/// <summary>
		/// Reads the byte at pos as the alpha value and steps over the 8-byte pixel.
		/// </summary>
		private static void ReadAlpha64(BitmapData bd, ref int pos,
			out byte alpha)
		{
			alpha = Marshal.ReadByte(bd.Scan0, pos);
			pos += 8;
		}

		/// <summary>
		/// Handler for an image XObject. The bitmap may be resampled to the resolution limit.
		/// Indexed images can get an /Indexed color space and masks built from palette alpha, and
		/// alpha pixel formats get masks read through pixelReaders. Any image whose color data was
		/// not already produced is then written as JPEG (DCTDecode) or as Flate-compressed gray,
		/// RGB or CMYK. If the drawn width or height is not positive, nothing at all is written.
		/// </summary>
		private static void WriteImage(PdfWriter writer, object item)
		{
			BitmapDrawOp image = (BitmapDrawOp)item;

            if (image.Position.Width > 0 && image.Position.Height > 0)
            {
                // Effective pixels per inch from 72 points per inch: 600 pixels drawn 144 points
                // wide gives 600 * 72 / 144 = 300.
                double resolutionX = image.Bitmap.PixelWidth * 72.0 / image.Position.Width;
                double resolutionY = image.Bitmap.PixelHeight * 72.0 / image.Position.Height;
                // Returns true when the options lower resolutionX or resolutionY; the adjusted
                // values are then used for the new pixel size.
                bool needResampling = writer.Options.TryLimitImageResolution(
                    image.Bitmap.ToImage(),
                    ref resolutionX,
                    ref resolutionY);
                Bitmap bitmap;
                if (needResampling || !(image.Bitmap.ToImage() is Bitmap))
                {
                    // New pixel size is resolution times drawn points over 72: a limit of 150 at
                    // 144 points gives 150 * 144 / 72 = 300 pixels. Non-Bitmap images are redrawn
                    // into a Bitmap in this way even without resampling.
                    bitmap = new Bitmap(image.Bitmap.ToImage(),
                        (int)(resolutionX * image.Position.Width / 72.0),
                        (int)(resolutionY * image.Position.Height / 72.0));
                }
                else
                {
                    bitmap = (Bitmap)image.Bitmap.ToImage();
                }

                writer.BeginDictionary();
                writer.Dictionary.AddName("/Type", "/XObject");
                writer.Dictionary.AddName("/Subtype", "/Image");
                writer.Dictionary.AddNumber("/Width", bitmap.Width);
                writer.Dictionary.AddNumber("/Height", bitmap.Height);

                // hasAlpha means some pixels are fully transparent and a 1-bit mask is enough.
                // hasAlphaA means partial alpha exists, which needs an 8-bit soft mask and takes
                // precedence over hasAlpha.
                bool hasAlpha = false;
                bool hasAlphaA = false;
                // Stays true until indexed color data has been written. While true, the generic
                // color path near the end writes the pixel data.
                bool hasColorSpace = true;

                int width = bitmap.Width;
                int height = bitmap.Height;

                // Holds the main image data. It is set by the indexed branches or by the color
                // path below, then flushed and written as the image stream.
                FlateStream buffer1 = null;

                // Indexed bitmap: a non-empty palette, and opacity not ignored by the options.
                if (bitmap.Palette.Entries.Length > 0 && !writer.Options.IgnoreImageOpacity)
                {
                    FlateStream buffer2 = null;
                    Hashtable paletHash = null;
                    // When true, the palette becomes an /Indexed color space (buffer2) and
                    // paletHash maps each palette color to its index, so pixels can be written as
                    // indices.
                    bool compress = writer.Options.ShouldSkipBitmap(bitmap);
                    if (compress)
                    {
                        buffer2 = new FlateStream(ConfigurationLevel.Flate, bitmap, 2048);
                        paletHash = new Hashtable();
                    }

                    for (int i = 0; i < bitmap.Palette.Entries.Length; i++)
                    {
                        Color c = bitmap.Palette.Entries[i];

                        if (compress)
                        {
                            buffer2.AddPaletteEntry(c);
                            // If the palette holds the same color twice, the later index
                            // overwrites the earlier one, so pixels of that color use the later
                            // index.
                            paletHash[c] = i;
                        }

                        if (c.A == 0)
                        {
                            hasAlpha = true;
                        }
                        else if (c.A != 0xff)
                        {
                            hasAlphaA = true;
                            if (!compress)
                            {
                                // Without index output the rest of the palette is not needed once
                                // partial alpha is known.
                                break;
                            }
                        }
                    }

                    if (compress)
                    {
                        writer.Dictionary.AddReference("/ColorSpace", buffer2);
                    }

                    if (hasAlphaA)
                    {
                        // A soft mask is only produced when the conformance level allows
                        // transparency; otherwise no mask is attached.
                        if (writer.DocumentWriter.conformance.SupportsTransparency)
                        {
                            // buffer0 receives one alpha byte per pixel and becomes the 8-bit gray
                            // /SMask image.
                            FlateStream buffer0 = new FlateStream(writer.Options.GetColorSpace(bitmap), bitmap, 2048);

                            if (compress)
                            {
                                if (hasColorSpace)
                                {
                                    buffer1 = new FlateStream(writer.Options.GetColorSpace(bitmap), bitmap, 2048);
                                }
                            }

                            for (int j = 0; j < height; j++)
                            {
                                for (int i = 0; i < width; i++)
                                {
                                    Color c = bitmap.GetPixel(i, j);
                                    buffer0.WriteByte(c.A);
                                    if (compress)
                                    {
                                        if (hasColorSpace)
                                        {
                                            // GetPixel must return a color equal to a palette
                                            // entry, because the index comes from the paletHash
                                            // lookup.
                                            buffer1.WriteIndex((int)paletHash[c], bitmap.PixelFormat);
                                        }
                                    }
                                }
                                if (compress)
                                {
                                    if (hasColorSpace)
                                    {
                                        buffer1.EndRow();
                                    }
                                }
                            }
                            // The soft mask is a separate image object built from a plain
                            // dictionary and the compressed bytes. ResourceBundle.WriteEntries
                            // emits it when the writer reaches its reference.
                            Dictionary<string, string> dictionary =
                                new Dictionary<string, string>();
                            dictionary.Add("/Type", "/XObject");
                            dictionary.Add("/Subtype", "/Image");
                            dictionary.Add("/Width", bitmap.Width.ToString());
                            dictionary.Add("/Height", bitmap.Height.ToString());
                            dictionary.Add("/Filter", "/FlateDecode");
                            dictionary.Add("/ColorSpace", "/DeviceGray");
                            dictionary.Add("/BitsPerComponent", "8");
                            ResourceBundle objectInfo =
                                new ResourceBundle(dictionary, buffer0.GetOutput());
                            DeferredWrite info1 = writer.GetReference(objectInfo);
                            if (info1.IsUnresolved)
                                info1.OnWrite += ResourceBundle.WriteEntries;
                            writer.Dictionary.AddReference("/SMask", info1);
                        }
                    }
                    else if (hasAlpha)
                    {
                        // 1-bit stencil: a set bit marks a fully transparent pixel. Each row is
                        // padded by EndRow.
                        FlateStream buffer0 = new FlateStream(ConfigurationLevel.Flate, bitmap, 2048);

                        if (compress)
                        {
                            if (hasColorSpace)
                            {
                                buffer1 = new FlateStream(writer.Options.GetColorSpace(bitmap), bitmap, 2048);
                            }
                        }

                        for (int j = 0; j < height; j++)
                        {
                            for (int i = 0; i < width; i++)
                            {
                                Color c = bitmap.GetPixel(i, j);
                                buffer0.WriteBit(c.A == 0);
                                if (compress)
                                {
                                    if (hasColorSpace)
                                    {
                                        buffer1.WriteIndex((int)paletHash[c], bitmap.PixelFormat);
                                    }
                                }
                            }
                            buffer0.EndRow();
                            if (compress)
                            {
                                if (hasColorSpace)
                                {
                                    buffer1.EndRow();
                                }
                            }
                        }
                        ResourceBundle objectInfo =
                            new ResourceBundle(new Dictionary<string, string>
                                {
                                    { "/Type", "/XObject" },
                                    { "/Subtype", "/Image" },
                                    { "/Width", bitmap.Width.ToString() },
                                    { "/Height", bitmap.Height.ToString() },
                                    { "/ImageMask", "true" },
                                    { "/Filter", "/FlateDecode" },
                                    { "/BitsPerComponent", "1" },
                                }, buffer0.GetOutput());
                        DeferredWrite info1 = writer.GetReference(objectInfo);
                        if (info1.IsUnresolved)
                            info1.OnWrite += ResourceBundle.WriteEntries;
                        // The stencil becomes the base image's /Mask, so pixels whose bit is set
                        // are not painted.
                        writer.Dictionary.AddReference("/Mask", objectInfo);
                    }
                    else if (compress)
                    {
                        if (hasColorSpace)
                        {
                            buffer1 = new FlateStream(writer.Options.GetColorSpace(bitmap), bitmap, 2048);

                            for (int j = 0; j < height; j++)
                            {
                                for (int i = 0; i < width; i++)
                                {
                                    buffer1.WriteIndex((int)paletHash[bitmap.GetPixel(i, j)], bitmap.PixelFormat);
                                }
                                buffer1.EndRow();
                            }
                        }
                    }

                    if (compress)
                    {
                        if (hasColorSpace)
                        {
                            // Bits per index follow the source format: 1bpp and 4bpp keep their
                            // depth and any other indexed format uses 8.
                            switch (bitmap.PixelFormat)
                            {
                            case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
                                writer.Dictionary.AddNumber("/BitsPerComponent", 1);
                                break;
                            case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
                                writer.Dictionary.AddNumber("/BitsPerComponent", 4);
                                break;
                            default:
                                writer.Dictionary.AddNumber("/BitsPerComponent", 8);
                                break;
                            }
                            // Index data is now complete, so the color path below is skipped
                            // unless CMYK conversion is required.
                            hasColorSpace = false;
                        }
                    }
                }
                else if (Image.IsAlphaPixelFormat(bitmap.PixelFormat) && !writer.Options.IgnoreImageOpacity)
                {
                    PixelReader reader = pixelReaders[bitmap.PixelFormat] as PixelReader;
                    FlateStream maskBuffer = new FlateStream(ConfigurationLevel.Flate, bitmap, 2048);
                    // A band holds about 2048 pixels and at least one row: width 500 gives 4 rows
                    // per band, and width 3000 gives 1.
                    int height_ = 2048 / width;
                    if (height_ == 0)
                        height_ = 1;
                    // First pass: builds a 1-bit mask and stops scanning as soon as a partially
                    // transparent pixel appears. Later bands are still locked, but no rows are
                    // read from them.
                    for (int krok = 0; krok < bitmap.Height; krok += height_)
                    {
                        int heig = Math.Min(height_, height - krok);
                        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, krok, bitmap.Width, heig),
                            ImageLockMode.ReadOnly, bitmap.PixelFormat);
                        int pos = 0;
                        for (int j = 0; j < heig && !hasAlphaA; j++)
                        {
                            for (int i = 0; i < width; i++)
                            {
                                byte alpha;
                                reader.Invoke(bitmapData, ref pos, out alpha);
                                if (alpha == 0)
                                {
                                    maskBuffer.WriteBit(true);
                                    hasAlpha = true;
                                }
                                else if (alpha == 0xFF)
                                {
                                    maskBuffer.WriteBit(false);
                                }
                                else
                                {
                                    hasAlphaA = true;
                                    break;
                                }
                            }
                            maskBuffer.EndRow();
                        }
                        bitmap.UnlockBits(bitmapData);
                    }

                    if (hasAlphaA)
                    {
                        if (writer.DocumentWriter.conformance.SupportsTransparency)
                        {
                            // Second pass, only when partial alpha was found: the whole image is
                            // reread into a fresh buffer as 8-bit alpha for the /SMask.
                            maskBuffer = new FlateStream(ConfigurationLevel.Flate, bitmap, 2048);
                            for (int krok = 0; krok < bitmap.Height; krok += height_)
                            {
                                int heig = Math.Min(height_, height - krok);
                                BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, krok, bitmap.Width, heig),
                                    ImageLockMode.ReadOnly, bitmap.PixelFormat);
                                int pos = 0;
                                for (int j = 0; j < heig; j++)
                                {
                                    for (int i = 0; i < width; i++)
                                    {
                                        byte alpha;
                                        reader.Invoke(bitmapData, ref pos, out alpha);
                                        maskBuffer.WriteByte(alpha);
                                    }
                                }
                                bitmap.UnlockBits(bitmapData);
                            }

                            Dictionary<string, string> dictionary =
                                new Dictionary<string, string>();
                            dictionary.Add("/Type", "/XObject");
                            dictionary.Add("/Subtype", "/Image");
                            dictionary.Add("/Width", bitmap.Width.ToString());
                            dictionary.Add("/Height", bitmap.Height.ToString());
                            dictionary.Add("/Filter", "/FlateDecode");
                            dictionary.Add("/ColorSpace", "/DeviceGray");
                            dictionary.Add("/BitsPerComponent", "8");
                            ResourceBundle objectInfo =
                                new ResourceBundle(dictionary, maskBuffer.GetOutput());
                            DeferredWrite info1 = writer.GetReference(objectInfo);
                            if (info1.IsUnresolved)
                                info1.OnWrite += ResourceBundle.WriteEntries;
                            writer.Dictionary.AddReference("/SMask", info1);
                        }
                    }
                    else if (hasAlpha && writer.DocumentWriter.conformance.SupportsTransparency)
                    {
                        Dictionary<string, string> dictionary =
                            new Dictionary<string, string>();
                        dictionary.Add("/Type", "/XObject");
                        dictionary.Add("/Subtype", "/Image");
                        dictionary.Add("/Width", bitmap.Width.ToString());
                        dictionary.Add("/Height", bitmap.Height.ToString());
                        dictionary.Add("/Filter", "/FlateDecode");
                        dictionary.Add("/ImageMask", "true");
                        dictionary.Add("/BitsPerComponent", "1");
                        ResourceBundle objectInfo =
                            new ResourceBundle(dictionary, maskBuffer.GetOutput());
                        DeferredWrite info1 = writer.GetReference(objectInfo);
                        if (info1.IsUnresolved)
                            info1.OnWrite += ResourceBundle.WriteEntries;
                        writer.Dictionary.AddReference("/Mask", info1);
                    }
                }

                // CMYK conversion applies when the conformance object is not DefaultIntent and
                // reports the CMYK color model. In that case pixel data is written even when
                // indexed data already exists.
                bool color2gs = !(writer.DocumentWriter.conformance is DefaultIntent) && writer.DocumentWriter.conformance.ColorModel == "CMYK";
                if (hasColorSpace || color2gs)
                {
                    // Images flagged by GDI+ as gray are written as one averaged byte per pixel:
                    // R=200, G=100, B=0 gives 100.
                    bool aggressive = (image.Bitmap.ToImage().Flags & (int)ImageFlags.ColorSpaceGray) != 0;
                    bool jpeg = writer.Options.IsJpegImage(image.Bitmap);
                    // JPEG output is used only for images the options report as JPEG, when neither
                    // gray nor CMYK conversion applies and the source format is not GIF. The
                    // bitmap is re-encoded as JPEG into memory and stored with /DCTDecode.
                    if (jpeg && !color2gs && !aggressive && image.Bitmap.Format != ImageFormat.Gif)
                    {
                        MemoryStream ms = new MemoryStream();
                        bitmap.Save(ms, ImageFormat.Jpeg);
                        ms.Position = 0;
                        buffer1 = new FlateStream(ConfigurationLevel.Dct, bitmap, ms);
                        writer.Dictionary.AddName("/Filter", "/DCTDecode");
                    }
                    else
                    {
                        buffer1 = new FlateStream(ConfigurationLevel.Flate, bitmap, 2048);

                        writer.Dictionary.AddName("/Filter", "/FlateDecode");

                        for (int j = 0; j < height; j++)
                        {
                            for (int i = 0; i < width; i++)
                            {
                                Color c = bitmap.GetPixel(i, j);
                                if (aggressive)
                                {
                                    buffer1.WriteByte((byte)(((double)c.R + c.G + c.B) / 3));
                                }
                                else if (color2gs)
                                {
                                    // Each RGB pixel goes through the conformance color
                                    // conversion, and its four components are written as CMYK
                                    // bytes.
                                    ColorValue color = writer.DocumentWriter.conformance.ConvertForConformance(new ColorValue(RgbColorSpace.Instance,
                                        new double[] { c.R, c.G, c.B }));
                                    buffer1.WriteByte((byte)color.Components[0]);
                                    buffer1.WriteByte((byte)color.Components[1]);
                                    buffer1.WriteByte((byte)color.Components[2]);
                                    buffer1.WriteByte((byte)color.Components[3]);
                                }
                                else
                                {
                                    buffer1.WriteByte(c.R);
                                    buffer1.WriteByte(c.G);
                                    buffer1.WriteByte(c.B);
                                }
                            }
                        }
                    }

                    writer.Dictionary.AddName("/ColorSpace",
                        aggressive ? "/DeviceGray" : (color2gs ? "/DeviceCMYK" : "/DeviceRGB"));
                    writer.Dictionary.AddNumber("/BitsPerComponent", 8);
                }

                // /Length is an indirect object written after the stream, once the byte count is
                // known from the returned start offset.
                object length = new object();
                writer.Dictionary.AddReference("/Length", length);
                writer.Dictionary.Close();

                buffer1.Flush();

                long oOStart = writer.WriteStream(buffer1.GetOutput(), false);
                writer.EndObject();
                writer.BeginObject(length);
                writer.WriteLength(oOStart);
                writer.EndObject();

                // Only a bitmap created here by resampling or conversion is disposed; the source
                // image is left alone.
                if (!ReferenceEquals(image.Bitmap.ToImage(), bitmap))
                    bitmap.Dispose();
            }
		}

		/// <summary>
		/// Dispatches a deferred color-space object by type. All three RGB variants share the fixed
		/// CalRGB definition, and patterns are written as pattern objects. DeviceGray, DeviceRgb
		/// and any type not listed write nothing.
		/// </summary>
		private void WriteColorSpace(PdfWriter writer, object item)
		{
			ColorSpace cs = (ColorSpace)item;
			switch (cs.Type)
			{
			case NamedColor.Rgb:
			case NamedColor.Srgb:
			case NamedColor.DefaultRgb:
				WriteDefaultRgbColorSpace(writer, null);
				break;
			case NamedColor.CalRgb:
				WriteCalRgb(writer, cs);
				break;
			case NamedColor.CalGray:
				WriteCalGray(writer, cs);
				break;
			case NamedColor.Lab:
				WriteLab(writer, cs);
				break;
			case NamedColor.Gradient:
				WriteShadingPattern(writer, cs);
				break;
			case NamedColor.Tiling:
				WriteTilingPattern(writer, cs);
				break;
			case NamedColor.DeviceGray:
			case NamedColor.DeviceRgb:
				break;
			}
		}

		/// <summary>
		/// Writes a colored (PaintType 1), constant-spacing (TilingType 1) tiling pattern. One tile
		/// is the resource's bounds and the steps equal its width and height, so tiles meet edge to
		/// edge. As with forms, the stream comes first, then the child resource dictionary, then
		/// the length object.
		/// </summary>
		private void WriteTilingPattern(PdfWriter writer, ColorSpace sp)
		{
			TileBrushColor csSpace = (TileBrushColor)sp;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/Pattern");
			writer.Dictionary.AddMatrix("/Matrix", csSpace.Transform);
			writer.Dictionary.AddNumber("/PatternType", 1);
			writer.Dictionary.AddNumber("/PaintType", 1);
			writer.Dictionary.AddNumber("/TilingType", 1);
			writer.Dictionary.AddNumber("/XStep", csSpace.Resource.Bounds.Width);
			writer.Dictionary.AddNumber("/YStep", csSpace.Resource.Bounds.Height);
			writer.Dictionary.AddRectangle("/BBox", csSpace.Resource.Bounds);
			PdfResources resources = new PdfResources(writer);
			writer.Dictionary.AddReference("/Resources", resources);
			object length = new object();
			writer.Dictionary.AddReference("/Length", length);
			writer.Dictionary.Close();
			long oOStart = documentWriter.WriteStreamCollection(csSpace.Resource.Elements, resources);
			writer.EndObject();
			resources.WriteResourceDictionary();
			writer.BeginObject(length);
			writer.WriteLength(oOStart);
			writer.EndObject();
			writer.Output.Append('\r');
		}

		/// <summary>
		/// Writes a shading pattern as three kinds of objects: the pattern dictionary, the shading
		/// dictionary, and a stitching function (type 3) with one exponential sub-function (type 2,
		/// N 1, so linear) per pair of neighboring stops. The sub-function objects are keyed by the
		/// ColorStop instances themselves. At least one normalized stop is required, because the
		/// color space is read from the first one.
		/// </summary>
		private void WriteShadingPattern(PdfWriter writer, ColorSpace sp)
		{
			GradientBrush csSpace = (GradientBrush)sp;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/Pattern");
			writer.Dictionary.AddNumber("/PatternType", 2);
			writer.Dictionary.AddMatrix("/Matrix", csSpace.Transform);
			object shading = new object();
			writer.Dictionary.AddReference("/Shading", shading);
			writer.Dictionary.Close();
			writer.EndObject();
			writer.BeginObject(shading);
		
			writer.BeginDictionary();
			if (csSpace.EndPoint.IsRadial)
			{
				// Radial shading starts from a circle of radius 0 at the start point and ends at
				// the end point with radius R.
				writer.Dictionary.AddNumber("/ShadingType", 3);
				writer.Dictionary.AddNumbers("/Coords", new double[] { csSpace.StartPoint.X, csSpace.StartPoint.Y, 0,
					csSpace.EndPoint.X, csSpace.EndPoint.Y, csSpace.EndPoint.R });
			}
			else
			{
				writer.Dictionary.AddNumber("/ShadingType", 2);
				writer.Dictionary.AddNumbers("/Coords", new double[] { csSpace.StartPoint.X, csSpace.StartPoint.Y,
					csSpace.EndPoint.X, csSpace.EndPoint.Y });
			}

			IList<ColorStop> colors = csSpace.GetNormalizedStops();
		
			if (colors[0].EndColor.ColorSpace is GrayscaleColorSpace)
			{
				writer.Dictionary.AddName("/ColorSpace", "/DeviceGray");
			}
			else
			{
				DeferredWrite stopColorSpace = writer.GetReference(colors[0].EndColor.ColorSpace);
				if (stopColorSpace.IsUnresolved)
				{
					stopColorSpace.OnWrite += WriteColorSpace;
				}
				writer.Dictionary.AddReference("/ColorSpace", stopColorSpace);
			}
		
			object function = new object();
			writer.Dictionary.AddReference("/Function", function);
		
			writer.Dictionary.Close();
			writer.EndObject();
		
			writer.BeginObject(function);
			writer.BeginDictionary();
			writer.Dictionary.AddNumber("/FunctionType", 3);
			writer.Dictionary.BeginArray("/Domain");
			writer.Array.AddNumbers(new double[] { 0, 1 });
			writer.Array.Close();
			writer.Dictionary.BeginArray("/Functions");
			// n stops give n-1 functions, n-2 inner bounds and n-1 encode pairs. Stops at 0, 0.4
			// and 1 give two functions, /Bounds [0.4] and /Encode [0 1 0 1].
			for (int i = 0; i < colors.Count - 1; i++)
			{
				writer.Array.AddReference(colors[i]);
			}
			writer.Array.Close();
			writer.Dictionary.BeginArray("/Bounds");
			for (int i = 1; i < colors.Count - 1; i++)
			{
				writer.Array.AddNumber(colors[i].Offset);
			}
			writer.Array.Close();
			writer.Dictionary.BeginArray("/Encode");
			for (int i = 0; i < colors.Count - 1; i++)
			{
				writer.Array.AddNumbers(new double[] { 0, 1 });
			}
			writer.Array.Close();
			writer.Dictionary.Close();
			writer.EndObject();
		
			for (int i = 0; i < colors.Count - 1; i++)
			{
				writer.BeginObject(colors[i]);
			
				writer.BeginDictionary();
				writer.Dictionary.AddNumber("/FunctionType", 2);
				writer.Dictionary.BeginArray("/Domain");
				writer.Array.AddNumbers(new double[] { 0, 1 });
				writer.Array.Close();
				writer.Dictionary.BeginArray("/C0");
				// Each segment runs from stop i's EndColor to stop i+1's StartColor.
				writer.Array.AddNumbers(colors[i].EndColor.Components);
				writer.Array.Close();
				writer.Dictionary.BeginArray("/C1");
				writer.Array.AddNumbers(colors[i + 1].StartColor.Components);
				writer.Array.Close();
				writer.Dictionary.AddNumber("/N", 1);
				writer.Dictionary.Close();
				writer.EndObject();
			}
		}

		/// <summary>
		/// Writes [/Lab &lt;&lt; &gt;&gt;] as an array object, taking the white point, black point
		/// and range from ChannelA, ChannelB and ChannelC.
		/// </summary>
		private static void WriteLab(PdfWriter writer, ColorSpace colorSpace)
		{
			writer.BeginArrayObject();

			LabColorSpace cspace = (LabColorSpace)colorSpace;
			writer.Array.AddName("/Lab");
			writer.Array.BeginDictionary();
		
			writer.Dictionary.AddNumbers("/WhitePoint", cspace.ChannelA);
			writer.Dictionary.AddNumbers("/BlackPoint", cspace.ChannelB);
			writer.Dictionary.AddNumbers("/Range", cspace.ChannelC);
			writer.Dictionary.Close();
		
			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes [/CalGray &lt;&lt; &gt;&gt;] with the space's white point, black point and single
		/// gamma.
		/// </summary>
		private static void WriteCalGray(PdfWriter writer, ColorSpace colorSpace)
		{
			writer.BeginArrayObject();

			CalGrayColorSpace cspace = (CalGrayColorSpace)colorSpace;
			writer.Array.AddName("/CalGray");
			writer.Array.BeginDictionary();

			writer.Dictionary.AddNumbers("/WhitePoint", cspace.WhitePoint);
			writer.Dictionary.AddNumbers("/BlackPoint", cspace.BlackPoint);
			writer.Dictionary.AddNumber("/Gamma", cspace.Gamma);
			writer.Dictionary.Close();

			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes [/CalRGB &lt;&lt; &gt;&gt;] with the space's white point, black point,
		/// per-channel gamma and 3x3 matrix.
		/// </summary>
		private static void WriteCalRgb(PdfWriter writer, ColorSpace colorSpace)
		{
			writer.BeginArrayObject();

			CalRgbColorSpace cspace = (CalRgbColorSpace)colorSpace;
			writer.Array.AddName("/CalRGB");
			writer.Array.BeginDictionary();

			writer.Dictionary.AddNumbers("/WhitePoint", cspace.WhitePoint);
			writer.Dictionary.AddNumbers("/BlackPoint", cspace.BlackPoint);
			writer.Dictionary.AddNumbers("/Gamma", cspace.Gamma);
			writer.Dictionary.AddNumbers("/Matrix", cspace.Matrix);
			writer.Dictionary.Close();

			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes a CalRGB array object with fixed constants: gamma 2.2 for each channel and a
		/// nine-number matrix. item is not used, so the method can serve as a handler for any key.
		/// </summary>
		internal static void WriteDefaultRgbColorSpace(PdfWriter writer, object item)
		{
			writer.BeginArrayObject();

			writer.Array.AddName("/CalRGB");
			writer.Array.BeginDictionary();

			writer.Dictionary.AddNumbers("/WhitePoint", new double[] { 0.95045, 1.0, 1.08905 });
			writer.Dictionary.AddNumbers("/Gamma", new double[] { 2.2, 2.2, 2.2 });
			writer.Dictionary.AddNumbers("/Matrix", new double[] { 0.4124, 0.2126, 0.0193,
				0.3576, 0.7152, 0.1192, 0.1805, 0.0722, 0.9505 });
			writer.Dictionary.Close();

			writer.Array.Close();
			writer.EndObject();
		}

		#endregion Public functions

		#region IDocumentResources

		/// <summary>
		/// Returns the resource name for an optional-content rule, registering it on first use.
		/// Names are bare numbers from the current count, "/0", "/1" and so on, and asking again
		/// for the same rule returns the stored name.
		/// </summary>
		public string GetName(IVisibilityRule rule)
		{
			if (!properties.ContainsKey(rule))
			{
				string resourceName = "/" + properties.Count;
				DeferredWrite contentsObjectInfo = writer.GetReference(rule);
				if (contentsObjectInfo.IsUnresolved)
				{
					if (rule is TreeSource)
						contentsObjectInfo.OnWrite += WriteOptionalContentGroup;
					else
						contentsObjectInfo.OnWrite += WriteOptionalContentMembership;
				}
				properties.Add(rule, new KeyValuePair<string, DeferredWrite>(resourceName, contentsObjectInfo));
			}
			return properties[rule].Key;
		}

		/// <summary>
		/// The color space equal to writer.CalibratedRgb is named "/sRGB" and the others "/C" plus
		/// the count. The sRGB entry also counts: if sRGB is added first, the next space becomes
		/// "/C1".
		/// </summary>
		public string GetName(ColorSpace colorSpace)
		{
			if (!colorSpaces.ContainsKey(colorSpace))
			{
				string resourceName;
				if (!colorSpace.Equals(writer.CalibratedRgb))
				{
					 resourceName = "/C" + colorSpaces.Count;
				}
				else
				{
					resourceName = "/sRGB";
				}
				DeferredWrite csObjectInfo = writer.GetReference(colorSpace);
				if (csObjectInfo.IsUnresolved)
				{
					csObjectInfo.OnWrite += WriteColorSpace;
				}
				colorSpaces.Add(colorSpace, new KeyValuePair<string, DeferredWrite>(resourceName, csObjectInfo));
			}
			return colorSpaces[colorSpace].Key;
		}

		/// <summary>
		/// First use of a font assigns "/F" plus the count, so "/F0" is the first; a handler is
		/// attached only while the font object is still unresolved.
		/// </summary>
		public string GetName(IFontDescriptor font)
		{
			if (!fonts.ContainsKey(font))
			{
				string resourceName = "/F" + fonts.Count;
				DeferredWrite fontInfo = writer.GetReference(font);
				if (fontInfo.IsUnresolved)
				{
					fontInfo.OnWrite += WriteFont;
				}
				fonts.Add(font, new KeyValuePair<string, DeferredWrite>(resourceName, fontInfo));
			}
			return fonts[font].Key;
		}

		/// <summary>
		/// Form names follow the same pattern as fonts: "/Form0", "/Form1" and so on.
		/// </summary>
		public string GetName(FormGraphic form)
		{
			if (!forms.ContainsKey(form))
			{
				string resourceName = "/Form" + forms.Count;
				DeferredWrite formInfo = writer.GetReference(form);
				if (formInfo.IsUnresolved)
				{
					formInfo.OnWrite += WriteForm;
				}
				forms.Add(form, new KeyValuePair<string, DeferredWrite>(resourceName, formInfo));
			}
			return forms[form].Key;
		}

		/// <summary>
		/// States with a soft mask are named "/Mask" plus the count, an underscore and the state's
		/// Name: count 2 and Name "GS1" give "/Mask2_GS1". Other states are named "/" plus Name.
		/// </summary>
		public string GetName(TransparencyState state)
		{
			if (!graphicsStates.ContainsKey(state))
			{
				StringBuilder sb = new StringBuilder();
				if (state.SoftMask != null)
				{
					sb.Append("/Mask" + graphicsStates.Count + '_');
				}
				else
				{
					sb.Append('/');
				}
				sb.Append(state.Name);
				DeferredWrite formInfo = writer.GetReference(state);
				if (formInfo.IsUnresolved)
				{
					formInfo.OnWrite += WriteGraphicsState;
				}
				graphicsStates.Add(state, new KeyValuePair<string, DeferredWrite>(sb.ToString(), formInfo));
			}
			return graphicsStates[state].Key;
		}

		/// <summary>
		/// Image names follow the same pattern: "/Im0", "/Im1" and so on. The deferred write calls
		/// WriteImage.
		/// </summary>
		public string GetName(BitmapDrawOp image)
		{
			if (!images.ContainsKey(image))
			{
				string resourceName = "/Im" + images.Count;
				DeferredWrite formInfo = writer.GetReference(image);
				if (formInfo.IsUnresolved)
				{
					formInfo.OnWrite += WriteImage;
				}
				images.Add(image, new KeyValuePair<string, DeferredWrite>(resourceName, formInfo));
			}
			return images[image].Key;
		}

		#endregion IDocumentResources

		#region Functions

		/// <summary>
		/// True only when none of the six maps has an entry.
		/// </summary>
		public bool IsEmpty()
		{
			if (fonts.Count != 0)
				return false;
			if (forms.Count != 0)
				return false;
			if (images.Count != 0)
				return false;
			if (graphicsStates.Count != 0)
				return false;
			if (colorSpaces.Count != 0)
				return false;
			if (properties.Count != 0)
				return false;
			return true;
		}

		/// <summary>
		/// Writes the resource dictionary as the object keyed by this instance. /ProcSet is always
		/// present, and each other category appears only when it has entries. Pattern brushes share
		/// the colorSpaces map but are listed under /Pattern instead of /ColorSpace.
		/// </summary>
		public void WriteResourceDictionary()
		{
			writer.BeginObject(this);
			writer.BeginDictionary();
			writer.Dictionary.BeginArray("/ProcSet");
			writer.Array.AddName("/PDF");
			writer.Array.AddName("/Text");
			writer.Array.AddName("/ImageB");
			writer.Array.AddName("/ImageC");
			writer.Array.AddName("/ImageI");
			writer.Array.Close();

			if (colorSpaces.Count != 0)
			{
                // The /ColorSpace sub-dictionary opens only at the first non-pattern entry, so a
                // map holding only patterns adds no empty dictionary.
                bool firstcs = false;
                foreach (ColorSpace color in colorSpaces.Keys)
				{
					if (color.Type != NamedColor.Tiling && color.Type != NamedColor.Gradient)
					{
						if (!firstcs)
						{
							writer.Dictionary.BeginDictionary("/ColorSpace");
							firstcs = true;
						}
						writer.Dictionary.AddReference(colorSpaces[color].Key, color);
					}
				}
				if (firstcs)
				{
					writer.Dictionary.Close();
				}
			}

			if (colorSpaces.Count != 0)
			{
				bool firstcs = false;
				foreach (ColorSpace color in colorSpaces.Keys)
				{
					if (color.Type == NamedColor.Tiling || color.Type == NamedColor.Gradient)
					{
                        if (!firstcs)
                        {
							writer.Dictionary.BeginDictionary("/Pattern");
							firstcs = true;
						}
						writer.Dictionary.AddReference(colorSpaces[color].Key, color);
					}
				}
				if (firstcs)
				{
					writer.Dictionary.Close();
				}
			}

			if (fonts.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/Font");
				foreach (var font in fonts.Keys)
				{
					writer.Dictionary.AddReference(fonts[font].Key, font);
				}
				writer.Dictionary.Close();
			}

			// Images and forms share the single /XObject sub-dictionary.
			if (images.Count != 0 || forms.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/XObject");
				foreach (var image in images.Keys)
				{
					writer.Dictionary.AddReference(images[image].Key, image);
				}
				foreach (var form in forms.Keys)
				{
					writer.Dictionary.AddReference(forms[form].Key, form);
				}
				writer.Dictionary.Close();
			}

			if (graphicsStates.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/ExtGState");
				foreach (var gs in graphicsStates.Keys)
				{
					writer.Dictionary.AddReference(graphicsStates[gs].Key, gs);
				}
				writer.Dictionary.Close();
			}

			if (properties.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/Properties");
				foreach (var ocg in properties.Keys)
				{
					writer.Dictionary.AddReference(properties[ocg].Key, ocg);
				}
				writer.Dictionary.Close();
			}

			writer.Dictionary.Close();
			writer.EndObject();
		}

		#endregion Functions

		/// <summary>
		/// Reads the alpha of the pixel at byte offset pos in the locked data and moves pos past
		/// that pixel.
		/// </summary>
		private delegate void PixelReader(BitmapData bd, ref int pos, out byte alpha);
	}
}
