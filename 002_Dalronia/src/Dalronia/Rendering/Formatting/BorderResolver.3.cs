/*
 * Rewrites content nodes for one element kind (local-name id 3038) into flat leaf lists, appends a
 * one-space filler when none of its children counts as content, and records open and closed id
 * ranges in shared maps. FormatNode does this for one node, then recurses into the children of its
 * State.source. BuildHeader and BuildFooter instantiate a stored item, run FormatNode on its
 * top-level content and apply styles. MergeGroupedRuns and MergeAdjacentGroups wrap runs of
 * matching siblings in new group nodes. BuildPageLayout turns a section's size and margin children
 * into header, footer and body regions.
 */
namespace Dalronia.Rendering.Formatting
{
	using Dalronia.Collections;
	using Dalronia.Xml;
	using Dalronia.Xml.Attributes;
	using Dalronia.Styling;
	using Dalronia.Formatting.Contents;
	using Dalronia.Formatting.Layout;
	using System;
	using System.Collections.Generic;
	partial class BorderResolver : FormattedContentRenderer
	{
		/// <summary>
		/// Only nodes with local-name id 3038 are rewritten. skipRegistration turns off only the
		/// pass that fills ElementNames, Numbers, RootContents and ContentsByName. The recursion
		/// into State.source always registers.
		/// </summary>
		internal void FormatNode(ContentNode node, bool skipRegistration)
		{
			XmlNode element;
			bool hasContent;
			bool insertField;
			bool addFiller;
			ContentNode parent, filler, text;
			List<ContentNode> leaves;
			element = node.Element;
			if (element != null && element.Name.LocalName.Id == 3038)
			{
				hasContent = false;
				// hasContent is set by a child with id 3685 (which ends the scan), by a table, or
				// by a suitable node inside a block child. An image sets it to IsImageVisible's
				// result, which can turn an earlier true back to false, and the scan goes on after
				// an image.
				foreach (ContentNode child in node.Children)
				{
					if (child.Element != null && child.Element.Name.LocalName.Id == 3685)
					{
						hasContent = true;
						break;
					}
					else if (child.Kind == ContentKind.Table)
					{
						hasContent = true;
					}
					else if (child.State.isBlock && child.Children != null)
					{
						foreach (ContentNode inner in child.Children)
						{
							if (inner.Kind == ContentKind.Image)
							{
								hasContent = IsImageVisible(inner);
							}
							else if (inner.State.isBlock && inner.State.source == null)
							{
								// A nested block with code 528 or 4210 counts only when attribute
								// 486543736 is present with Type 2; otherwise the inner loop moves
								// on. Any other block without a source counts at once.
								if (inner.Element.Name.Code == 528 || inner.Element.Name.Code == 4210)
								{
									if (inner.Element.Attributes[486543736] == null || inner.Element.Attributes[486543736].Type != 2)
									{
										continue;
									}
									hasContent = true;
									break;
								}
								hasContent = true;
								break;
							}
						}
					}
				}
				// insertField needs PageBreakKey in the style, no flagged node one level below the
				// children, and either no picture content or non-empty extracted text. A positive
				// PageBreakKey together with insertField suppresses the filler.
				insertField = false;
				addFiller = true;
				if (((FormatElement)element).Style.ContainsKey<int>(Keys.PageBreakKey))
				{
					if (!HasFlaggedChild(node))
					{
						if (!HasPictureContent(node.Element) || !string.IsNullOrEmpty(ExtractText((FormatElement)node.Element)))
						{
							insertField = true;
						}
					}
					if (((FormatElement)element).Style.Get<int>(Keys.PageBreakKey) > 0)
					{
						if (insertField)
						{
							addFiller = false;
						}
					}
				}
				if (!hasContent)
				{
					if (addFiller)
					{
						parent = node;
						// The filler is a block group built from documentContext.BlockTag. If the
						// parent has child 486542488 with child 486542831, the filler takes that
						// grandchild's style. The filler is marked with FillerAttribute = 1 and
						// holds one text node containing a single space.
						filler = new ContentNode((XmlNode)new FormatElement(documentContext.BlockTag, element, element.OwnerDocument), (IContentContainer)this, parent, new List<ContentNode>(), ContentKind.Group, ContentState.Block);
						if (((FormatElement)parent.Element).FindChild(486542488) != null && ((FormatElement)parent.Element).FindChild(486542488).FindChild(486542831) != null)
						{
							((FormatElement)filler.Element).Style = ((FormatElement)parent.Element).FindChild(486542488).FindChild(486542831).Style;
						}
						filler.Element.Attributes[FormatSettings.FillerAttribute] = new NumberAttribute(1d);
						text = new ContentNode((XmlNode)new TextNode(documentContext.TextTag, filler.Element, element.OwnerDocument, " ", Fonts.FontSlot.Regular), (IContentContainer)this, filler, new List<ContentNode>(), ContentKind.Text, ContentState.Block);
						filler.Children.Add(text);
						parent.Children.Add(filler);
					}
				}
				// Flattening runs after the filler is appended, so the filler goes through
				// CollectLeaves like any other child.
				leaves = new List<ContentNode>();
				CollectLeaves(node, leaves);
				node.Children.Clear();
				foreach (ContentNode leaf in leaves)
				{
					node.Children.Add(leaf);
				}
				if (insertField)
				{
					Columns.InsertFieldContent(element, node);
				}
				if (((FormatElement)element).Style.ContainsKey<bool>(Keys.HiddenKey))
				{
					node.IsHidden = true;
				}
			}
			// Rows are read in their flattened order. A 443 row opens the id in attribute
			// 486541313, naming it by attribute 486542019 only the first time that id is seen. A
			// 441 row closes it. Each 3354 row is filed under every name whose id is still open.
			// Example: rows 443(id 5, "a"), R, 441(id 5) put R under "a" only. Numbers is class
			// state, so an id left open stays open for later calls.
			if (!skipRegistration && element != null && element.Name.LocalName.Id == 3038)
			{
				int markedCount = 0;
				ContentNode firstMarked = null;
				foreach (ContentNode row in node.Children)
				{
					if (row.Element != null && row.Element.Name.LocalName.Id == 443)
					{
						int bookmarkId = (int)((NumberAttribute)row.Element.Attributes[486541313]).Number;
						if (!ElementNames.ContainsKey(bookmarkId))
						{
							ElementNames.Add(bookmarkId, ((object)row.Element.Attributes[486542019]).ToString());
							Numbers.Add(bookmarkId);
						}
					}
					if (row.Element != null && row.Element.Name.Code == 2025)
					{
						RootContents.Add(row);
					}
					if (row.Element != null && row.Element.Name.LocalName.Id == 441)
					{
						Numbers.Remove((int)((NumberAttribute)row.Element.Attributes[486541313]).Number);
					}
					if (row.Element != null && row.Element.Name.Code == 3354)
					{
						foreach (int openId in Numbers)
						{
							// KeepKey is applied inside the loop over open ids, so a row's Flow is
							// set only while at least one id is open.
							if (((FormatElement)row.Element).Style.Get<bool>(Keys.KeepKey))
							{
								row.Flow = RunFlow.Keep;
							}
							if (!ContentsByName.ContainsKey(ElementNames[openId]))
							{
								ContentsByName.Add(ElementNames[openId], new List<ContentNode>());
							}
							ContentsByName[ElementNames[openId]].Add(row);
						}
					}
					if (row.Element != null && row.Element.Name.Code == 3354)
					{
						if (((FormatElement)row.Element).FindChild(486543474) != null)
						{
							markedCount = markedCount + 1;
							if (firstMarked == null)
							{
								firstMarked = row;
							}
						}
					}
				}
				if (markedCount == 91)
				{
					IEnumerator<ContentNode> enumerator = firstMarked.Children.GetEnumerator();
					if (enumerator.MoveNext())
					{
						ContentNode head = enumerator.Current;
						firstMarked.Children.Add(head);
					}
				}
			}
			// This recursion runs for every node that has a source, not only for 3038 nodes. Each
			// source child is formatted before its styles are applied.
			if (node.State.source != null)
			{
				ContentNode source = (ContentNode)node.State.source;
				foreach (ContentNode sourceChild in source.Children)
				{
					FormatNode(sourceChild, false);
					ApplyStyleRecursive(sourceChild);
				}
			}
		}
		/// <summary>
		/// The search is exactly two levels deep: the element must have code 3038, and some child
		/// with code 3224 must have a child with code 3685.
		/// </summary>
		private bool HasPictureContent(XmlNode element)
		{
			if (element.Name.Code == 3038)
			{
				foreach (XmlNode child in element.ChildNodes)
				{
					if (child.Name.Code == 3224)
					{
						foreach (XmlNode grandChild in child.ChildNodes)
						{
							if (grandChild.Name.Code == 3685)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Children with code 2025 are descended into and never kept themselves. A 3354 child has
		/// its runs rebuilt first: a nested 3354 run is replaced by its flattened children. A 4207
		/// run with several XML children is split into one text node per child, each sharing the
		/// run's element and parented to the 3354 node; three children give UserData 0, 1 and 2.
		/// Every other run gets UserData 0. The code needs each child to have an element.
		/// </summary>
		private void CollectLeaves(ContentNode node, List<ContentNode> leaves)
		{
			List<ContentNode> runs;
			ContentNode part;

			foreach (ContentNode child in node.Children)
			{
				if (child.Element.Name.Code == 2025)
				{
					CollectLeaves(child, leaves);
				}
				else
				{
					if (child.Element.Name.LocalName.Id == 3354)
					{
						runs = new List<ContentNode>();
						foreach (ContentNode run in child.Children)
						{
							if (run.Element != null && run.Element.Name.Code == 3354)
							{
								CollectLeaves(run, runs);
							}
							else
							{
								if (run.Element != null && run.Element.ChildNodes.Count > 1 && run.Element.Name.LocalName.Id == 4207)
								{
									foreach (XmlNode textPart in run.Element.ChildNodes)
									{
										part = new ContentNode(run.Element, (IContentContainer)this, child, new List<ContentNode>(), ContentKind.Text, ContentState.Block);
										part.UserData = (object)run.Element.ChildNodes.IndexOf(textPart);
										runs.Add(part);
									}
									continue;
								}
								run.UserData = (object)0;
								runs.Add(run);
							}
						}
						child.Children.Clear();
						foreach (ContentNode item in runs)
						{
							child.Children.Add(item);
						}
					}

					// Only a SkipKey style value of true keeps a child out of the leaves; its
					// rebuilt runs above are still kept on it.
					if (!((FormatElement)child.Element).Style.Get<bool>(Keys.SkipKey))
					{
						leaves.Add(child);
					}
				}
			}
		}
		/// <summary>
		/// Type 1 is tested here, while FormatNode treats the same attribute with Type 2 as
		/// content.
		/// </summary>
		private bool HasPrimaryAttribute(XmlNode element)
		{
			if (element.Name.Code == 528)
			{
				if(element.Attributes[486543736] != null && element.Attributes[486543736].Type == 1)
					return true;
			}

			return false;
		}

		private bool HasFlaggedChild(XmlNode element)
		{
			foreach (XmlNode child in element.ChildNodes)
			{

				if (HasPrimaryAttribute(child))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each child's element's XML children are tested, so the flag is looked for one level
		/// below the children, not on the children themselves.
		/// </summary>
		private bool HasFlaggedChild(ContentNode node)
		{
			foreach (ContentNode child in node.Children)
			{

				if (HasFlaggedChild(child.Element))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Within each section, consecutive 3038 children whose styles share margins and spacing
		/// are gathered under a new inline group. Any other child closes the current run and is
		/// kept in order. Example: A, B, C all alike give one group holding A, B and C. If A
		/// already has Group kind, B and C are moved into A instead.
		/// </summary>
		private void MergeGroupedRuns(ContentGroup group)
		{
			List<ContentNode> merged;
			ContentNode pending, current;
			Style style;
			foreach (ContentNode section in group.Sections.Values)
			{
				merged = new List<ContentNode>();
				pending = new ContentNode(null, (IContentContainer)this, group.Container, new List<ContentNode>(), ContentKind.Group, ContentState.Inline);
				current = null;
				style = null;
				foreach (ContentNode item in section.Children)
				{
					// Each child is normalised by border grouping before margin grouping is tried
					// on it.
					MergeAdjacentGroups(item);
					if (item.Element != null && ((XmlNode)item).Name.LocalName.Id == 3038)
					{
						if (current != null)
						{
							if (style != null && ((FormatElement)item.Element).Style != null && style.HasSameMarginsAndSpacing(((FormatElement)item.Element).Style))
							{
								if (current.Kind == ContentKind.Group)
								{
									item.MoveTo(current);
								}
								else
								{
									current.MoveTo(pending);

									style = ((FormatElement)current.Element).Style;
									item.MoveTo(pending);
									current = pending;
									pending = new ContentNode(null, (IContentContainer)this, group.Container, new List<ContentNode>(), ContentKind.Group, ContentState.Inline);
								}
							}
							else
							{
								merged.Add(current);
								current = item;
								style = ((FormatElement)item.Element).Style;
							}
						}
						else
						{
							style = ((FormatElement)item.Element).Style;
							current = item;
						}
					}
					else
					{
						if (current != null)
						{
							merged.Add(current);

							current = null;

						}
						merged.Add(item);
					}
				}
				// current may be null here; the loop below skips nulls after the list has been
				// cleared.
				merged.Add(current);
				section.Children.Clear();
				foreach (ContentNode result in merged)
				{
					if (result != null)
					{
						result.MoveTo(section);
					}
				}
			}
		}
		/// <summary>
		/// Nodes without an element are passed through to their children. A 3038 node has its
		/// consecutive children with equal borders wrapped in block groups, and its children are
		/// not recursed into.
		/// </summary>
		private void MergeAdjacentGroups(ContentNode node)
		{
			if (node.Element == null)
			{
				if (node.Children != null)
				{
					foreach (ContentNode child in node.Children)
					{
						MergeAdjacentGroups(child);
					}
				}
				return;
			}
			if (((XmlNode)node).Name.LocalName.Id == 3038)
			{
				List<ContentNode> merged = new List<ContentNode>();
				ContentNode pending = new ContentNode(null, (IContentContainer)this, node, new List<ContentNode>(), ContentKind.Group, ContentState.Block);
				ContentNode current = null;
				Style style = null;
				foreach (ContentNode item in node.Children)
				{
					if (current != null)
					{
						if (style != null && ((FormatElement)item.Element).Style != null && style.HasSameBorders(((FormatElement)item.Element).Style))
						{
							// Unlike MergeGroupedRuns, an item joins current directly only if
							// current is a group with no element. A group that has an element is
							// itself wrapped in a new group.
							if (current.Kind == ContentKind.Group && current.Element == null)
							{
								item.MoveTo(current);
							}
							else
							{
								current.MoveTo(pending);

								style = ((FormatElement)current.Element).Style;
								item.MoveTo(pending);
								current = pending;
								pending = new ContentNode(null, (IContentContainer)this, node, new List<ContentNode>(), ContentKind.Group, ContentState.Block);
							}
						}
						else
						{
							merged.Add(current);
							current = item;
							style = ((FormatElement)item.Element).Style;
						}
					}
					else
					{
						style = ((FormatElement)item.Element).Style;
						current = item;
					}
				}
				if (current != null)
				{
					merged.Add(current);
				}
				node.Children.Clear();
				foreach (ContentNode result in merged)
				{
					result.MoveTo(node);
				}
				return;
			}
			if (node.Children != null)
			{
				foreach (ContentNode child in node.Children)
				{
					MergeAdjacentGroups(child);
				}
			}
		}
		/// <summary>
		/// A null reference gives a null root and a null name. The id comes from attribute
		/// 285214721 and the type from 486543736, or "default" if that attribute is absent, so the
		/// name is for example "default-header". Top-level children are formatted before styles are
		/// applied from the root.
		/// </summary>
		private ContentNode BuildHeader(XmlNode reference, out Tag headerName)
		{
			headerName = null;
			if (reference != null)
			{
				string id;
				string type;
				List<ContentNode> children;
				ContentNode root;
				id = ((StringAttribute)reference.Attributes[285214721]).Value;
				if (reference.Attributes[486543736] != null)
				{
					type = ((StringAttribute)reference.Attributes[486543736]).Value;
				}
				else
				{
					type = "default";
				}
				headerName = Names.Get(type + "-header");
				var item = contentRoot.Items[id].Instantiate();
				children = new List<ContentNode>();
				root = new ContentNode(item.Root, (IContentContainer)this, null, children, ContentKind.None, ContentState.Block);
				foreach (XmlNode child in item.Root.ChildNodes)
				{
					AddContent(child, root, children, false);
				}
				foreach (ContentNode content in children)
				{
					FormatNode(content, false);
				}
				ApplyStyleRecursive(root);

				return root;
			}

			return null;
		}
		/// <summary>
		/// Mirrors BuildHeader except for the "-footer" suffix; changes to one should be made to
		/// both.
		/// </summary>
		private ContentNode BuildFooter(XmlNode reference, out Tag footerName)
		{
			footerName = null;
			if (reference != null)
			{
				string id;
				string type;
				List<ContentNode> children;
				ContentNode root;
				id = ((StringAttribute)reference.Attributes[285214721]).Value;
				if (reference.Attributes[486543736] != null)
				{
					type = ((StringAttribute)reference.Attributes[486543736]).Value;
				}
				else
				{
					type = "default";
				}
				footerName = Names.Get(type + "-footer");
				var item = contentRoot.Items[id].Instantiate();
				children = new List<ContentNode>();
				root = new ContentNode(item.Root, (IContentContainer)this, null, children, ContentKind.None, ContentState.Block);
				foreach (XmlNode child in item.Root.ChildNodes)
				{
					AddContent(child, root, children, false);
				}
				foreach (ContentNode content in children)
				{
					FormatNode(content, false);
				}
				ApplyStyleRecursive(root);

				return root;
			}

			return null;
		}
		/// <summary>
		/// The section element must have a 3151 child and a 3148 child; without them the GetLength
		/// calls below throw. A 3591 child makes the gutter go on the opposite side.
		/// </summary>
		private HeaderFooterSet BuildPageLayout(ContentNode section, Tag headerName, Tag footerName, ContentNode header, ContentNode footer, bool? mirrored)
		{
			FormatElement pageSize = null;
			FormatElement pageMargins = null;

			bool rtlGutter = false;
			foreach (XmlNode child in section.Element.ChildNodes)
			{
				switch (child.Name.LocalName.Id)
				{
					case 3151:
					{
						pageSize = (FormatElement)child;
						break;
					}
					case 3148:
					{
						pageMargins = (FormatElement)child;
						break;
					}
					case 3591:
					{
						rtlGutter = true;
						break;
					}
				}
			}
			double width = pageSize.GetLength(486543936) / 20;
			double height = pageSize.GetLength(486541156) / 20;
			Rect pageRect = new Rect(0d, 0d, width, height);
			double gutter = pageMargins.GetLength(486541154) / 20;
			double topGutter = 0;
			// With GutterAtTop, the gutter is added to the top margin instead of a side margin.
			if (this.measureState != null && measureState.GutterAtTop)
			{
				topGutter = double.IsNaN(gutter) ? 0 : gutter;
				gutter = 0;
			}
			// A missing gutter is treated as zero on whichever side it is applied.
			if (double.IsNaN(gutter))
			{
				gutter = 0;
			}

			double shift = 0;
			// The second margin gets 2 added when mirrored and 2 subtracted otherwise, but only
			// when the raw length equals 1526.
			if (pageMargins.GetLength(486539784) == 1526)
			{
				shift = 2;
			}
			Rect margins;
			// Mirroring swaps which length fills the first and third margin slots, and rtlGutter
			// picks the slot that receives the gutter. Example: not mirrored, no 3591 child,
			// gutter 10 adds 10 to the first slot.
			if (mirrored.HasValue && mirrored.Value)
			{
				margins = new Rect(pageMargins.GetLength(486542784) / 20 + (rtlGutter ? gutter : 0), pageMargins.GetLength(486539784) / 20 + shift, pageMargins.GetLength(486541572) / 20 + (rtlGutter ? 0 : gutter), pageMargins.GetLength(486543669) / 20 + topGutter);
			}
			else
			{
				margins = new Rect(pageMargins.GetLength(486541572) / 20 + (rtlGutter ? 0 : gutter), pageMargins.GetLength(486539784) / 20 - shift, pageMargins.GetLength(486542784) / 20 + (rtlGutter ? gutter : 0), pageMargins.GetLength(486543669) / 20 + topGutter);
			}
			KeyValueMap<Tag, PageRegion> regions = new KeyValueMap<Tag, PageRegion>();
			PageRegion body = new PageRegion(Names.Get("body"), new Rect(0, 0, 0, 0), Dock.Fill);

			regions.Add(Names.Get("body"), body);
			List<RegionEntry> entries = new List<RegionEntry>();
			if (headerName != null)
			{
				// A missing distance defaults to 35.4. The header region is left out only when the
				// header is a section wrapper and the distance is exactly 0. Its rect is -top
				// margin + distance; a top of 72 and a distance of 36 give -36.
				double headerDistance = pageMargins.GetLength(486541186) / 20;
				if (double.IsNaN(headerDistance))
				{
					headerDistance = 35.4;
				}
				if (header == null || !IsSectionWrapper((FormatElement)header.Element) || headerDistance != 0)
				{

					PageRegion headerRegion = new PageRegion(headerName, new Rect(0, 0, 0, -margins[Edge.Top] + headerDistance), Dock.Top);
					regions.Add(headerName, headerRegion);
					entries.Add(new RegionEntry(headerName, headerRegion));
				}

			}
			if (footerName != null)
			{
				double footerDistance = pageMargins.GetLength(486540990) / 20;
				if (double.IsNaN(footerDistance))
				{
					footerDistance = 35.4;
				}
				if (footer == null || !IsSectionWrapper((FormatElement)footer.Element) || footerDistance != 0)
				{
					PageRegion footerRegion = new PageRegion(footerName, new Rect(0, -margins[Edge.Bottom] + footerDistance, 0, 0), Dock.Bottom);
					regions.Add(footerName, footerRegion);
					entries.Add(new RegionEntry(footerName, footerRegion));
				}
			}
			// Body is added to entries last, after header and footer, though it is the first
			// region added to the map.
			entries.Add(new RegionEntry(Names.Get("body"), body));

			return new HeaderFooterSet(pageRect, margins, regions, entries) { Section = section };
		}
		/// <summary>
		/// Returns false for any element outside the four ids. For those four, it returns true
		/// unless a child of the great-grandparent has child 486543471. Parent and grandparent must
		/// exist.
		/// </summary>
		private bool ShouldSkipNode(ContentNode node)
		{
			if (node.Element.Name.LocalName.Id != 3736 && node.Element.Name.LocalName.Id != 2356 && node.Element.Name.LocalName.Id != 3401 && node.Element.Name.LocalName.Id != 1859)
			{
				return false;
			}
			if (node.Element.Parent.Parent.Parent != null)
			{
				foreach (FormatElement sibling in node.Element.Parent.Parent.Parent.ChildNodes)
				{
					if (sibling.FindChild(486543471) != null)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
