/*
 * Serializes an AltDocument as a PDF 1.3 file: header, a page tree with a content stream and
 * resource dictionary per page, named destinations, outlines, attachments, catalog,
 * cross-reference table and trailer. GetObjectNumber hands out object numbers lazily, keyed by
 * arbitrary objects, so a reference can be written before its target exists. BeginObject records
 * each object's byte offset for the cross-reference table. Page content is rendered into an
 * in-memory PdfContentWriter while a PdfResources instance collects resource names; the stream
 * comes first, then the resource dictionary and the resource objects. The writer and resources
 * fields are swapped and restored around nested content, so each swap must stay paired.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using Dalronia.Core;
using Dalronia.Drawing.Document.AltXml.Graphics;
using Dalronia.Drawing.Document.AltXml.Resources;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Images;
using Dalronia.Drawing.Output.Alt;

namespace Dalronia.Drawing.Document.AltXml
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	/// <summary>
	/// Overrides the ResourceVisitor hooks to emit PDF objects. The context field it reads
	/// throughout comes from the base class, and WriteContent is the entry point that drives
	/// everything else.
	/// </summary>
	internal class PdfWriter : ResourceVisitor
	{
		#region classes

		/// <summary>
		/// PDF name tokens used as dictionary keys and values. Several constants share one token:
		/// FileName and FontFlags are both /F. The meaning of such a key therefore depends on the
		/// dictionary it is written into.
		/// </summary>
		private class PdfNames
		{
			public const string Action = "/A";
			public const string Annot = "/Annot";
			public const string Annots = "/Annots";
			public const string BaseFont = "/BaseFont";
			public const string BoundingBox = "/BBox";
			public const string BitsPerComponent = "/BitsPerComponent";
			public const string Bounds = "/Bounds";
			public const string C0 = "/C0";
			public const string C1 = "/C1";
			public const string Catalog = "/Catalog";
			public const string Color = "/C";
			public const string ColorSpace = "/ColorSpace";
			public const string Contents = "/Contents";
			public const string Coords = "/Coords";
			public const string Count = "/Count";
			public const string DefaultConfig = "/D";
			public const string DeviceCmyk = "/DeviceCMYK";
			public const string DeviceGray = "/DeviceGray";
			public const string DeviceRgb = "/DeviceRGB";
			public const string DctDecode = "/DCTDecode";
			public const string Description = "/Desc";
			public const string dest = "/Dest";
			public const string Dests = "/Dests";
			public const string Domain = "/Domain";
			public const string EmbeddedFileRef = "/EF";
			public const string EmbeddedFile = "/EmbeddedFile";
			public const string EmbeddedFiles = "/EmbeddedFiles";
			public const string MacRomanEncoding = "/MacRomanEncoding";
			public const string Encode = "/Encode";
			public const string Encoding = "/Encoding";
			public const string FileName = "/F";
			public const string FontKey = "/F1";
			public const string FileSpec = "/Filespec";
			public const string Filter = "/Filter";
			public const string First = "/First";
			public const string FitRect = "/FitR";
			public const string FontFlags = "/F";
			public const string FlateDecode = "/FlateDecode";
			public const string Font = "/Font";
			public const string Form = "/Form";
			public const string Function = "/Function";
			public const string Functions = "/Functions";
			public const string FunctionType = "/FunctionType";
			public const string Helvetica = "/Helvetica";
			public const string Height = "/Height";
			public const string IccBased = "/ICCBased";
			public const string image = "/Image";
			public const string Kids = "/Kids";
			public const string Last = "/Last";
			public const string Length = "/Length";
			public const string Limits = "/Limits";
			public const string Link = "/Link";
			public const string Locked = "/Locked";
			public const string Matrix = "/Matrix";
			public const string MediaBox = "/MediaBox";
			public const string ComponentCount = "/N";
			public const string name = "/Name";
			public const string Names = "/Names";
			public const string Next = "/Next";
			public const string OptionalContentGroups = "OCGs";
			public const string OcProperties = "/OCProperties";
			public const string Off = "/OFF";
			public const string On = "/ON";
			public const string Order = "/Order";
			public const string Outlines = "/Outlines";
			public const string Page = "/Page";
			public const string Pages = "/Pages";
			public const string PaintType = "/PaintType";
			public const string Params = "/Params";
			public const string Parent = "/Parent";
			public const string Pattern = "/Pattern";
			public const string PatternType = "/PatternType";
			public const string Previous = "/Prev";
			public const string Properties = "/Properties";
			public const string Range = "/Range";
			public const string RadioButtonGroups = "/RBGroups";
			public const string Rect = "/Rect";
			public const string Resources = "/Resources";
			public const string Root = "/Root";
			public const string ActionType = "/S";
			public const string Separation = "/Separation";
			public const string Size = "/Size";
			public const string Shading = "/Shading";
			public const string ShadingType = "/ShadingType";
			public const string Subtype = "/Subtype";
			public const string TilingType = "/TilingType";
			public const string Title = "/Title";
			public const string type = "/Type";
			public const string Type1 = "/Type1";
			public const string Uri = "/URI";
			public const string Width = "/Width";
			public const string XObject = "/XObject";
			public const string XStep = "/XStep";
			public const string YStep = "/YStep";
		}

		/// <summary>
		/// Tokens for the file skeleton. Each one ends with a newline except ReferenceToken, which
		/// ends with a space so that consecutive references stay separated.
		/// </summary>
		private class PdfSyntax
		{
			public const string EofMarker = "%%EOF\n";
			public const string EndObjectToken = "endobj\n";
			public const string EndStreamToken = "endstream\n";
			/// <summary>
			/// Ten spaces and a newline reserve room in a stream dictionary's /Length entry.
			/// VisitEntries later seeks back and overwrites the spaces with the real length. A
			/// length of up to ten characters fits, and any unused spaces remain as harmless
			/// whitespace.
			/// </summary>
			public const string LengthPlaceholder = "          \n";
			public const string Header = "%PDF-1.3\n";
			/// <summary>
			/// The generation number is always 0, so every object header reads "N 0 obj".
			/// </summary>
			public const string ObjectStartToken = " 0 obj\n";
			/// <summary>
			/// References also use generation 0, which matches the headers written by BeginObject.
			/// </summary>
			public const string ReferenceToken = " 0 R ";
			public const string StartXrefToken = "startxref\n";
			public const string stream = "stream\n";
			public const string TrailerToken = "trailer\n";
			public const string XrefToken = "xref\n";
		}

		/// <summary>
		/// Content-stream painting and state operators. Each ends in a newline, so the operands
		/// written just before one form a single line such as "1 0 0 rg".
		/// </summary>
		private class GraphicsOperators
		{
			public const string FillAndStroke = "B\n";
			public const string CloseFillStroke = "b\n";
			public const string CurveTo = "c\n";
			public const string ClosePath = "h\n";
			public const string SetDashPattern = "d\n";
			public const string InvokeXObject = "Do\n";
			public const string Fill = "F\n";
			public const string SetFillColorSpace = "cs\n";
			public const string SetFillColor = "scn\n";
			public const string FillNonZero = "f\n";
			public const string SetFillCmyk = "k\n";
			public const string SetFillGray = "g\n";
			public const string SetFillRgb = "rg\n";
			public const string LineTo = "l\n";
			public const string SetLineCap = "J\n";
			public const string SetLineJoin = "j\n";
			public const string SetLineWidth = "w\n";
			public const string SetMiterLimit = "M\n";
			public const string MoveTo = "m\n";
			public const string EndPath = "n\n";
			public const string AppendRectangle = "re\n";
			public const string CloseAndStroke = "s\n";
			public const string Stroke = "S\n";
			public const string SetStrokeCmyk = "K\n";
			public const string SetStrokeGray = "G\n";
			public const string SetStrokeRgb = "RG\n";
			public const string SetStrokeColorSpace = "CS\n";
			public const string SetStrokeColor = "SCN\n";
			public const string CurveToV = "v\n";
			public const string CurveToY = "y\n";
		}

		/// <summary>
		/// Text-object operators. They are written after their operands in the same way as the
		/// graphics operators.
		/// </summary>
		private class TextOperators
		{
			public const string BeginText = "BT\n";
			public const string BeginTextObject = "BT\n";
			public const string SetCharacterSpacing = "Tc\n";
			public const string EndText = "ET\n";
			public const string SetFont = "Tf\n";
			public const string SetLeading = "TL\n";
			public const string NextLineShowText = "'";
			public const string NextLineShowTextSpaced = "\"\n";
			public const string SetRenderMode = "Tr\n";
			public const string SetRise = "Ts\n";
			public const string SetHorizontalScale = "Tz\n";
			public const string NextLine = "T*\n";
			public const string MoveTextPosition = "Td\n";
			public const string MoveTextPositionSetLeading = "TD\n";
			public const string ShowTextString = "Tj\n";
			public const string ShowTextArray = "TJ\n";
			public const string SetTextMatrix = "Tm\n";
			public const string SetWordSpacing = "Tw\n";
		}

		private class MarkedContentOperators
		{
			public const string BeginMarkedContent = "BDC";
			public const string EndMarkedContent = "EMC";
			public const string OptionalContentTag = "/OC";
		}

		/// <summary>
		/// Bookkeeping for one indirect object. GetObjectNumber fills in number, BeginObject fills
		/// in offset and written, and WriteCrossReference reads offset.
		/// </summary>
		private class ObjectEntry
		{
			public  int number;
			/// <summary>
			/// Byte position in the output stream where "N 0 obj" begins. It stays 0 until
			/// BeginObject runs for this number.
			/// </summary>
			public  long offset;
			/// <summary>
			/// Set by BeginObject. VisitFont checks it so that a font shared by several pages is
			/// emitted only once.
			/// </summary>
			public  bool written;
		}

		/// <summary>
		/// Collects the resources one content stream uses and assigns each a local name. The name
		/// is built from the table's count at insertion time, so the first font becomes /Font0 and
		/// the second /Font1. Each GetName call also reserves the resource's object number, so the
		/// reference written into the dictionary and the object written later share one number.
		/// </summary>
		private class PdfResources
		{
			/// <summary>
			/// The owning PdfWriter. Object numbers and every output call go through it, so the
			/// resources land in the same file and numbering space.
			/// </summary>
			private PdfWriter writer;
			private Hashtable colorSpaces = new Hashtable();
			private Hashtable patterns = new Hashtable();
			private Hashtable fonts = new Hashtable();
			private Hashtable images = new Hashtable();
			private Hashtable forms = new Hashtable();
			private Hashtable groups = new Hashtable();

			public PdfResources(PdfWriter writer)
			{
				this.writer = writer;
			}

			/// <summary>
			/// Gradients and tiling patterns share the patterns table and its /P prefix. ICC spaces
			/// get /ICCBased plus a count. Example: a gradient followed by a pattern yields /P0 and
			/// then /P1, and asking for the gradient again returns /P0 from the table.
			/// </summary>
			public string GetName(ColorSpaceEntry colorSpace)
			{
				string name = "";
				IColor color = (IColor)colorSpace.Resource;
				// This early return only covers colorSpaces. Pattern entries are looked up inside
				// their case, where the stored name wins over the newly computed one.
				if (colorSpaces.ContainsKey(colorSpace)) return (string)colorSpaces[colorSpace];

				switch (color.ColorSpace.Name)
				{
					case "GradientCS":
						{
							// The name is computed before the ContainsKey check. On a repeat call
							// the computed name is discarded and the stored one is returned.
							name = "/P" + patterns.Count;
							if (!patterns.ContainsKey(colorSpace)) patterns.Add(colorSpace, name);
							return (string)patterns[colorSpace];
						}
					case "PatternCS":
						{
							name = "/P" + patterns.Count;
							if (!patterns.ContainsKey(colorSpace)) patterns.Add(colorSpace, name);
							return (string)patterns[colorSpace];
						}
					case "ICCBased":
						{
							name = "/ICCBased" + colorSpaces.Count;
							if (!colorSpaces.ContainsKey(colorSpace)) colorSpaces.Add(colorSpace, name);
							break;
						}
					default:
						{
							// Any other color space is stored under an empty name. It still counts
							// toward IsEmpty and still gets a reference in the ColorSpace
							// sub-dictionary.
							if (!colorSpaces.ContainsKey(colorSpace)) colorSpaces.Add(colorSpace, name);
							break;
						}
				}
				return (string)colorSpaces[colorSpace];
			}

			/// <summary>
			/// The first call reserves the font's object number, so the reference written by
			/// WriteResourceDictionary resolves to the object that VisitFont writes afterwards.
			/// </summary>
			public string GetName(IFont font)
			{
				if (!fonts.ContainsKey(font))
				{
					string name = "/Font" + fonts.Count;
					fonts.Add(font, name);
					writer.GetObjectNumber(font);
				}
				return (string)fonts[font];
			}

			public string GetName(System.Drawing.Image image)
			{
				if (!images.ContainsKey(image))
				{
					string name = "/Im" + images.Count;
					images.Add(image, name);
					writer.GetObjectNumber(image);
				}
				return (string)images[image];
			}

			public string GetName(AltLayer form)
			{
				if (!forms.ContainsKey(form))
				{
					string name = "/Form" + forms.Count;
					forms.Add(form, name);
					writer.GetObjectNumber(form);
				}
				return (string)forms[form];
			}

			public string GetName(DocumentObjectEntry group)
			{
				if (!groups.ContainsKey(group))
				{
					string name = "/OCG" + groups.Count;
					groups.Add(group, name);
					writer.GetObjectNumber(group);
				}
				return (string)groups[group];
			}

			/// <summary>
			/// Writes the dictionary under the number reserved for this instance, with each
			/// sub-dictionary present only when its table has entries. It then writes the objects
			/// it referenced: fonts, ICC color spaces, gradients and patterns, images, then forms.
			/// </summary>
			public void WriteResourceDictionary()
			{
				writer.BeginObject(writer.GetObjectNumber(this));
				writer.BeginDictionary();

				if (fonts.Count != 0)
				{
					writer.WriteKey(PdfNames.Font);
					writer.BeginDictionary();
					foreach (IFont font in fonts.Keys)
					{
						writer.WriteKey((string)fonts[font]);
						writer.WriteReference(writer.GetObjectNumber(font));
					}
					writer.EndDictionary();
				}

				if (colorSpaces.Count != 0)
				{
					writer.WriteKey(PdfNames.ColorSpace);
					writer.BeginDictionary();
					foreach (ColorSpaceEntry colorSpace in colorSpaces.Keys)
					{
						writer.WriteKey((string)colorSpaces[colorSpace]);
						writer.WriteReference(writer.GetObjectNumber(colorSpace));
					}
					writer.EndDictionary();
				}

				// Images and forms share the XObject sub-dictionary because both are painted with
				// the Do operator.
				if (images.Count != 0 || forms.Count != 0)
				{
					writer.WriteKey(PdfNames.XObject);
					writer.BeginDictionary();
					foreach (System.Drawing.Image image in images.Keys)
					{
						writer.WriteKey((string)images[image]);
						writer.WriteReference(writer.GetObjectNumber(image));
					}
					foreach (AltLayer form in forms.Keys)
					{
						writer.WriteKey((string)forms[form]);
						writer.WriteReference(writer.GetObjectNumber(form));
					}
					writer.EndDictionary();
				}

				if (patterns.Count != 0)
				{
					writer.WriteKey(PdfNames.Pattern);
					writer.BeginDictionary();
					foreach (ColorSpaceEntry colorSpace in patterns.Keys)
					{
						writer.WriteKey((string)patterns[colorSpace]);
						writer.WriteReference(writer.GetObjectNumber(colorSpace));
					}
					writer.EndDictionary();
				}

				if (groups.Count != 0)
				{
					writer.WriteKey(PdfNames.Properties);
					writer.BeginDictionary();
					foreach (DocumentObjectEntry group in groups.Keys)
					{
						writer.WriteKey((string)groups[group]);
						// A group is referenced through group.Resource rather than the entry that
						// keyed the table.
						writer.WriteReference(writer.GetObjectNumber(group.Resource));
					}
					writer.EndDictionary();
				}

				writer.EndDictionary();
				writer.EndObject();

				// Resource objects follow the dictionary because their numbers were already
				// reserved by GetName, so their position in the file does not matter to the
				// references.
				foreach (IFont font in fonts.Keys)
				{
					writer.VisitFont(font, null);
				}

				// In this loop only ICC-based spaces produce objects. Other entries in colorSpaces
				// get nothing written here.
				foreach (ColorSpaceEntry colorSpace in colorSpaces.Keys)
				{
					IColor color = (IColor)colorSpace.Resource;
					switch (color.ColorSpace.Name)
					{
						case "ICCBased":
							{
								// A fresh table is passed as the cache argument.
								// VisitIccColorSpace in this class never reads it.
								writer.VisitIccColorSpace((IccColor)color, colorSpace, new Hashtable());
								break;
							}
					}
				}

				foreach (ColorSpaceEntry colorSpace in patterns.Keys)
				{
					IColor color = (IColor)colorSpace.Resource;
					switch (color.ColorSpace.Name)
					{
						case "GradientCS":
							{
								writer.VisitGradientColorSpace((GradientFill)color, colorSpace);
								break;
							}
						case "PatternCS":
							{
								writer.VisitPatternColorSpace((PatternColor)color, colorSpace);
								break;
							}
					}
				}

				foreach (System.Drawing.Image image in images.Keys)
				{
					writer.VisitImage(image, null);
				}

				foreach (AltLayer form in forms.Keys)
				{
					writer.VisitXObjectEntry(form, null);
				}
			}

			/// <summary>
			/// Returns true only when all six tables are empty. WritePage and VisitEntries use it
			/// to omit the /Resources key and the dictionary object entirely.
			/// </summary>
			public bool IsEmpty()
			{
				if (colorSpaces.Count != 0) return false;
				if (fonts.Count != 0) return false;
				if (patterns.Count != 0) return false;
				if (images.Count != 0) return false;
				if (forms.Count != 0) return false;
				if (groups.Count != 0) return false;
				return true;
			}
		}
		#endregion

		/// <summary>
		/// The raw output stream. Its Position is read after writer.Flush, so the offsets it yields
		/// include every byte written so far.
		/// </summary>
		private Stream stream;

		/// <summary>
		/// Maps any key object to its ObjectEntry using Hashtable equality. String keys such as
		/// "/Dests", "/EmbeddedFiles" and "OCGs" therefore name single fixed objects. A fresh new
		/// Object() always gets a number of its own.
		/// </summary>
		private Hashtable objects;
		/// <summary>
		/// Reverse map from number to key. BeginObject uses it to find the entry for a number, and
		/// WriteCrossReference uses it to list entries in number order.
		/// </summary>
		private Hashtable objectsByNumber;
		/// <summary>
		/// Starts at 1 because object 0 is the free head entry of the cross-reference table.
		/// </summary>
		private int nextObjectNumber = 1;

		/// <summary>
		/// The current content writer. VisitEntries swaps it for an in-memory writer while page
		/// content is rendered and then restores the file writer.
		/// </summary>
		private PdfContentWriter writer;

		/// <summary>
		/// The resource set that GetName calls register into. WritePage replaces it for each page,
		/// and nested forms and patterns install their own set and restore the outer one
		/// afterwards.
		/// </summary>
		private PdfResources resources;

		/// <summary>
		/// Its keys record which optional catalog entries exist, and the table itself is the key
		/// for the catalog's object number. Pages maps to the root page-tree array, Outlines to the
		/// root Bookmark, and Names to null, where only the key's presence matters.
		/// </summary>
		private Hashtable catalog;

		public PdfWriter(AltDocument context) : base(context)
		{
		}

		/// <summary>
		/// Resets all numbering and catalog state, so one instance can write several documents. The
		/// output stream is closed at the end, so callers cannot keep using it.
		/// </summary>
		public override void WriteContent(Stream output)
		{
			stream = output;

			writer = new PdfContentWriter(stream);

			objects = new Hashtable();
			objectsByNumber = new Hashtable();
			nextObjectNumber = 1;
			catalog = new Hashtable();

			VisitResources();

			writer.Flush();
			stream.Close();
		}

		/// <summary>
		/// The order is fixed. Pages, destinations, outlines and attachments must come first
		/// because WriteCatalog inspects the catalog keys and objects entries they add. The
		/// cross-reference table must follow the last object so that every offset is known.
		/// </summary>
		protected override void VisitResources()
		{
			writer.Write(PdfSyntax.Header);

			VisitPages();
			VisitPatterns();

			// The outline root is written only when there is at least one item, because VisitItems
			// reads Items[0].
			Bookmark outlines = context.Settings.BuildBookmarks(context);
			if (outlines.Items.Count > 0)
			{
				VisitItems(outlines);
			}

			// Each attachment is a list holding a file name at index 0, a Source at index 1 and a
			// description at index 2.
			IList attachments = (IList)context.Settings.MergeAttachments(context);
			if (attachments != null && attachments.Count > 0)
			{
				VisitList(attachments);
			}

			WriteCatalog();
			WriteCrossReference();
			writer.Write(PdfSyntax.EofMarker);
		}

		/// <summary>
		/// Copies the pages into an array that becomes the root Pages node and also its object key.
		/// With more than ten pages the array is first split into nested arrays of pages.
		/// </summary>
		protected override void VisitPages()
		{
			Object[] pages = new Object[context.Pages.Count];

			for (int index = 0; index < context.Pages.Count; index++)
			{
				pages[index] = context.Pages[index];
			}

			if (pages.Length > 10)
			{
				pages = SplitPageTree(pages);
			}

			catalog.Add(PdfNames.Pages, pages);
			WritePageTree(pages, null);
		}

		/// <summary>
		/// Distributes the pages into pages.Length / 10 + 1 groups, putting the remainder into the
		/// earliest group. Example with 25 pages: groupCount is 3. The first group takes 25/3 +
		/// 25%3 = 9, the second takes 16/2 + 0 = 8, and the last takes 8/1 = 8, which accounts for
		/// all 25.
		/// </summary>
		private Object[] SplitPageTree(Object[] pages)
		{
			int groupCount = pages.Length / 10 + 1;
			int index = 0;
			Object[][] groups = new Object[groupCount][];
			for (int group = 0; group < pages.Length / 10 + 1; group++)
			{
				// The size is recomputed from the pages still left and the groups still to fill,
				// and groupCount drops after each group. This keeps the last group from receiving
				// more pages than remain.
				int size = (pages.Length - index) / groupCount + (pages.Length - index) % groupCount;
				groupCount--;
				groups[group] = new Object[size];
				for (int item = 0; item < size; item++)
				{
					groups[group][item] = pages[index];
					index++;
				}
			}

			if (groupCount > 10)
			{
				return SplitPageTree(groups);
			}
			else
			{
				return groups;
			}
		}

		/// <summary>
		/// Recursively writes one Pages node after all its children. AltPage entries go to
		/// WritePage, and nested arrays recurse. The return value counts leaf pages beneath this
		/// node, which becomes /Count. The kids array itself is passed down as the parent, so each
		/// child's /Parent reference reserves the number this node's object then uses.
		/// </summary>
		private int WritePageTree(Object[] kids, Object parent)
		{
			int count = 0;
			for (int index = 0; index < kids.Length; index++)
			{
				if (kids[index] is AltPage)
				{
					count++;
					WritePage(kids[index] as AltPage, kids);
				}
				else
				{
					count += WritePageTree(kids[index] as Object[], kids);
				}
			}
			// The node is written after its children. The children have already referenced it
			// through GetObjectNumber(kids), so the number is fixed before this object exists.
			BeginObject(GetObjectNumber(kids));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Pages);
			// Only the root node, called with a null parent, omits /Parent.
			if (parent != null)
			{
				WriteKey(PdfNames.Parent);
				WriteReference(GetObjectNumber(parent));
			}
			WriteKey(PdfNames.Kids);
			BeginArray();
			for (int index = 0; index < kids.Length; index++)
			{
				WriteReference(GetObjectNumber(kids[index]));
			}
			EndArray();
			WriteKey(PdfNames.Count, count);
			EndDictionary();
			EndObject();

			return count;
		}

		/// <summary>
		/// Gives each page a fresh PdfResources and renders its content before writing the page
		/// dictionary. /Annots lists every element of DefaultLayer, each cast to Destination, and
		/// VisitPageItems then writes those annotation objects.
		/// </summary>
		protected void WritePage(AltPage page, object parent)
		{
			resources = new PdfResources(this);

			// Content has to be rendered first, because that is what fills the resources examined
			// by IsEmpty just below.
			VisitEntries(page.LevelValues);

			BeginObject(GetObjectNumber(page));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Page);
			WriteKey(PdfNames.Parent);
			WriteReference(GetObjectNumber(parent));
			WriteKey(PdfNames.MediaBox, page.Bounds);
			if (!resources.IsEmpty())
			{
				WriteKey(PdfNames.Resources);
				WriteReference(GetObjectNumber(resources));
			}
			WriteKey(PdfNames.Contents);
			// The LevelValues list is the same key that VisitEntries used for the content stream,
			// so this reference points at that stream.
			WriteReference(GetObjectNumber(page.LevelValues));
			if (page.DefaultLayer.Elements.Count > 0)
			{
				WriteKey(PdfNames.Annots);
				BeginArray();
				foreach (Destination link in page.DefaultLayer.Elements)
				{
					WriteReference(GetObjectNumber(link));
				}
				EndArray();
			}
			EndDictionary();
			EndObject();
			VisitPageItems(page, page.DefaultLayer.Elements);
		}

		/// <summary>
		/// Renders the entries through the base visitor into a temporary in-memory writer, then
		/// writes them as a stream object. The /Length value is unknown until the bytes are out, so
		/// a placeholder is written first and patched in place afterwards. The output stream must
		/// therefore support seeking.
		/// </summary>
		protected override void VisitEntries(IList entries)
		{
			PdfContentWriter outerWriter = writer;
			writer = new PdfContentWriter();
			base.VisitEntries(entries);
			PdfContentWriter content = writer;
			writer = outerWriter;

			BeginObject(GetObjectNumber(entries));
			BeginDictionary();
			WriteKey(PdfNames.Length);
			writer.Flush();
			// The flush just above makes Position equal to where the placeholder is about to
			// start.
			long lengthPosition = stream.Position;
			writer.Write(PdfSyntax.LengthPlaceholder);
			EndDictionary();
			writer.Write(PdfSyntax.stream);
			writer.Flush();
			long start = stream.Position;
			writer.Write(content.Bytes);
			writer.Flush();
			// The length is measured in bytes actually written to the stream. Example: start 1000
			// and end 1350 give 350, and "350" overwrites the first three placeholder spaces.
			long length = stream.Position - start;
			stream.Seek(lengthPosition, System.IO.SeekOrigin.Begin);
			// The writer is used only to format the number. Its buffered bytes are copied straight
			// to the stream at the patch position and then cleared, so they are not written a
			// second time at the end of the file.
			writer.Write((double)length);
			stream.Write(writer.Bytes, 0, writer.Length);
			writer.Clear();
			// Returns to the end of the file so that the following tokens append after the stream
			// data.
			stream.Seek(stream.Length, System.IO.SeekOrigin.Begin);
			writer.Write(PdfSyntax.EndStreamToken);
			writer.Write(PdfSyntax.EndObjectToken);

			// Writes the page's resource dictionary and resource objects right after its content
			// stream, under the number reserved by GetObjectNumber(this). WritePage's later
			// /Resources reference reuses that number.
			if (!resources.IsEmpty())
			{
				resources.WriteResourceDictionary();
			}
		}

		protected internal override void VisitGroupItems(ShapeGroup group)
		{
			base.VisitGroupItems(group);
		}

		/// <summary>
		/// Sets fill and stroke state, appends the path, then chooses the painting operator.
		/// Neither fill nor stroke gives n, stroke only gives S, fill only gives f with the nonzero
		/// winding rule, and both give B.
		/// </summary>
		protected internal override void VisitPath(PathShape path)
		{
			Write(path.Fill);
			Write(path.Stroke);
			Write(path.Path);

			if (path.Fill == null && path.Stroke == null) writer.Write(GraphicsOperators.EndPath);
			if (path.Fill == null && path.Stroke != null) writer.Write(GraphicsOperators.Stroke);
			if (path.Fill != null && path.Stroke == null) writer.Write(GraphicsOperators.FillNonZero);
			if (path.Fill != null && path.Stroke != null) writer.Write(GraphicsOperators.FillAndStroke);
		}

		/// <summary>
		/// Writes a text object. The shape's Outline is written as the operands of Tm, and the
		/// render mode operand is 0 for fill only, 1 for stroke only, 2 for both and 3 for neither,
		/// which leaves the text invisible.
		/// </summary>
		protected internal override void VisitShape(TextShape shape)
		{
			Write(shape.Fill);
			Write(shape.Stroke);

			writer.Write(TextOperators.BeginTextObject);
			writer.Write(shape.Outline);
			writer.WriteSpace();
			writer.Write(TextOperators.SetTextMatrix);
			if (shape.Fill != null && shape.Stroke == null) writer.Write(0);
			if (shape.Fill == null && shape.Stroke != null) writer.Write(1);
			if (shape.Fill != null && shape.Stroke != null) writer.Write(2);
			if (shape.Fill == null && shape.Stroke == null) writer.Write(3);
			writer.WriteSpace();
			writer.Write(TextOperators.SetRenderMode);
			Write(shape.Glyphs);
			writer.Write(TextOperators.EndText);
		}

		/// <summary>
		/// The q/Q pair confines the placement cm changes to this one image.
		/// </summary>
		protected internal override void VisitImageElement(ImageElement image)
		{
			writer.Write("q\n");
			if (image.matrix != null)
			{
				writer.Write(image.matrix);
				writer.Write("cm\n");
			}

			// An image XObject occupies the unit square. Scaling by the placement's width and
			// height and translating to its left and bottom corner maps that square onto the
			// placement rectangle.
			if (image.image.Resource is System.Drawing.Image)
			{
				writer.Write(new double[] { image.position.Width, 0, 0, image.position.Height, image.position.Left, image.position.Bottom });
				writer.WriteSpace();
				writer.Write("cm\n");
				writer.Write(resources.GetName(image.image.Resource as System.Drawing.Image));
			}
			else if (image.image.Resource is AltLayer)
			{
				// A form already has its own bounds, so it is scaled by the ratio of the placement
				// size to those bounds. Example: a placement 200 wide over a form 100 wide gives
				// an x scale of 2.
				writer.Write(new double[] { image.position.Width / (image.image.Resource as AltLayer).Bounds.Width, 0, 0, image.position.Height / (image.image.Resource as AltLayer).Bounds.Height, image.position.Left, image.position.Bottom });
				writer.WriteSpace();
				writer.Write("cm\n");
				writer.Write(resources.GetName(image.image.Resource as AltLayer));
			}

			writer.WriteSpace();
			writer.Write(GraphicsOperators.InvokeXObject);
			writer.Write("Q\n");
		}

		/// <summary>
		/// Records the /Names catalog entry and writes the EmbeddedFiles name-tree node under the
		/// string key "/EmbeddedFiles", pairing each file name with a file-spec reference. It then
		/// writes each file spec, whose /EF /F entry points at an embedded stream keyed by the
		/// item's Source.
		/// </summary>
		protected override void VisitList(IList attachments)
		{
			if (!catalog.ContainsKey(PdfNames.Names))
			{
				catalog.Add(PdfNames.Names, null);
			}

			BeginObject(GetObjectNumber(PdfNames.EmbeddedFiles));
			BeginDictionary();
			WriteKey(PdfNames.Names);
			BeginArray();

			foreach (IList item in attachments)
			{
				WriteString(item[0] as string);
				writer.WriteSpace();
				WriteReference(GetObjectNumber(item));
			}

			EndArray();
			EndDictionary();
			EndObject();

			foreach (IList item in attachments)
			{
				BeginObject(GetObjectNumber(item));
				BeginDictionary();
				WriteKey(PdfNames.type, PdfNames.FileSpec);
				WriteKey(PdfNames.FileName);
				WriteString(item[0] as string);
				WriteKey(PdfNames.Description);
				WriteString(item[2] as string);
				WriteKey(PdfNames.EmbeddedFileRef);
				BeginDictionary();
				WriteKey(PdfNames.FileName);
				WriteReference(GetObjectNumber(item[1]));
				EndDictionary();
				EndDictionary();
				EndObject();

				Stream content = (item[1] as Source).OpenStream(new ProgressTracker());
				if (content != null)
				{
					// A non-seekable source is copied into a MemoryStream in 4096-byte chunks, so
					// that its Length is available for /Size and /Length.
					if (!content.CanSeek)
					{
						MemoryStream buffered = new MemoryStream();
						byte[] chunk = new byte[4096];
						int read;
						while ((read = content.Read(chunk, 0, chunk.Length)) > 0) buffered.Write(chunk, 0, read);
						buffered.Position = 0;
						content = buffered;
					}
					BeginObject(GetObjectNumber(item[1]));
					BeginDictionary();
					WriteKey(PdfNames.Params);
					BeginDictionary();
					if (content.CanSeek)
					{
						WriteKey(PdfNames.Size, content.Length);
					}
					EndDictionary();
					WriteKey(PdfNames.Length, content.Length);
					EndDictionary();
					writer.Write(PdfSyntax.stream);
					writer.Write(content);
					writer.WriteNewLine();
					writer.Write(PdfSyntax.EndStreamToken);
					EndObject();
				}
			}
		}

		/// <summary>
		/// Emits a font object at most once per font, using the written flag. The dictionary always
		/// names Type1 Helvetica with MacRoman encoding, whatever IFont is passed.
		/// </summary>
		protected override void VisitFont(IFont font, ResourceKeyEntry entry)
		{
			// Makes sure an ObjectEntry exists before the written flag is read on the next line.
			GetObjectNumber(font);

			if ((objects[font] as ObjectEntry).written) return;

			BeginObject(GetObjectNumber(font));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Font);
			WriteKey(PdfNames.Subtype, PdfNames.Type1);
			WriteKey(PdfNames.name, PdfNames.FontKey);
			WriteKey(PdfNames.BaseFont, PdfNames.Helvetica);
			WriteKey(PdfNames.Encoding, PdfNames.MacRomanEncoding);
			EndDictionary();
			EndObject();

			(objects[font] as ObjectEntry).written = true;
		}

		/// <summary>
		/// Writes the outline root with /First and /Last taken from the top-level items. It then
		/// registers the root in the catalog and lets WriteBookmarks emit the items themselves.
		/// </summary>
		protected override void VisitItems(Bookmark outlines)
		{
			BeginObject(GetObjectNumber(outlines));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Outlines);
			WriteKey(PdfNames.First);
			WriteReference(GetObjectNumber(outlines.Items[0]));
			WriteKey(PdfNames.Last);
			WriteReference(GetObjectNumber(outlines.Items[outlines.Items.Count - 1]));
			EndDictionary();
			EndObject();

			catalog.Add(PdfNames.Outlines, outlines);
			WriteBookmarks(outlines);
		}

		/// <summary>
		/// Writes named destinations. When there are no placed documents it does nothing at all.
		/// Otherwise the "/Dests" root lists every node that has properties as a kid. Each kid is a
		/// leaf whose /Names array holds name and destination pairs and whose /Limits gives the
		/// smallest and largest name.
		/// </summary>
		protected override void VisitPatterns()
		{
			if (context.PlacedDocs.Count == 0) return;

			if (!catalog.ContainsKey(PdfNames.Names))
			{
				catalog.Add(PdfNames.Names, null);
			}

			BeginObject(GetObjectNumber(PdfNames.Dests));
			BeginDictionary();
			WriteKey(PdfNames.Kids);
			BeginArray();
			foreach (IDocumentNode node in (context.PlacedDocs as System.Collections.IEnumerable))
			{
				if (node.Properties.Count == 0) continue;
				WriteReference(GetObjectNumber(node));
			}
			EndArray();
			EndDictionary();
			EndObject();

			foreach (IDocumentNode node in (context.PlacedDocs as System.Collections.IEnumerable))
			{
				if (node.Properties.Count == 0) continue;
				string first = "";
				string last = "";

				BeginObject(GetObjectNumber(node));
				BeginDictionary();
				WriteKey(PdfNames.Names);
				BeginArray();
				foreach (NamedAnchor anchor in node.Properties.Values)
				{
					PageLocation[] locations = context.Settings.MergeAnchors(anchor);
					// An anchor that resolves to no locations contributes nothing to the leaf.
					if (locations.Length <= 0) continue;

					VisitPatternParts(locations);
					foreach (PageLocation location in locations)
					{
						// The empty first value is treated as "unset". Example: names b, a, c
						// leave first as a and last as c. Last needs no special case because any
						// non-empty name compares greater than "".
						if (first == "")
						{
							first = location.Name;
						}
						else if (location.Name.CompareTo(first) < 0)
						{
							first = location.Name;
						}

						if (location.Name.CompareTo(last) > 0)
						{
							last = location.Name;
						}
					}
				}
				EndArray();
				WriteKey(PdfNames.Limits);
				BeginArray();
				WriteString(first);
				writer.WriteSpace();
				WriteString(last);
				EndArray();
				EndDictionary();
				EndObject();
			}
		}

		/// <summary>
		/// Writes each location as its name followed by [pageRef /FitR left bottom right top]. This
		/// fits the view to that rectangle on the page.
		/// </summary>
		protected override void VisitPatternParts(PageLocation[] locations)
		{
			foreach (PageLocation location in locations)
			{
				WriteString(location.Name);
				writer.WriteSpace();
				BeginArray();
				WriteReference(GetObjectNumber(location.Page));
				writer.Write(PdfNames.FitRect);
				writer.WriteSpace();
				writer.Write(new double[] { location.Position.Left, location.Position.Bottom, location.Position.Right, location.Position.Top });
				EndArray();
			}
		}

		/// <summary>
		/// Writes one Link annotation per element of page.DefaultLayer.Elements, the same list
		/// WritePage used for /Annots, so the numbers match. An ID attribute takes precedence and
		/// becomes a named /Dest. Otherwise a URI attribute becomes a /URI action, and with neither
		/// the link has no target.
		/// </summary>
		protected override void VisitPageItems(AltPage page, IList elements)
		{
			foreach (Destination link in page.DefaultLayer.Elements)
			{
				BeginObject(GetObjectNumber(link));
				BeginDictionary();
				WriteKey(PdfNames.type, PdfNames.Annot);
				WriteKey(PdfNames.Subtype, PdfNames.Link);
				WriteKey(PdfNames.Rect);
				writer.Write(link.Position.GetBounds());
				if (link.Attributes["ID"] != null)
				{
					WriteKey(PdfNames.dest);
					WriteString(link.Attributes["ID"] as string);
				}
				else if (link.Attributes["URI"] != null)
				{
					WriteKey(PdfNames.Action);
					BeginDictionary();
					WriteKey(PdfNames.ActionType, PdfNames.Uri);
					WriteKey(PdfNames.Uri);
					WriteString(link.Attributes["URI"] as string);
					EndDictionary();
				}

				EndDictionary();
				EndObject();
			}
		}

		/// <summary>
		/// Color-space objects are emitted by PdfResources.WriteResourceDictionary for each
		/// resource set, so nothing is written from this hook.
		/// </summary>
		protected override void VisitColorSpaces()
		{
		}

		/// <summary>
		/// Builds a chain of objects: a type 2 shading pattern, its shading, a type 3 stitching
		/// function, and one type 2 function per pair of adjacent stops. Example: stops at 0, 0.5
		/// and 1 give two sub-functions, /Bounds [0.5] and /Encode [0 1 0 1].
		/// </summary>
		protected override void VisitGradientColorSpace(GradientFill fill, ColorSpaceEntry entry)
		{
			GradientFill.GradientGeometry geometry = fill.ColorSpace as GradientFill.GradientGeometry;

			BeginObject(GetObjectNumber(entry));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Pattern);
			WriteKey(PdfNames.PatternType, 2);
			WriteKey(PdfNames.Matrix);
			BeginArray();
			writer.Write(geometry.Transform);
			EndArray();
			// A new Object is used only as a key, which gives the shading a number of its own.
			Object shading = new Object();
			WriteKey(PdfNames.Shading);
			WriteReference(GetObjectNumber(shading));
			EndDictionary();
			EndObject();

			BeginObject(GetObjectNumber(shading));
			BeginDictionary();
			// A Circle end point selects radial shading (type 3) with a start radius of 0. Any
			// other end point selects axial shading (type 2) along the start-to-end line.
			if (geometry.End is Circle)
			{
				WriteKey(PdfNames.ShadingType, 3);
				WriteKey(PdfNames.Coords);
				BeginArray();
				writer.Write(new double[] { geometry.Start.X, geometry.Start.Y, 0, geometry.End.X, geometry.End.Y, (geometry.End as Circle).Radius });
				EndArray();
			}
			else
			{
				WriteKey(PdfNames.ShadingType, 2);
				WriteKey(PdfNames.Coords);
				BeginArray();
				writer.Write(new double[] { geometry.Start.X, geometry.Start.Y, geometry.End.X, geometry.End.Y });
				EndArray();
			}

			IList stops = geometry.MergeStops();
			WriteKey(PdfNames.ColorSpace);
			writer.Write('/');
			// The shading color space is named after the first stop's Out color space with a slash
			// added, for example DeviceRGB becomes /DeviceRGB.
			writer.Write((stops[0] as GradientFill.GradientStop).Out.ColorSpace.Name);
			writer.WriteNewLine();

			WriteKey(PdfNames.Function);
			Object function = new Object();
			WriteReference(GetObjectNumber(function));
			EndDictionary();
			EndObject();

			BeginObject(GetObjectNumber(function));
			BeginDictionary();
			WriteKey(PdfNames.FunctionType, 3);
			WriteKey(PdfNames.Domain);
			BeginArray();
			writer.Write(new int[] { 0, 1 });
			EndArray();
			WriteKey(PdfNames.Functions);
			BeginArray();
			for (int index = 0; index < stops.Count - 1; index++)
			{
				WriteReference(GetObjectNumber(stops[index]));
			}
			EndArray();

			WriteKey(PdfNames.Bounds);
			BeginArray();
			// /Bounds lists only the inner stop positions. The outer edges come from /Domain [0
			// 1].
			for (int index = 1; index < stops.Count - 1; index++)
			{
				writer.Write((stops[index] as GradientFill.GradientStop).Position);
				writer.WriteSpace();
			}
			EndArray();

			WriteKey(PdfNames.Encode);
			BeginArray();
			for (int index = 0; index < stops.Count - 1; index++)
			{
				writer.Write(new int[] { 0, 1 });
			}
			EndArray();

			EndDictionary();
			EndObject();

			// Each sub-function is keyed by its starting stop. C0 comes from that stop's Out color
			// and C1 from the next stop's Color, and /N 1 makes the interpolation between them
			// linear.
			for (int index = 0; index < stops.Count - 1; index++)
			{

				BeginObject(GetObjectNumber(stops[index]));
				BeginDictionary();
				WriteKey(PdfNames.FunctionType, 2);
				WriteKey(PdfNames.Domain);
				BeginArray();
				writer.Write(new int[] { 0, 1 });
				EndArray();

				writer.Write(PdfNames.C0);
				BeginArray();
				writer.Write((stops[index] as GradientFill.GradientStop).Out.Components);
				EndArray();
				writer.Write(PdfNames.C1);
				BeginArray();
				writer.Write((stops[index + 1] as GradientFill.GradientStop).Color.Components);
				EndArray();
				WriteKey(PdfNames.ComponentCount, 1);


				EndDictionary();
				EndObject();
			}
		}

		/// <summary>
		/// If the profile file exists, writes its bytes as a stream with /N equal to the color's
		/// component count. It then writes the color-space array [/ICCBased ref] under the entry's
		/// number, with the FileStream object serving as the key for the profile's number. Any
		/// exception inside the block is caught and ignored.
		/// </summary>
		protected override void VisitIccColorSpace(IccColor color, ColorSpaceEntry entry, IDictionary cache)
		{
			IccColor.IccColorSpace colorSpace = color.ColorSpace as IccColor.IccColorSpace;
			try
			{
				if (File.Exists(colorSpace.Path))
				{
					FileStream fileStream = new FileStream(colorSpace.Path, FileMode.Open, FileAccess.Read);

					BeginObject(GetObjectNumber(fileStream));
					BeginDictionary();
					WriteKey(PdfNames.Length, fileStream.Length);
					WriteKey(PdfNames.ComponentCount, color.Components2.Length);
					EndDictionary();
					writer.Write(PdfSyntax.stream);
					writer.Write(fileStream);
					writer.Write(PdfSyntax.EndStreamToken);
					EndObject();

					fileStream.Close();

					BeginObject(GetObjectNumber(entry));
					BeginArray();
					writer.Write(PdfNames.IccBased);
					WriteReference(GetObjectNumber(fileStream));
					EndArray();
					EndObject();
				}
			}
			catch { };
		}

		/// <summary>
		/// Writes a colored tiling pattern with constant spacing that repeats every document-bounds
		/// width and height. Its content is written straight into the file through
		/// base.VisitEntries inside q/Q, with a resource set of its own. /Length is an indirect
		/// object because the byte count is only known after the content is written.
		/// </summary>
		protected override void VisitPatternColorSpace(PatternColor pattern, ColorSpaceEntry entry)
		{
			PatternColor.PatternColorSpace colorSpace = (PatternColor.PatternColorSpace)pattern.ColorSpace;

			BeginObject(GetObjectNumber(entry));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Pattern);
			WriteKey(PdfNames.Matrix);
			BeginArray();
			writer.Write(colorSpace.Transform);
			EndArray();
			WriteKey(PdfNames.PatternType, 1);
			WriteKey(PdfNames.PaintType, 1);
			WriteKey(PdfNames.TilingType, 1);
			WriteKey(PdfNames.XStep, colorSpace.Document.Bounds.Width);
			WriteKey(PdfNames.YStep, colorSpace.Document.Bounds.Height);
			WriteKey(PdfNames.Subtype, PdfNames.Form);
			WriteKey(PdfNames.BoundingBox);
			writer.Write(colorSpace.Document.Bounds);
			PdfResources outerResources = resources;
			// The pattern's content registers its resources in this new set. The outer set is
			// restored after its dictionary has been written.
			resources = new PdfResources(this);
			WriteKey(PdfNames.Resources);
			WriteReference(GetObjectNumber(resources));
			Object lengthObject = new Object();
			WriteKey(PdfNames.Length);
			WriteReference(GetObjectNumber(lengthObject));
			EndDictionary();
			writer.Write(PdfSyntax.stream);
			writer.Flush();
			long start = stream.Position;
			writer.Write("q\n");
			base.VisitEntries(colorSpace.Document.LevelValues);
			writer.Write("Q\n");
			writer.Flush();
			// Counts the bytes between "stream" and "endstream", including the q and Q lines.
			long length = stream.Position - start;
			writer.Write(PdfSyntax.EndStreamToken);
			EndObject();

			resources.WriteResourceDictionary();
			resources = outerResources;

			// The length object is written last, under the number that /Length already referenced.
			BeginObject(GetObjectNumber(lengthObject));
			writer.Write((double)length);
			writer.WriteNewLine();
			EndObject();
		}

		/// <summary>
		/// Writes a Separation color space only when the color has no entry in objects yet. It
		/// produces the array [/Separation /name alternate funcRef] and then a type 2 function that
		/// maps a tint from 0 to 1 onto the alternate space.
		/// </summary>
		protected override void VisitSpotColorSpace(SeparationColor color, ColorSpaceEntry entry)
		{
			if (!objects.ContainsKey(color))
			{
				BeginObject(GetObjectNumber(color));

				Object function = new Object();

				string name = color.SeparationName;

				// Trims the name, strips one surrounding single quote on each side, and escapes
				// spaces as the PDF name code #20. Example: 'Spot Blue' becomes Spot#20Blue.
				name = name.Trim();
				if (name.StartsWith("'")) name = name.Remove(0, 1);
				if (name.EndsWith("'")) name = name.Remove(name.Length - 1, 1);
				name = name.Replace(" ", "#20");

				if (color.ColorName == "#CMYK")
				{
					BeginArray();
					// WriteKey writes a name and a space, so here it places bare array elements
					// rather than dictionary keys.
					WriteKey(PdfNames.Separation);
					writer.Write("/" + name);
					WriteKey(PdfNames.DeviceCmyk);
					WriteReference(GetObjectNumber(function));
					EndArray();
				}
				else
				{
					BeginArray();
					WriteKey(PdfNames.Separation);
					writer.Write("/" + name);
					WriteKey(PdfNames.DeviceGray);
					WriteReference(GetObjectNumber(function));
					EndArray();
				}

				EndObject();

				BeginObject(GetObjectNumber(function));
				BeginDictionary();

				int componentCount;
				double[] c1;
				double[] c0;
				int[] range;
				int functionType;

				// With a CMYK alternate, tint 0 maps to no ink and tint 1 to the four components
				// of Components3, with a /Range pair for each output. Otherwise one gray output is
				// used, running from 0 to Components3[0].
				if (color.ColorName == "#CMYK")
				{
					componentCount = 1;
					c0 = new double[] { 0, 0, 0, 0 };
					c1 = new double[] { color.Components3[0], color.Components3[1], color.Components3[2], color.Components3[3] };
					functionType = 2;
					range = new int[] { 0, 1, 0, 1, 0, 1, 0, 1 };
				}
				else
				{
					componentCount = 1;
					c0 = new double[] { 0 };
					c1 = new double[] { color.Components3[0] };
					functionType = 2;
					range = new int[] { 0, 1 };
				}

				WriteKey(PdfNames.C0);
				BeginArray();
				writer.Write(c0);
				EndArray();
				WriteKey(PdfNames.C1);
				BeginArray();
				writer.Write(c1);
				EndArray();
				WriteKey(PdfNames.Range);
				BeginArray();
				writer.Write(range);
				EndArray();
				WriteKey(PdfNames.Domain);
				BeginArray();
				writer.Write(new int[] {0, 1});
				EndArray();

				WriteKey(PdfNames.ComponentCount);
				writer.Write(componentCount);
				WriteKey(PdfNames.FunctionType);
				writer.Write(functionType);

				EndDictionary();
				EndObject();
			}
		}

		/// <summary>
		/// Writes a form XObject in the same way as the tiling pattern. It swaps in its own
		/// resource set, streams the layer's content straight into the file inside q/Q, and records
		/// the byte count in an indirect /Length object written after the resource dictionary.
		/// </summary>
		protected override void VisitXObjectEntry(AltLayer form, ImageEntry entry)
		{
			PdfResources outerResources = resources;
			resources = new PdfResources(this);

			BeginObject(GetObjectNumber(form));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.XObject);
			WriteKey(PdfNames.Subtype, PdfNames.Form);
			WriteKey(PdfNames.BoundingBox);
			writer.Write(form.Bounds);

			WriteKey(PdfNames.Resources);
			WriteReference(GetObjectNumber(resources));
			Object lengthObject = new Object();
			WriteKey(PdfNames.Length);
			WriteReference(GetObjectNumber(lengthObject));
			EndDictionary();
			writer.Write(PdfSyntax.stream);
			writer.Flush();

			long startOfStream = stream.Position;
			writer.Write("q\n");
			base.VisitEntries(form.LevelValues);
			writer.Write("Q\n");
			writer.Flush();
			long length = stream.Position - startOfStream;
			writer.Write(PdfSyntax.EndStreamToken);
			EndObject();

			resources.WriteResourceDictionary();
			resources = outerResources;

			BeginObject(GetObjectNumber(lengthObject));
			writer.Write((double)length);
			writer.WriteNewLine();
			EndObject();
		}

		protected override void VisitImage(System.Drawing.Image image, ImageEntry entry)
		{
			// Non-Bitmap images are redrawn into a Bitmap of the same size, which supplies the
			// /Width and /Height values.
			Bitmap bitmap = null;
			if (image is Bitmap)
				bitmap = image as Bitmap;
			else
				bitmap = new Bitmap(image, image.Width, image.Height);

			BeginObject(GetObjectNumber(image));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.XObject);
			WriteKey(PdfNames.Subtype, PdfNames.image);
			WriteKey(PdfNames.Width, bitmap.Width);
			WriteKey(PdfNames.Height, bitmap.Height);
			WriteKey(PdfNames.ColorSpace, PdfNames.DeviceRgb);

			MemoryStream memoryStream = new MemoryStream();

			// Since PixelFormat.Undefined is zero, the comparison tests that the Indexed flag is
			// clear. Only a non-indexed JPEG is re-encoded here and marked /DCTDecode with its
			// byte length.
			if (image.RawFormat.Equals(ImageFormat.Jpeg) && (image.PixelFormat & PixelFormat.Indexed) == PixelFormat.Undefined)
			{
				WriteKey(PdfNames.Filter, PdfNames.DctDecode);
				image.Save(memoryStream, ImageFormat.Jpeg);
				memoryStream.Position = 0;
				WriteKey(PdfNames.Length, memoryStream.Length);
			}

			WriteKey(PdfNames.BitsPerComponent, 8);
			EndDictionary();
			writer.Write(PdfSyntax.stream);
			writer.Write(memoryStream);
			writer.Write(PdfSyntax.EndStreamToken);
			EndObject();
		}

		protected override void VisitGraphicsState(ImagePlacement placement, PictureEntry entry)
		{
		}

		/// <summary>
		/// Writes the object header and endobj with no body between them. This gives the group a
		/// file offset under its number.
		/// </summary>
		protected override void VisitGroup(OptionalContentGroup group, DocumentObjectEntry entry)
		{
			BeginObject(GetObjectNumber(group));
			EndObject();
		}

		protected void WriteOrderEntry(LayerOrder.Entry entry)
		{
		}

		/// <summary>
		/// Writes the optional-content properties object under the string key "OCGs", the same key
		/// WriteCatalog uses. /OCGs lists every key of documentObjectEntries, and the /D default
		/// configuration holds /Order when the document has layer entries, followed by /ON and /OFF
		/// lists split by each group's Show flag.
		/// </summary>
		protected override void VisitGroupIndex(IDictionary index)
		{
			Hashtable radioGroups = new Hashtable();
			ArrayList locked = new ArrayList();
			Hashtable states = new Hashtable();

			BeginObject(GetObjectNumber("OCGs"));
			BeginDictionary();
			WriteKey("OCGs");
			BeginArray();
			foreach (DictionaryEntry item in context.resources.documentObjectEntries)
			{
				WriteReference(GetObjectNumber(item.Key));
			}
			EndArray();
			WriteKey("/D");
			BeginDictionary();
			WriteKey("/Order");
			if (context.Layers.Entries.Count > 0)
			{
				BeginArray();
				foreach (LayerOrder.Entry entry in context.Layers.Entries)
				{
					WriteOrderEntry(entry);
				}
				EndArray();
			}
			if (radioGroups.Count > 0)
			{
				WriteKey("/RBGroups");
				BeginArray();
				foreach (OptionalContentGroupSet set in radioGroups.Keys)
				{
					BeginArray();
					foreach (OptionalContentGroup group in set)
					{
						WriteReference(GetObjectNumber(group));
					}
					EndArray();
				}
				EndArray();
			}

			WriteKey(PdfNames.On);
			BeginArray();
			foreach (DictionaryEntry state in states)
			{
				if (state.Key is OptionalContentGroup)
				{
					OptionalContentGroup group = state.Key as OptionalContentGroup;
					if (group.Show)
					{
						WriteReference(GetObjectNumber(state.Value));
					}
				}
			}
			EndArray();
			WriteKey(PdfNames.Off);
			BeginArray();
			foreach (DictionaryEntry state in states)
			{
				if (state.Key is OptionalContentGroup)
				{
					OptionalContentGroup group = state.Key as OptionalContentGroup;
					if (!group.Show)
					{
						WriteReference(GetObjectNumber(state.Value));
					}
				}
			}
			EndArray();
			if (locked.Count > 0)
			{
				WriteKey("/Locked");
				BeginArray();
				EndArray();
			}
			EndDictionary();

			EndDictionary();
			EndObject();

			base.VisitGroupIndex(index);
		}

		/// <summary>
		/// The first call with a key assigns nextObjectNumber and records both directions of the
		/// mapping. Later calls return the same number. Example: three new keys get 1, 2 and 3, and
		/// asking for the first key again returns 1.
		/// </summary>
		private int GetObjectNumber(Object key)
		{
			if (objects.Contains(key))
			{
				return ((ObjectEntry)objects[key]).number;
			}
			else
			{
				ObjectEntry entry = new ObjectEntry();
				entry.number = nextObjectNumber;
				entry.written = false;
				objects.Add(key, entry);
				objectsByNumber.Add(nextObjectNumber, key);
				nextObjectNumber++;
				return entry.number;
			}
		}

		/// <summary>
		/// The flush must come first so that Position includes every buffered byte. The number has
		/// to come from GetObjectNumber, because the entry is found through objectsByNumber.
		/// </summary>
		private void BeginObject(int number)
		{
			writer.Flush();
			ObjectEntry entry = objects[objectsByNumber[number]] as ObjectEntry;
			entry.offset = stream.Position;
			entry.written = true;
			writer.Write(number);
			writer.Write(PdfSyntax.ObjectStartToken);
		}

		private void EndObject()
		{
			writer.Write(PdfSyntax.EndObjectToken);
		}

		private void BeginDictionary()
		{
			writer.Write("<<");
		}

		/// <summary>
		/// The newline keeps each dictionary's closing delimiter on its own line end, ahead of
		/// "stream" or "endobj".
		/// </summary>
		private void EndDictionary()
		{
			writer.Write(">>");
			writer.WriteNewLine();
		}

		private void BeginArray()
		{
			writer.Write('[');
		}

		private void EndArray()
		{
			writer.Write(']');
		}

		private void BeginString()
		{
			writer.Write('(');
		}

		private void EndString()
		{
			writer.Write(')');
		}

		private void WriteKey(string key, string value)
		{
			writer.Write(key);
			writer.WriteSpace();
			writer.Write(value);
			writer.WriteNewLine();
		}

		private void WriteKey(string key)
		{
			writer.Write(key);
			writer.WriteSpace();
		}

		/// <summary>
		/// Integer values are passed to the writer as double.
		/// </summary>
		private void WriteKey(string key, long value)
		{
			writer.Write(key);
			writer.WriteSpace();
			writer.Write((double)value);
			writer.WriteNewLine();
		}

		private void WriteKey(string key, double value)
		{
			writer.Write(key);
			writer.WriteSpace();
			writer.Write(value);
			writer.WriteNewLine();
		}

		private void WriteKey(string key, Rectangle2 rect)
		{
			writer.Write(key);
			writer.WriteSpace();
			writer.Write(rect);
			writer.WriteNewLine();
		}

		/// <summary>
		/// Writes count operands, starting at position, then the operator. The position is shared
		/// with the caller through ref. Example: MoveTo at position 0 writes coords[0], coords[1]
		/// and "m", leaving position at 2.
		/// </summary>
		private void WriteOperation(string operation, ref int position, int count, double[] coords)
		{
			for (int index = 0; index < count; index++)
			{
				writer.Write(coords[position]);
				writer.WriteSpace();
				position = position + 1;
			}
			writer.Write(operation);
		}

		/// <summary>
		/// Walks the operations in order and consumes the flat Coords array through j. ArcTo uses
		/// four values as a moveto plus a lineto, RectTo uses four for re, CurveTo uses six and
		/// CloseFigure uses none. Operations without a case write nothing and consume no
		/// coordinates.
		/// </summary>
		private void Write(PathShape.PathData path)
		{
			if (path == null) return;
			int i, j = 0;

			for (i = 0; i < path.OpCount; i++)
			{
				switch (path.Operations[i])
				{
					case PathShape.PathOperation.EndPath:
					{
						break;
					}
					case PathShape.PathOperation.MoveTo:
					{
						WriteOperation(GraphicsOperators.MoveTo, ref j, 2, path.Coords);
						break;
					}
					case PathShape.PathOperation.LineTo:
					{
						WriteOperation(GraphicsOperators.LineTo, ref j, 2, path.Coords);
						break;
					}
					case PathShape.PathOperation.ArcTo:
					{
						WriteOperation(GraphicsOperators.MoveTo, ref j, 2, path.Coords);
						WriteOperation(GraphicsOperators.LineTo, ref j, 2, path.Coords);
						break;
					}
					case PathShape.PathOperation.RectTo:
					{
						WriteOperation(GraphicsOperators.AppendRectangle, ref j, 4, path.Coords);
						break;
					}
					case PathShape.PathOperation.CurveTo:
					{
						WriteOperation(GraphicsOperators.CurveTo, ref j, 6, path.Coords);
						break;
					}
					case PathShape.PathOperation.CloseFigure:
					{
						WriteOperation(GraphicsOperators.ClosePath, ref j, 0, path.Coords);
						break;
					}
					// Runs of PolyContinue after a PolyStart become consecutive linetos. The inner
					// loop advances i, so the outer loop does not visit them again.
					case PathShape.PathOperation.PolyStart:
					{
						WriteOperation(GraphicsOperators.LineTo, ref j, 2, path.Coords);
						while (i + 1 < path.OpCount && path.Operations[i + 1] == PathShape.PathOperation.PolyContinue)
						{
							i++;
							WriteOperation(GraphicsOperators.LineTo, ref j, 2, path.Coords);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Device colors write their components and then g, k or rg, and any space other than gray
		/// or CMYK falls to rg. Pattern and gradient spaces select /Pattern with cs and then the
		/// pattern name with scn. ICC spaces select their name with cs and then the components with
		/// scn. Each GetName call registers the resource in the current set.
		/// </summary>
		private void Write(ColorSpaceScope fill)
		{
			if (fill == null) return;

			IColor color = (IColor)fill.colorSpace.Resource;

			if (fill.colorSpace is ColorSpaceEntry.DeviceColorSpaceEntry)
			{
				writer.Write(color);
				switch (color.ColorSpace.Name)
				{
					case "DeviceGray":
					{
						writer.Write(GraphicsOperators.SetFillGray);
						break;
					}
					case "DeviceCMYK":
					{
						writer.Write(GraphicsOperators.SetFillCmyk);
						break;
					}
					default:
					{
						writer.Write(GraphicsOperators.SetFillRgb);
						break;
					}
				}
			}
			else
			{
				switch (color.ColorSpace.Name)
				{
					case "PatternCS":
					case "GradientCS":
					{
						writer.Write(PdfNames.Pattern);
						writer.WriteSpace();
						writer.Write(GraphicsOperators.SetFillColorSpace);
						writer.Write(resources.GetName(fill.colorSpace));
						writer.WriteSpace();
						writer.Write(GraphicsOperators.SetFillColor);
						break;
					}
					case "ICCBased":
					{
						writer.Write(resources.GetName(fill.colorSpace));
						writer.WriteSpace();
						writer.Write(GraphicsOperators.SetFillColorSpace);
						writer.Write(((IccColor)color).Components2);
						writer.Write(GraphicsOperators.SetFillColor);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Sets the stroke color the same way as Write(ColorSpaceScope), using the uppercase
		/// operators, then writes line state. Square caps become 2 (projecting), Round caps become
		/// 1 and everything else 0 (butt). Bevel joins become 2, Round joins 1, and Miter or
		/// MiterClipped 0.
		/// </summary>
		private void Write(StrokeStyle stroke)
		{
			if (stroke == null) return;

			IColor color = (IColor)stroke.Paint.Resource;

			if (stroke.Paint is ColorSpaceEntry.DeviceColorSpaceEntry)
			{
				writer.Write(color);
				switch (color.ColorSpace.Name)
				{
					case "DeviceGray":
					{
						writer.Write(GraphicsOperators.SetStrokeGray);
						break;
					}
					case "DeviceCMYK":
					{
						writer.Write(GraphicsOperators.SetStrokeCmyk);
						break;
					}
					default:
					{
						writer.Write(GraphicsOperators.SetStrokeRgb);
						break;
					}
				}
			}
			else
			{
				switch (color.ColorSpace.Name)
				{
					case "GradientCS":
					{
						writer.Write(PdfNames.Pattern);
						writer.WriteSpace();
						writer.Write(GraphicsOperators.SetStrokeColorSpace);
						writer.Write(resources.GetName(stroke.Paint));
						writer.WriteSpace();
						writer.Write(GraphicsOperators.SetStrokeColor);
						break;
					}
					case "ICCBased":
					{
						writer.Write(resources.GetName(stroke.Paint));
						writer.WriteSpace();
						writer.Write(GraphicsOperators.SetStrokeColorSpace);
						writer.Write(((IccColor)color).Components2);
						writer.Write(GraphicsOperators.SetStrokeColor);
						break;
					}
				}
			}
			writer.Write(stroke.Width);
			writer.WriteSpace();
			writer.Write(GraphicsOperators.SetLineWidth);
			switch (stroke.CapStyle)
			{
				case System.Drawing.Drawing2D.LineCap.Square:
				{
					writer.Write(2);
					break;
				}
				case System.Drawing.Drawing2D.LineCap.Round:
				{
					writer.Write(1);
					break;
				}
				default:
				{
					writer.Write(0);
					break;
				}
			}
			writer.WriteSpace();
			writer.Write(GraphicsOperators.SetLineCap);
			switch (stroke.JoinStyle)
			{
				case System.Drawing.Drawing2D.LineJoin.Bevel:
				{
					writer.Write(2);
					break;
				}
				case System.Drawing.Drawing2D.LineJoin.Round:
				{
					writer.Write(1);
					break;
				}
				case System.Drawing.Drawing2D.LineJoin.Miter:
				case System.Drawing.Drawing2D.LineJoin.MiterClipped:
				{
					writer.Write(0);
					break;
				}
			}
			writer.WriteSpace();
			writer.Write(GraphicsOperators.SetLineJoin);
			writer.Write(stroke.MiterLimit);
			writer.WriteSpace();
			writer.Write(GraphicsOperators.SetMiterLimit);

			// A null pattern is replaced in the StrokeStyle itself with {0}, which then writes "[]
			// 0 d", a solid line.
			if (stroke.DashPattern == null) stroke.DashPattern = new double[] { 0 };

			// Every element except the last goes inside the brackets, and the last becomes the
			// phase. Example: {3, 2, 0} writes "[3 2 ] 0 d".
			writer.Write('[');
			for (int i = 0; i < stroke.DashPattern.Length - 1; i++)
			{
				writer.Write(stroke.DashPattern[i]);
				writer.WriteSpace();
			}
			writer.Write("] ");
			writer.Write(stroke.DashPattern[stroke.DashPattern.Length - 1]);
			writer.WriteSpace();
			writer.Write(GraphicsOperators.SetDashPattern);
		}

		/// <summary>
		/// Writes all items at one level first, each with /Parent, /Prev and /Next links among its
		/// siblings and /First and /Last for its children. It then recurses into each item. The
		/// numbers are reserved through references, so this write order is not a problem.
		/// </summary>
		private void WriteBookmarks(Bookmark parent)
		{
			if (parent.Items.Count == 0) return;
			int i;

			for (i = 0; i < parent.Items.Count; i++)
			{
				Bookmark bookmark = (Bookmark)parent.Items[i];
				BeginObject(GetObjectNumber(parent.Items[i]));
				BeginDictionary();
				WriteKey(PdfNames.Title);
				WriteString(bookmark.Title);
				if (bookmark.Target != null)
				{
					if (bookmark.Target.Attributes["ID"] != null)
					{
						WriteKey(PdfNames.dest);
						WriteString(bookmark.Target.Attributes["ID"] as string);
					}
					else if (bookmark.Target.Attributes["URI"] != null)
					{
						WriteKey(PdfNames.Action);
						BeginDictionary();
						WriteKey(PdfNames.ActionType, PdfNames.Uri);
						WriteKey(PdfNames.Uri);
						WriteString(bookmark.Target.Attributes["URI"] as string);
						EndDictionary();
					}
				}
				WriteKey(PdfNames.Parent);
				WriteReference(GetObjectNumber(parent));
				if (i != 0)
				{
					WriteKey(PdfNames.Previous);
					WriteReference(GetObjectNumber(parent.Items[i - 1]));
				}
				if (i != parent.Items.Count - 1)
				{
					WriteKey(PdfNames.Next);
					WriteReference(GetObjectNumber(parent.Items[i + 1]));
				}
				if (bookmark.Items.Count != 0)
				{
					WriteKey(PdfNames.First);
					WriteReference(GetObjectNumber((parent.Items[i] as Bookmark).Items[0]));
					WriteKey(PdfNames.Last);
					WriteReference(GetObjectNumber((parent.Items[i] as Bookmark).Items[(parent.Items[i] as Bookmark).Items.Count - 1]));
				}
				if (bookmark.Color != null)
				{
					WriteKey(PdfNames.Color);
					BeginArray();
					writer.Write(new double[] { (parent.Items[i] as Bookmark).Color.ToRgb().Red, (parent.Items[i] as Bookmark).Color.ToRgb().Green, (parent.Items[i] as Bookmark).Color.ToRgb().Blue });
					EndArray();
				}
				// /F takes the outline flag bits 1 for italic and 2 for bold, so BoldItalic writes
				// 3. Any other style omits /F.
				switch (bookmark.Style2)
				{
					case Bookmark.Style.Italic:
					{
						WriteKey(PdfNames.FontFlags, 1);
						break;
					}
					case Bookmark.Style.Bold:
					{
						WriteKey(PdfNames.FontFlags, 2);
						break;
					}
					case Bookmark.Style.BoldItalic:
					{
						WriteKey(PdfNames.FontFlags, 3);
						break;
					}
				}
				EndDictionary();
				EndObject();
			}

			for (i = 0; i < parent.Items.Count; i++)
			{
				WriteBookmarks(parent.Items[i] as Bookmark);
			}
		}

		/// <summary>
		/// Turns glyph cursors into text operators. Flag bits select state changes: 64 sets
		/// character spacing from OriginY, 8 changes size, 4 changes font, 32 queues a kerning
		/// adjustment from OriginX, 16 sets rise from Advance and 128 sets word spacing. Before
		/// each state operator, pending text is flushed so that the change applies only to later
		/// glyphs.
		/// </summary>
		private void Write(TextShape.GlyphRun glyphs)
		{
			string operation = TextOperators.ShowTextString;
			string fontName = "";
			double size = 0;
			double adjustment = 0;
			StringBuilder text = new StringBuilder();
			PdfContentWriter buffer = new PdfContentWriter();
			bool handled = false;

			foreach (TextShape.GlyphRun.Cursor cursor in glyphs)
			{
				if (((cursor.flags & 64) != 0) && (cursor.OriginY != 0))
				{
					FlushText(buffer, text);
					FlushTextOperation(buffer, ref operation);
					writer.Write(cursor.OriginY);
					writer.WriteSpace();
					writer.Write(TextOperators.SetCharacterSpacing);
					handled = true;
				}
				if ((cursor.flags & 8) != 0)
				{
					FlushText(buffer, text);
					FlushTextOperation(buffer, ref operation);
					size = cursor.Size;
					if (fontName != "")
					{
						writer.Write(fontName);
						writer.WriteSpace();
						writer.Write(size);
						writer.WriteSpace();
						writer.Write(TextOperators.SetFont);
					}
					handled = true;
				}
				if ((cursor.flags & 4) != 0)
				{
					FlushText(buffer, text);
					FlushTextOperation(buffer, ref operation);
					// The font name is emitted with the most recent size from a flag-8 cursor,
					// which is 0 if none has been seen yet.
					fontName = resources.GetName((IFont)cursor.Font.Resource);
					writer.Write(fontName);
					writer.WriteSpace();
					writer.Write(size);
					writer.WriteSpace();
					writer.Write(TextOperators.SetFont);
					fontName = "";
					handled = true;
				}
				// The adjustment is held back and the operator switches to TJ, so the value ends
				// up inside the array between two strings.
				if ((cursor.flags & 32) != 0)
				{
					if (cursor.OriginX != 0)
					{
						FlushText(buffer, text);
						adjustment = cursor.OriginX;
						operation = TextOperators.ShowTextArray;
					}
					handled = true;
				}
				if ((cursor.flags & 16) != 0)
				{
					if (cursor.Advance != 0)
					{
						FlushText(buffer, text);
						FlushTextOperation(buffer, ref operation);
						writer.Write(cursor.Advance);
						writer.WriteSpace();
						writer.Write(TextOperators.SetRise);
					}
					handled = true;
				}
				if ((cursor.flags & 128) != 0)
				{
					if (cursor.Spacing != 0)
					{
						FlushText(buffer, text);
						FlushTextOperation(buffer, ref operation);
						writer.Write(cursor.Spacing);
						writer.WriteSpace();
						writer.Write(TextOperators.SetWordSpacing);
					}
					handled = true;
				}
				// A cursor with flag 2, or with none of the handled flags, contributes a glyph.
				// Its GlyphIndex is cast to a char and used as a character code in the string.
				if (((cursor.flags & 2) != 0) || (!handled))
				{
					// The queued adjustment is emitted only when a new string starts. Example: A
					// and B, then an adjustment of -120, then C produces [(AB) -120 (C)] TJ.
					if (text.Length == 0)
					{
						FlushAdjustment(buffer, ref adjustment);
					}
					text.Append((char)cursor.GlyphIndex);
				}
				handled = false;
			}

			FlushText(buffer, text);
			FlushTextOperation(buffer, ref operation);
		}

		/// <summary>
		/// Moves the pending characters into the buffer as a literal string and empties the
		/// builder. It does nothing when no characters are pending.
		/// </summary>
		private void FlushText(PdfContentWriter buffer, StringBuilder text)
		{
			if (text.Length == 0) return;
			buffer.Write('(');
			buffer.Write(text.ToString());
			text.Length = 0;
			buffer.Write(')');
		}

		/// <summary>
		/// An adjustment that would come before any string in the buffer is dropped. The value is
		/// reset to 0 in every case.
		/// </summary>
		private void FlushAdjustment(PdfContentWriter buffer, ref double adjustment)
		{
			if (adjustment == 0) return;
			if (buffer.Length != 0)
				buffer.Write((double)adjustment);
			adjustment = 0;
		}

		private void WriteString(string text)
		{
			BeginString();
			writer.Write(text);
			EndString();
		}

		/// <summary>
		/// Writes the buffered strings followed by the operator, wrapping them in brackets when the
		/// operator is TJ. The operator then goes back to Tj, so each adjustment affects only one
		/// operation. An empty buffer writes nothing and leaves the operation unchanged.
		/// </summary>
		private void FlushTextOperation(PdfContentWriter buffer, ref string operation)
		{
			if (buffer.Length == 0) return;

			if (operation == TextOperators.ShowTextArray)
			{
				BeginArray();
				writer.Write(buffer.Bytes);
				EndArray();
			}
			else
			{
				writer.Write(buffer.Bytes);
			}
			buffer.Clear();
			writer.Write(operation);
			operation = TextOperators.ShowTextString;
		}

		private void WriteReference(int id)
		{
			writer.Write(id);
			writer.Write(PdfSyntax.ReferenceToken);
		}

		/// <summary>
		/// The catalog table is its own object key. /Outlines appears only after VisitItems has
		/// run. /Names appears when attachments or destinations added the marker, and each
		/// sub-entry depends on its string key already having a number.
		/// </summary>
		private void WriteCatalog()
		{
			BeginObject(GetObjectNumber(catalog));
			BeginDictionary();
			WriteKey(PdfNames.type, PdfNames.Catalog);
			WriteKey(PdfNames.Pages);
			WriteReference(GetObjectNumber(catalog[PdfNames.Pages]));
			if (catalog.ContainsKey(PdfNames.Outlines))
			{
				WriteKey(PdfNames.Outlines);
				WriteReference(GetObjectNumber(catalog[PdfNames.Outlines]));
			}
			if (catalog.ContainsKey(PdfNames.Names))
			{
				WriteKey(PdfNames.Names);
				BeginDictionary();
				if (objects.ContainsKey(PdfNames.Dests))
				{
					WriteKey(PdfNames.Dests);
					WriteReference(GetObjectNumber(PdfNames.Dests));
				}
				if (objects.ContainsKey(PdfNames.EmbeddedFiles))
				{
					WriteKey(PdfNames.EmbeddedFiles);
					WriteReference(GetObjectNumber(PdfNames.EmbeddedFiles));
				}
				EndDictionary();
			}
			if (catalog.ContainsKey(PdfNames.OcProperties))
			{
				WriteKey(PdfNames.OcProperties);
				WriteReference(GetObjectNumber("OCGs"));
			}
			EndDictionary();
			EndObject();
		}

		/// <summary>
		/// Lists object 0 as the free head with generation 65535, then every reserved number in
		/// order with a zero-padded offset and generation. Example: offset 1234 becomes "0000001234
		/// 00000 n". The size objects.Count + 1 matches that loop because numbers run contiguously
		/// from 1.
		/// </summary>
		private void WriteCrossReference()
		{
			writer.Flush();
			long xrefPosition = stream.Position;

			writer.Write(PdfSyntax.XrefToken);
			writer.Write("0 ");
			writer.Write(objects.Count + 1);
			writer.WriteNewLine();
			writer.Write(string.Format("{0:D10}", 0));
			writer.WriteSpace();
			writer.Write(string.Format("{0:D5}", 65535));
			writer.WriteSpace();
			writer.Write('f');
			writer.WriteSpace();
			writer.WriteNewLine();

			for (int number = 1; number <= objectsByNumber.Count; number++)
			{
				ObjectEntry entry = objects[objectsByNumber[number]] as ObjectEntry;
				writer.Write(string.Format("{0:D10}", entry.offset));
				writer.WriteSpace();
				writer.Write(string.Format("{0:D5}", 0));
				writer.WriteSpace();
				writer.Write('n');
				writer.WriteSpace();
				writer.WriteNewLine();
			}
			WriteTrailer();

			writer.Write(PdfSyntax.StartXrefToken);
			// startxref gives the byte offset of the "xref" keyword, which was captured after the
			// flush above.
			writer.Write((double)xrefPosition);
			writer.WriteNewLine();
		}

		private void WriteTrailer()
		{
			writer.Write(PdfSyntax.TrailerToken);
			BeginDictionary();
			// /Size is one more than the highest object number, which counts the free entry 0.
			WriteKey(PdfNames.Size, nextObjectNumber);
			WriteKey(PdfNames.Root);
			WriteReference(GetObjectNumber(catalog));
			EndDictionary();
		}
	}
}
