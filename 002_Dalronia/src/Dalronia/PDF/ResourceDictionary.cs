/*
 * Collects the fonts, forms, images, graphics states, color spaces and optional-content items that
 * one content stream uses, gives each a short resource name, and later writes them out as a PDF
 * resource dictionary object. Each GetName overload stores an item once, asks the ObjectWriter for
 * its indirect reference and, while that reference is unresolved, attaches a writer callback to
 * OnWrite that emits the object body when the writer reaches it. Form XObjects, soft-mask groups
 * and tiling patterns create a child ResourceDictionary, write their content into it through
 * PdfDocumentWriter, and then call WriteResources on that child. Stream lengths are written
 * afterwards as separate indirect objects keyed by a fresh object, because a length is only known
 * once its stream has been written. WriteImage turns a GDI+ bitmap into an image XObject, with an
 * optional /Mask or /SMask and indexed, JPEG or Flate-encoded samples.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Dalronia.Drawing;
using Dalronia.Drawing.n1D98;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.OptionalContent;

using Dalronia.Publisher.Documents;
using Dalronia.Publisher.Documents.Graphics;
using Dalronia.Publisher.Configuration;

using Dalronia.Collections;

using Dalronia.Fonts;

namespace Dalronia.PDF
{
	/// <summary>
	/// Registry of named resources for one content stream. Names are handed out in order of first
	/// use within each category, and repeat lookups return the stored name. WriteResources lists
	/// only what is registered when it runs, so every GetName call for the stream must come before
	/// it.
	/// </summary>
	internal class ResourceDictionary
	{
		/// <summary>
		/// Object writer shared by every callback attached from this dictionary; documentWriter
		/// below is taken from it and writes nested content streams.
		/// </summary>
		readonly ObjectWriter writer;
		readonly PdfDocumentWriter documentWriter;
	
		/// <summary>
		/// Each map pairs a registered item with its resource name and indirect reference. The name
		/// count of each map is its own counter, so /F0, /Im0 and /C0 can all exist at once.
		/// </summary>
		readonly KeyValueMap<IFontObject, KeyValuePair<string, PDFIndirect>> fonts = new KeyValueMap<IFontObject, KeyValuePair<string, PDFIndirect>>();
		/// <summary>
		/// Holds both PDFGrCustomObj and ContentElement keys, so both kinds share a single /FormN
		/// numbering.
		/// </summary>
		readonly KeyValueMap<object, KeyValuePair<string, PDFIndirect>> forms = new KeyValueMap<object, KeyValuePair<string, PDFIndirect>>();
		readonly KeyValueMap<TransparencyState, KeyValuePair<string, PDFIndirect>> graphicsStates = new KeyValueMap<TransparencyState, KeyValuePair<string, PDFIndirect>>();
		readonly KeyValueMap<ImageElement, KeyValuePair<string, PDFIndirect>> images = new KeyValueMap<ImageElement, KeyValuePair<string, PDFIndirect>>();
		readonly KeyValueMap<ColorSource, KeyValuePair<string, PDFIndirect>> colorSpaces = new KeyValueMap<ColorSource, KeyValuePair<string, PDFIndirect>>();
		readonly KeyValueMap<OptionalContentItem, KeyValuePair<string, PDFIndirect>> optionalContents = new KeyValueMap<OptionalContentItem, KeyValuePair<string, PDFIndirect>>();
		
		/// <summary>
		/// Besides storing the writers, every construction replaces the static alphaReaders table
		/// with the same five entries, one for each alpha-bearing format handled here.
		/// </summary>
		public ResourceDictionary(ObjectWriter writer)
		{
			this.writer = writer;
			documentWriter = writer.DocumentWriter;
			alphaReaders = new Hashtable();
			alphaReaders[PixelFormat.Format16bppArgb1555] = new PixelReader(ReadAlpha1555);
			alphaReaders[PixelFormat.Format32bppArgb] = new PixelReader(ReadAlpha32);
			alphaReaders[PixelFormat.Format32bppPArgb] = new PixelReader(ReadAlpha32);
			alphaReaders[PixelFormat.Format64bppArgb] = new PixelReader(ReadAlpha64);
			alphaReaders[PixelFormat.Format64bppPArgb] = new PixelReader(ReadAlpha64);
		}

		/// <summary>
		/// Maps a PixelFormat to the PixelReader that extracts that format's alpha. A format with
		/// no entry gives null from the lookup in WriteImage.
		/// </summary>
		static Hashtable alphaReaders;

		/// <summary>
		/// Reads the alpha of the pixel at offset in locked bitmap data and advances offset past
		/// that pixel.
		/// </summary>
		private delegate void PixelReader(BitmapData data, ref int offset, out byte alpha);

		/// <summary>
		/// Font writer callback. A font that Font.IsBuiltIn accepts becomes a bare Type1 dictionary
		/// with WinAnsiEncoding and its name as /BaseFont. Any other font is stored as the document
		/// writer's currentFont, handed first to n215C when the n23C8 option is set, and then to
		/// n5346.n2EB1 for writing.
		/// </summary>
		private static void WriteFont(ObjectWriter writer, object value)
		{
			Dalronia.Fonts.Font font = value as Dalronia.Fonts.Font;
			if (Dalronia.Fonts.Font.IsBuiltIn(font))
			{
				writer.BeginDictionary();
				writer.Dictionary.AddEntry("/Type", "/Font");
				writer.Dictionary.AddEntry("/Subtype", "/Type1");
				writer.Dictionary.AddEntry("/Encoding", "/WinAnsiEncoding");
				writer.Dictionary.AddEntry("/BaseFont", "/" + font.FontName);
				writer.Dictionary.Close();
				writer.EndObject();
				return;
			}
			
			writer.DocumentWriter.currentFont = font;
			if (writer.Options.n23C8)
			{
				font.n215C((IFontWriter)writer.DocumentWriter);
			}

			n5346.n2EB1(font, writer);
		}

		/// <summary>
		/// Writes a luminosity soft mask whose /G names form.n226D, then writes that group as a
		/// transparency-group form XObject with its own child resources. The mask dictionary is
		/// closed and ended before BeginObject(form.n226D), because objects are written one after
		/// another.
		/// </summary>
		private void WriteSoftMask(ObjectWriter writer, object value)
		{
			Form2 form = (Form2)value;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/Mask");
			writer.Dictionary.AddName("/S", "/Luminosity");
			writer.Dictionary.AddReference("/G", form.n226D);
			writer.Dictionary.Close();
			writer.EndObject();

			ResourceDictionary resources = new ResourceDictionary(writer);

			writer.BeginObject(form.n226D);
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/XObject");
			writer.Dictionary.AddName("/Subtype", "/Form");
			writer.Dictionary.AddRectangle("/BBox", form.BBox);

			writer.Dictionary.BeginDictionary("/Group");
			writer.Dictionary.AddName("/S", "/Transparency");

			// The calibrated RGB space gets its writer attached here, although the group's /CS
			// entry below names /DeviceGray.
			PDFIndirect colorSpace = writer.GetReference(writer.CalibratedRgb);
			// Each += adds another invocation, so the writer is attached only when IsUnresolved is set.
			// This same guard is used at every registration below.
			if (colorSpace.IsUnresolved)
			{
				colorSpace.OnWrite += WriteColorSpace;
			}
			
			writer.Dictionary.AddName("/CS", "/DeviceGray");
			writer.Dictionary.Close();

			// The child resources are referenced now and written only after the group's stream,
			// once the content has registered everything it uses.
			writer.Dictionary.AddReference("/Resources", resources);
			// A fresh object used only as the key of the length object. /Length refers ahead to it
			// because the stream size is unknown until WriteContentCollection returns.
			object lengthKey = new object();
			writer.Dictionary.AddReference("/Length", lengthKey);
			writer.Dictionary.Close();
			

			// Writes the group's content as the stream body and returns its byte count. While it
			// runs, the content requests names from the child resources.
			long length = documentWriter.WriteContentCollection(form.n226D, resources);
			writer.EndObject();
			
			// Must follow the content write; called earlier, it would leave out every resource
			// that was registered while the stream was being written.
			resources.WriteResources();
			
			writer.BeginObject(lengthKey);
			writer.WriteLength(length);
			writer.EndObject();
		}

		/// <summary>
		/// Copies an object from a parsed page into a form XObject. /BBox comes from n540E,
		/// /Resources from the page entry under key 227 when one is present, and the stream from
		/// the page entry under key 50. A single stream, or a one-element array, keeps its key-92
		/// entry, written raw as /Filter. A longer array is joined into one new stream with no
		/// /Filter.
		/// </summary>
		internal void WriteFormObject(ObjectWriter writer, object value)
		{
			Model.PDFGrCustomObj customObject = value as Model.PDFGrCustomObj;

			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/XObject");
			writer.Dictionary.AddName("/Subtype", "/Form");
			writer.Dictionary.AddRectangle("/BBox", customObject.n540E);
			
			Model.CosLevel.PDFObject entry;

			// TryGetValue leaves entry null when the key is absent, and /Resources is then left
			// out of the dictionary.
			customObject.Page.n384E.TryGetValue(227, out entry);
			PDFIndirect resources;
			
			if (entry != null)
			{
				resources = writer.GetReference(entry.n540A());
				if (resources.IsUnresolved)
				{
					resources.OnWrite += Model.CosLevel.PDFDirect.Save;
				}
				
				writer.Dictionary.AddReference("/Resources", resources);
			}
			
			object lengthKey = new object();
			writer.Dictionary.AddReference("/Length", lengthKey);
			
			Model.CosLevel.PDFObject contents = customObject.Page[50].n540A();
			
			Model.CosLevel.PDFStream stream =  null;
			long length = 0;

			// The /Filter text is written straight into the still-open dictionary before Close,
			// using the entry's own Save.
			if (contents is Model.CosLevel.PDFStream)
			{
				stream = contents as Model.CosLevel.PDFStream;
				stream.n384E.TryGetValue(92, out entry);
				if (entry != null)
				{

					writer.Write("\n");
					writer.Write("/Filter");
					writer.Write(" ");
					entry.Save(writer);
				}
			}


			if (contents is Model.CosLevel.PDFArray)
			{
				Model.CosLevel.PDFArray array = contents as Model.CosLevel.PDFArray;
				
				// A one-element array is treated like a single stream, and its filter is kept.
				if (array.Count == 1)
				{
					stream = array[0].n540A() as Model.CosLevel.PDFStream;
					stream.n384E.TryGetValue(92, out entry);
					if (entry != null)
					{
						writer.Write("\n");
						writer.Write("/Filter");
						writer.Write(" ");
						entry.Save(writer);
					}
				}
				else 
				{
						// Each element is resolved through n540A and cast to PDFStream, so an
						// element that is not a stream throws InvalidCastException. The bytes from
						// n5507 are appended in array order.
						stream = new Model.CosLevel.PDFStream((Model.PDFDocument)null);
					foreach (Model.CosLevel.PDFObject item in array)
					{
						stream.Append(((Model.CosLevel.PDFStream)item.n540A()).n5507());
					}
				}
			}

			writer.Dictionary.Close();
			// The byte count returned here is what the forward-referenced length object receives.
			length = writer.WriteStream(stream.Stream, true, true);
			writer.EndObject();
			writer.BeginObject(lengthKey);
			writer.WriteLength(length);
			writer.Output.Append('\r');
			writer.EndObject();
		}

		/// <summary>
		/// Writes a ContentElement as a form XObject. /BBox comes from element.n2270.n09C7, and the
		/// content is written by WriteContentItem into a new child dictionary. The child's
		/// resources follow the stream, then the length object, in the same order and for the same
		/// reason as in WriteSoftMask.
		/// </summary>
		internal void WriteFormElement(ObjectWriter writer, object value)
		{
			ResourceDictionary resources = new ResourceDictionary(writer);

			ContentElement element = (ContentElement)value;
			
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/XObject");
			writer.Dictionary.AddName("/Subtype", "/Form");
			writer.Dictionary.AddRectangle("/BBox", element.n2270.n09C7.BBox);
			writer.Dictionary.AddReference("/Resources", resources);
			
			object lengthKey = new object();
			writer.Dictionary.AddReference("/Length", lengthKey);
			
			writer.Dictionary.Close();
			long length = documentWriter.WriteContentItem(element.n2270, resources);
			writer.EndObject();
			
			resources.WriteResources();
			writer.BeginObject(lengthKey);
			writer.WriteLength(length);
			writer.Output.Append('\r');
			writer.EndObject();
		}

		/// <summary>
		/// Graphics-state writer callback. The soft mask's writer is attached before state.Save
		/// writes the state dictionary, and only while the mask reference is unresolved, so a mask
		/// shared by several states gets one writer.
		/// </summary>
		private void WriteGraphicsState(ObjectWriter writer, object value)
		{
			TransparencyState state = (TransparencyState)value;
			if (state.Mask != null)
			{
				PDFIndirect maskRef = writer.GetReference(state.Mask);
				if (maskRef.IsUnresolved)
				{
					maskRef.OnWrite += WriteSoftMask;
				}
			}
			
			state.Save(writer);
			writer.EndObject();
		}

		/// <summary>
		/// Attaches the writer matching the item's kind without giving it a resource name.
		/// GetName(OptionalContentItem) attaches the same writers and also assigns a name.
		/// </summary>
		internal void RegisterOptionalContent(OptionalContentItem item)
		{
			PDFIndirect reference = writer.GetReference(item);
			if (item is OptionalContentGroup)
			{
				reference.OnWrite += WriteOptionalContentGroup;
			}
			else
			{
				reference.OnWrite += WriteOptionalContentMembership;
			}
		}

		/// <summary>
		/// Writes an /OCG dictionary. /Usage and /View are always present, with /ViewState ON or
		/// OFF from n2CBB. The other usage entries appear only when their values differ from the
		/// defaults tested here: /CreatorInfo needs both Creator and ContentType, /Zoom needs n2CB8
		/// nonzero or n2CB9 finite and lists only the bound that differs, and /Print needs n2CBA
		/// set or n009F false.
		/// </summary>
		private static void WriteOptionalContentGroup(ObjectWriter writer, object value)
		{
			OptionalContentGroup group = (OptionalContentGroup)value;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/OCG");
			writer.Dictionary.AddString("/Name", group.Name);
			writer.Dictionary.AddName("/Intent", "/" + group.Intent);

			writer.Dictionary.BeginDictionary("/Usage");
			if (!string.IsNullOrEmpty(group.Creator) && !string.IsNullOrEmpty(group.ContentType))
			{
				writer.Dictionary.BeginDictionary("/CreatorInfo");
				writer.Dictionary.AddString("/Creator", group.Creator);
				writer.Dictionary.AddString("/Subtype", group.ContentType);
				writer.Dictionary.Close();
			}
			if (!string.IsNullOrEmpty(group.Language))
			{
				writer.Dictionary.BeginDictionary("/Language");
				writer.Dictionary.AddString("/Lang", group.Language);
				writer.Dictionary.AddName("/Preferred", "/OFF");
				writer.Dictionary.Close();
			}
			if (!group.n2CBD)
			{
				writer.Dictionary.BeginDictionary("/Export");
				writer.Dictionary.AddName("/ExportState", "/OFF");
				writer.Dictionary.Close();
			}
			if (group.n2CB8 != 0 || group.n2CB9 != float.PositiveInfinity)
			{
				writer.Dictionary.BeginDictionary("/Zoom");
				if (group.n2CB8 != 0)
				{
					writer.Dictionary.AddNumber("/min", group.n2CB8);
				}
				if (group.n2CB9 != float.PositiveInfinity)
				{
					writer.Dictionary.AddNumber("/max", group.n2CB9);
				}
				writer.Dictionary.Close();
			}
			if (!string.IsNullOrEmpty(group.n2CBA) || !group.n009F)
			{
				writer.Dictionary.BeginDictionary("/Print");
				if (!string.IsNullOrEmpty(group.n2CBA))
				{
					// A slash is added only when the value lacks one, so "Sub" becomes "/Sub" and
					// "/Sub" is kept as it is.
					string printSubtype = group.n2CBA[0].Equals('/') ? group.n2CBA : "/" + group.n2CBA;
					writer.Dictionary.AddName("/Subtype", printSubtype);
				}
				if (!group.n009F)
				{
					writer.Dictionary.AddName("/PrintState", "/OFF");
				}
				writer.Dictionary.Close();
			}
			writer.Dictionary.BeginDictionary("/View");
			if (!group.n2CBB)
			{
				writer.Dictionary.AddName("/ViewState", "/OFF");
			}
			else
			{
				writer.Dictionary.AddName("/ViewState", "/ON");
			}
			writer.Dictionary.Close();
			if (!string.IsNullOrEmpty(group.User))
			{
				writer.Dictionary.BeginDictionary("/User");
				writer.Dictionary.AddName("/Type", "/" + group.n2CBC);
				writer.Dictionary.AddString("/Name", group.User);
				writer.Dictionary.Close();
			}
			// The first Close ends /Usage and the second ends the OCG dictionary itself.
			writer.Dictionary.Close();
			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes an /OCMD dictionary. /OCGs lists every group reachable through nested
		/// memberships, flattened. The four simple policies become a /P name, the n2CA8 to n2CAA
		/// policies become a /VE expression array, and any other value throws.
		/// </summary>
		private static void WriteOptionalContentMembership(ObjectWriter writer, object value)
		{
			OptionalContentMembership membership = (OptionalContentMembership)value;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/OCMD");
			writer.Dictionary.BeginArray("/OCGs");
			WriteGroupReferences(writer, membership);
			writer.Array.Close();

			switch (membership.n2CAB)
			{
				case OptionalContentMembership.MembershipPolicy.AnyOn:
					writer.Dictionary.AddName("/P", "/AnyOn");
					break;
				case OptionalContentMembership.MembershipPolicy.AnyOff:
					writer.Dictionary.AddName("/P", "/AnyOff");
					break;
				case OptionalContentMembership.MembershipPolicy.AllOn:
					writer.Dictionary.AddName("/P", "/AllOn");
					break;
				case OptionalContentMembership.MembershipPolicy.AllOff:
					writer.Dictionary.AddName("/P", "/AllOff");
					break;
				case OptionalContentMembership.MembershipPolicy.n2CA8:
				case OptionalContentMembership.MembershipPolicy.n2CA9:
				case OptionalContentMembership.MembershipPolicy.n2CAA:
					writer.Dictionary.BeginArray("/VE");
					WriteVisibilityExpression(writer, membership);
					writer.Array.Close();
					break;
				default:
					throw new InvalidOperationException("Unknown expression operation.");
			}

			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes one nested array whose first element is the policy's enum name with a leading
		/// slash. It is followed by a reference for each direct group and, for each child
		/// membership, a nested expression array built by recursion. n2CAC is called on the
		/// membership before anything is written.
		/// </summary>
		private static void WriteVisibilityExpression(ObjectWriter writer, OptionalContentMembership membership)
		{
			membership.n2CAC();
			writer.Array.BeginArray();
			writer.Array.AddName("/" + membership.n2CAB);
			foreach (OptionalContentItem item in membership.Items)
			{
				if (item is OptionalContentGroup)
				{
					writer.Array.AddReference(item);
				}
				else
				{
					WriteVisibilityExpression(writer, item as OptionalContentMembership);
				}
			}
			writer.Array.Close();
		}

		/// <summary>
		/// Depth-first flattening of groups into the open array. A group reached through two
		/// sub-memberships is listed twice.
		/// </summary>
		private static void WriteGroupReferences(ObjectWriter writer, OptionalContentMembership membership)
		{
			foreach (OptionalContentItem item in membership.Items)
			{
				if (item is OptionalContentGroup)
				{
					writer.Array.AddReference(item);
				}
				else
				{
					WriteGroupReferences(writer, item as OptionalContentMembership);
				}
			}
		}

		/// <summary>
		/// Only the top bit of the pixel's second byte is tested: set gives 255 and clear gives 0,
		/// so this format never yields partial alpha. Each pixel is 2 bytes.
		/// </summary>
		private static void ReadAlpha1555(BitmapData data, ref int offset, out byte alpha)
		{
			alpha = (byte)((Marshal.ReadByte(data.Scan0, offset + 1) & 0x80) == 0 ? 0x00 : 0xFF);
			offset += 2;
		}

		/// <summary>
		/// In GDI+ 32-bit ARGB memory order the fourth byte of each pixel holds alpha.
		/// </summary>
		private static void ReadAlpha32(BitmapData data, ref int offset, out byte alpha)
		{
			alpha = Marshal.ReadByte(data.Scan0, offset + 3);
			offset += 4;
		}

		private static void ReadAlpha64(BitmapData data, ref int offset, out byte alpha)
		{
			// Alpha is the last 16-bit channel, in GDI+'s 0 to 8192 range, scaled down to a byte.
			alpha = (byte)(Marshal.ReadInt16(data.Scan0, offset + 6) * 255 / 8192);
			offset += 8;
		}

		/// <summary>
		/// Image writer callback. When the placed width or height is not positive, nothing is
		/// written. Otherwise a bitmap is chosen or resampled, a transparency mask is optionally
		/// built, sample data is packed in one of several ways, and the stream is written with a
		/// forward-referenced length.
		/// </summary>
		private static void WriteImage(ObjectWriter writer, object value)
		{
			ImageElement image = (ImageElement)value;
			if (image.Position.Width > 0 && image.Position.Height > 0)
			{
				// n2C8E times 72 over the placed width, and likewise for height. With 600 and a
				// 144-point width this gives 300. TryLimitImageResolution may lower both values and reports whether
				// resampling is wanted.
				double resolutionX = (image.Bitmap.n2C8E * 72) / image.Position.Width;
				double resolutionY = (image.Bitmap.n2C8F * 72) / image.Position.Height;
				bool resample = writer.Options.TryLimitImageResolution(image.Bitmap.n23EB(), ref resolutionX, ref resolutionY);

				Bitmap bitmap;
				// The source bitmap is reused when no resampling is wanted and it already is a
				// Bitmap. Otherwise a new bitmap is scaled to resolution times size over 72, so
				// 150 at a 144-point width gives 300 pixels. If either computed size truncates to
				// 0, the source is used instead.
				if (!resample && image.Bitmap.n23EB() is Bitmap)
				{
					bitmap = (Bitmap)image.Bitmap.n23EB();
				}
				else
				{
					if ((int)(resolutionX * image.Position.Width / 72) > 0 && (int)(resolutionY * image.Position.Height / 72) > 0)
					{
						bitmap = new Bitmap(image.Bitmap.n23EB(), (int)(resolutionX * image.Position.Width / 72), (int)(resolutionY * image.Position.Height / 72));
					}
					else
					{
						bitmap = (Bitmap)image.Bitmap.n23EB();
					}
				}

				writer.BeginDictionary();
				writer.Dictionary.AddName("/Type", "/XObject");
				writer.Dictionary.AddName("/Subtype", "/Image");
				writer.Dictionary.AddNumber("/Width", bitmap.Width);
				writer.Dictionary.AddNumber("/Height", bitmap.Height);
				// mustUseTransparency records a fully transparent entry or pixel, and hasAlpha a
				// partial one. colorsPending stays true until indexed samples and their
				// /BitsPerComponent have been written; while it is true, the generic color path
				// further down runs.
				bool mustUseTransparency = false;
				bool hasAlpha = false;
				bool colorsPending = true;
				int width = bitmap.Width;
				int height = bitmap.Height;
				PixelPacker colorData = null;
				
				// Palette branch, used for images with palette entries unless opacity is ignored.
				// n554C decides whether samples stay indexed.
				if (bitmap.Palette.Entries.Length > 0 && !writer.Options.IgnoreImageOpacity)
				{
					PixelPacker paletteColorSpace = null;
					Hashtable paletteIndices = null;
					bool useIndexed = writer.Options.n554C(bitmap);
					if (useIndexed)
					{
						// Palette entries are packed in palette order, so each written sample is
						// the palette index looked up through paletteIndices. If a color appears
						// twice in the palette, the later index overwrites the earlier one.
						paletteColorSpace = new PixelPacker(StreamFilters.n5319, bitmap, 2048);
						paletteIndices = new Hashtable();
					}

					for (int index = 0; index < bitmap.Palette.Entries.Length; index++)
					{
						Color entry = bitmap.Palette.Entries[index];
						if (useIndexed)
						{
							paletteColorSpace.n531F(entry);
							paletteIndices[entry] = index;
						}
						
						if (entry.A == 0)
						{
							mustUseTransparency = true;
						}
						else if (entry.A != 255)
						{
							hasAlpha = true;
							// Without indexing, the scan can stop at the first partial alpha. With
							// indexing, every remaining entry must still be added to the color
							// space.
							if (!useIndexed)
							{
								break;
							}
						}
					}

					if (useIndexed)
					{
						writer.Dictionary.AddReference("/ColorSpace", paletteColorSpace);
					}

					if (hasAlpha)
					{
						// Partial alpha becomes an /SMask only when conformance.n5325 is set.
						// Otherwise, with indexing, just the indexed samples are packed, and
						// without indexing no mask is written.
						if (writer.DocumentWriter.conformance.n5325)
						{
							// One pass over GetPixel fills the alpha bytes and, when indexed, the
							// color indices. Each color row is ended with n531E, which the alpha
							// packer does not receive.
							PixelPacker alphaData = new PixelPacker(writer.Options.n554E(bitmap), bitmap, 2048);
							if (useIndexed)
							{
								if (colorsPending)
								{
									colorData = new PixelPacker(writer.Options.n554E(bitmap), bitmap, 2048);
								}
							}

							for (int y = 0; y < height; y++)
							{
								for (int x = 0; x < width; x++)
								{
									Color pixel = bitmap.GetPixel(x, y);
									alphaData.n531D(pixel.A);
									if (useIndexed)
									{
										if (colorsPending)
										{
											colorData.n531C((int)paletteIndices[pixel], bitmap.PixelFormat);
										}
									}
								}
								if (useIndexed)
								{
									if (colorsPending)
									{
										colorData.n531E();
									}
								}
							}
							Dictionary<string, string> maskEntries = new Dictionary<string, string>();
							maskEntries.Add("/Type", "/XObject");
							maskEntries.Add("/Subtype", "/Image");
							maskEntries.Add("/Width", bitmap.Width.ToString());
							maskEntries.Add("/Height", bitmap.Height.ToString());
							maskEntries.Add("/Filter", "/FlateDecode");
							maskEntries.Add("/ColorSpace", "/DeviceGray");
							maskEntries.Add("/BitsPerComponent", "8");
							// The soft mask is an 8-bit DeviceGray Flate image with the bitmap's
							// dimensions, written through ImageXObject.n5529.
							ImageXObject softMask = new ImageXObject(maskEntries, alphaData.GetOutput());
							PDFIndirect softMaskRef = writer.GetReference(softMask);
							if (softMaskRef.IsUnresolved)
							{
								softMaskRef.OnWrite += ImageXObject.n5529;
							}

							writer.Dictionary.AddReference("/SMask", softMaskRef);
						}
						else if (useIndexed)
						{
							colorData = new PixelPacker(writer.Options.n554E(bitmap), bitmap, 2048);
							for (int y = 0; y < height; y++)
							{
								for (int x = 0; x < width; x++)
								{
									colorData.n531C((int)paletteIndices[bitmap.GetPixel(x, y)], bitmap.PixelFormat);
								}
								colorData.n531E();
							}
						}
					}
					else if (mustUseTransparency)
					{
						// 1-bit stencil mask, one bit per pixel and true where alpha is 0. Each
						// row is ended with n531E, so rows stay aligned in the packed output.
						PixelPacker maskData = new PixelPacker(StreamFilters.n5319, bitmap, 2048);
						if (useIndexed)
						{
							if (colorsPending)
							{
								colorData = new PixelPacker(writer.Options.n554E(bitmap), bitmap, 2048);
							}
						}

						for (int y = 0; y < height; y++)
						{
							for (int x = 0; x < width; x++)
							{
								Color pixel = bitmap.GetPixel(x, y);
								maskData.n531A(pixel.A == 0);
								if (useIndexed)
								{
									if (colorsPending)
									{
										colorData.n531C((int)paletteIndices[pixel], bitmap.PixelFormat);
									}
								}
							}
							maskData.n531E();
							if (useIndexed)
							{
								if (colorsPending)
								{
									colorData.n531E();
								}
							}
						}

						ImageXObject mask = new ImageXObject(new Dictionary<string, string>()
					{
						{ "/Type", "/XObject" },
						{ "/Subtype", "/Image" },
						{ "/Width", bitmap.Width.ToString() },
						{ "/Height", bitmap.Height.ToString() },
						{ "/ImageMask", "true" },
						{ "/Filter", "/FlateDecode" },
						{ "/BitsPerComponent", "1" }
					}, maskData.GetOutput());
						PDFIndirect maskRef = writer.GetReference(mask);
						if (maskRef.IsUnresolved)
						{
							maskRef.OnWrite += ImageXObject.n5529;
						}

						writer.Dictionary.AddReference("/Mask", mask);
					}
					else if (useIndexed)
					{
						if (colorsPending)
						{
							colorData = new PixelPacker(writer.Options.n554E(bitmap), bitmap, 2048);
							for (int y = 0; y < height; y++)
							{
								for (int x = 0; x < width; x++)
								{
									colorData.n531C((int)paletteIndices[bitmap.GetPixel(x, y)], bitmap.PixelFormat);
								}
								colorData.n531E();
							}
						}
					}

					// Indexed samples use 1 bit for 1bpp sources, 4 for 4bpp and 8 otherwise.
					// Clearing colorsPending skips the generic color path unless the output is
					// CMYK.
					if (useIndexed)
					{
						if (colorsPending)
						{
							switch (bitmap.PixelFormat)
							{
								case PixelFormat.Format1bppIndexed:
									writer.Dictionary.AddNumber("/BitsPerComponent", 1);
									break;
								case PixelFormat.Format4bppIndexed:
									writer.Dictionary.AddNumber("/BitsPerComponent", 4);
									break;
								default:
									writer.Dictionary.AddNumber("/BitsPerComponent", 8);
									break;
							}
							colorsPending = false;
						}
					}
				}
				else if (Image.IsAlphaPixelFormat(bitmap.PixelFormat) && !writer.Options.IgnoreImageOpacity)
				{
					PixelReader readAlpha = alphaReaders[bitmap.PixelFormat] as PixelReader;
					PixelPacker maskData = new PixelPacker(StreamFilters.n5319, bitmap, 2048);
					
					// Rows locked per LockBits call: a 500-pixel width gives 2048 / 500 = 4 rows,
					// and a width over 2048 gives 0, raised to 1.
					int rowsPerBlock = 2048 / width;

					if (rowsPerBlock == 0)
					{
						rowsPerBlock = 1;
					}

					for (int top = 0; top < bitmap.Height; top += rowsPerBlock)
					{
						int rows = Math.Min(rowsPerBlock, height - top);
						BitmapData data = bitmap.LockBits(new Rectangle(0, top, bitmap.Width, rows), ImageLockMode.ReadOnly, bitmap.PixelFormat);
						// Each row starts at its stride, so padding after a row of 2-byte pixels is
						// passed over.
						int offset = 0;

						for (int row = 0; row < rows && !hasAlpha; row++)
						{
							offset = row * data.Stride;
							for (int x = 0; x < width; x++)
							{
								byte alpha;
								readAlpha(data, ref offset, out alpha);
								if (alpha == 0)
								{
									maskData.n531A(true);
									mustUseTransparency = true;
								}
								else if (alpha == 255)
								{
									maskData.n531A(false);
								}
								else
								{
									hasAlpha = true;
									break;
								}

							}
							maskData.n531E();
						}

						bitmap.UnlockBits(data);
					}
					// A partial alpha discards the first pass: every pixel is read again into
					// 8-bit soft-mask bytes.
					if (hasAlpha)
					{
						if (writer.DocumentWriter.conformance.n5325)
						{
							maskData = new PixelPacker(StreamFilters.n5319, bitmap, 2048);

							for (int top = 0; top < bitmap.Height; top += rowsPerBlock)
							{
								int rows = Math.Min(rowsPerBlock, height - top);
								BitmapData data = bitmap.LockBits(new Rectangle(0, top, bitmap.Width, rows), ImageLockMode.ReadOnly, bitmap.PixelFormat);
								int offset = 0;

								for (int row = 0; row < rows; row++)
								{
									offset = row * data.Stride;
									for (int x = 0; x < width; x++)
									{
										byte alpha;
										readAlpha(data, ref offset, out alpha);
										maskData.n531D(alpha);
									}
								}
								bitmap.UnlockBits(data);
							}

							Dictionary<string, string> maskEntries = new Dictionary<string, string>();
							maskEntries.Add("/Type", "/XObject");
							maskEntries.Add("/Subtype", "/Image");
							maskEntries.Add("/Width", bitmap.Width.ToString());
							maskEntries.Add("/Height", bitmap.Height.ToString());
							maskEntries.Add("/Filter", "/FlateDecode");
							maskEntries.Add("/ColorSpace", "/DeviceGray");
							maskEntries.Add("/BitsPerComponent", "8");
							ImageXObject softMask = new ImageXObject(maskEntries, maskData.GetOutput());
							PDFIndirect softMaskRef = writer.GetReference(softMask);
							if (softMaskRef.IsUnresolved)
							{
								softMaskRef.OnWrite += ImageXObject.n5529;
							}

							writer.Dictionary.AddReference("/SMask", softMaskRef);
						}
					}
					else if (mustUseTransparency)
					{
						if (writer.DocumentWriter.conformance.n5325)
						{
							Dictionary<string, string> maskEntries = new Dictionary<string, string>();
							maskEntries.Add("/Type", "/XObject");
							maskEntries.Add("/Subtype", "/Image");
							maskEntries.Add("/Width", bitmap.Width.ToString());
							maskEntries.Add("/Height", bitmap.Height.ToString());
							maskEntries.Add("/Filter", "/FlateDecode");
							maskEntries.Add("/ImageMask", "true");
							maskEntries.Add("/BitsPerComponent", "1");
							ImageXObject mask = new ImageXObject(maskEntries, maskData.GetOutput());
							PDFIndirect maskRef = writer.GetReference(mask);
							if (maskRef.IsUnresolved)
							{
								maskRef.OnWrite += ImageXObject.n5529;
							}

							writer.Dictionary.AddReference("/Mask", maskRef);
						}
					}
				}

				// Output is CMYK only when the conformance is not StandardConformance and its
				// ColorSpace is exactly "CMYK".
				bool isCmyk = !(writer.DocumentWriter.conformance is StandardConformance) && writer.DocumentWriter.conformance.ColorSpace == "CMYK";

				// Runs when no indexed samples were written or when CMYK output is needed, and
				// replaces colorData with full-color samples.
				if (colorsPending || isCmyk)
				{
					bool isGray = (image.Bitmap.n23EB().Flags & (int)ImageFlags.ColorSpaceGray) != 0;
					bool useJpeg = writer.Options.n5555(image.Bitmap);

					if (writer.Options.IgnoreImageOpacity)
					{
						useJpeg = true;
					}

					// JPEG is used only for RGB, non-gray, non-GIF sources. IgnoreImageOpacity
					// forces the JPEG choice, and everything else goes through WritePixels with
					// Flate.
					if (useJpeg && !isCmyk && !isGray && image.Bitmap.Format != ImageFormat.Gif)
					{
						MemoryStream jpegStream = new MemoryStream();
						bitmap.Save(jpegStream, ImageFormat.Jpeg);
						jpegStream.Position = 0;

						colorData = new PixelPacker(StreamFilters.n5557, bitmap, jpegStream);
						writer.Dictionary.AddName("/Filter", "/DCTDecode");
					}
					else
					{
						colorData = new PixelPacker(StreamFilters.n5319, bitmap, 2048);
						writer.Dictionary.AddName("/Filter", "/FlateDecode");
						WritePixels(writer, bitmap, colorData, height, width, isCmyk, isGray);
					}


					// With n5324 at 0, or for gray data, the device space matching the data is
					// named. Otherwise only CMYK stays device-dependent, and everything else refers
					// to writer.CalibratedRgb.
					if (writer.DocumentWriter.conformance.n5324 == 0 || isGray)
					{
						writer.Dictionary.AddName("/ColorSpace", isGray ? "/DeviceGray" : isCmyk ? "/DeviceCMYK" : "/DeviceRGB");
					}
					else if (isCmyk)
					{
						writer.Dictionary.AddName("/ColorSpace", "/DeviceCMYK");
					}
					else
					{
						writer.Dictionary.AddReference("/ColorSpace", writer.CalibratedRgb);
					}

					writer.Dictionary.AddNumber("/BitsPerComponent", 8);
				}
				// The stream size is unknown until it has been written, so /Length points to an
				// object written after it.
				object lengthKey = new object();
				writer.Dictionary.AddReference("/Length", lengthKey);
				
				writer.Dictionary.Close();
				// Flush comes before GetOutput so that samples still buffered in the packer are
				// included.
				colorData.Flush();
				long length = writer.WriteStream(colorData.GetOutput(), false, true);
				writer.EndObject();
				
				writer.BeginObject(lengthKey);
				writer.WriteLength(length);
				writer.EndObject();

				// Only a bitmap created here by resampling is disposed; the source belongs to
				// image.Bitmap.
				if (!ReferenceEquals(image.Bitmap.n23EB(), bitmap))
				{
					bitmap.Dispose();
				}

				// n2C8D is called on the image's bitmap after each image that is written.
				image.Bitmap.n2C8D();
			}
		}

		/// <summary>
		/// Packs samples as gray, CMYK or RGB bytes. The fast path decodes each locked row with the
		/// PixelDecoder obtained by casting the format. A NotImplementedException switches to
		/// GetPixel for the whole image, starting again at the first row. Gray is the mean of the
		/// three channels, so 30, 60 and 90 give 60. CMYK goes through conformance.n5339 on 0 to 1
		/// values and is scaled back to bytes.
		/// </summary>
		private static void WritePixels(ObjectWriter writer, Bitmap bitmap, PixelPacker output, int height, int width, bool toCmyk, bool toGray)
		{
			try
			{
				PixelDecoder decoder = (PixelDecoder)bitmap.PixelFormat;
				Pixel pixel = new Pixel();
				for (int y = 0; y < height; y++)
				{
					BitmapData data = bitmap.LockBits(new Rectangle(0, y, bitmap.Width, 1), ImageLockMode.ReadOnly, bitmap.PixelFormat);
					byte[] rowBytes = new byte[data.Stride];
					Marshal.Copy(data.Scan0, rowBytes, 0, data.Stride);
					// The whole stride is copied and packed into 32-bit words, so the decoder
					// reads whole words and tracks its position with offset.
					uint[] rowWords = ToUInt32Array(rowBytes);
					
					int offset = 0;

					for (int x = 0; x < width; x++)
					{
						decoder.n1DAF(rowWords, ref offset, pixel);
						if (toGray)
						{
							output.n531D((byte)((pixel.n1E1A + pixel.n1CE4 + pixel.n1CE5) / 3.0));
						}
						else if (toCmyk)
						{
							ColorValue cmyk = writer.DocumentWriter.conformance.n5339(new ColorValue(DeviceRGB.Instance, new double[] { pixel.n1E1A / 255.0, pixel.n1CE4 / 255.0, pixel.n1CE5 / 255.0 }));
							output.n531D((byte)(cmyk.n23DB[0] * 255.0));
							output.n531D((byte)(cmyk.n23DB[1] * 255.0));
							output.n531D((byte)(cmyk.n23DB[2] * 255.0));
							output.n531D((byte)(cmyk.n23DB[3] * 255.0));
						}
						else
						{
							output.n531D((byte)pixel.n1E1A);
							output.n531D((byte)pixel.n1CE4);
							output.n531D((byte)pixel.n1CE5);
						}
					}

					bitmap.UnlockBits(data);
				}
			}
			catch (NotImplementedException)
			{
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						Color color = bitmap.GetPixel(x, y);
						if (toGray)
						{
							output.n531D((byte)((color.R + color.G + color.B) / 3.0));
						}
						else if (toCmyk)
						{
							ColorValue cmyk = writer.DocumentWriter.conformance.n5339(new ColorValue(DeviceRGB.Instance, new double[] { color.R / 255.0, color.G / 255.0, color.B / 255.0 }));
							output.n531D((byte)(cmyk.n23DB[0] * 255.0));
							output.n531D((byte)(cmyk.n23DB[1] * 255.0));
							output.n531D((byte)(cmyk.n23DB[2] * 255.0));
							output.n531D((byte)(cmyk.n23DB[3] * 255.0));
						}
						else
						{
							output.n531D(color.R);
							output.n531D(color.G);
							output.n531D(color.B);
						}
					}
				}
			}
		}

		/// <summary>
		/// Packs bytes little-endian, four to a word: 01 02 03 04 gives 0x04030201. Trailing bytes
		/// beyond a multiple of four are dropped, and GDI+ strides are multiples of four.
		/// </summary>
		private static uint[] ToUInt32Array(byte[] bytes)
		{
			uint[] words = new uint[bytes.Length / 4];

			for (int index = 0; index < words.Length; index++)
			{
				for (int shift = 0; shift < 4; shift++)
				{
					words[index] |= (uint)bytes[index * 4 + shift] << (shift * 8);
				}
			}
			return words;
		}

		/// <summary>
		/// Color-space writer callback that dispatches on Type. A type not listed writes nothing.
		/// The CalibratedRgb case ignores the source and writes the fixed space.
		/// </summary>
		private void WriteColorSpace(ObjectWriter writer, object value)
		{
			ColorSource colorSource = (ColorSource)value;
			switch (colorSource.Type)
			{
				case ColorSpaceType.CalibratedRgb:
					WriteSrgbColorSpace(writer, null);
					break;
				case ColorSpaceType.CalRGB:
					WriteCalRgb(writer, colorSource);
					break;
				case ColorSpaceType.CalGray:
					WriteCalGray(writer, colorSource);
					break;
				case ColorSpaceType.Lab:
					WriteLab(writer, colorSource);
					break;
				case ColorSpaceType.n0F23:
					WriteShadingPattern(writer, colorSource);
					break;
				case ColorSpaceType.Pattern:
					WriteTilingPattern(writer, colorSource);
					break;
				case ColorSpaceType.n1E7F:
					WriteSeparation(writer, colorSource);
					break;
			}
		}

		/// <summary>
		/// Writes a /Separation array with a linear tint transform. The colorant name is trimmed,
		/// stripped of one leading and one trailing quote, and given #20 for spaces, so " 'Spot
		/// Red' " becomes /Spot#20Red. n1E8A equal to "#CMYK" selects DeviceCMYK with four n1E8B
		/// values; any other value selects DeviceGray with one.
		/// </summary>
		private void WriteSeparation(ObjectWriter writer, ColorSource colorSource)
		{
			SeparationColorSpace separation = (SeparationColorSpace)colorSource;

			// Fresh key for the tint function, referenced from the array and written right after
			// it.
			object tintTransform = new object();
			string colorantName = separation.n1E8C;
			colorantName = colorantName.Trim();
			if (colorantName.StartsWith("'"))
			{
				colorantName = colorantName.Remove(0, 1);
			}
			if (colorantName.EndsWith("'"))
			{
				colorantName = colorantName.Remove(colorantName.Length - 1, 1);
			}
			colorantName = colorantName.Replace(" ", "#20");



			if (separation.n1E8A == "#CMYK")
			{
				writer.BeginArrayObject();
				writer.Array.AddName("/Separation");
				writer.Array.AddName('/' + colorantName);
				writer.Array.AddName("/DeviceCMYK");
				writer.Array.AddReference(tintTransform);
				writer.Array.Close();
			}
			else
			{
				writer.BeginArrayObject();
				writer.Array.AddName("/Separation");
				writer.Array.AddName('/' + colorantName);
				writer.Array.AddName("/DeviceGray");
				writer.Array.AddReference(tintTransform);
				writer.Array.Close();
			}
			writer.EndObject();
			writer.BeginObject(tintTransform);
			writer.BeginDictionary();

			int exponent;
			double[] c0;
			double[] c1;
			int functionType;
			double[] domain;
			double[] range;
			if (separation.n1E8A == "#CMYK")
			{
				exponent = 1;
				c0 = new double[4];
				c1 = new double[] { separation.n1E8B[0], separation.n1E8B[1], separation.n1E8B[2], separation.n1E8B[3] };
				functionType = 2;
				domain = new double[] { 0, 1 };
				range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
			}
			else
			{
				exponent = 1;
				c0 = new double[1];
				c1 = new double[] { separation.n1E8B[0] };
				functionType = 2;
				domain = new double[] { 0, 1 };
				range = new double[] { 0, 1 };
			}
			// A type 2 function with N 1 interpolates linearly from C0, all zeros, to C1 as the
			// tint goes from 0 to 1.
			writer.Dictionary.AddNumbers("/C0", c0);
			writer.Dictionary.AddNumbers("/C1", c1);
			writer.Dictionary.AddNumbers("/Range", range);
			writer.Dictionary.AddNumbers("/Domain", domain);
			writer.Dictionary.AddNumber("/N", exponent);
			writer.Dictionary.AddNumber("/FunctionType", functionType);
			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Colored tiling pattern with constant spacing. The steps equal the owner's BBox size, so
		/// tiles abut. The owner's content is written into a child dictionary, whose resources
		/// follow the stream.
		/// </summary>
		private void WriteTilingPattern(ObjectWriter writer, ColorSource colorSource)
		{
			PatternBrush pattern = (PatternBrush)colorSource;

			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/Pattern");
			writer.Dictionary.AddMatrix("/Matrix", pattern.Transform);
			writer.Dictionary.AddNumber("/PatternType", 1);
			writer.Dictionary.AddNumber("/PaintType", 1);
			writer.Dictionary.AddNumber("/TilingType", 1);
			writer.Dictionary.AddNumber("/XStep", pattern.Owner.BBox.Width);
			writer.Dictionary.AddNumber("/YStep", pattern.Owner.BBox.Height);
			writer.Dictionary.AddRectangle("/BBox", pattern.Owner.BBox);

			ResourceDictionary resources = new ResourceDictionary(writer);

			writer.Dictionary.AddReference("/Resources", resources);
			object lengthKey = new object();
			writer.Dictionary.AddReference("/Length", lengthKey);
			
			writer.Dictionary.Close();
			long length = documentWriter.WriteContentCollection(pattern.Owner.n226D, resources);
			writer.EndObject();
			
			resources.WriteResources();
			writer.BeginObject(lengthKey);
			writer.WriteLength(length);
			writer.EndObject();
			writer.Output.Append('\r');
		}

		/// <summary>
		/// Writes a pattern, a shading and its functions as chained forward references. B.n22D5
		/// selects radial shading (type 3) with a zero starting radius; otherwise it is axial (type
		/// 2). A type 3 stitching function joins one type 2 piece per adjacent pair of stops: three
		/// stops give two pieces and one interior bound, taken from the middle stop's n23FA.
		/// stops[0] must exist.
		/// </summary>
		private void WriteShadingPattern(ObjectWriter writer, ColorSource colorSource)
		{
			ShadingColorSpace shading = (ShadingColorSpace)colorSource;
			writer.BeginDictionary();
			writer.Dictionary.AddName("/Type", "/Pattern");
			writer.Dictionary.AddNumber("/PatternType", 2);
			writer.Dictionary.AddMatrix("/Matrix", shading.Transform);
			object shadingKey = new object();
			writer.Dictionary.AddReference("/Shading", shadingKey);
			writer.Dictionary.Close();
			writer.EndObject();

			writer.BeginObject(shadingKey);
			writer.BeginDictionary();
			if (shading.B.n22D5)
			{
				writer.Dictionary.AddNumber("/ShadingType", 3);
				writer.Dictionary.AddNumbers("/Coords", new double[] { shading.A.X, shading.A.Y, 0, shading.B.X, shading.B.Y, shading.B.R });
			}
			else
			{
				writer.Dictionary.AddNumber("/ShadingType", 2);
				writer.Dictionary.AddNumbers("/Coords", new double[] { shading.A.X, shading.A.Y, shading.B.X, shading.B.Y });
			}
			IList<ShadingStop> stops = shading.n2C4B();
			// The color space follows the first stop's color after conformance.n5338. Device gray
			// and CMYK are named directly, and anything else is written through WriteColorSpace.
			if (writer.DocumentWriter.conformance.n5338(stops[0].Out).ColorSpace is Dalronia.Drawing.Colors.DeviceGray)
			{
				writer.Dictionary.AddName("/ColorSpace", "/DeviceGray");
			}
			else if (writer.DocumentWriter.conformance.n5338(stops[0].Out).ColorSpace is Dalronia.Drawing.Colors.DeviceCMYK)
			{
				writer.Dictionary.AddName("/ColorSpace", "/DeviceCMYK");
			}
			else
			{
				PDFIndirect colorSpaceRef = writer.GetReference(stops[0].Out.ColorSpace);
				if (colorSpaceRef.IsUnresolved)
				{
					colorSpaceRef.OnWrite += WriteColorSpace;
				}
				writer.Dictionary.AddReference("/ColorSpace", colorSpaceRef);
			}
			
			object functionKey = new object();
			writer.Dictionary.AddReference("/Function", functionKey);
			writer.Dictionary.Close();
			writer.EndObject();

			writer.BeginObject(functionKey);
			writer.BeginDictionary();
			writer.Dictionary.AddNumber("/FunctionType", 3);
			writer.Dictionary.BeginArray("/Domain");
			writer.Array.AddNumbers(new double[] { 0.0, 1.0 });
			writer.Array.Close();
			writer.Dictionary.BeginArray("/Functions");
			for (int index = 0; index < stops.Count - 1; index++)
			{
				// The stop objects themselves key the piece functions, which are written in the
				// loop at the end.
				writer.Array.AddReference(stops[index]);
			}
			writer.Array.Close();
			writer.Dictionary.BeginArray("/Bounds");
			for (int index = 1; index < stops.Count - 1; index++)
			{
				writer.Array.AddNumber(stops[index].n23FA);
			}
			writer.Array.Close();
			writer.Dictionary.BeginArray("/Encode");
			for (int index = 0; index < stops.Count - 1; index++)
			{
				writer.Array.AddNumbers(new double[] { 0.0, 1.0 });
			}
			writer.Array.Close();
			writer.Dictionary.Close();
			writer.EndObject();
			for (int index = 0; index < stops.Count - 1; index++)
			{
				writer.BeginObject(stops[index]);
				writer.BeginDictionary();
				writer.Dictionary.AddNumber("/FunctionType", 2);
				writer.Dictionary.BeginArray("/Domain");
				writer.Array.AddNumbers(new double[] { 0.0, 1.0 });
				writer.Array.Close();
				writer.Dictionary.BeginArray("/C0");
				writer.Array.AddNumbers(writer.DocumentWriter.conformance.n5338(stops[index].Out).n23DB);
				writer.Array.Close();
				writer.Dictionary.BeginArray("/C1");
				// Each piece runs from stop i's Out color to stop i+1's n23FB color, both
				// converted by conformance.n5338.
				writer.Array.AddNumbers(writer.DocumentWriter.conformance.n5338(stops[index + 1].n23FB).n23DB);
				writer.Array.Close();
				writer.Dictionary.AddNumber("/N", 1);
				writer.Dictionary.Close();
				writer.EndObject();
			}
		}

		/// <summary>
		/// Writes a /Lab array with the source's white point, black point and range.
		/// </summary>
		private static void WriteLab(ObjectWriter writer, ColorSource colorSource)
		{
			writer.BeginArrayObject();
			Lab lab = (Lab)colorSource;
			writer.Array.AddName("/Lab");
			writer.Array.BeginDictionary();
			writer.Dictionary.AddNumbers("/WhitePoint", lab.WhitePoint);
			writer.Dictionary.AddNumbers("/BlackPoint", lab.BlackPoint);
			writer.Dictionary.AddNumbers("/Range", lab.Range);
			writer.Dictionary.Close();
			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes a /CalGray array with the source's white point, black point and gamma.
		/// </summary>
		private static void WriteCalGray(ObjectWriter writer, ColorSource colorSource)
		{
			writer.BeginArrayObject();
			CalGray calGray = (CalGray)colorSource;
			writer.Array.AddName("/CalGray");
			writer.Array.BeginDictionary();
			writer.Dictionary.AddNumbers("/WhitePoint", calGray.WhitePoint);
			writer.Dictionary.AddNumbers("/BlackPoint", calGray.BlackPoint);
			writer.Dictionary.AddNumber("/Gamma", calGray.Gamma);
			writer.Dictionary.Close();
			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes a /CalRGB array with the source's white point, black point, per-channel gamma and
		/// matrix.
		/// </summary>
		private static void WriteCalRgb(ObjectWriter writer, ColorSource colorSource)
		{
			writer.BeginArrayObject();
			CalRGB calRgb = (CalRGB)colorSource;
			writer.Array.AddName("/CalRGB");
			writer.Array.BeginDictionary();
			writer.Dictionary.AddNumbers("/WhitePoint", calRgb.WhitePoint);
			writer.Dictionary.AddNumbers("/BlackPoint", calRgb.BlackPoint);
			writer.Dictionary.AddNumbers("/Gamma", calRgb.Gamma);
			writer.Dictionary.AddNumbers("/Matrix", calRgb.Matrix);
			writer.Dictionary.Close();
			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes a fixed /CalRGB array; value is ignored. It is internal static so that it can be
		/// attached as a writer without an instance.
		/// </summary>
		internal static void WriteSrgbColorSpace(ObjectWriter writer, object value)
		{
			writer.BeginArrayObject();
			writer.Array.AddName("/CalRGB");
			writer.Array.BeginDictionary();
			writer.Dictionary.AddNumbers("/WhitePoint", new double[] { 0.95045, 1.0, 1.08905 });
			writer.Dictionary.AddNumbers("/Gamma", new double[] { 2.2, 2.2, 2.2 });
			writer.Dictionary.AddNumbers("/Matrix", new double[] { 0.4124, 0.2126, 0.0193, 0.3576, 0.7152, 0.1192, 0.1805, 0.0722, 0.9505 });
			writer.Dictionary.Close();
			writer.Array.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Every GetName overload follows the same pattern: a first request registers the item with
		/// the next counted name and attaches its writer only if the reference is still unresolved,
		/// and every later request returns the stored name.
		/// </summary>
		public string GetName(Model.PDFGrCustomObj customObject)
		{
			if (!forms.ContainsKey(customObject))
			{
				string name = "/Form" + forms.Count;
				PDFIndirect reference = writer.GetReference(customObject);
				if (reference.IsUnresolved)
				{
					reference.OnWrite += WriteFormObject;
				}
				forms.Add(customObject, new KeyValuePair<string, PDFIndirect>(name, reference));
			}
			return forms[customObject].Key;
		}

		public string GetName(OptionalContentItem item)
		{
			if (!optionalContents.ContainsKey(item))
			{
				// Optional-content names are only a slash and the count, such as /0.
				string name = "/" + optionalContents.Count;
				PDFIndirect reference = writer.GetReference(item);
				if (reference.IsUnresolved)
				{
					if (item is OptionalContentGroup)
					{
						reference.OnWrite += WriteOptionalContentGroup;
					}
					else
					{
						reference.OnWrite += WriteOptionalContentMembership;
					}
				}
				optionalContents.Add(item, new KeyValuePair<string, PDFIndirect>(name, reference));
			}
			return optionalContents[item].Key;
		}

		public string GetName(ColorSource colorSource)
		{
			if (!colorSpaces.ContainsKey(colorSource))
			{
				// writer.CalibratedRgb is named /sRGB, but it still takes up a count.
				string name;
				// writer.CalibratedRgb is always named /sRGB, but it still uses up a count. After it, the
				// next name is /C1.
				if (!colorSource.Equals(writer.CalibratedRgb))
				{
					name = "/C" + colorSpaces.Count;
				}
				else
				{
					name = "/sRGB";
				}
				PDFIndirect reference = writer.GetReference(colorSource);
				if (reference.IsUnresolved)
				{
					reference.OnWrite += WriteColorSpace;
				}
				colorSpaces.Add(colorSource, new KeyValuePair<string, PDFIndirect>(name, reference));
			}
			return colorSpaces[colorSource].Key;
		}

		public string GetName(IFontObject font)
		{
			if (!fonts.ContainsKey(font))
			{
				string name = "/F" + fonts.Count;
				PDFIndirect reference = writer.GetReference(font);
				if (reference.IsUnresolved)
				{
					reference.OnWrite += WriteFont;
				}
				fonts.Add(font, new KeyValuePair<string, PDFIndirect>(name, reference));
			}
			return fonts[font].Key;
		}

		public string GetName(ContentElement element)
		{
			if (!forms.ContainsKey(element))
			{
				string name = "/Form" + forms.Count;
				PDFIndirect reference = writer.GetReference(element);
				if (reference.IsUnresolved)
				{
					reference.OnWrite += WriteFormElement;
				}
				forms.Add(element, new KeyValuePair<string, PDFIndirect>(name, reference));
			}
			return forms[element].Key;
		}

		/// <summary>
		/// A state with a mask gets a prefix carrying the current count: with two states already
		/// registered, a masked state named GS becomes /Mask2_GS, and an unmasked one is /GS.
		/// </summary>
		public string GetName(TransparencyState state)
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
				if (reference.IsUnresolved)
				{
					reference.OnWrite += WriteGraphicsState;
				}
				graphicsStates.Add(state, new KeyValuePair<string, PDFIndirect>(name.ToString(), reference));
			}
			return graphicsStates[state].Key;
		}

		public string GetName(ImageElement image)
		{
			if (!images.ContainsKey(image))
			{
				string name = "/Im" + images.Count;
				PDFIndirect reference = writer.GetReference(image);
				if (reference.IsUnresolved)
				{
					reference.OnWrite += WriteImage;
				}
				images.Add(image, new KeyValuePair<string, PDFIndirect>(name, reference));
			}
			return images[image].Key;
		}

		/// <summary>
		/// True only when no category has an entry.
		/// </summary>
		public bool IsEmpty()
		{
			if (fonts.Count != 0) return false;
			if (forms.Count != 0) return false;
			if (images.Count != 0) return false;
			if (graphicsStates.Count != 0) return false;
			if (colorSpaces.Count != 0) return false;
			if (optionalContents.Count != 0) return false;
			return true;
		}

		/// <summary>
		/// Writes this dictionary as the object keyed by this, the key that
		/// AddReference("/Resources", resources) pointed at. /ProcSet is always complete. Color
		/// sources of type Pattern or n0F23 go under /Pattern and all others under /ColorSpace, and
		/// each of these opens only when it has an entry. /XObject lists images first, then forms,
		/// and empty categories are left out.
		/// </summary>
		public void WriteResources()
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
				bool opened = false;
				foreach (ColorSource colorSource in colorSpaces.Keys)
				{
					if (colorSource.Type != ColorSpaceType.Pattern && colorSource.Type != ColorSpaceType.n0F23)
					{
						if (!opened)
						{
							writer.Dictionary.BeginDictionary("/ColorSpace");
							opened = true;
						}
						writer.Dictionary.AddReference(colorSpaces[colorSource].Key, colorSource);
					}
				}
				if (opened)
					writer.Dictionary.Close();
			}
			
			if (colorSpaces.Count != 0)
			{
				bool opened = false;
				foreach (ColorSource colorSource in colorSpaces.Keys)
				{
					if (colorSource.Type == ColorSpaceType.Pattern || colorSource.Type == ColorSpaceType.n0F23)
					{
						if (!opened)
						{
							writer.Dictionary.BeginDictionary("/Pattern");
							opened = true;
						}
						writer.Dictionary.AddReference(colorSpaces[colorSource].Key, colorSource);
					}
				}
				if (opened)
					writer.Dictionary.Close();
			}

			if (fonts.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/Font");
				foreach (IFontObject font in fonts.Keys)
				{
					writer.Dictionary.AddReference(fonts[font].Key, font);
				}
				writer.Dictionary.Close();
			}

			if (images.Count != 0 || forms.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/XObject");
				foreach (ImageElement image in images.Keys)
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
				writer.Dictionary.BeginDictionary("/ExtGState");
				foreach (TransparencyState state in graphicsStates.Keys)
				{
					writer.Dictionary.AddReference(graphicsStates[state].Key, state);
				}
				writer.Dictionary.Close();
			}

			if (optionalContents.Count != 0)
			{
				writer.Dictionary.BeginDictionary("/Properties");
				foreach (OptionalContentItem item in optionalContents.Keys)
				{
					writer.Dictionary.AddReference(optionalContents[item].Key, item);
				}
				writer.Dictionary.Close();
			}

			writer.Dictionary.Close();
			writer.EndObject();
		}

	}
}
