/*
 * Collects pages, fonts, images, links and layer definitions while a document is drawn, and turns
 * them into a PDF file when Save runs. Drawing code asks GetPropertyObject for an indirect object
 * per resource category and key, so that object can be referenced before its content exists. Save
 * later fills those placeholders and then writes fonts, pages with link annotations, named
 * destinations, outlines, optional content, attachments and metadata, in that order. A conformance
 * handler created in the constructor decides whether annotations, outlines, layers, attachments
 * and encryption are written. The resourceTables map, shared by the drawing side and Save, is the
 * main state that ties these steps together.
 */
using System;
using System.Collections;
using System.IO;
using Dalronia.Core;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Fonts2;
using Dalronia.Fonts;
using Dalronia.Pdf;

namespace Dalronia.Drawing.Document.PDF
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using FontInfo = Dalronia.Drawing.Fonts2.FontInfo;
	using Source = Dalronia.Core.Source;
	using LaunchParameters = Dalronia.Pdf.LaunchOptions;
	using LaunchOperation = Dalronia.Pdf.ActionOperation;
	using StandardEncryption = Dalronia.Pdf.StandardSecurityHandler;
	using EmbeddedFont = Dalronia.Pdf.EmbeddedFont;
	internal class PdfDocumentWriter : DocumentContext
	{
		/// <summary>
		/// Conformance handler built from this writer. Its flags decide which optional PDF features
		/// Save emits, and it also filters the encryption settings and adjusts page boxes and
		/// document info.
		/// </summary>
		internal ConformanceHandler     exporter;
		protected PdfSpacing            pageMode;
		protected bool                  fontsPrepared;

		protected Dalronia.Pdf.Document  document;
		protected ProgressTracker       sourceContext;
		protected PdfExportOptions      outputOptions;

		/// <summary>
		/// Maps each System.Drawing.Image to an ArrayList of ImageLinkEntry values, so one image
		/// can keep several indirect objects, one for each stored width and height.
		/// </summary>
		protected Hashtable             imageLinks = new Hashtable();
		/// <summary>
		/// Two-level map: a category name such as "Font" or "Properties" leads to a Hashtable from
		/// resource key to its PdfIndirectObject. Save reads the "Font" and "Properties" tables to
		/// fill in the objects handed out earlier.
		/// </summary>
		protected Hashtable             resourceTables = new Hashtable();
		/// <summary>
		/// Keys are font file paths. ApplyFontResource builds no subset for a font whose path is
		/// present here.
		/// </summary>
		internal  Hashtable             fontPaths = new Hashtable();

		public PdfDocumentWriter(
			ProgressTracker         uiPrg, 
			ConfigNode              config, 
			DocumentMerger          merger)
			: base(null, merger)
		{
			sourceContext = uiPrg;
			Dalronia.Dom.Nodes.NodeRegistry.Init();
			document = PdfFactory.CreateDocument("", DocumentOpenMode.Create);

			// The options must be read before the FontProvider is built, because its arguments
			// come from them through OutputOptions.
			outputOptions        = config.GetChild("pdf-output") as PdfExportOptions;

			// The handler receives this writer, then prepares its options and adds its output
			// intent to the catalog before any fonts or pages exist.
			exporter             = ConformanceHandler.Create(this);
			exporter.PrepareOptions(uiPrg);
			exporter.ApplyOutputIntent(document.Catalog, uiPrg);

			// Subsetting is requested only when system fonts are also embedded: MakeSubsets true
			// with EmbedSystemFonts false passes false.
			Resources             = new FontProvider((FontMatcher)null, this.OutputOptions.Type1Fonts, !this.OutputOptions.OnlyType1Fonts, this.OutputOptions.EmbedSystemFonts, this.OutputOptions.MakeSubsets && this.OutputOptions.EmbedSystemFonts, uiPrg, config);

			if (exporter.SupportsPdfInput)
				attachments.Add(new PdfDocument.PdfFormat());

			// With OnlyType1Fonts the font list is emptied instead of loaded from config. Only the
			// Type 1 items added below, when Type1Fonts is set, then remain.
			if (outputOptions.OnlyType1Fonts)
			{
				Resources.Fonts.Clear(true);
			}
			else
			{
				Resources.Fonts.Load(config);
			}
			// The attachments, including the PDF format entry added above when the handler
			// supports PDF input, join the provider's resource list.
			Resources.resourceList.AddRange(attachments);

			if (outputOptions.Type1Fonts)
			{
				FontConfig imgFontConfig = config.GetChild("font") as FontConfig;

				System.Collections.ArrayList arr = new ArrayList();
				// Adds one FontItem for each glyph code from 0 through 13, and all of them share
				// the settings of the font config node.
				for (int i=0; i<14; ++i)
				{
					arr.Add(new Dalronia.Drawing.Documents.PDF.FontItem((Dalronia.Drawing.Documents.PDF.PdfGlyphCode)i, imgFontConfig.Settings));
				}
				Resources.Fonts.AddRange(arr);
			}

			// Every font the provider is asked for passes through ShouldIncludeItem.
			Resources.FontRequested += new NodePredicate(ShouldIncludeItem);
		}

		/// <summary>
		/// Fills the placeholder indirect object that fontTable holds for xobj with the real PDF
		/// font. A Type1Font maps to a standard font whose name is BaseName upper-cased with
		/// hyphens turned into underscores, so "Times-Roman" becomes "TIMES_ROMAN". TrueType and
		/// OpenType font files are written through FontWriter and added to the document resources;
		/// when embedded, their font data is attached too. For a DecoratedFont only its parent is
		/// processed, and only when the parent has no entry in the table yet.
		/// </summary>
		protected virtual void ApplyFontResource(IFont xobj, Hashtable fontTable)
		{
			if (xobj is Dalronia.Drawing.Documents.PDF.Type1Font)
			{
				Dalronia.Drawing.Documents.PDF.Type1Font xobjFD = (Dalronia.Drawing.Documents.PDF.Type1Font)xobj;
				Dalronia.Pdf.Font pdfFont = StandardFonts.Create(document, xobjFD.BaseName.ToUpper().Replace("-","_"));
				((PdfIndirectObject)fontTable[xobj]).Direct = pdfFont.Value;
                return;
			}
			if (xobj is FontFile)
			{
				FontFile xfc = (FontFile)xobj;

                Dalronia.Pdf.Font pdfFont;
				// The format name from the metrics object picks the TrueType or the OpenType
				// branch; any other name writes nothing.
				string pdfFontType = (xfc.Metrics as FontFile2).FormatName;
				if (pdfFontType == "TrueType")
				{
					TrueTypeFont ttFont = (xfc.Metrics as FontFile2).GetTrueTypeFont();
					string subsetFontName = "";

					// A subset is built only when the font is marked as a subset and its path is
					// not in fontPaths; otherwise subsetFontName stays empty.
					if (xfc.IsSubset && !fontPaths.ContainsKey(xfc.Path))
					{
						subsetFontName = ttFont.CreateSubset(xfc.GlyphIndexMap);
					}
					// An empty result means no subset prefix, so the name is the description with
					// its spaces removed. Otherwise the subset tag is joined to it with a plus
					// sign: tag "ABCDEF" and description "My Font" give "ABCDEF+MyFont".
					if (subsetFontName.Length == 0)
					{
						subsetFontName = xfc.Description.Replace(" ", "");
					}
					else
					{
						subsetFontName = subsetFontName + "+" + xobj.Description.Replace(" ", "");
					}
					// Setting the placeholder's Direct value to the written font makes every
					// reference already handed out through GetPropertyObject point at this font.
					pdfFont = FontWriter.WriteTrueType(this, xfc, subsetFontName);
                    ((PdfIndirectObject)fontTable[xobj]).Direct = pdfFont.Value;
					document.Resources.Add(pdfFont);
					
					// The font data written by ttFont passes through an in-memory stream into the
					// embedded font object.
					if (xfc.IsEmbedded)
					{
						System.IO.Stream fontStream = new System.IO.MemoryStream();
						ttFont.WriteToStream(fontStream);

						(pdfFont as EmbeddedFont).SetTrueTypeData(fontStream);
					}
				}
				// Same steps as the TrueType branch, using the OpenType subset index and the
				// OpenType font data.
				if (pdfFontType == "OpenType")
				{
					OpenTypeFont otFont = (xfc.Metrics as FontFile2).GetOpenTypeFont();
					string subsetFontName = "";

					if (xfc.IsSubset && !fontPaths.ContainsKey(xfc.Path))
					{
						subsetFontName = otFont.BuildSubsetIndex(xfc.GlyphIndexMap);
					}
					if (subsetFontName.Length == 0)
					{
						subsetFontName = xfc.Description.Replace(" ", "");
					}
					else
					{
						subsetFontName = subsetFontName + "+" + xobj.Description.Replace(" ", "");
					}
					pdfFont = FontWriter.WriteOpenType(this, xfc, subsetFontName);
					((PdfIndirectObject)fontTable[xobj]).Direct = pdfFont.Value;
					document.Resources.Add(pdfFont);
					
					if (xfc.IsEmbedded)
					{
						System.IO.Stream fontStream = new System.IO.MemoryStream();
						otFont.WriteFontData(fontStream);

						(pdfFont as EmbeddedFont).SetOpenTypeData(fontStream);
					}
				}
			}
			else if (xobj is DecoratedFont)
			{
				DecoratedFont xobjGlyph = xobj as DecoratedFont;
				// GetPropertyObject keys decorated variants by their parent, so only the parent
				// needs a real font object.
				if (!fontTable.ContainsKey(xobjGlyph.Parent))
				{
					ApplyFontResource(xobjGlyph.Parent, fontTable);
				}
			}
		}

		public override ProgressTracker Tracker
		{
			get { return sourceContext; }
		}

		/// <summary>
		/// Filter attached to the provider's FontRequested event. FontItem entries pass only when
		/// Type1Fonts is on. With EmbedSystemFontsAlways, any other font passes only when its
		/// cached info is valid. Everything else passes.
		/// </summary>
		public bool ShouldIncludeItem(FontInfo xobj)
		{
			if (xobj is Dalronia.Drawing.Documents.PDF.FontItem)
			{
				if (!outputOptions.Type1Fonts)
				{
					return false;
				}
			}
			else if (outputOptions.EmbedSystemFontsAlways)
			{
				CachedFontInfo img = (CachedFontInfo)xobj;
				return img.IsValid;
			}
			return true;
		}


		public PdfExportOptions OutputOptions
		{
			get { return outputOptions; }
		}

		public PdfSpacing PageMode
		{
			get { return pageMode; }
			set { pageMode = value; }
		}


		/// <summary>
		/// Shorthand that always creates a missing table or object.
		/// </summary>
		public PdfIndirectObject GetPropertyObject(string n, object obj)
		{
			return GetPropertyObject(n, obj, true);
		}

		/// <summary>
		/// Returns the indirect object for obj in category n. When doAdd is true it creates the
		/// category table and an empty indirect object on demand. With doAdd false it returns null
		/// instead of creating anything, which Save uses where it must not add new layers. A
		/// DecoratedFont is replaced by its parent, so all variants of one font share one object.
		/// </summary>
		public PdfIndirectObject GetPropertyObject(string n, object obj, bool doAdd)
		{
			Hashtable table = resourceTables[n] as Hashtable;
			if (table == null)
			{
				if (doAdd)
				{
					resourceTables[n] = (table = new Hashtable());
				}
				else
				{
					return null;
				}
			}
			
			if (obj is DecoratedFont)
				obj = (obj as DecoratedFont).Parent;

			PdfIndirectObject po = table[obj] as PdfIndirectObject;
			if (po == null)
			{
				if (doAdd)
				{
					table[obj] = (po = document.IndirectObjects.Add());
                }
			}

            return po;
		}

		/// <summary>
		/// Stores a caller-built object under the same keying rules as GetPropertyObject, and
		/// replaces any existing entry.
		/// </summary>
		public void SetPropertyObject(string n, object obj, PdfIndirectObject po)
		{
			Hashtable table = resourceTables[n] as Hashtable;
			if (table == null)
			{
				resourceTables[n] = (table = new Hashtable());
			}

			if (obj is DecoratedFont)
				obj = (obj as DecoratedFont).Parent;

			table[obj] = po;
		}

		/** @return the underlying PDF document object */
		public Dalronia.Pdf.Document Document
		{
			get { return document; }
		}

		/// <summary>
		/// Returns the first stored object for img whose recorded size is strictly larger than both
		/// w and h, or null. With an entry of 100 by 50, a request for 80 by 40 matches, but 100 by
		/// 40 does not, because 100 is not greater than 100.
		/// </summary>
		public PdfIndirectObject FindImageLink(System.Drawing.Image img, double w, double h)
		{
			ArrayList arr = imageLinks[img] as ArrayList;
			if (arr != null)
			{
				foreach (ImageLinkEntry cur in arr)
				{
					if ((cur.X > w) && (cur.Y > h))
					{
						return cur.Target;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Appends a new entry even when one of the same size exists; FindImageLink then returns
		/// the earliest match.
		/// </summary>
		public void AddImageLink(System.Drawing.Image img, double w, double h, PdfIndirectObject po)
		{
			ArrayList list = imageLinks[img] as ArrayList;
			if (list == null)
			{
				imageLinks[img] = (list = new ArrayList());
			}

			ImageLinkEntry item = new ImageLinkEntry();
			item.X = w;
			item.Y = h;
			item.Target = po;
			list.Add(item);
		}

		private PdfIndirectObject calRgbColorSpace;

		/// <summary>
		/// Built once on first access and then cached as an indirect object. The array holds the
		/// name CalRGB and a dictionary with WhitePoint, per-channel Gamma and a nine-value Matrix,
		/// which PDF reads as a three by three matrix.
		/// </summary>
		public PdfIndirectObject CalRgbColorSpace
		{
			get
			{
				if (calRgbColorSpace == null)
				{
					PdfArray arr = PdfFactory.CreateArray();
					arr.Add(PdfFactory.CreateName("CalRGB"));
					PdfDictionary dic = PdfFactory.CreateDictionary();
					
					dic["WhitePoint"] = Dalronia.Pdf.PDF.FromValue(new double[] { 0.95045, 1.00000, 1.08905 });

					dic["Gamma"] = Dalronia.Pdf.PDF.FromValue(new double[] { 2.2, 2.2, 2.2 });
					double[] matrix = new double[9] { 0.4124, 0.2126, 0.0193, 0.3576, 0.7152, 0.1192, 0.1805, 0.0722, 0.9505 };
					dic["Matrix"] = Dalronia.Pdf.PDF.FromValue(matrix);

					arr.Add(dic);

					calRgbColorSpace = document.IndirectObjects.Add(arr);
				}
				return calRgbColorSpace;
			}
		}

		/// <summary>
		/// When reset is true, every Set flag on the base style and its Text part is cleared, so
		/// none of those properties count as set. Otherwise the base style is returned unchanged.
		/// </summary>
		public override PenStyle CreateStrokeStyle(bool reset)
		{
			PenStyle conf = base.CreateStrokeStyle(reset);
			if (reset)
			{
				conf.StrokeSet = conf.LineCapSet = conf.DashArraySet = conf.LineJoinSet =
					conf.WidthSet = conf.MiterLimitSet = conf.FillSet = false;
				conf.Text.RenderModeSet = conf.Text.FontSet = conf.Text.CharSpacingSet = 
					conf.Text.HorizontalScaleSet = conf.Text.SizeSet = conf.Text.WordSpacingSet = 
					conf.Text.RiseSet = false;
			}
			return conf;
		}

		/// <summary>
		/// Form pages go into pageObjects rather than pageList, and pageList is the list Save walks
		/// to create document pages.
		/// </summary>
		public override Page2 CreatePage(Rectangle2 cfg)
		{
			PdfFormBuilder result = new PdfFormBuilder(this, cfg);
			pageObjects.Add(result);
			return result;
		}

		/// <summary>
		/// The new renderer's number is the count of pages before it, so numbering starts at 0 and
		/// the third page gets 2. Save writes pages in pageList order.
		/// </summary>
		public override PageBase AddPage(Rectangle2 cfg)
		{
			PdfPageRenderer result = new PdfPageRenderer(this, pageList.Count, cfg);
			pageList.Add(result);
			return result;
		}

		/// <summary>
		/// Throws for a document with no pages, then finalizes page sources and deferred work.
		/// Unless fontsPrepared is set, it builds fonts, pages, annotations, destinations,
		/// outlines, optional content, attachments, metadata and the page mode. The encryption
		/// settings pass through the handler first; the document is then written with a %PDF-1.3
		/// header, and it is encrypted only when the remaining settings report IsProtected.
		/// </summary>
		public override void Save(Stream stream, string path, DocumentEncryption encryption, bool optimizeScans)
		{
			if (pageList.Count == 0)
			{
				throw new Error("Can not save empty PDF document.", (object)null);
			}
			foreach (PageOutput curFnt in sources)
			{
				curFnt.MarkPhysicalPageCount();
			}
			FlushDeferred(true);
			
			// Each key of the Font table gets its real font object before any page is written.
			if (!fontsPrepared)
			{
				Hashtable fTable = resourceTables["Font"] as Hashtable;
				if (fTable != null)
				{
					foreach (IFont font in fTable.Keys)
					{
						ApplyFontResource(font, fTable);
					}
				}

				foreach (PdfPageRenderer page in pageList)
				{
					// A document page is created for each renderer in order, filled with its
					// content, and given page boxes by the handler using the renderer's page
					// number.
					Dalronia.Pdf.Page curPg = document.Writer.Add();
					page.WritePage(curPg, false);
					this.exporter.ApplyPageBoxes(curPg.Dictionary, page.PageNumber);
					if (exporter.AllowsLayers)
					{
						// Destinations are sorted first, so annotations are added in their sort
						// order.
						ArrayList links = page.CollectDestinations();
						links.Sort();
						foreach (ResolvedDestination link in links)
						{
							// A link with neither a named destination nor a URI (e.g. a GoTo link of a
							// placed PDF) has no target the annotation can name, so it is left out.
							if (link.Attributes["ID"] == null && link.Attributes["URI"] == null) continue;
							LinkAnnotation annot = LinkAnnotation.Create(link.Position);
							annot.Flags = Annotation.AnnotationFlags.Print;
							// A named destination wins over a URI when both are set.
							if (link.Attributes["ID"] != null)
							{
								annot.Dictionary["Dest"] = Dalronia.Pdf.PDF.FromValue(link.Attributes["ID"]);
							}
							else
							{
								try
								{
									// A file URI becomes a launch action that opens the file, and
									// any other URI becomes a URI action. A string the Uri class
									// cannot parse still becomes a URI action with the raw text.
									Uri uri = new Uri((string)link.Attributes["URI"]);
									if (uri.IsFile)
									{
										LaunchParameters launch = new LaunchParameters(PdfFactory.CreateDictionary());
										launch.operation = LaunchOperation.Open;
										launch.FileName = (string)link.Attributes["URI"];
										annot.Action = LaunchAction.Create(false, (string)link.Attributes["URI"], launch);
									}
									else
									{
										annot.Action = UriAction.Create(false, (string)link.Attributes["URI"]);
									}
								}
								catch (UriFormatException)
								{
									annot.Action = UriAction.Create(false, link.Attributes["URI"] as string);
								}
							}
							annot.Dictionary["H"] = (PdfObject)Dalronia.Pdf.PDF.Name("I");
							annot.Border.Width = 0d;
							curPg.Annotations.Add(annot);
						}
					}
				}

				// Each anchor of a placed document can resolve to several page locations. Each
				// location becomes a named destination that fits the page width at the anchor's
				// top and is stored under its name; a page lookup that yields no destination is
				// skipped.
				foreach (IDocumentNode dest in placedDocs)
				{
					foreach (NamedAnchor entry in dest.Properties.Values)
					{
						PageLocation[] dests = Settings.MergeAnchors(entry);
						foreach (PageLocation destination in dests)
						{
							ExplicitDestination anchorDestination = ExplicitDestination.Create(document.Writer[destination.Page.PageNumber]);
							if (anchorDestination != null)
							{
								anchorDestination.Mode = DestinationFit.Horizontal;
								anchorDestination.Top = destination.Position.Top;
								this.document.Pages.NamedDestinations[destination.Name] = anchorDestination;
							}
						}
					}
				}

				Bookmark o = Settings.BuildBookmarks(this);
				// The outline tree is written only when bookmarks exist and the handler allows
				// layers. Each root item adds 1 plus the count its subtree passes back. A not-open
				// item A with two leaf children passes back 2, so A adds 3; a leaf B adds 1; the
				// total Count is 4.
				if (o.Items.Count > 0 && this.exporter.AllowsLayers)
				{
					PdfDictionary outlines = PdfFactory.CreateDictionary();
					document.IndirectObjects.Add(outlines);
					outlines["Type"] = PdfFactory.CreateName("Outlines");
					ArrayList rootLevelItems = new ArrayList();
					int totalChildCount = 0;
					foreach (Bookmark curOline in o.Items)
					{
						int childCount = 0;
						rootLevelItems.Add(this.CreateOutlineItem(outlines, curOline, ref childCount).HoldingObject);
						totalChildCount += 1 + childCount;
					}
					outlines["Count"] = PdfFactory.CreateNumber(totalChildCount);
					outlines["First"] = (PdfObject)(rootLevelItems[0] as PdfIndirectObject);
					outlines["Last"] = (PdfObject)(rootLevelItems[rootLevelItems.Count - 1] as PdfIndirectObject);
					// Siblings are linked both ways: each item gets Next pointing to the item
					// after it, and that item gets Prev pointing back.
					for (int i = 0; i < (rootLevelItems.Count - 1); i++)
					{
						((PdfDictionary)((rootLevelItems[i] as PdfIndirectObject).Direct))["Next"] = (PdfObject)(rootLevelItems[i + 1] as PdfIndirectObject);
						((PdfDictionary)((rootLevelItems[i + 1] as PdfIndirectObject).Direct))["Prev"] = (PdfObject)(rootLevelItems[i] as PdfIndirectObject);
					}
					document.Catalog["Outlines"] = (PdfObject)outlines.HoldingObject;
				}
				if (this.exporter.AllowsTransparency)
				{
					// Properties holds ClipGroup keys, written as membership dictionaries, and
					// OptionalContentGroup keys, written as layers.
					Hashtable propertyTable = this.resourceTables["Properties"] as Hashtable;
					if (propertyTable != null)
					{
						// ClipGroup entries are copied to a list first, because building their
						// dictionaries calls GetPropertyObject, which can add entries to this same
						// table. Adding to a Hashtable while enumerating it throws.
						ArrayList hashtables = new ArrayList();
						foreach (DictionaryEntry propertyEntry in propertyTable)
						{
							if (propertyEntry.Key is ClipGroup) hashtables.Add(propertyEntry);
						}
						foreach (DictionaryEntry clipEntry in hashtables)
						{
							PdfDictionary ocmd = PdfFactory.CreateDictionary();
							(clipEntry.Value as PdfIndirectObject).Direct = ocmd;
							ocmd["Type"] = PdfFactory.CreateName("OCMD");
							ClipGroup var = (ClipGroup)(clipEntry.Key);
							// A flat And, Or, NotAnd or NotOr group, with no nested ClipGroup
							// among its items, is written as an OCGs array plus a P policy. Not
							// groups, other kinds and groups with nested groups fall back to a VE
							// visibility expression.
							bool commit = true;
							switch (var.Kind)
							{
								case ClipGroup.ClipGroupKind.And:
								case ClipGroup.ClipGroupKind.Or:
								case ClipGroup.ClipGroupKind.NotAnd:
								case ClipGroup.ClipGroupKind.NotOr:
									foreach (IVisibilityRule rule in var.Items)
									{
										if (rule is ClipGroup)
											commit = false;
									}
									break;
								default:
									commit = false;
									break;
							}
							if (commit)
							{
								PdfArray memberOcgs = PdfFactory.CreateArray();
								foreach (IVisibilityRule mb in var.Items)
								{
									memberOcgs.Add(GetPropertyObject("Properties", mb));
								}
								ocmd["OCGs"] = memberOcgs;
								switch (var.Kind)
								{
									case ClipGroup.ClipGroupKind.And:
										ocmd["P"] = PdfFactory.CreateName("AllOn");
										break;
									case ClipGroup.ClipGroupKind.Or:
										ocmd["P"] = PdfFactory.CreateName("AnyOn");
										break;
									case ClipGroup.ClipGroupKind.NotAnd:
										ocmd["P"] = PdfFactory.CreateName("AnyOff");
										break;
									case ClipGroup.ClipGroupKind.NotOr:
										ocmd["P"] = PdfFactory.CreateName("AllOff");
										break;
								}
							}
							else
							{
								ocmd["VE"] = CreateVisibilityExpression(var);
							}
						}
						// A second pass turns each layer into an OCG dictionary with its name and
						// its view and print usage. radioButtonGroups works as a set of every
						// group set any layer belongs to, and locked layers are collected for the
						// Locked array.
						Hashtable radioButtonGroups = new Hashtable();
						ArrayList ocprops = new ArrayList();
						ArrayList hides = new ArrayList();
						foreach (DictionaryEntry propertyEntry in propertyTable)
						{
							if (propertyEntry.Key is OptionalContentGroup)
							{
								OptionalContentGroup im = propertyEntry.Key as OptionalContentGroup;
								PdfDictionary prop = PdfFactory.CreateDictionary();
								(propertyEntry.Value as PdfIndirectObject).Direct = prop;
								prop["Type"] = PdfFactory.CreateName("OCG");
								prop["Name"] = PdfFactory.CreateTextString(im.Name);
								PdfDictionary usage = PdfFactory.CreateDictionary();
								usage["View"] = PdfFactory.CreateName(im.Show ? "ON" : "OFF");
								prop["Usage"] = usage;
								PdfDictionary printState = PdfFactory.CreateDictionary();
								printState["PrintState"] = PdfFactory.CreateName(im.Print ? "ON" : "OFF");
								usage["Print"] = printState;
								if (im.Groups != null)
								{
									foreach (OptionalContentGroupSet cur in im.Groups)
									{
										radioButtonGroups[cur] = true;
									}
								}
								ocprops.Add(propertyEntry.Value);
								if (im.Locked)
								{
									hides.Add(propertyEntry.Value);
								}
							}
						}
						// The catalog's OCProperties, with its default configuration D, is written
						// only when the handler reports RequiresOutputIntent.
						if (this.exporter.RequiresOutputIntent)
						{
							PdfDictionary ocproperties = PdfFactory.CreateDictionary();
							document.Catalog["OCProperties"] = ocproperties;
							PdfArray ocgs = PdfFactory.CreateArray();
							foreach (PdfIndirectObject ocg in ocprops)
							{
								ocgs.Add(ocg);
							}
							ocproperties["OCGs"] = ocgs;
							PdfDictionary d = PdfFactory.CreateDictionary();
							ocproperties["D"] = d;
							// A configured layer order is used when present; otherwise Order lists
							// every layer in the table's enumeration order.
							if (Layers.Entries.Count > 0)
							{
								PdfArray order = PdfFactory.CreateArray();
								foreach (LayerOrder.Entry eo in Layers.Entries)
								{
									AddOrderEntry(eo, order);
								}
								d["Order"] = order;
							}
							else
							{
								PdfArray order = PdfFactory.CreateArray();
								foreach (PdfIndirectObject ocg in ocprops)
								{
									order.Add(ocg);
								}
								d["Order"] = order;
							}
							// Each radio-button set becomes one array of its members' objects. The
							// objects are looked up without creating new ones, so members that
							// were never registered are left out.
							if (radioButtonGroups.Count > 0)
							{
								PdfArray rbgroups = PdfFactory.CreateArray();
								foreach (OptionalContentGroupSet group in radioButtonGroups.Keys)
								{
									PdfArray item = PdfFactory.CreateArray();
									foreach (OptionalContentGroup m in group)
									{
										PdfIndirectObject memberObject = GetPropertyObject("Properties", m, false);
										if (memberObject != null) item.Add(memberObject);
									}
									rbgroups.Add(item);
								}
								d["RBGroups"] = rbgroups;
							}
							// Initial states: layers with Show go into ON and the rest into OFF.
							PdfArray on = PdfFactory.CreateArray();
							PdfArray off = PdfFactory.CreateArray();
							foreach (DictionaryEntry propertyEntry in propertyTable)
							{
								if (propertyEntry.Key is OptionalContentGroup)
								{
									OptionalContentGroup im = propertyEntry.Key as OptionalContentGroup;
									if (im.Show)
									{
										on.Add(propertyEntry.Value as PdfIndirectObject);
									}
									else
									{
										off.Add(propertyEntry.Value as PdfIndirectObject);
									}
								}
							}
							d["ON"] = on;
							d["OFF"] = off;
							if (hides.Count > 0)
							{
								PdfArray locked = PdfFactory.CreateArray();
								foreach (PdfIndirectObject item in hides)
								{
									locked.Add(item);
								}
								d["Locked"] = locked;
							}
						}
					}
				}
				// Each attachment is a list whose first element is the name, the second a Source
				// opened through the tracker, and the third a string passed as the last EmbedFile
				// argument. When the handler's CanEncryptDocument is false, the handler records a
				// warning instead. Any exception becomes a tracker warning, so one failing
				// attachment does not stop the save.
				IList a = Settings.MergeAttachments(this);
				if (a != null)
				{
					foreach (IList item in a)
					{
						try
						{
							if (!this.exporter.CanEncryptDocument)
							{
								exporter.AddWarning("Attachment is skipped", item[0] as string);
							}
							else
							{
								document.EmbedFile(
									item[0] as string,
									(item[1] as Source).OpenStream(Tracker),
									item[2] as string);
							}
						}
						catch(System.Exception e)
						{
							Tracker.Warnings.Add(new Warning("Can not add attachment to PDF", "PDFP", e.Message));
						}
					}
				}
				
				// Only the listed keys are copied into the document info, each as a text string.
				// Entries under custom are copied with their keys as given.
				System.Collections.IDictionary info = Settings.MergeMetadata(this);
				if (info != null)
				{
					if (info.Contains("title")) document.Info["Title"]   = PdfFactory.CreateTextString(info["title"] as string);
					if (info.Contains("author")) document.Info["Author"]   = PdfFactory.CreateTextString(info["author"] as string);
					if (info.Contains("subject")) document.Info["Subject"]  = PdfFactory.CreateTextString(info["subject"] as string);
					if (info.Contains("keywords")) document.Info["Keywords"] = PdfFactory.CreateTextString(info["keywords"] as string);
					if (info.Contains("producer")) document.Info["Producer"] = PdfFactory.CreateTextString(info["producer"] as string);

					IDictionary custom = info["custom"] as IDictionary;
					if (custom != null)
					{
						foreach (System.Collections.DictionaryEntry en in custom)
						{
							document.Info[en.Key as string] = PdfFactory.CreateTextString(en.Value as string);
						}
					}
				}

				// Outlines, Thumbnails and None2 set the catalog page mode; any other value leaves
				// it unset.
				switch (pageMode)
				{
				case PdfSpacing.Outlines:
					document.Catalog["PageMode"] = PdfFactory.CreateName("UseOutlines");
					break;
				case PdfSpacing.Thumbnails:
					document.Catalog["PageMode"] = PdfFactory.CreateName("UseThumbs");
					break;
				case PdfSpacing.None2:
					document.Catalog["PageMode"] = PdfFactory.CreateName("UseOC");
					break;
				default:
					break;
				}
			}
			// These steps run even when fontsPrepared is set. The handler's document info changes
			// are applied after the metadata above.
			encryption = exporter.FilterEncryption(encryption);
			this.exporter.ApplyDocumentInfo(document.Info);
			if ((encryption == null) || !encryption.IsProtected)
			{
				document.Write(stream, "%PDF-1.3");
			}
			else
			{
				document.Write(stream, "%PDF-1.3", StandardEncryption.Create
					(encryption.OwnerPassword, encryption.UserPassword,
					encryption.Permissions, 128, true));
			}
		}

		/// <summary>
		/// Cached size and object for one image link; X and Y hold the width and height given to
		/// AddImageLink.
		/// </summary>
		private struct ImageLinkEntry
		{
			public double X;
			public double Y;
			public PdfIndirectObject Target;
		}

		/// <summary>
		/// Builds one outline item as an indirect dictionary under parent, with its title, optional
		/// style flags, a destination or URI action, and a color when the color is not black. It
		/// then recurses into the children. childCount grows by 1 plus each child's passed-back
		/// count. An open item writes its count negated and resets childCount to 0; a closed item
		/// writes the count as positive and passes it up. An open item with two leaf children
		/// writes Count -2 and passes back 0.
		/// </summary>
		protected PdfDictionary CreateOutlineItem(PdfDictionary parent, Bookmark src, ref int childCount)
		{
			PdfDictionary item = PdfFactory.CreateDictionary();
			document.IndirectObjects.Add(item);
			item["Parent"] = (PdfObject)parent.HoldingObject;
			item["Title"] = PdfFactory.CreateTextString(src.Title);
			// Style flags are written only when they are non-zero.
			if ((int)src.Style2 != 0)
			{
				item["F"] = PdfFactory.CreateNumber((int)(src.Style2));
			}

			if (src.Target != null)
			{
				Destination link = src.Target;
				// As with link annotations, a named destination is preferred; otherwise a URI
				// action is built from the URI attribute.
				if (link.Attributes["ID"] != null)
				{
					item["Dest"] = Dalronia.Pdf.PDF.FromValue(link.Attributes["ID"]);
				}
				else
				{
					item["A"] = (PdfObject)UriAction.Create(false, link.Attributes["URI"] as string).Content;
				}
			}

            RgbColor c = src.Color.ToRgb();
			// Black is the outline color a PDF reader assumes, so the C entry is omitted for it.
			if (!c.Equals((IColor)new RgbColor(0d, 0d, 0d)))
			{
				item["C"] = (PdfObject)PdfFactory.CreateArray(
					false,
					(object)c.Components);
			}

			if (src.Items.Count > 0)
			{
				ArrayList arr = new ArrayList();
				foreach (Bookmark curItem in src.Items)
				{
					int n = 0;
					arr.Add(this.CreateOutlineItem(item, curItem, ref n).HoldingObject);
					childCount += 1 + n;
				}
				item["First"] = (PdfObject)(arr[0] as PdfIndirectObject);
				item["Last"] = (PdfObject)(arr[arr.Count - 1] as PdfIndirectObject);
				for (int i=0; i<arr.Count - 1; i++)
				{
					((PdfDictionary)((arr[i] as PdfIndirectObject).Direct))["Next"] = (PdfObject)(arr[i + 1] as PdfIndirectObject);
					((PdfDictionary)((arr[i + 1] as PdfIndirectObject).Direct))["Prev"] = (PdfObject)(arr[i] as PdfIndirectObject);
				}
				if (src.IsOpen)
				{
                    item["Count"] = PdfFactory.CreateNumber(-childCount);
					childCount = 0;
				}
				else
				{
                    item["Count"] = PdfFactory.CreateNumber(childCount);
				}
			}
			return item;
		}

		/// <summary>
		/// Builds a VE array recursively. A layer becomes its indirect object, and a group becomes
		/// an operator name followed by its items' expressions. NotAnd and NotOr wrap an inner And
		/// or Or array under Not, so NotAnd of x and y gives [/Not [/And x y]]. Not with exactly
		/// one item gives [/Not x]; with any other count its items go into an inner Or, giving
		/// [/Not [/Or x y]].
		/// </summary>
		protected PdfObject CreateVisibilityExpression(IVisibilityRule src)
		{
			if (src is OptionalContentGroup)
			{
				return GetPropertyObject("Properties", src);
			}

			ClipGroup v = (ClipGroup)src;

			PdfArray arr = PdfFactory.CreateArray();

			// arrEx receives the operands. It differs from arr only when the operator is wrapped
			// inside Not.
			PdfArray arrEx = arr;
			switch(v.Kind)
			{
				case ClipGroup.ClipGroupKind.And:
					arr.Add(PdfFactory.CreateName("And"));
					break;
				case ClipGroup.ClipGroupKind.Or:
					arr.Add(PdfFactory.CreateName("Or"));
					break;
				case ClipGroup.ClipGroupKind.Not:
					arr.Add(PdfFactory.CreateName("Not"));
					if(v.Items.Length != 1)
					{
						arrEx = PdfFactory.CreateArray();
						arr.Add(arrEx);
						arrEx.Add(PdfFactory.CreateName("Or"));
					}
					break;
				case ClipGroup.ClipGroupKind.NotAnd:
					arr.Add(PdfFactory.CreateName("Not"));
					arrEx = PdfFactory.CreateArray();
					arr.Add(arrEx);
					arrEx.Add(PdfFactory.CreateName("And"));
					break;
				case ClipGroup.ClipGroupKind.NotOr:
					arr.Add(PdfFactory.CreateName("Not"));
					arrEx = PdfFactory.CreateArray();
					arr.Add(arrEx);
					arrEx.Add(PdfFactory.CreateName("Or"));
					break;
			}
			foreach (IVisibilityRule im in v.Items)
			{
				arrEx.Add(CreateVisibilityExpression(im));
			}
			return arr;
		}

		/// <summary>
		/// Appends one entry of the layer order tree to dest. A layer that already has an object is
		/// added directly, looked up without creating one. Sub-entries go into a nested array,
		/// which starts with the entry's Name as a label when no layer object was added. An entry
		/// without a layer and with two layer children adds ["Name" ocg1 ocg2]; with its own layer
		/// it adds ocgL and then [ocg1 ocg2].
		/// </summary>
		protected void AddOrderEntry(LayerOrder.Entry src, PdfArray dest)
		{
			bool added = false;
			if (src.Layer != null)
			{
				PdfIndirectObject po = GetPropertyObject("Properties", src.Layer, false);
				if (po != null)
				{
					dest.Add(po);
					added = true;
				}
			}
			if (src.SubItems.Count > 0)
			{
				PdfArray subDest = PdfFactory.CreateArray();
				if (!added)
				{
					subDest.Add(PdfFactory.CreateTextString(src.Name));
				}
				foreach (LayerOrder.Entry subEntry in src.SubItems)
				{
					this.AddOrderEntry(subEntry, subDest);
				}
				dest.Add(subDest);
			}
		}
	}
}
