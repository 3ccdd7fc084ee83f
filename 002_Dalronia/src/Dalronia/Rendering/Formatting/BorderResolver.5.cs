/*
 * Computes the margins, column layout, padding and borders that the renderer applies to content
 * nodes. Values come from each node's backing FormatElement (its n60A7 style store, selected child
 * elements and attributes) and from the render context's bounds and behavior flags. The margin
 * methods build Sides<Margin> through Sides.n24BF for a Placement, and the flags n6357 and n64A0
 * decide which sides get a LengthMargin and which a StackedMargin. GetPadding, GetGroupPadding and
 * GetBorder pick a reader from the behavior type and the node's name code, and fall back to
 * BorderDefaults values or null. PropagatePaddingToParent writes maximum paddings into the parent
 * row's style and marks that row visited, so the scan runs once per row.
 */
using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Layout;
using Dalronia.n5619;
using Dalronia.Styling;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Rendering.Formatting
{
	internal partial class BorderResolver : FormattedContentRenderer
	{
		/// <summary>
		/// Starts from top/left offsets in the element style and negates them into right and
		/// bottom. Unless n6357 is set, it then adds shifts that depend on alignment, measured
		/// against the parent's extent from its bounds start. Right and bottom go to the third and
		/// fourth sides; the first two are zero.
		/// </summary>
		private Sides<Margin> GetAlignedMargin(ContentNode node, RenderContext context)
		{
			double top = 0.0;
			double left = 0.0;
			// The offsets are only read when there is no Container ancestor; inside one, right and
			// bottom start at 0.
			if (context.GetParent(ContentKind.Container) == null)
			{
				top = ((FormatElement)node.n038B).n60A7.Get<double>(Keys.n65C4);
				left = ((FormatElement)node.n038B).n60A7.Get<double>(Keys.n65C5);
			}
			// For example, top 5 and left 3 give right -5 and bottom -3 before any alignment
			// shift.
			double right = -top;
			double bottom = -left;
			// An element with no alignment key is treated as Left and takes the default branch.
			TextAlignment horizontalAlignment = TextAlignment.Left;
			if (((FormatElement)node.n038B).n60A7.ContainsKey<TextAlignment>(Keys.n65C9))
			{
				horizontalAlignment = ((FormatElement)node.n038B).n60A7.Get<TextAlignment>(Keys.n65C9);
			}
			if (!context.Behavior.n6357)
			{
				switch (horizontalAlignment)
				{
				case TextAlignment.Center:
					// Center: the measured length is subtracted from the parent extent and half
					// the gap is added to both bottom and right. With extent 100, measured 40,
					// bottom -3 and right -5, the result is bottom 27 and right 25.
					if (((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543557 }) != null)
					{
						double measureTextHeight = Columns.ReadLength(((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543557 })).n2BF8;
						// A NaN measured length leaves both values unchanged.
						if (!double.IsNaN(measureTextHeight))
						{
							bottom = bottom + (context.Parent.Edges.n618B.n24B1(context.Parent.Bounds.Start) - measureTextHeight) / 2.0;
							right = right + (context.Parent.Edges.n618B.n24B1(context.Parent.Bounds.Start) - measureTextHeight) / 2.0;
						}
					}

					break;
				// Right: the whole gap goes to right only. With extent 100, measured 40 and right
				// -5, right becomes 55 and bottom is unchanged.
				case TextAlignment.Right:
					if (((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543557 }) != null)
					{
						double measureTextHeight = Columns.ReadLength(((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543557 })).n2BF8;
						if (!double.IsNaN(measureTextHeight))
						{
							right = right + (context.Parent.Edges.n618B.n24B1(context.Parent.Bounds.Start) - measureTextHeight);
						}
					}

					break;
				// Left and any other alignment: right is adjusted first, and the bottom formula
				// then uses that updated right. With right -5 + 10 = 5, extent 100, measured 40
				// and bottom -3, bottom becomes -3 + (-5 - 40 + 100) = 52.
				default:
					if (((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543538 }) != null)
					{
						// Unlike the measured length below, this length is added without a NaN
						// check.
						right = right + Columns.ReadLength(((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543538 })).n2BF8;
					}

					if (((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543557 }) != null)
					{
						double measureTextHeight = Columns.ReadLength(((FormatElement)node.n038B).SelectSingleNode(new int[] { 486543543, 486543557 })).n2BF8;
						if (!double.IsNaN(measureTextHeight))
						{
							bottom = bottom + (-right - measureTextHeight + context.Parent.Edges.n618B.n24B1(context.Parent.Bounds.Start));
						}
					}

					break;
				}
			}

		    // With n64A0 the first two sides are zero LengthMargins; otherwise they are empty
		    // StackedMargins.
		    if (context.Behavior.n64A0)
			{
				return Sides<Margin>.n24BF(context.Parent.Bounds, new LengthMargin(0.0, true, true), new LengthMargin(0.0, true, true), new LengthMargin(right, false, true), new LengthMargin(bottom, false, true));
			}
		    return Sides<Margin>.n24BF(context.Parent.Bounds, new StackedMargin(Extent.Empty), new StackedMargin(Extent.Empty), new LengthMargin(right, false, true), new LengthMargin(bottom, false, true));
		}

		/// <summary>
		/// Replaces the base column layout only for non-wrapping blocks whose anchor element has
		/// child 486540076. Every other case defers to the base method.
		/// </summary>
		public override List<LayoutArea.n65CB> GetColumnLayout(LayoutArea area, PositionedBlock block)
		{
			if (!block.Wrapping)
			{
				FormatElement anchorElement = (FormatElement)block.Anchor.n64DA;
				if (anchorElement != null)
				{
					FormatElement columnsElement = anchorElement.n60B2(486540076);
					if (columnsElement != null)
					{
						List<LayoutArea.n65CB> columns = new List<LayoutArea.n65CB>();
						// When attribute 486540740 has type n3211, each child column supplies its
						// own width and following spacing, both divided by 20.
						if (columnsElement.Attributes[486540740] != null && columnsElement.Attributes[486540740].Type == Types.n3211)
						{
							double offset = 0.0;
							double width = 0.0;
							foreach (FormatElement column in columnsElement.n22F9)
							{
								// The width is assigned inside the constructor call so that the
								// next line can use it. For widths 2000 and 3000 with spacing 400,
								// the columns are (0, 100) and (120, 150).
								columns.Add(new LayoutArea.n65CB(offset, width = column.GetLength(486543936) / 20.0));
								offset = offset + column.GetLength(486543220) / 20.0 + width;
							}
						}
						else
						{
							// A NaN count counts as 0, and the cast truncates, so 2.7 gives 2
							// columns.
							int count = (int)(double.IsNaN(columnsElement.GetLength(486542119)) ? 0.0 : columnsElement.GetLength(486542119));
							if (count > 1)
							{
								double spacing = columnsElement.GetLength(486543220) / 20.0;
								// When no spacing is given, 28.3 is used.
								if (double.IsNaN(spacing))
								{
									spacing = 28.3;
								}
								double totalWidth = area.Edges.n618B.n24B1(area.Bounds.Start);
								// The columns split the area evenly after the gaps. With total
								// 500, count 3 and spacing 28.3, each width is (500 - 56.6) / 3 =
								// 147.8, at offsets 0, 176.1 and 352.2.
								double columnWidth = (totalWidth - (count - 1) * spacing) / count;
								double offset = 0.0;
								for (int i = 0; i < count; i++)
								{
									columns.Add(new LayoutArea.n65CB(offset, columnWidth));
									offset += columnWidth + spacing;
								}
							}
							else
							{
								// A count of 0 or 1 uses the base layout instead of a single
								// column.
								return base.GetColumnLayout(area, block);
							}
						}
						// In the per-column mode, a columns element with no children returns an
						// empty list rather than the base layout.
						return columns;
					}
				}
			}

		    return base.GetColumnLayout(area, block);
		}

		/// <summary>
		/// Walks two levels down the element: first to the first child with local-name code 2122,
		/// then to that child's first child with code 1405. If any step is missing, zero margins
		/// from GetDefaultMargin are returned.
		/// </summary>
		private Sides<Margin> GetCellMargins(ContentNode node, RenderContext context)
		{
			double top = 0.0;
			double left = 0.0;
			double right = 0.0;
			double bottom = 0.0;
			Placement globalBlockIndex = context.Parent.Bounds;
			XmlNode AdditionalInfo = node.n038B;
			XmlNode AdditionalInfoLevel1 = null;
			if (AdditionalInfo == null)
			{
				return GetDefaultMargin(context.Behavior.n6357, context.Behavior.n64A0, globalBlockIndex);
			}
			// Only the first matching child is used at each level; later matches are ignored.
			foreach (XmlNode xml in AdditionalInfo.n22F9)
			{
				if (xml.Name.LocalName.n22FA == 2122)
				{
					AdditionalInfoLevel1 = xml;
					break;
				}
			}
			if (AdditionalInfoLevel1 == null)
			{
				return GetDefaultMargin(context.Behavior.n6357, context.Behavior.n64A0, globalBlockIndex);
			}
			AdditionalInfo = AdditionalInfoLevel1;
			AdditionalInfoLevel1 = null;
			foreach (XmlNode xml in AdditionalInfo.n22F9)
			{
				if (xml.Name.LocalName.n22FA == 1405)
				{
					AdditionalInfoLevel1 = xml;
					break;
				}
			}
			if (AdditionalInfoLevel1 == null)
			{
				return GetDefaultMargin(context.Behavior.n6357, context.Behavior.n64A0, globalBlockIndex);
			}
			AdditionalInfo = AdditionalInfoLevel1;
			if (AdditionalInfo.Attributes[2248] != null)
			{
				// Each attribute value is divided by 12700, so 25400 becomes 2.0. A missing
				// attribute leaves that side at 0.
				top = ((n2F9FAttribute)AdditionalInfo.Attributes[2248]).GetLength(LengthUnit.None, null, null) / 12700.0;
			}
			if (AdditionalInfo.Attributes[3354] != null)
			{
				left = ((n2F9FAttribute)AdditionalInfo.Attributes[3354]).GetLength(LengthUnit.None, null, null) / 12700.0;
			}
			if (AdditionalInfo.Attributes[4207] != null)
			{
				right = ((n2F9FAttribute)AdditionalInfo.Attributes[4207]).GetLength(LengthUnit.None, null, null) / 12700.0;
			}
			if (AdditionalInfo.Attributes[292] != null)
			{
				bottom = ((n2F9FAttribute)AdditionalInfo.Attributes[292]).GetLength(LengthUnit.None, null, null) / 12700.0;
			}
			// The n6357 check comes first, so it wins when both flags are set. This three-way
			// shape matches GetDefaultMargin, with real values in place of zeros.
			if (context.Behavior.n6357)
			{
				return Sides<Margin>.n24BF(globalBlockIndex, new LengthMargin(right, false, true), new LengthMargin(bottom, false, true), new LengthMargin(top, false, true), new LengthMargin(left, false, true));
			}
			if (context.Behavior.n64A0)
			{
				return Sides<Margin>.n24BF(globalBlockIndex, new StackedMargin(Extent.Create(right, int.MaxValue, false)), new StackedMargin(Extent.Create(bottom, int.MaxValue, false)), new LengthMargin(top, false, true), new LengthMargin(left, false, true));
			}
			return Sides<Margin>.n24BF(globalBlockIndex, new LengthMargin(right, false, true), new LengthMargin(bottom, false, true), new StackedMargin(Extent.Create(top, int.MaxValue, false)), new StackedMargin(Extent.Create(left, int.MaxValue, false)));
		}

		/// <summary>
		/// Zero margins in the same arrangement as GetCellMargins. fixedSides gives four
		/// LengthMargins; otherwise stackedStart decides whether the first or the last two sides
		/// are empty StackedMargins.
		/// </summary>
		private Sides<Margin> GetDefaultMargin(bool fixedSides, bool stackedStart, Placement placement)
		{
			if (fixedSides)
			{
				return Sides<Margin>.n24BF(placement, new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true));
			}
			if (stackedStart)
			{
				return Sides<Margin>.n24BF(placement, new StackedMargin(Extent.Empty), new StackedMargin(Extent.Empty), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true));
			}
			return Sides<Margin>.n24BF(placement, new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new StackedMargin(Extent.Empty), new StackedMargin(Extent.Empty));
		}

		/// <summary>
		/// Returns false only for a non-null element in which the two-step path selects a node; a
		/// null element counts as unspanned.
		/// </summary>
		private bool IsUnspanned(FormatElement element)
		{
			if (element != null)
			{
				if (element.SelectSingleNode(new int[] { 486542488, 486542139 }) != null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The first two sides are StackedMargins built from computed left and right extents; the
		/// last two are LengthMargins from style lengths n639C and n639D.
		/// </summary>
		private Sides<Margin> GetRowMargin(ContentNode node, RenderContext context, LayoutOptions options)
		{
			Style Attributes = ((FormatElement)node.n038B).n60A7;
			if (((FormatElement)node.n038B).n60B2(486542618) == null)
			{
				if (((FormatElement)node.n038B).SelectSingleNode(new int[]
				{
					486542488,
					486542949
				}) != null)
				{
					// An element without child 486542618 but with the 486542488/486542949 path
					// gets zero margins from the two-argument constructor, and nothing below runs.
					return new Sides<Margin>(new LengthMargin(0.0, true, false), new StackedMargin(Extent.Create(0.0, 1, false)));
				}
			}
			// A neighbour is kept only when IsSkippableSibling accepts it, meaning its name code
			// is 0, 3038, 4144 or 4266. Any other neighbour is treated as absent.
			XmlNode lastCell = GetAdjacentSibling((FormatElement)node.n038B, -1);
			if (!IsSkippableSibling(lastCell))
			{
				lastCell = null;
			}
			XmlNode firtCell = GetAdjacentSibling((FormatElement)node.n038B, 1);
			if (!IsSkippableSibling(firtCell))
			{
				firtCell = null;
			}
			// True unless the node is the first child of its parent or style flag n65D8 is set. It
			// becomes the third argument of the left extent.
			bool isNextRow = ((List<ContentNode>)node.n09C7.n158C).IndexOf(node) != 0 && !Attributes.Get<bool>(Keys.n65D8);
			Margin marginToSet;
			Margin marginFromSet;
			bool fixedMargin = true;
			// True when any one condition holds: no options, a mode other than n65C0, a zero n302E
			// length, two nested n3B58 ancestors, or a direct n3B58 child. It sets the last
			// LengthMargin argument.
			bool pageMargin = options == null || options.n0C21 != MarginMode.n65C0 || Attributes.Get<double>(Keys.n302E) == 0.0 || (context.GetParent(ContentKind.n3B58) != null && context.GetParent(ContentKind.n3B58).GetParent(ContentKind.n3B58) != null) || HasChildOfType(node, ContentKind.n3B58);
			// When n65DC and the context flag n65DE are both set, the two style lengths swap
			// sides, and the third-side margin gets true as its last argument unconditionally.
			if (Attributes.Get<bool>(Keys.n65DC) && context.n65DD.n65DE)
			{
				marginToSet = new LengthMargin(Attributes.Get<double>(Keys.n639D), fixedMargin, false, true);
				marginFromSet = new LengthMargin(Attributes.Get<double>(Keys.n639C), fixedMargin, false, Attributes.Get<double>(Keys.n639C) == 0.0 || pageMargin);
			}
			else
			{
				marginToSet = new LengthMargin(Attributes.Get<double>(Keys.n639C), fixedMargin, false, Attributes.Get<double>(Keys.n639C) == 0.0 || pageMargin);
				marginFromSet = new LengthMargin(Attributes.Get<double>(Keys.n639D), fixedMargin, false, Attributes.Get<double>(Keys.n639D) == 0.0 || pageMargin);
			}
			Extent marginLeft;
			// With n65E0 set, the left extent is 14 only for an unspanned element that has a kept
			// previous sibling; otherwise it is 0.
			if (((FormatElement)node.n038B).n60A7.Get<bool>(Keys.n65E0))
			{
				if (!IsUnspanned((FormatElement)node.n038B) || lastCell == null)
				{
					marginLeft = Extent.Create(0.0, 1, isNextRow);
				}
				else
				{
					marginLeft = Extent.Create(14.0, 1, isNextRow);
				}
			}
			else if (lastCell == null || ((FormatElement)node.n038B).n60A7.Get<string>(Keys.n65E1) != ((FormatElement)lastCell).n60A7.Get<string>(Keys.n65E1) || !((FormatElement)node.n038B).n60A7.Get<bool>(Keys.n65E2))
			{
				// This branch applies when there is no previous sibling, the n65E1 strings differ,
				// or n65E2 is false. An n65E3 of -1 falls back to n639E, so n639E = 360 gives 18.
				marginLeft = Extent.Create((Attributes.Get<double>(Keys.n65E3) == -1.0) ? (Attributes.Get<double>(Keys.n639E) / 20.0) : (Attributes.Get<double>(Keys.n65E3) / 20.0), 1, isNextRow);
			}
			else
			{
				// A neighbour with the same n65E1 value and n65E2 set gives no left space.
				marginLeft = Extent.Create(0.0, 1, isNextRow);
			}
			Extent marginRight;
			// Starts true, and any one of the three checks below clears it: a docking other than
			// Fill, the table child or attribute test, or a sibling two steps on with name code
			// 428.
			bool pageMargin2 = true;
			if (((RenderContext)context.GetParent(ContentKind.n6188)).n6189 != Dock.Fill)
			{
				pageMargin2 = false;
			}
			FormatElement tableLevel = ((FormatElement)node.n038B).SelectSingleNode(new int[] { 486542488, 486542949 });
			if (tableLevel != null)
			{
				if (tableLevel.SelectSingleNode(new int[] { 486543736 }) == null || (tableLevel.SelectSingleNode(new int[] { 486543736 }).Attributes[486543851] != null && tableLevel.SelectSingleNode(new int[] { 486543736 }).Attributes[486543851].Type == Types.n3212))
				{
					pageMargin2 = false;
				}
			}
			XmlNode level1 = GetAdjacentSibling((FormatElement)node.n038B, 2);
			if (level1 != null && level1.Name.n4213 == 428)
			{
				pageMargin2 = false;
			}
			// Mirrors the left extent, using the next sibling, keys n65E7, n65E8 and n63A0, and
			// pageMargin2 instead of isNextRow.
			if (((FormatElement)node.n038B).n60A7.Get<bool>(Keys.n65E7))
			{
				if (!IsUnspanned((FormatElement)node.n038B) || firtCell == null)
				{
					marginRight = Extent.Create(0.0, 1, pageMargin2);
				}
				else
				{
					marginRight = Extent.Create(14.0, 1, pageMargin2);
				}
			}
			else if (firtCell == null || ((FormatElement)node.n038B).n60A7.Get<string>(Keys.n65E1) != ((FormatElement)firtCell).n60A7.Get<string>(Keys.n65E1) || !((FormatElement)node.n038B).n60A7.Get<bool>(Keys.n65E2))
			{
				marginRight = Extent.Create((Attributes.Get<double>(Keys.n65E8) == -1.0) ? (Attributes.Get<double>(Keys.n63A0) / 20.0) : (Attributes.Get<double>(Keys.n65E8) / 20.0), 1, pageMargin2);
			}
			else
			{
				marginRight = Extent.Create(0.0, 1, pageMargin2);
			}
			// Uses context.Bounds, whereas the other margin builders use the parent's bounds.
			return Sides<Margin>.n24BF(context.Bounds, new StackedMargin(marginLeft), new StackedMargin(marginRight), marginToSet, marginFromSet);
		}

		/// <summary>
		/// Looks only at direct children, not deeper descendants; a null node or a null child list
		/// gives false.
		/// </summary>
		private bool HasChildOfType(ContentNode node, ContentKind kind)
		{
			if (node == null || node.n158C == null)
			{
				return false;
			}
			foreach (ContentNode child in node.n158C)
			{
				if (child.n2C97 == kind)
				{
					return true;
				}
			}

		    return false;
		}

		/// <summary>
		/// Null counts as skippable, so a missing neighbour stays null in GetRowMargin.
		/// </summary>
		private bool IsSkippableSibling(XmlNode xml)
		{
		    if (xml == null)
			{
				return true;
			}
			switch (xml.Name.n4213)
			{
			case 0:
			case 3038:
			case 4144:
			case 4266:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Adds Step to the element's index among its parent's children. For example, index 2 with
		/// Step -1 gives index 1, and index 0 with Step -1 gives -1, which is out of range.
		/// </summary>
		private FormatElement GetAdjacentSibling(FormatElement TableRow, int Step)
		{
			int position = TableRow.Parent.n22F9.IndexOf(TableRow) + Step;
			FormatElement lastCell = null;
		    if (0 <= position && position < TableRow.Parent.n22F9.Count)
			{
				lastCell = (FormatElement)TableRow.Parent.n22F9[position];
			}
			// When the index is out of range and the parent's name is an n64AA, the parent itself
			// is returned in place of a sibling.
			if (lastCell == null && TableRow.Parent.Name is n64AA)
			{
				return (FormatElement)TableRow.Parent;
			}
			return lastCell;
		}

		/// <summary>
		/// Only name codes 441, 443 and 4210 are excluded; any other name counts.
		/// </summary>
		private bool IsContentNode(XmlNode Cell)
		{
			switch (Cell.Name.n4213)
			{
			case 441:
			case 443:
			case 4210:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// Takes the largest n1F27 among counted children and falls back to the 486542488 child's
		/// value, and then to 22, when that result is 0. The final value is passed through
		/// HalveSize.
		/// </summary>
		private double GetMaxRowHeight(ContentNode row)
		{
			double maxHeight = 0.0;
			foreach (ContentNode childNode in row.n158C)
			{
				// Negative and NaN values never beat the starting 0, so they are ignored.
				if (childNode.n038B != null && IsContentNode(childNode.n038B) && ((FormatElement)childNode.n038B).n60A7.Get<double>(Keys.n1F27) > maxHeight)
				{
					maxHeight = ((FormatElement)childNode.n038B).n60A7.Get<double>(Keys.n1F27);
				}
			}
			if (maxHeight == 0.0)
			{
				double maxHeight2;
				if (((FormatElement)row.n038B).SelectSingleNode(new int[] { 486542488 }) != null)
				{
					maxHeight2 = ((FormatElement)row.n038B).SelectSingleNode(new int[] { 486542488 }).n60A7.Get<double>(Keys.n1F27);
				}
				else
				{
					maxHeight2 = 22.0;
				}
				maxHeight = maxHeight2;
			}
			if (maxHeight == 0.0)
			{
				maxHeight = 22.0;
			}
			return HalveSize(maxHeight);
		}

		/// <summary>
		/// A page behavior reads padding from the XML first. Otherwise, for types other than n1CC7
		/// that have an element, the node's name code picks the reader. Anything else, including
		/// applyPadding false, gives BorderDefaults.n6396.
		/// </summary>
		internal ISides<Padding> GetPadding(ContentNode node, RenderContext context, bool applyPadding)
		{
			if (applyPadding && context.Behavior.n011B == ContentKind.Page)
			{
				return GetPaddingFromXml(node, context);
			}
			if (applyPadding && context.Behavior.Type != ContentKind.n1CC7 && node.n038B != null)
			{
				switch (((XmlNode)node).Name.LocalName.n22FA)
				{
				case 3401:
					// Without attribute 520095695, name code 3401 breaks out of the switch and
					// gets the default padding.
					if (node.n038B != null && node.n038B.Attributes[520095695] != null)
					{
						return GetFixedPadding(node, context);
					}
					break;
				case 3038:
					return ReadPadding(node, context);
				case 4295:
				{
					// Updates the parent row's maximum paddings before this cell's own padding is
					// read.
					PropagatePaddingToParent(node);
					return GetStylePadding(node, context);
				}
				}
			}

		    return BorderDefaults.n6396;
		}

		/// <summary>
		/// Fixed padding of 2.5 on the first two sides and empty padding on the last two, for the
		/// context's own bounds.
		/// </summary>
		private ISides<Padding> GetFixedPadding(ContentNode node, RenderContext context)
		{
			Padding padding = new Padding(2.5, false);
			return Sides<Padding>.n24BF(context.Bounds, padding, padding, Padding.Empty, Padding.Empty);
		}

		private ISides<Padding> GetStylePadding(ContentNode node, RenderContext context)
		{
			// An element with attribute 4730 gets the default padding.
			if (((FormatElement)node.n038B).Attributes[4730] != null)
			{
				return BorderDefaults.n6396;
			}
			FormatElement WordArtType = (FormatElement)node.n038B;
			double rightPadding = WordArtType.n60A7.Get<double>(Keys.n6397);
			// NaN up and down values fall back to n65C5 and n65C4, the same keys GetAlignedMargin
			// reads as its left and top offsets.
			double upPadding = double.IsNaN(WordArtType.n60A7.Get<double>(Keys.n6398)) ? WordArtType.n60A7.Get<double>(Keys.n65C5) : WordArtType.n60A7.Get<double>(Keys.n6398);
			double leftPadding = WordArtType.n60A7.Get<double>(Keys.n6399);
			double downPadding = double.IsNaN(WordArtType.n60A7.Get<double>(Keys.n639A)) ? WordArtType.n60A7.Get<double>(Keys.n65C4) : WordArtType.n60A7.Get<double>(Keys.n639A);
			return Sides<Padding>.n24BF(context.Parent.Bounds, new Padding(rightPadding, false), new Padding(leftPadding, false), new Padding(downPadding, false), new Padding(upPadding, false));
		}

		/// <summary>
		/// Starts from the row's n65F4 and n65F5 values and raises them to the largest n6397 and
		/// n6399 among children with code 4295. For example, a start of 2 and cells of 5 and 3 give
		/// 5.
		/// </summary>
		private void PropagatePaddingToParent(ContentNode node)
		{
			FormatElement Row = (FormatElement)node.n038B.Parent;
			// The visited flag lets later calls for sibling cells skip the scan.
			if (Row.n60A7.IsVisited)
			{
				return;
			}
			double maxRightPadding = Row.n60A7.Get<double>(Keys.n65F4);
			double maxLeftPadding = Row.n60A7.Get<double>(Keys.n65F5);
			foreach (FormatElement n in Row.n22F9)
			{
				int n2 = n.n3104;
				if (n2 != 4295)
				{
					continue;
				}
				// Only values present in the child's Properties map are compared.
				if (n.n60A7.Properties.ContainsKey(Keys.n6397.n0B0D) && (double)n.n60A7.Properties.Get(Keys.n6397.n0B0D) > maxRightPadding)
				{
					maxRightPadding = (double)n.n60A7.Properties.Get(Keys.n6397.n0B0D);
				}
				if (n.n60A7.Properties.ContainsKey(Keys.n6399.n0B0D) && (double)n.n60A7.Properties.Get(Keys.n6399.n0B0D) > maxLeftPadding)
				{
					maxLeftPadding = (double)n.n60A7.Properties.Get(Keys.n6399.n0B0D);
				}
			}
			Row.n60A7.Set<double>(Keys.n6397, maxRightPadding);
			Row.n60A7.Set<double>(Keys.n6399, maxLeftPadding);
			Row.n60A7.IsVisited = true;
		}

		/// <summary>
		/// Without an element or its 486542411 child, the default padding is returned.
		/// </summary>
		private ISides<Padding> GetPaddingFromXml(ContentNode node, RenderContext context)
		{
			FormatElement element = (FormatElement)node.n038B;
			if (element != null)
			{
				XmlNode xml;
				if ((xml = element.n60B2(486542411)) != null)
				{
					double right = 0.0;
					double left = 0.0;
					double down = 0.0;
					double up = 0.0;
					bool IsContainer = false;
					// An n3202-typed attribute switches from reading border widths to computing
					// padding minus borders.
					if (xml.Attributes[486542178] != null && xml.Attributes[486542178].Type == Types.n3202)
					{
						IsContainer = true;
					}
					if (!IsContainer)
					{
						// Each side takes n0B3E from the matching border child; if a side appears
						// twice, the last one wins.
						foreach (XmlNode xMLPadding in xml.n22F9)
						{
							switch (xMLPadding.Name.LocalName.n22FA)
							{
							case 4405:
								right = Columns.ReadBorder(xMLPadding).n0B3E;
								break;
							case 520:
								left = Columns.ReadBorder(xMLPadding).n0B3E;
								break;
							case 2308:
								down = Columns.ReadBorder(xMLPadding).n0B3E;
								break;
							case 3520:
								up = Columns.ReadBorder(xMLPadding).n0B3E;
								break;
							}
						}
					}
					else
					{
						FormatElement additionalPadding = element.n60B2(486542412);
						// Values are in twentieths. Without the 486542412 child the padding
						// starts at 0.
						if (additionalPadding != null)
						{
							down = additionalPadding.GetLength(486541572) / 20.0;
							left = additionalPadding.GetLength(486539784) / 20.0;
							up = additionalPadding.GetLength(486542784) / 20.0;
							right = additionalPadding.GetLength(486543669) / 20.0;
						}
						BorderFormat border;
						foreach (XmlNode item in xml.n22F9)
						{
							switch (item.Name.LocalName.n22FA)
							{
							case 4405:
								border = Columns.ReadBorder(item);
								// Each border child subtracts its n0B3E and n62C1 from that side.
								// For example, 200 / 20 = 10, minus 1 and 0.5, gives 8.5.
								right = right - border.n0B3E - border.n62C1;
								break;
							case 520:
								border = Columns.ReadBorder(item);
								left = left - border.n0B3E - border.n62C1;
								break;
							case 2308:
								border = Columns.ReadBorder(item);
								down = down - border.n0B3E - border.n62C1;
								break;
							case 3520:
								border = Columns.ReadBorder(item);
								up = up - border.n0B3E - border.n62C1;
								break;
							}
						}
					}
					// The sides are passed to the constructor in the order down, left, up, right.
					return new Sides<Padding>(new Padding(down, false), new Padding(left, false), new Padding(up, false), new Padding(right, false));
				}
			}
			return BorderDefaults.n6396;
		}

		/// <summary>
		/// Returns null rather than a default when padding is off, or when the parent is not a
		/// Group and has an element; callers must handle null. Only name code 3038 produces a
		/// value.
		/// </summary>
		internal ISides<Padding> GetGroupPadding(ContentNode node, RenderContext context, bool applyPadding)
		{
			if (!applyPadding || (node.n09C7.n2C97 != ContentKind.Group && node.n09C7.n038B != null))
			{
				return null;
			}
			if (applyPadding && context.Behavior.Type != ContentKind.n1CC7 && node.n038B != null)
			{
				int name = ((XmlNode)node).Name.LocalName.n22FA;
				if (name == 3038)
				{
					return ReadSinglePadding(node, context);
				}
			}
			return null;
		}

		/// <summary>
		/// The checks run in order and the first match wins: image, element-less group flagged
		/// n61D5, page, container under n3B58, then name dispatch. The final fallback is
		/// BorderDefaults.n61C9.
		/// </summary>
		internal ISides<Border> GetBorder(ContentNode node, RenderContext context, bool applyBorder, LayoutOptions options)
		{
			if (applyBorder && context.Behavior.Type == ContentKind.Image && node.n038B != null)
			{
				return GetImageBorder(node, context);
			}
			if (applyBorder && context.Behavior.Type == ContentKind.Group && node.n038B == null && node.n61AD.n61D5)
			{
				return ReadChildStyleBorders(node, context);
			}
			if (applyBorder && context.Behavior.Type == ContentKind.Page)
			{
				return ReadXmlBorders(node, context);
			}
			// Unlike the other branches, this one does not test applyBorder.
			if (context.Behavior.n011B == ContentKind.Container && context.Parent.Behavior.n011B == ContentKind.n3B58 && options.n24B6 != null)
			{
				Placement cartesianIndex = context.Parent.Bounds;
				// Widths are the difference between the two option arrays at the placement's
				// index, for example 12 - 10 = 2. Only the right width turns NaN into 0.
				Border Top = new Border(options.n265A[cartesianIndex.n24C1] - options.n24B6[cartesianIndex.n24C1], borderColor, BorderStyle.n6600, false);
				Border Right = new Border((!double.IsNaN(options.n265A[cartesianIndex.n24EC] - options.n24B6[cartesianIndex.n24EC])) ? (options.n265A[cartesianIndex.n24EC] - options.n24B6[cartesianIndex.n24EC]) : 0.0, borderColor, BorderStyle.n6600, false);

				return Sides<Border>.n24BF(cartesianIndex, Top, Right, Border.Empty, Border.Empty);
			}
			if (applyBorder && context.Behavior.Type != ContentKind.n1CC7 && node.n038B != null)
			{
				switch (((XmlNode)node).Name.LocalName.n22FA)
				{
				case 3038:
					return ReadSideBorders(node, context);
				case 3354:
					return ReadStyleBorders(node, context);
				case 3705:
					return GetDefaultBorders(node, context);
				}
			}

		    return BorderDefaults.n61C9;
		}

		/// <summary>
		/// The fourth side gets a width-1 border with components 0, 0, 0; the other three sides get
		/// a zero-width border with components 1, 1, 1.
		/// </summary>
		private ISides<Border> GetDefaultBorders(ContentNode node, RenderContext context)
		{
			double borderWidth = 1.0;
			ColorPalette palette = ColorPalette.Instance;
			double[] blackComponents = new double[3];
			Border outerBorder = new Border(borderWidth, new ColorValue(palette, blackComponents), BorderStyle.n6605, false);
			Border emptyBorder = new Border(0.0, new ColorValue(ColorPalette.Instance, new double[3] { 1.0, 1.0, 1.0 }), BorderStyle.n6605, false);
			return new Sides<Border>(emptyBorder, emptyBorder, emptyBorder, outerBorder);
		}

		private ISides<Border> GetImageBorder(ContentNode node, RenderContext context)
		{
			// Only an element with name code 3736 has its borders read; any other image gets the
			// default.
			if (node.n038B.Name.n4213 == 3736)
			{
				return ReadBorders(node.n038B, context);
			}

		    return BorderDefaults.n61C9;
		}
	}
}
