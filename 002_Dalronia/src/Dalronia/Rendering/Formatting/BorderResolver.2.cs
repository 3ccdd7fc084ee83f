/*
 * Part of a renderer that turns parsed format elements into layout renderables. It also supplies
 * placeholder and field text and pulls referenced content into the tree. CreateRenderable picks a
 * render kind from the node's content kind and source element id, and ResolveOrientation gives
 * each renderable its rotation and anchor. ExpandFieldReference caches imported HTML in
 * importedNodes and rebuilds it as a table through BuildNode, BuildRuns and BuildElement. Field
 * results depend on shared state: the autoNumber counter, Bookmarks and Pages, and IsMeasuring,
 * which stops counters from advancing during measuring passes.
 */
namespace Dalronia.Rendering.Formatting {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using Dalronia.Formatting;
	using Dalronia.Formatting.Contents;
	using Dalronia.Formatting.Contents.Positions;
	using Dalronia.Formatting.Fields;
	using Dalronia.Formatting.Layout;
	using Dalronia.Formatting.n0074;
	using Dalronia.IO;
	using Dalronia.n60E9;
	using Dalronia.Styling;
	using Dalronia.Xml;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml.Formatting;
	using Dalronia.Xml.Html;
	using Dalronia.Xml.Html.Elements;

	internal partial class BorderResolver : FormattedContentRenderer {

		/// <summary>
		/// Returns true when the element has the two-step child path and a child of its parent has
		/// id 4266 while that path's node lacks a Number-typed attribute 486543888. When the path
		/// exists but no sibling matches, it stamps the element with an empty EmptyMarker attribute
		/// before returning false. Calling it from CreateRenderable therefore changes the tree.
		/// </summary>
		bool IsEmptyBlock (FormatElement element) {
			FormatElement marker = null;
			FormatElement found = element.SelectSingleNode(new int[] { 486543543, 486543542 });
			marker = found;
			if (found != null) {
				foreach (XmlNode sibling in element.Parent.Children) {
					int id = sibling.Name.Id;
					if (id == 4266 && (marker.Attributes[486543888] == null || marker.Attributes[486543888].Type != AttributeType.Number)) {
						return true;
					}
				}
				element.Attributes[DocumentContext.EmptyMarker] = new StringAttribute("");
			}
			return false;
		}

