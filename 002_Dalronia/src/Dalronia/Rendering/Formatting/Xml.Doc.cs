/*
 * Builds the renderer's section, page and header/footer model from a parsed content package.
 * Compose scans two entry tables of contentRoot for typed parts and registers settings, queries
 * and custom properties with ActiveFields. It then creates the Columns, Markers and Layout
 * helpers, lets them read their parts, and passes the document root to BuildSection. BuildSection
 * splits each page element's content into groups at marker nodes and builds a ContentGroup per
 * group, choosing header and footer layouts from the group's own items plus those inherited from
 * the previous group in n6509. Field marking and merging run between flattening a page's children
 * and converting them into ContentNodes, and ActiveFields.n64F9 is true only during that step.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.n5619;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Fields;
using Dalronia.Styling;

namespace Dalronia.Rendering.Formatting
{
	partial class BorderResolver : FormattedContentRenderer
	{
		/// <summary>
		/// Collects every part before building the helpers, so field properties are registered
		/// before styles, markers and layout are read. Each case assigns unconditionally, so a
		/// later entry of the same type replaces an earlier one.
		/// </summary>
		public override void Compose()
		{

			Dalronia.n60E9.ContentItem stylesItem = null;
			Dalronia.n60E9.ContentItem markersItem = null;
			Dalronia.n60E9.ContentItem layoutItem = null;

			Context.n64DE(contentRoot);
			Dalronia.n60E9.ContentItem customItem = null;
			Dalronia.n60E9.ContentItem settingsItem = null;
			Dalronia.n60E9.ContentItem queriesItem = null;
			Dalronia.n60E9.ContentItem sectionItem = null;
			// The first table, from contentRoot.n2E74, supplies the properties, settings and
			// queries parts. The second, contentRoot's own table, supplies the metadata, sample
			// data, layout and page settings parts.
			foreach (KeyValuePair<string, Dalronia.n60E9.ContentEntry> entry in contentRoot.n2E74.n60F7)
			{
				switch (entry.Value.n60FA() != null ? entry.Value.n60FA().Type : default(Dalronia.n60E9.ContentType))
				{
					case Dalronia.n60E9.ContentType.Properties:
						customItem = entry.Value.n60FA();
						break;
					case Dalronia.n60E9.ContentType.DocumentSettings:
						settingsItem = entry.Value.n60FA();
						break;
					case Dalronia.n60E9.ContentType.SelectQueries:
						queriesItem = entry.Value.n60FA();
						break;
				}
			}
			foreach (KeyValuePair<string, Dalronia.n60E9.ContentEntry> entry in contentRoot.n60F7)
			{
				switch (entry.Value.n60FA() != null ? entry.Value.n60FA().Type : default(Dalronia.n60E9.ContentType))
				{
					case Dalronia.n60E9.ContentType.MetaData:
						stylesItem = entry.Value.n60FA();
						break;
					case Dalronia.n60E9.ContentType.SampleData:
						markersItem = entry.Value.n60FA();
						break;
					case Dalronia.n60E9.ContentType.Layout:
						layoutItem = entry.Value.n60FA();
						break;
					case Dalronia.n60E9.ContentType.PageSettings:
						sectionItem = entry.Value.n60FA();
						break;
				}
			}
			// Each part is registered under its own PropertyType key, and an absent part is simply
			// skipped.
			if (settingsItem != null)
			{
				ActiveFields.n64EA(Dalronia.Formatting.Fields.FieldCollection.PropertyType.n22E8, (FormatElement)settingsItem.n60FB);
			}
			if (queriesItem != null)
			{
				ActiveFields.n64EA(Dalronia.Formatting.Fields.FieldCollection.PropertyType.n64EB, (FormatElement)queriesItem.n60FB);
			}
			if (customItem != null)
			{
				ActiveFields.n64EA(Dalronia.Formatting.Fields.FieldCollection.PropertyType.Custom, (FormatElement)customItem.n60FB);
			}
			// The helpers are always created here, even when their parts are absent. Markers is
			// built over Columns, so Columns must exist first.
			Columns = new Dalronia.Styling.StyleSheetLoader(documentContext, this);
			Markers = new Dalronia.Styling.PaginationEngine(Columns);
			Layout = new ContentParser(this);
			if (stylesItem != null)
			{
				Columns.ReadStyles(stylesItem.n60FB);
			}
			if (markersItem != null)
			{
				Markers.n64ED(markersItem.n60FB);
			}
			if (layoutItem != null)
			{
				Layout.Parse((FormatElement)layoutItem.n60FB);
			}
			if (sectionItem != null)
			{
				measureState = new SectionSettings((FormatElement)sectionItem.n60FB);
			}
			// When the root's n3104 is 3102, the first child of its first child becomes the root
			// instead. This indexing throws if either child list is empty.
			FormatElement root = (FormatElement)contentRoot.n60FB;
			if (root.n3104 == 3102)
			{
				root = (FormatElement)root.n22F9[0].n22F9[0];
			}
			// ApplyNodeFlags only ever sets flags to true, so flags from the page settings part
			// and from the section child read in BuildSection are combined.
			if (sectionItem != null)
			{
				ApplyNodeFlags((FormatElement)sectionItem.n60FB);
			}
			BuildSection(root);
		}


		/// <summary>
		/// Reads the section's settings children and builds one ContentGroup per marker-delimited
		/// group on each page element, then runs layout and styling over the groups in n611C.
		/// </summary>
		internal void BuildSection(FormatElement section)
		{
			InitializeFontDefaults();

			FindSectionBreaks(section);

			// Helpers are created only when Compose has not already created them, so a direct call
			// still has working Columns, Markers and Layout.
			if (Columns == null)
			{
				Columns = new Dalronia.Styling.StyleSheetLoader(documentContext, this);
			}
			if (Markers == null)
			{
				Markers = new Dalronia.Styling.PaginationEngine(Columns);
			}
			if (Layout == null)
			{
				Layout = new ContentParser(this);
			}

			this.documentRoot = section;
			// ApplyNodeFlags returns at once when this lookup finds nothing.
			ApplyNodeFlags(section.SelectSingleNode(new int[] { 486542994 }));

			// sectionRoot is the parent of every per-group wrapper created below.
			var sectionRoot = new ContentNode(section, this, null, null,
				ContentKind.None, ContentState.Inline);


			// Children are dispatched by local-name id. A 3730 child replaces any measureState set
			// by Compose, and a later 3730 child replaces an earlier one.
			foreach (Dalronia.Xml.XmlNode child in section.n22F9)
			{
				switch (child.Name.LocalName.n22FA)
				{
					case 3730:
						measureState = new SectionSettings(child, DocumentContext);
						break;
					case 4141:
						Columns.ReadStyles(child);
						break;
					case 2860:
						Markers.n64ED(child);
						break;
					case 1456:
						Layout.Parse((FormatElement)child);
						break;
					default:
						break;
				}
			}

			// Ensures measureState is non-null for the header and footer logic, which reads its
			// members without checks.
			if (measureState == null)
			{
				measureState = new SectionSettings();
			}

			// The foreach casts every child of the section to FormatElement, so all of them must
			// be elements. Only those with n3104 equal to 428 are processed as pages.
			foreach (FormatElement page in section.n22F9)
			{
				if (page.n3104 == 428)
				{
					var pageContents = new List<ContentNode>();
					var pageNode = new ContentNode(page, this, null, pageContents,
						ContentKind.None, ContentState.Inline);
					ReorderSectionElements(page);

					// Builds a flat list in which each inner node named 124 under a 3685 child is
					// placed just before that child, and the child itself is kept. Example: [A,
					// S(x124, y)] becomes [A, x124, S], and S still holds x124.
					var children = new List<Dalronia.Xml.XmlNode>();
					FindPageNumberNode(page);
					AppendSectionTemplate(page);
					foreach (Dalronia.Xml.XmlNode child in page.n22F9)
					{
						if (child.Name.n4213 == 3685)
						{
							foreach (Dalronia.Xml.XmlNode inner in child.n22F9)
							{
								if (inner.Name.n4213 == 124)
								{
									children.Add(inner);
								}
							}
						}
						children.Add(child);
					}
					// The flat list can only grow, so a different count means something was
					// hoisted, and only then is the page's child list rebuilt.
					if (page.n22F9.Count != children.Count)
					{
						page.n22F9.Clear();
						foreach (var child in children)
						{
							page.n22F9.Add(child);
						}
					}
					ActiveFields.n64F9 = true;
					MarkFieldNodes(page);
					ApplyFieldMerges();
					ActiveFields.n64F9 = false;
					// Each child is converted into pageContents, and each resulting node is then
					// formatted in order.
					foreach (Dalronia.Xml.XmlNode child in page.n22F9)
					{
						n60A6(child, pageNode, pageContents, false);
					}
					foreach (var node in pageContents)
					{
						FormatNode(node, false);
					}

					// Walks pageNode.n158C and collects nodes in pending until a node closes a
					// group. A group is closed by a node with null n038B, or by a node with id
					// 443, 528, 3038 or 4266, when PruneEmptyMarkers finds a marker; a 3685 node
					// closes one when HasBothMarkers is non-null. SourceMap records where each
					// group's headers and footers come from. Nodes still pending after the last
					// closer join no group.
					var groups = new List<ContentNode>();
					var pending = new List<ContentNode>();
					ContentNode marker;
					ContentNode group;
					foreach (var node in pageNode.n158C)
					{
						if (node.n038B == null)
						{
							marker = PruneEmptyMarkers(node);
							if (marker == null)
							{
								pending.Add(node);
								continue;
							}
							pending.Add(node);
							// For a null-n038B closer, an empty Group node is appended after the
							// pending nodes. The named cases instead insert one at the front, and
							// only when SourceMap already has an entry, which may be from an
							// earlier page.
							pending.Add(new ContentNode(
								new FormatElement(DocumentContext.n6491,
												  pageNode.n038B,
												  pageNode.n038B.n22F5),
								this, pageNode.n09C7, new List<ContentNode>(),
								ContentKind.Group, ContentState.Inline));
							group = new ContentNode(pageNode.n038B, this, pageNode.n09C7, pending,
								pageNode.n2C97, pageNode.n61AD);
							groups.Add(group);
							pending = new List<ContentNode>();
							SourceMap[group] = marker;
							continue;
						}
						switch (((Dalronia.Xml.XmlNode)node).Name.LocalName.n22FA)
						{
							case 443:
							case 528:
							case 3038:
							case 4266:
								marker = PruneEmptyMarkers(node);
								// n64FF is set for a hidden 3038 node even when no marker is
								// found.
								if (
									((Dalronia.Xml.XmlNode)node).Name.LocalName.n22FA == 3038 && ((FormatElement)node.n038B).n60A7.Get<bool>(Dalronia.Styling.Keys.HiddenKey))
									node.n64FF = true;
								if (marker == null)
								{
									pending.Add(node);
									continue;
								}
								pending.Add(node);
								if (SourceMap.Count > 0)
									pending.Insert(0, new ContentNode(
										new FormatElement(DocumentContext.n6491,
														  pageNode.n038B,
														  pageNode.n038B.n22F5),
										this, pageNode.n09C7, new List<ContentNode>(),
										ContentKind.Group, ContentState.Inline));
								group = new ContentNode(pageNode.n038B, this, pageNode.n09C7, pending,
									pageNode.n2C97, pageNode.n61AD);
								groups.Add(group);
								pending = new List<ContentNode>();
								SourceMap[group] = marker;
								break;
							// A 3685 node that closes a group is not added to pending itself. It
							// becomes the group's SourceMap entry instead.
							case 3685:
								if (HasBothMarkers(node) != null)
								{
									if (SourceMap.Count > 0)
										pending.Insert(0, new ContentNode(
												new FormatElement(DocumentContext.n6491,
																  pageNode.n038B,
																  pageNode.n038B.n22F5),
												this, pageNode.n09C7, new List<ContentNode>(),
												ContentKind.Group, ContentState.Inline));
									group = new ContentNode(pageNode.n038B, this, pageNode.n09C7, pending,
										pageNode.n2C97, pageNode.n61AD);
									groups.Add(group);
									SourceMap[group] = node;
									pending = new List<ContentNode>();
								}
								break;
						}
					}

					// hasAlternates is declared per page, so after any group on the page has a
					// 1784 or 1918 item, later groups on that page also see it as true.
					bool hasAlternates = false;
					foreach (var body in groups)
					{
						var pageGroup = new ContentNode(null, this, sectionRoot,
								new List<ContentNode>(),
								ContentKind.None, ContentState.Inline);
						pageGroup.n158C.Add(body);
						var source = (ContentNode)SourceMap[body];
						var contents = new KeyValueMap<Tag, ContentNode>(7);
						ContentNode content = null;
						var firstPage = false;
						var separateFirst = false;
						// Only items whose builder returns a tag are added to contents. Items 4390
						// and 4472 only set the firstPage and separateFirst flags.
						foreach (Dalronia.Xml.XmlNode item in source.n038B.n22F9)
						{
							Tag tag = null;
							switch (item.Name.LocalName.n22FA)
							{
								case 1924:
									content = BuildHeader(item, out tag);
									break;
								case 1727:
									content = BuildFooter(item, out tag);
									break;
								case 4390:
									firstPage = item.Attributes[486543851] == null ||
												item.Attributes[486543851].Type == 4;
									break;
								case 1784:
									content = CreateFooterContent((FormatElement)item, out tag);
									hasAlternates = true;
									break;
								case 1918:
									hasAlternates = true;
									content = CreateHeaderContent((FormatElement)item, out tag);
									break;
								case 4472:
									separateFirst = item.Attributes[486543851] != null && item.Attributes[486543851].Type == 5;
									break;
							}
							if (tag != null)
								contents.Add(tag, content);
						}

						var ranges = new RangeList<HeaderFooterSet.Reference>(0, int.MaxValue);
						var reference = new HeaderFooterSet.Reference();
						// previous is the last ContentGroup built so far, and it may come from an
						// earlier page.
						ContentGroup previous = n6509.Count > 0 ? n6509[n6509.Count - 1] : null;

						// Headers and footers missing from this group are inherited from previous,
						// except body. first-header and first-footer are also skipped when
						// separateFirst is true. Example: previous has default-header and
						// first-header, and this group has only default-footer with separateFirst
						// true. contents gains default-header but not first-header.
						if (previous != null)
						{
							foreach (KeyValuePair<Tag, ContentNode> inherited in previous.n611B)
							{
								if (!contents.ContainsKey(inherited.Key) && inherited.Key != Names.n224E("body"))
								{
									if ((inherited.Key != Names.n224E("first-header") &&
										 inherited.Key != Names.n224E("first-footer")) ||
										!separateFirst)
										contents.Add(inherited.Key, inherited.Value);
								}
							}

							// When previous had no even-header or odd-header but had a
							// default-header, that default also becomes this group's odd-header
							// unless one is already present.
							if (!previous.n611B.ContainsKey(Names.n224E("even-header")) &&
								!previous.n611B.ContainsKey(Names.n224E("odd-header")) &&
								!contents.ContainsKey(Names.n224E("odd-header")) &&
								previous.n611B.ContainsKey(Names.n224E("default-header")))
							{
								contents.Add(Names.n224E("odd-header"), previous.n611B[Names.n224E("default-header")]);
							}
						}

						Tag header;
						Tag footer;
						HeaderFooterSet layout;
						// A first-page layout is added only when there is no previous group or
						// separateFirst is false.
						if (firstPage)
						{
							header = contents.n2470(Names.n224E("first-header"));
							footer = contents.n2470(Names.n224E("first-footer"));
							if (previous == null || !separateFirst)
							{
								layout = BuildPageLayout((ContentNode)SourceMap[body], header, footer,
									header == null ? null : contents[header],
									footer == null ? null : contents[footer], null);
								reference.Add(null, null, true, null, null, null, layout);
							}
						}

						// Two layouts are built here, registered with true and then false as the
						// first Add argument. They are built only when n650B is set or n650C has a
						// value.
						if (measureState.n650B || measureState.n650C.HasValue)
						{
							// With alternates and without n650B, both passes try odd before even,
							// so the same header and footer feed both layouts.
							if (hasAlternates && !measureState.n650B)
							{
								header = contents.n2470(Names.n224E("odd-header")) ?? contents.n2470(Names.n224E("even-header"));
								footer = contents.n2470(Names.n224E("odd-footer")) ?? contents.n2470(Names.n224E("even-footer"));
							}
							else
							{
								header = contents.n2470(Names.n224E("even-header"));
								footer = contents.n2470(Names.n224E("even-footer"));
							}

							if (header != null || footer != null || measureState.n650C.HasValue)
							{
								layout = BuildPageLayout((ContentNode)SourceMap[body], header, footer,
									header == null ? null : contents[header],
									footer == null ? null : contents[footer], measureState.n650C);
								reference.Add(true, null, null, null, null, null, layout);
							}
							else
							{
								// !n650C is a lifted negation, so it passes null when n650C has no
								// value.
								layout = BuildPageLayout((ContentNode)SourceMap[body], null, null, null, null, !measureState.n650C);
								reference.Add(true, null, null, null, null, null, layout);
							}

							if (hasAlternates && !measureState.n650B)
							{
								header = contents.n2470(Names.n224E("odd-header")) ?? contents.n2470(Names.n224E("even-header"));
								footer = contents.n2470(Names.n224E("odd-footer")) ?? contents.n2470(Names.n224E("even-footer"));
							}
							else
							{
								header = contents.n2470(Names.n224E("odd-header")) ?? contents.n2470(Names.n224E("default-header"));
								footer = contents.n2470(Names.n224E("odd-footer")) ?? contents.n2470(Names.n224E("default-footer"));
							}

							if (header != null || footer != null || measureState.n650C.HasValue)
							{
								layout = BuildPageLayout((ContentNode)SourceMap[body], header, footer,
									header == null ? null : contents[header],
									footer == null ? null : contents[footer], !measureState.n650C);
								reference.Add(false, null, null, null, null, null, layout);
							}
							else if (previous != null)
							{
								layout = BuildPageLayout((ContentNode)SourceMap[body], null, null, null, null, !measureState.n650C);
								reference.Add(false, null, null, null, null, null, layout);
							}
						}

						// The default layout falls back to odd and then even headers or footers,
						// but only when the page has alternates. It is always added, so every
						// group gets at least one layout.
						header = contents.n2470(Names.n224E("default-header"));
						footer = contents.n2470(Names.n224E("default-footer"));
						if (header == null)
						{
							if (hasAlternates)
								header = header ?? contents.n2470(Names.n224E("odd-header")) ?? contents.n2470(Names.n224E("even-header"));
						}
						if (footer == null)
						{
							if (hasAlternates)
								footer = footer ?? contents.n2470(Names.n224E("odd-footer")) ?? contents.n2470(Names.n224E("even-footer"));
						}
						layout = BuildPageLayout((ContentNode)SourceMap[body], header, footer,
							header == null ? null : contents[header],
							footer == null ? null : contents[footer], null);
						reference.Add(null, null, null, null, null, null, layout);
						ranges.AddRange(int.MaxValue, reference);

						var sectionGroup = new ContentGroup(this, pageGroup, ranges);
						sectionGroup.n64DA = source.n038B;
						// The group is appended to n6509 before its contents are registered, so
						// the next body sees it as previous. Body is stored under the body key,
						// which the inheritance step skips.
						n6509.Add(sectionGroup);
						foreach (KeyValuePair<Tag, ContentNode> entry in contents)
						{
							sectionGroup.n650F(entry.Value,
								entry.Key);
						}
						sectionGroup.n650F(body, Names.n224E("body"));
					}
					// This runs after each page over all of n6509, so groups from earlier pages
					// are merged again after later pages.
					foreach (var built in n6509)
					{
						this.MergeGroupedRuns(built);
					}
				}
			}

			// In the n6514 branch, n6513 receives the section-level value and then the group's own
			// n60B2(486540717) for each group before bookmarks are linked for that group.
			if (measureState.n6512 != null)
			{
				Layout.n6513(measureState.n6512.n60B2(486540717));
				if (Layout.n6514)
				{
					foreach (ContentGroup sectionGroup in n611C)
					{
						Layout.n6513(measureState.n6512.n60B2(486540717));
						Layout.n6513(((FormatElement)sectionGroup.n64DA).n60B2(486540717));
						if (Layout.n4B66 == LayoutMode.n5E1D)
						{
							Layout.n6516();
						}
						LinkBookmarks(sectionGroup);
					}
				}
				else
				{
					Layout.n6513(measureState.n6512.n60B2(486540717));
					LinkBookmarks();
				}
			}
			n33F1.SectionUpdater.n6519(DocumentContext, RootContents, ContentsByName, pageConfiguration);

			foreach (ContentGroup sectionGroup in n611C)
			{
				ApplyStylesToSection(sectionGroup);
			}
		}

		/// <summary>
		/// For each pair in n651C, the content of the value is merged into the key element.
		/// </summary>
		private void ApplyFieldMerges()
		{
			foreach (KeyValuePair<FormatElement, FormatElement> pair in ActiveFields.n651C)
			{
				MergeNode(pair.Value, pair.Key);
			}
		}

		/// <summary>
		/// The target's children are replaced by those of the first 3038 element found depth-first
		/// in source. Any later 3038 siblings are inserted right after target. Example: source
		/// holds A, B and C; target takes A's children, and B and C follow target in order.
		/// </summary>
		private void MergeNode(Dalronia.Xml.XmlNode source, Dalronia.Xml.XmlNode target)
		{
			var first = FindFirstSection(source);
			var alternates = CollectAlternates(source);

			if (first != null)
			{
				var targetElement = (FormatElement)target;
				targetElement.n22F9.Clear();
				foreach (FormatElement child in first.n22F9)
				{
					targetElement.n22F9.Add(child);
					child.Parent = targetElement;
				}
			}

			if (alternates != null)
			{
				if (alternates.Count > 0)
				{
					var parent = (FormatElement)target.Parent;
					// Pre-incrementing index keeps the alternates in source order directly after
					// target.
					var index = parent.n22F9.IndexOf(target);
					foreach (var alternate in alternates)
					{
						parent.n22F9.Insert(++index, alternate);
					}
				}
			}
		}

		/// <summary>
		/// Returns the 3038 elements that follow the first one at a level. A nested 428 child with
		/// any results returns those results immediately and discards what was collected at this
		/// level. seenFirst is local to each call, so each level skips its own first 3038.
		/// </summary>
		private List<FormatElement> CollectAlternates(Dalronia.Xml.XmlNode source)
		{
			var result = new List<FormatElement>();
			var seenFirst = false;
			foreach (FormatElement child in source.n22F9)
			{
				switch (child.Name.n4213)
				{
					case 428:
						var nested = CollectAlternates(child);
						if (nested.Count > 0)
							return nested;
						break;
					case 3038:
						if (seenFirst)
						{
							result.Add(child);
						}
						else
							seenFirst = true;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Searches in document order, descending into 428 children. The first 3038 reached,
		/// directly or nested, is returned, and null is returned when none exists.
		/// </summary>
		private FormatElement FindFirstSection(Dalronia.Xml.XmlNode source)
		{
			FormatElement result = null;
			foreach (FormatElement child in source.n22F9)
			{
				switch (child.Name.n4213)
				{
					case 428:
						result = FindFirstSection(child);
						if (result != null)
							return result;
						break;
					case 3038:
						return child;
					default:
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Iterates over a copy so that changes to parent.n22F9 during the walk do not disturb the
		/// enumeration. n6492 accumulates the results for 1646, 2150 and 3354 with OR, while the
		/// results for 1566 and 1648 are discarded.
		/// </summary>
		private void MarkFieldNodes(FormatElement parent)
		{
			bool recurse = false;
			var children = new List<Dalronia.Xml.XmlNode>(parent.n22F9);
			foreach (FormatElement child in children)
			{
				recurse = true;
				switch (child.Name.n4213)
				{
					case 1566:
						ActiveFields.n6493(child);
						break;
					case 1646:
						recurse = true;
						n6492 |= ActiveFields.n6493(child);
						break;
					case 1647:
						break;
					case 1648:
						ActiveFields.n6493(child);
						break;
					case 2150:
						n6492 |= ActiveFields.n6493(child);
						break;
					case 3354:
						recurse = true;
						n6492 |= ActiveFields.n6493(child);
						break;
					default:
						break;
				}
				if (recurse)
				{
					MarkFieldNodes(child);
				}
			}
		}


		/// <summary>
		/// Looks up the 486540117 child and sets each of four flags when its matching child exists.
		/// Flags are never cleared, so repeated calls only add to them.
		/// </summary>
		private void ApplyNodeFlags(FormatElement node)
		{
			if (node == null) return;
      var flags = node.SelectSingleNode(new int[] { 486540117 });
      if (flags == null) return;
      if (flags.SelectSingleNode(new int[] { 486543447 }) != null) isBordered = true;
      if (flags.SelectSingleNode(new int[] { 486542092 }) != null) isHidden = true;
      if (flags.SelectSingleNode(new int[] { 486543827 }) != null) isRotated = true;
      if (flags.SelectSingleNode(new int[] { 486543277 }) != null) isClipped = true;
		}

	}
}