		/// <summary>
		/// Imports content named by attribute 285214721 from the parse context's package. HTML
		/// results are cached in importedNodes by reference string, so a later call only
		/// re-attaches the cached node, and only if it is not already a child. Archive results are
		/// not cached, so each call reopens the package and appends the runs again. Nothing happens
		/// without a reference or without a StyleLoader.
		/// </summary>
		void ExpandFieldReference (XmlNode element) {
			NodeAttribute reference = element.Attributes[285214721];
			if (reference != null && importedNodes.ContainsKey(reference.ToString())) {
				if (!element.Children.Contains(importedNodes[reference.ToString()])) {
					element.Children.Add(importedNodes[reference.ToString()]);
				}
			} else if (reference != null) {
				if (DocumentContext.StyleLoader != null) {
					ContentItem item = ((ContentItem)element.ParseContext.Package).Entries[reference.ToString()].GetItem();
					switch (item.Type) {
						case ContentType.Html:
							InputFile input = InputFile.Create(item.Data, item.Name, null, SourceFile, reference.ToString(), false, new InputOptions(false));

							HtmlParser parser = new HtmlParser(DocumentContext.StyleLoader.Context.BasePath, Host.Settings, DocumentContext.StyleLoader.Context.Options, Host.Properties.Entries);

							if (input.GetStream() != null) {

								Log log = new Log();
								ParseContext context = parser.Load(input, log);
								if (context != null) {
									context.Services.Add(ServiceKeys.StyleContext, DocumentContext.StyleLoader.Context);
									// Only the first manifest resource whose name ends in
									// default.css is loaded. A resource whose stream comes back
									// null is skipped, and the search continues with the next
									// match.
									foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
										if (resourceName.EndsWith("default.css")) {
											using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
												if (resource == null) {
													continue;
												}
												StreamReader reader = new StreamReader(resource);
												parser.AddStyleSheet(reader.ReadToEnd());
											}
											break;
										}
									}

									// The stylesheet must be added before Parse runs, and the
									// StyleContext service must be registered on the context
									// first.
									parser.Parse();
									if (context.Root != null) {
										importedNodes.Add(reference.ToString(), BuildNode(context.Root, element));
									}
								}
							}
							break;
						case ContentType.Archive:
							Stream data = ToSeekableStream(item.Data);
							if (data != null) {
								ContentPackage package = ContentPackage.Open(data, false, DocumentContext, Host.Settings, Host.Resolver, Host, documentContext.Resources);
								if (package != null) {
									ContentItem document = null;
									// Only the first entry of type Document is used; any further
									// documents in the archive are ignored.
									foreach (KeyValuePair<string, ContentEntry> entry in package.Entries) {
										if (entry.Value.Type == ContentType.Document) {
											document = entry.Value.GetItem();
											break;
										}

									}
									if (document != null && document.Body != null) {
										List<XmlNode> runs = GetRunChildren(document.Body);
										foreach (XmlNode run in runs) {
											element.Children.Add(run);
										}
									}
								}
							}
							break;
					}
				}

			}
		}

		/// <summary>
		/// Returns seekable streams unchanged and null for null. Anything else is copied in
		/// 2048-byte chunks into a new MemoryStream and read to its end.
		/// </summary>
		public Stream ToSeekableStream (Stream source) {
			if (source != null) {
				if (!source.CanSeek) {
					MemoryStream copy = new MemoryStream();
					byte[] buffer = new byte[2048];
					int read;
					while ((read = source.Read(buffer, 0, buffer.Length)) != 0) {
						copy.Write(buffer, 0, read);
					}
					return copy;
				} else {
					return source;
				}

			} else {
				return null;
			}
		}

		/// <summary>
		/// Collects grandchildren of body: the children of each id-428 child, except those with id
		/// 3685. Other direct children of body contribute nothing.
		/// </summary>
		List<XmlNode> GetRunChildren (XmlNode body) {
			List<XmlNode> runs = new List<XmlNode>();

			foreach (XmlNode child in body.Children) {
				int id = child.Name.Id;
				if (id == 428) {
					foreach (XmlNode run in child.Children) {
						if (run.Name.Id != 3685) {
							runs.Add(run);
						}
					}
				}
			}
			return runs;
		}

		/// <summary>
		/// Builds a table element under target from the first id-428 child of source. The table is
		/// appended to target even when no such child exists, in which case it stays empty.
		/// </summary>
		FormatElement BuildNode (XmlNode source, XmlNode target) {
			ParseContext context = target.ParseContext;

			FormatElement table = new FormatElement(DocumentContext.TableElement, target, context);
			XmlNode body = null;
			foreach (XmlNode child in source.Children) {
				int id = child.Name.Id;
				switch (id) {
					case 428:
						body = child;
						break;
				}

				if (body != null) {
					break;
				}
			}


			{
				// Starting with newRow true forces the first cell-producing child to open a row.
				bool newRow = true;

				if (body != null) {
					BuildRuns(body, table, ref newRow);
				}
				target.Children.Add(table);
				return table;
			}


		}

		/// <summary>
		/// Fills target with rows and cells. newRow is passed by ref so nested id-1260 children,
		/// handled by recursion, share one row state with their parent. Each non-ignorable text
		/// gets its own cell and paragraph in the current row. An id-4122 child becomes a cell in
		/// that row. An id-3038 child becomes a whole row and forces the next content into a new
		/// row.
		/// </summary>
		void BuildRuns (XmlNode source, FormatElement target, ref bool newRow) {

			ParseContext context = target.ParseContext;
			// Resumes with the table's last child as the current row, so content continues there
			// when newRow is false.
			FormatElement row = target.Children.Count != 0 ? target.Children[target.Children.Count - 1] as FormatElement : null;
			FormatElement cell = null;


			FormatElement paragraph = null;

			foreach (XmlNode child in source.Children) {

				int id = child.Name.Id;
				switch (id) {
					case 1:
						if (!(child is HtmlText) || !((ITextFragment)child).IsIgnorable) {
							if (newRow) {
								row = new FormatElement(DocumentContext.RowElement, target, context);
								target.Children.Add(row);
								newRow = false;
							}

							cell = new FormatElement(DocumentContext.CellElement, row, context);
							row.Children.Add(cell);
							paragraph = new FormatElement(DocumentContext.ParagraphElement, cell, context);
							cell.Children.Add(paragraph);

							paragraph.Children.Add(BuildElement(child, paragraph));

						}
						break;
					case 4122:
						if (newRow) {
							row = new FormatElement(DocumentContext.RowElement, target, context);
							target.Children.Add(row);
							newRow = false;
						}
						row.Children.Add(BuildElement(child, row));
						break;
					case 1260:
						BuildRuns(child, target, ref newRow);
						// The recursion may have added rows, so the current row is re-read from
						// the table's last child.
						row = target.Children.Count != 0 ? target.Children[target.Children.Count - 1] as FormatElement : null;
						break;
					case 3038:
						row = BuildElement(child, target);
						target.Children.Add(row);
						newRow = true;

						break;
				}
			}
		}



		/// <summary>
		/// Recursively converts a source node. Text becomes a TextNode. Id 4122 becomes a bold
		/// cell. Id 3038 becomes a row wrapping a single cell, and its children are built into that
		/// cell. Any other id returns null, and its children are dropped with it.
		/// </summary>
		FormatElement BuildElement (XmlNode source, FormatElement parent) {
			FormatElement result = null;
			FormatElement container = null;


			ParseContext context = parent.ParseContext;
			switch (source.Name.Id) {
				case 1:
					if (!(source is HtmlText) || !((ITextFragment)source).IsIgnorable) {
						TextNode text = new TextNode(DocumentContext.TextElement, parent, context, ((HtmlText)source).Value, n627A.FontSlot.Default);
						result = text;
						container = text;
					}
					break;
				case 4122:
					container = result = new FormatElement(DocumentContext.CellElement, parent, context);
					result.Style.Set(Keys.Bold, true);
					break;
				case 3038:
					result = new FormatElement(DocumentContext.RowElement, parent, context);
					container = new FormatElement(DocumentContext.CellElement, result, context);
					result.Children.Add(container);
					break;
				default:
					break;
			}

			if (container != null) {
				foreach (XmlNode child in source.Children) {
					FormatElement built = BuildElement(child, container);
					if (built != null) {
						container.Children.Add(built);
					}
				}
			}
			return result;
		}



		/// <summary>
		/// Claims a 4207 node as handled when its first child is a TextNode that answers true to
		/// IsField(""). Anything else goes to the base class.
		/// </summary>
		public override bool TryHandleNestedContent (ContentNode node, out bool handled) {
			if (node.Source.Name.LocalName.Id == 4207) {
				if (node.Source.Children.Count != 0) {
					TextNode text = node.Source.Children[0] as TextNode;

					if (text != null) {
						if (text.IsField("")) {
							handled = true;
							return true;
						}
					}
				}
			}


			return base.TryHandleNestedContent(node, out handled);
		}


		/// <summary>
		/// Nodes with id 1353 get a fixed single-character placeholder; all other ids use the base
		/// text.
		/// </summary>
		public override string GetPlaceholderText (ContentNode node) {

			if (node.Source != null) {
				int id = node.Source.Name.Id;
				switch (id) {
					case 1353:
						return new string('ʚ', 1);


				}
			}

			return base.GetPlaceholderText(node);
		}


		public override ColorScheme DefaultStyleSheet {
			get {
				return Columns.Theme;
			}
		}

		/// <summary>
		/// For 4207 nodes, node.Index picks the child TextNode, defaulting to 0. For several field
		/// types a "VAL n " prefix is put in front of the field code before Field.Create evaluates
		/// it. Unhandled field types, FORMCHECKBOX and PAGEREF during measuring all return the raw
		/// text.
		/// </summary>
		public override string GetFieldResult (ContentNode node) {


			if (node.Source.Name.LocalName.Id == 4207) {
				if (node.Source.Children.Count != 0) {
					object index = node.Index;
					TextNode text = node.Source.Children[(int)(index ?? 0)] as TextNode;

					if (text != null) {
						if (text.IsField("PAGE")) {
							string code = text.ToString();
							int offset = GetPageNumberOffset(((ContentNode)CurrentPage.Section.Content).Source);
							string number;

							// -100 is what GetPageNumberOffset returns when the section has no
							// offset setting. The page then numbers from its index: PageIndex 2
							// gives "VAL 3". Otherwise FirstPageNumber 1 with offset 5 gives "VAL
							// 6".
							if (offset == -100) {
								number = "VAL " + (CurrentPage.PageIndex.Value + 1);

							} else {
								number = "VAL " + (CurrentPage.FirstPageNumber + (offset));

							}
							code = number + " " + code;
							Field field = Field.Create(code, documentContext, ActiveFields);

							return field.CreateResult().Text;

						} else if (text.IsField("FORMCHECKBOX")) {


						} else if (text.IsField("NUMPAGES")) {
							string instruction = text.ToString();
							// While measuring, the page count is passed as 0 rather than
							// Pages.Count.
							string code = "VAL " + (IsMeasuring ? "0" : Pages.Count.ToString()) + " " + instruction;

							Field field = Field.Create(code, documentContext, ActiveFields);
							FieldResult result = field.CreateResult();
							return result.Text;
						} else if (text.IsField("AUTONUM")) {
							// The counter advances only on non-measuring passes, so a measuring
							// pass reports the current value without consuming a number. Numbering
							// follows the order in which fields are rendered.
							if (!IsMeasuring) {
								autoNumber++;
							}
							return ("" + (autoNumber));
						} else if (text.IsField("PAGEREF")) {
							if (!IsMeasuring) {
								string reference = text.ToString().Trim();

								// The first word is the bookmark name and the rest are kept as
								// switches. For example, "intro \h" with bookmark intro on
								// PageIndex 4 becomes "VAL 5 \h". An unknown bookmark leaves the
								// code unchanged.
								int space = reference.IndexOf(' ');
								String prefix = "VAL ";
								if (space == -1) {
									if (Bookmarks.ContainsKey(reference)) {
										reference = prefix + (Bookmarks[reference.Trim()].PageIndex.Value + 1);
									}
								} else {
									if (Bookmarks.ContainsKey(reference.Substring(0, space))) {
										reference = prefix + (Bookmarks[reference.Substring(0, space).Trim()].PageIndex.Value + 1) + reference.Substring(space);

									}
								}
								Field field = Field.Create(reference, documentContext, ActiveFields);
								FieldResult result = field.CreateResult();
								return result.Text;
							}
						}

						return text.Text;

					}
				}
			}

			return base.GetFieldResult(node);
		}

		/// <summary>
		/// Reads the number at attribute 486543309 of the node's 486542414 child. When either is
		/// missing it returns -100, which GetFieldResult treats as "no offset".
		/// </summary>
		int GetPageNumberOffset (XmlNode node) {
			FormatElement setting = ((FormatElement)node).SelectSingleNode(new int[] { 486542414 });
			NumberAttribute offset;
			if (setting != null && setting.Attributes[486543309] != null) {

				offset = (NumberAttribute)setting.Attributes[486543309];
				return (int)(offset.Number);
			}
			return -100;
		}


		/// <summary>
		/// Every child of runs must be a TextNode, because the foreach casts each one; the texts
		/// are joined in order.
		/// </summary>
		protected internal string ConcatRunText (XmlNode runs) {
			StringBuilder builder = new StringBuilder();
			foreach (TextNode run in runs.Children) {
				builder.Append(run.Text);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns the text used to lay out a node. TextNode2 sources are checked first. Id 4207
		/// reads the child at node.Index, with newlines removed. Ids 528 and 4207 line-break
		/// children yield " \n". Ids 1454 and 1455 are looked up in annotationMap. Id 3928 yields a
		/// soft hyphen. Id 4195 builds one character whose code is the unitless length of attribute
		/// 486539934. Any other id throws.
		/// </summary>
		protected internal override string GetTextOf (ContentNode node) {

			if (node.Source is TextNode2) {
				return ((TextNode2)node.Source).Text;
			}
			int id = node.Source.Name.LocalName.Id;
			switch (id) {
				case 4207:
					if (node.Source.Children.Count != 0) {
						if (node.Source.Children[(int)(node.Index ?? 0)] is TextNode) {
							return ((TextNode)(node.Source.Children[(int)(node.Index ?? 0)])).Text.Replace("\n", "");
						} else if (node.Source.Children[(int)(node.Index ?? 0)].Name.Id == 528) {
							return " \n";
						}
					}

					if (node.Source is TextNode) {
						return ((TextNode)(node.Source)).Text;
					}
					return "";
				case 1:
					return ((TextNode)node.Source).Text;

				case 528:
					return " \n";
				case 1454:
				case 1455:
					return annotationMap[node];

				case 3928:
					return new string('\u00AD', 1);

				case 4210:
					return "#tab";

				case 4195:
					LengthAttribute character = (LengthAttribute)node.Source.Attributes[486539934];
					return new string((char)(int)character.GetLength(LengthUnit.None, null, null), 1);
				default:
					throw new Exception("unknown text elemnt");

			}
		}

		/// <summary>
		/// Text wrapping is turned off for every node, whatever wrap value is passed in.
		/// </summary>
		protected override bool ShouldWrapText (ContentNode node, bool wrap) {
			return false;
		}

		/// <summary>
		/// Null and non-image nodes are not visible. For the listed image ids, a String-typed
		/// Position value hides the image; in CreateRenderable that same case makes a Dynamic
		/// renderable. Id 1353 is visible only with a 268437578 descendant, and every other image
		/// id is visible.
		/// </summary>
		bool IsImageVisible (ContentNode node) {
			if (node == null || node.Kind != ContentKind.Image) {
				return false;
			}

			switch (node.Source.Name.LocalName.Id) {
				case 1000:
				case 1859:
				case 2073:
				case 2356:
				case 3025:
				case 3214:
				case 3401:
				case 3544:
				case 3736:

					PropertyTable properties = Host.Properties;
					if (properties.Position.GetValue(node.Source) != null) {
						if (properties.Position.GetValue(node.Source).Type == AttributeType.String) {
							return false;
						}
					}

					return true;

				case 1353:
					if (((FormatElement)node.Source).FindDescendant(268437578) != null) {
						return true;
					}
					return false;
			}

			return true;

		}


		/// <summary>
		/// Chooses the RenderContext kind. A node whose parent's owner has id 1353 is always
		/// Embedded. Otherwise the content kind decides, with source ids refining the Image,
		/// LineBreak and Container cases. Column and Row use area.Bounds directly instead of
		/// ResolveOrientation. A null node, or a kind not listed, becomes Positioned only when
		/// placer is a TextPosition; otherwise NotSupportedException is thrown.
		/// </summary>
		public override LayoutArea CreateRenderable (ContentNode node, LayoutArea area, LayoutOptions options, CellPlacer placer, ContentKind kind) {
			PropertyTable properties = Host.Properties;

			if (node != null) {
				if (node.ParentNode != null && node.ParentNode.Info.Owner != null) {
					int ownerId = ((ContentNode)node.ParentNode.Info.Owner).Source.Name.Id;
					if (ownerId == 1353) {
						return new RenderContext(this, RenderKinds.Embedded, area, node, node, ResolveOrientation(area.Bounds, node, options), options);
					}

				}

				switch (kind) {
					case ContentKind.Table:
						return new RenderContext(this, RenderKinds.Table, area, node, ResolveOrientation(area.Bounds, node, options), options);
					case ContentKind.Column:
						return new RenderContext(this, RenderKinds.Column, area, node, node, area.Bounds, options);
					case ContentKind.Row:
						return new RenderContext(this, RenderKinds.Row, area, node, node, area.Bounds, options);
					case ContentKind.Group:
						if (node.Info.IsRepeated) {
							return new RenderContext(this, RenderKinds.Group, area, node, ResolveOrientation(area.Bounds, node, options), options);

						} else {
							return new RenderContext(this, RenderKinds.Table, area, node, ResolveOrientation(area.Bounds, node, options), options);
						}
					case ContentKind.Chart:
						return new RenderContext(this, RenderKinds.Chart, area, node, ResolveOrientation(area.Bounds, node, options), options);
					case ContentKind.Image:
						switch (node.Source.Name.LocalName.Id) {
							case 1000:
							case 1859:
							case 2073:
							case 2356:
							case 3025:
							case 3214:
							case 3401:
							case 3544:
							case 3736:
								// Embedded wins when the 553652856 child has attribute 4472 typed
								// Enum, Uri or String. After that, Dynamic wins when Position is
								// String-typed; otherwise the node renders as Image.
								if (((FormatElement)node.Source).SelectSingleNode(new int[] { 553652856 }) != null) {

									if (((FormatElement)node.Source).SelectSingleNode(new int[] { 553652856 }).Attributes[4472] != null) {
										if (((FormatElement)node.Source).SelectSingleNode(new int[] { 553652856 }).Attributes[4472].Type == AttributeType.Enum
											|| ((FormatElement)node.Source).SelectSingleNode(new int[] { 553652856 }).Attributes[4472].Type == AttributeType.Uri
											|| ((FormatElement)node.Source).SelectSingleNode(new int[] { 553652856 }).Attributes[4472].Type == AttributeType.String) {

											return new RenderContext(this, RenderKinds.Embedded, area, node, ResolveOrientation(area.Bounds, node, options), options);

										}
									}
								}

								if (properties.Position.GetValue(node.Source) != null) {
									if (properties.Position.GetValue(node.Source).Type == AttributeType.String) {
										return new RenderContext(this, RenderKinds.Dynamic, area, node, ResolveOrientation(area.Bounds, node, options), options);
									}
								}

								return new RenderContext(this, RenderKinds.Image, area, node, ResolveOrientation(area.Bounds, node, options), options);

							case 1353:
								// A 268435596 child with a 268440192 child below it means
								// Embedded; the first child alone means Dynamic.
								if (((FormatElement)node.Source).SelectSingleNode(new int[] { 268435596 }) != null) {
									if (((FormatElement)node.Source).SelectSingleNode(new int[] { 268435596, 268440192 }) != null) {
										return new RenderContext(this, RenderKinds.Embedded, area, node, ResolveOrientation(area.Bounds, node, options), options);
									} else {
										return new RenderContext(this, RenderKinds.Dynamic, area, node, ResolveOrientation(area.Bounds, node, options), options);
									}
								} else {
									return new RenderContext(this, RenderKinds.Image, area, node, ResolveOrientation(area.Bounds, node, options), options);
								}

							default:
								return new RenderContext(this, RenderKinds.Image, area, node, ResolveOrientation(area.Bounds, node, options), options);

						}

					case ContentKind.Text:
						RenderContext renderable = new RenderContext(this, RenderKinds.Text, area, node, ResolveOrientation(area.Bounds, node, options), options);
						return renderable;
					case ContentKind.LineBreak:

						// IsEmptyBlock can add the EmptyMarker attribute to the source here, even
						// when it returns false.
						if (IsEmptyBlock((FormatElement)node.Source)) {
							return new RenderContext(this, RenderKinds.EmptyLine, area, node, ResolveOrientation(area.Bounds, node, options), options);

						} else {
							return new RenderContext(this, RenderKinds.LineBreak, area, node, ResolveOrientation(area.Bounds, node, options), options);
						}

					case ContentKind.Container:
						if (node.Source.Children.Count > 0) {
							if (IsSubDocument(node.Source.Children[0])) {
								return new RenderContext(this, RenderKinds.SubDocument, area, node, ResolveOrientation(area.Bounds, node, options), options);
							}
						}
						return new RenderContext(this, RenderKinds.Container, area, node, ResolveOrientation(area.Bounds, node, options), options);
					case ContentKind.Tab:
						return new RenderContext(this, RenderKinds.Tab, area, node, ResolveOrientation(area.Bounds, node, options), options);

				}
			}
			if (placer is TextPosition) {
				return new RenderContext(this, RenderKinds.Positioned, area, node, ResolveOrientation(area.Bounds, node, options), options);
			}
			throw new NotSupportedException();
		}


		/// <summary>
		/// Keeps frame.Orientation and frame.Anchor unless a rule applies. An AnchorOverrides entry
		/// for node.Key replaces the anchor, but it is only looked up when options.Anchors is
		/// non-null. For example, orientation 0 with Rotation.Left on a 4295 element gives -90.
		/// </summary>
		Placement ResolveOrientation (Placement frame, ContentNode node, LayoutOptions options) {
			Anchor anchor = frame.Anchor;

			if (node != null) {
				if (options != null) {
					if (options.Anchors != null) {
						if (!AnchorOverrides.TryGetValue(node.Key, out anchor)) {
							anchor = frame.Anchor;
						}
					}
				}
			}
			if (node != null && node.Source != null) {
				switch (node.Source.Name.LocalName.Id) {
					case 4295:
						Style style = ((FormatElement)node.Source).Style;
						switch (style.Get<Rotation>(Keys.Rotation)) {

							case Rotation.Right:
								return Placement.Create(frame.Orientation + 90, anchor);
							case Rotation.Left:
								return Placement.Create(frame.Orientation - 90, anchor);

						}
						break;
					case 4461:
						FormatElement parent = (FormatElement)node.Source.Parent;
						PropertyTable properties = Host.Properties;

						// Applies only inside a 4329 parent whose LayoutFlow is Enum-typed. A
						// Number-typed MsoLayoutFlowAlt turns the element +90; otherwise it turns
						// -90.
						if (parent.Name.LocalName.Id == 4329 && properties.LayoutFlow.GetValue(parent) != null && properties.LayoutFlow.GetValue(parent).Type == AttributeType.Enum) {
							if (properties.MsoLayoutFlowAlt.GetValue(parent) != null && properties.MsoLayoutFlowAlt.GetValue(parent).Type == AttributeType.Number) {
								return Placement.Create(frame.Orientation + 90, anchor);

							} else {
								return Placement.Create(frame.Orientation - 90, anchor);
							}
						}

						break;

					case 3038:
						// Hidden 3038 elements and 4266 elements with FixedAnchor keep their
						// orientation but ignore any anchor override and become Fixed.
						if (((FormatElement)node.Source).Style.Get<bool>(Keys.HiddenKey)) {
							return Placement.Create(frame.Orientation, Anchor.Fixed);
						}
						break;


					case 4266:
						if (((FormatElement)node.Source).Style.Get<bool>(Keys.FixedAnchor)) {

							return Placement.Create(frame.Orientation, Anchor.Fixed);
						}

						break;


				}
			}

			return Placement.Create(frame.Orientation, anchor);
		}


		/// <summary>
		/// Returns node unchanged only when its source has direct children with both ids 3148 and
		/// 3151, in either order. A null node, or a source missing either id, gives null.
		/// </summary>
		ContentNode HasBothMarkers (ContentNode node) {
			if (node == null) {
				return null;
			}
			if (!HasBothMarkersNode((FormatElement)node.Source)) {
				return null;
			}
			return node;
		}

		bool HasBothMarkersNode (FormatElement element) {
			bool hasStart = false;
			bool hasEnd = false;

			foreach (XmlNode child in element.Children) {
				switch (child.Name.Id) {
					case 3148:
						hasStart = true;
						break;
					case 3151:
						hasEnd = true;
						break;
				}
			}
			if (!hasStart || !hasEnd) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Searches depth-first for a node. A 3685 node is returned when it passes HasBothMarkers.
		/// Once one child's subtree produces a result, later children are not searched, but every
		/// direct child with a source and id 3685 is still removed from Items. A found node can
		/// therefore already be detached from its parent's list. Null Items and GridModel items
		/// stop the search with null.
		/// </summary>
		ContentNode PruneEmptyMarkers (ContentNode node) {
			ContentNode found = null;


			if (node.Name != null && node.Name.LocalName.Id == 3685) {
				return HasBothMarkers(node);
			}
			List<ContentNode> kept = new List<ContentNode>();
			if (node.Items == null || node.Items is GridModel) {
				return null;
			}
			foreach (ContentNode child in node.Items) {
				if (found == null) {
					found = PruneEmptyMarkers(child);
				}
				if (child.Source == null || child.Name.LocalName.Id != 3685) {
					kept.Add(child);
				}
			}

			// Items is rebuilt only when something was removed, so lists with no 3685 children are
			// left untouched.
			if (kept.Count != node.Items.Count) {
				node.Items.Clear();
				foreach (ContentNode child in kept) {
					node.Items.Add(child);
				}
			}


			return HasBothMarkers(found);
		}

	}

}
