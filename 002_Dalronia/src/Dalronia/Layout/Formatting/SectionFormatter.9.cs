/*
 * Derives per-side padding and border values for formatted boxes from their source XML nodes and
 * element styles. It returns side maps, or the shared empty sets from BoxModel. The internal entry
 * points look at the refresh flag, the box's content kind and the source element's name id, then
 * hand off to private readers. Page-level values come from a child element whose side lines are
 * read through fieldManager.ReadLine. Image borders come from child elements and color attributes.
 * The remaining cases read the Margin or Padding box of the element's style.
 */
using System;
using System.Collections.Generic;

using Dalronia.Drawing.Colors;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Numbering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;

using O = Dalronia.Numbering.Keys;

namespace Dalronia.Layout.Formatting {
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using Border2 = Dalronia.Xml.Styles.Style;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
    using AttributeName = Dalronia.Xml.AttributeFactory;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
	internal partial class SectionFormatter : ContentFormatter {

		/// <summary>
		/// Builds padding from the child with id 486543273. When its attribute 486543003 is absent
		/// or not of type 2, each side is just the Space of the line read for that side. Otherwise
		/// each side starts from a length on child 486543274 and is reduced by the line. Without a
		/// source node or that child, BoxModel.EmptyPaddings is returned.
		/// </summary>
		private IMutableSideValues<Padding> GetCellPadding(ContentElement context, FormatElement box) {
			ElementNode node = (ElementNode) context.SourceNode;
			if (node != null) {
				IXmlNode table = node.FindChild(486543273);
				if (table != null) {
					// Any side that has no matching child element keeps the value 0.
					double marginLeft = 0;
					double marginTop = 0;
					double marginRight = 0;
					double marginBottom = 0;
					bool isEmu = false;
					if (table.Attributes[486543003] != null &&
						table.Attributes[486543003].Type == 2) {
						isEmu = true;
					}
					if (!isEmu) {
						foreach (IXmlNode child in table.Children) {
							switch (child.Name.LocalName.Id) {
								case 5613:
									marginLeft = fieldManager.ReadLine(child).Space;
									break;
								case 618:
									marginTop = fieldManager.ReadLine(child).Space;
									break;
								case 2990:
									marginRight = fieldManager.ReadLine(child).Space;
									break;
								case 4455:
									marginBottom = fieldManager.ReadLine(child).Space;
									break;
							}
						}
					} else {
						ElementNode section = node.FindChild(486543274);
						// Each base length is divided by 20, so a stored length of 1440 becomes
						// 72.
						marginRight = section.GetLength(486542254) / 20d;
						marginTop = section.GetLength(486539882) / 20d;
						marginBottom = section.GetLength(486543719) / 20d;
						marginLeft = section.GetLength(486544877) / 20d;

						// A side found here becomes its base minus the line's Space minus its
						// Width, e.g. 72 - 4 - 0.5 = 67.5. Sides without a child keep the full
						// base value.
						foreach (IXmlNode child in table.Children) {
							switch (child.Name.LocalName.Id) {
								case 5613: {
										double left = marginLeft;
										BorderLine line = fieldManager.ReadLine(child);
										marginLeft = left - line.Space - line.Width;
										break;
									}
								case 618: {
										double top = marginTop;
										BorderLine line = fieldManager.ReadLine(child);
										marginTop = top - line.Space - line.Width;
										break;
									}
								case 2990: {
										double right = marginRight;
										BorderLine line = fieldManager.ReadLine(child);
										marginRight = right - line.Space - line.Width;
										break;
									}
								case 4455: {
										double bottom = marginBottom;
										BorderLine line = fieldManager.ReadLine(child);
										marginBottom = bottom - line.Space - line.Width;
										break;
									}
							}
						}
					}
					// The four values go into the SideMap constructor in the order right, top,
					// bottom, left.
					return new SideMap<Padding>(new Padding(marginRight, false),
											  new Padding(marginTop, false),
											  new Padding(marginBottom, false),
											  new Padding(marginLeft, false));
				}
			}
			return BoxModel.EmptyPaddings;
		}

		internal IMutableSideValues<Padding> GetInlinePadding(ContentElement context, FormatElement box, bool refresh) {
			// This returns null unless a refresh was requested and the grandparent is a group
			// with no source node.
			if (!refresh || (context.Parent3.Kind != ContentKind.Group ||
				context.Parent3.SourceNode != null)) {

				return null;
			}

			// Only element id 3874 yields padding here, taken from the inside line of its style's
			// Margin box. Inline boxes, missing source nodes and every other name fall through to
			// null.
			if (refresh && box.Style.Type != ContentKind.Inline && context.SourceNode != null) {
				switch (((IXmlNode) context).Name.LocalName.Id) {
					case 3874:
						return GetContainerPadding(context, box);
				}
			}

			return null;
		}

		/// <summary>
		/// The checks run in a fixed order and the first match wins. The image, generated
		/// source-less group and page cases need refresh. The container-in-placeholder case ignores
		/// refresh but needs state.currentElement. Last, the element name id picks the style, cell
		/// or default reader.
		/// </summary>
		internal IMutableSideValues<Border> GetBorders(ContentElement context, FormatElement box, bool refresh, ContextState state) {
			if (refresh && box.Style.Type == ContentKind.Image && context.SourceNode != null) {
				return GetImageBorders(context, box);
			}
			if (refresh && box.Style.Type == ContentKind.Group && context.SourceNode == null &&
				context.Style.IsGenerated) {

				return GetGroupBorders(context, box);
			}
			if (refresh && box.Style.Type == ContentKind.Page) {
				return GetPageBorders(context, box);
			}
			if (box.Style.Type == ContentKind.Container &&
				box.Parent.Style.Type == ContentKind.Placeholder &&
				state.currentElement != null) {

				// Both dotted widths are differences between the previous and current element
				// values along the parent's edges, e.g. previous 30 and current 12 give a width of
				// 18.
				LayoutContext cellIndex = box.Parent.Edges;
				Border left = new Border(state.previousElement[cellIndex.Before] -
					state.currentElement[cellIndex.Before], defaultColor, BorderStyle.Dotted, false);
				// Only the After difference is checked for NaN and replaced by 0; the Before
				// difference is used as computed.
				Border top = new Border(
					!double.IsNaN(state.previousElement[cellIndex.After] -
						state.currentElement[cellIndex.After]) ?
					state.previousElement[cellIndex.After] -
						state.currentElement[cellIndex.After] :
				0d, defaultColor, BorderStyle.Dotted, false);
				// The remaining two sides are Border.Empty.
				return SideMap<Border>.
					FromStartEnd(cellIndex, left, top, Border.Empty, Border.Empty);
			}
			if (refresh && box.Style.Type != ContentKind.Inline && context.SourceNode != null) {
				switch (((IXmlNode) context).Name.LocalName.Id) {
					case 3874:
						return GetStyleBorders(context, box);
					case 4254:
						return GetCellBorders(context, box);
					case 4693:
						return GetDefaultBorders(context, box);
				}
			}
			return BoxModel.EmptyBorders;
		}

		/// <summary>
		/// Returns a width-1 black single border in the fourth constructor slot and a width-0 white
		/// single border in the other three, which share one instance. Neither context nor box is
		/// read.
		/// </summary>
		private IMutableSideValues<Border> GetDefaultBorders(ContentElement context, FormatElement box) {
			double[] black = new double[] { 0, 0, 0 };
			Border leftBorder =
				new Border(1, new ColorValue(SRgbColorSpace.Instance, black),
				BorderStyle.Single, false);
			Border border =
				new Border(0d, new ColorValue(SRgbColorSpace.Instance,
				new double[] { 1, 1, 1 }),
				BorderStyle.Single, false);
			return new SideMap<Border>(border, border, border, leftBorder);
		}

		/// <summary>
		/// Only a source node whose name key is 4737 has its borders read; any other node gets
		/// empty borders.
		/// </summary>
		private IMutableSideValues<Border> GetImageBorders(ContentElement context, FormatElement box) {
			switch (context.SourceNode.Name.Key) {
				case 4737:
					return ReadBorderElements(context.SourceNode, box);
			}

			return BoxModel.EmptyBorders;
		}

		/// <summary>
		/// Every side starts at width 0 and style None. Child elements matched by TokenId then
		/// replace whole sides. Attributes then overwrite colors, so an attribute color wins over
		/// the color ReadBorder sets.
		/// </summary>
		private IMutableSideValues<Border> ReadBorderElements(IXmlNode context, FormatElement box) {
			// Each side gets its own Border instance because colors are later assigned on these
			// objects in place. A shared instance would carry one side's color to all four.
			Border leftBorder = new Border(0, new ColorValue(SRgbColorSpace.Instance, new double[3]), BorderStyle.None, false);
			Border topBorder = new Border(0, new ColorValue(SRgbColorSpace.Instance, new double[3]), BorderStyle.None, false);
			Border rightBorder = new Border(0, new ColorValue(SRgbColorSpace.Instance, new double[3]), BorderStyle.None, false);
			Border bottomBorder = new Border(0, new ColorValue(SRgbColorSpace.Instance, new double[3]), BorderStyle.None, false);

			foreach (ElementNode term in context.Children) {
				switch (term.TokenId) {
					case 611:
						leftBorder = ReadBorder(term);
						break;
					case 555:
						topBorder = ReadBorder(term);
						break;
					case 575:
						rightBorder = ReadBorder(term);
						break;
					case 588:
						bottomBorder = ReadBorder(term);
						break;
				}
			}

			// Each matching attribute value is cast to ColorAttribute. A side with no child
			// element still has its default border, and that border takes the color.
			foreach (KeyValuePair<AttributeName, NodeAttribute> entry in context.Attributes) {
				switch (entry.Key.Id) {
					case 613:
						leftBorder.Color = ((ColorAttribute) entry.Value).Color;
						break;
					case 557:
						topBorder.Color = ((ColorAttribute) entry.Value).Color;
						break;
					case 577:
						rightBorder.Color = ((ColorAttribute) entry.Value).Color;
						break;
					case 590:
						bottomBorder.Color = ((ColorAttribute) entry.Value).Color;
						break;
				}
			}

			return new SideMap<Border>(rightBorder, topBorder, bottomBorder, leftBorder);
		}

		/// <summary>
		/// Width is attribute 5996 divided by 8 (a length of 12 gives 1.5), or 0 when the attribute
		/// is absent. Style follows the type of attribute 5695: None when the attribute is missing,
		/// Single for any type not listed.
		/// </summary>
		private Border ReadBorder(ElementNode context) {
			AttributeValue value = (AttributeValue)context.Attributes[5695];
			BorderStyle borderStyle = null;
			double width = 0d;

			if (context.Attributes[5996] != null) {
				width = context.GetLength(5996) / 8d;
			}

			if (value == null) {
				borderStyle = BorderStyle.None;
			} else {
				switch (value.Type) {
					case 51:
						borderStyle = BorderStyle.WideDashed;
						break;
					case 52:
						borderStyle = BorderStyle.DashSmallGap;
						break;
					case 57:
						borderStyle = BorderStyle.DotDash;
						break;
					case 58:
						borderStyle = BorderStyle.DotDotDash;
						break;
					case 59:
						borderStyle = BorderStyle.Dotted;
						break;
					case 60:
						borderStyle = BorderStyle.ParallelDouble;
						break;
					case 139:
						borderStyle = BorderStyle.Single;
						break;
					case 153:
						borderStyle = BorderStyle.ThickThinLargeGap;
						break;
					case 154:
						borderStyle = BorderStyle.ThickThinMediumGap;
						break;
					case 155:
						borderStyle = BorderStyle.ThickThinSmallGap;
						break;
					case 156:
						borderStyle = BorderStyle.ThinThickLargeGap;
						break;
					case 157:
						borderStyle = BorderStyle.ThinThickMediumGap;
						break;
					case 158:
						borderStyle = BorderStyle.ThinThickSmallGap;
						break;
					case 159:
						borderStyle = BorderStyle.ThinThickThinLargeGap;
						break;
					case 160:
						borderStyle = BorderStyle.ThinThickThinMediumGap;
						break;
					case 161:
						borderStyle = BorderStyle.ThinThickThinSmallGap;
						break;
					case 162:
						borderStyle = BorderStyle.ThreeDEmboss;
						break;
					case 163:
						borderStyle = BorderStyle.ThreeDEngrave;
						break;
					case 175:
						borderStyle = BorderStyle.Triple;
						break;
					case 107:
						borderStyle = BorderStyle.Empty;
						break;
					case 106:
						borderStyle = BorderStyle.Nil;
						break;
					case 6:
						borderStyle = BorderStyle.BasicBlackDashes;
						break;
					case 7:
						borderStyle = BorderStyle.BasicBlackDots;
						break;
					case 8:
						borderStyle = BorderStyle.BasicBlackSquares;
						break;
					case 9:
						borderStyle = BorderStyle.BasicThinLines;
						break;
					case 109:
						borderStyle = BorderStyle.Outset;
						break;
					default:
						borderStyle = BorderStyle.Single;
						break;
				}
			}

			// The color is the sRGB triple {1, 1, 1} here; ReadBorderElements can replace it from
			// attributes.
			return new Border(width, new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 1, 1 }), borderStyle, false);
		}

		/// <summary>
		/// Reads the four side lines from child 486543273 through fieldManager.ReadLine and casts
		/// each to Border. Sides without a child become Border.Empty. A missing source node or
		/// child gives BoxModel.EmptyBorders.
		/// </summary>
		private IMutableSideValues<Border> GetPageBorders(ContentElement context, FormatElement box) {
			ElementNode term = (ElementNode) context.SourceNode;

			if (term != null) {
				IXmlNode borders = term.FindChild(486543273);

				if (borders != null) {
					Border rightBorder = null;
					Border topBorder = null;
					Border bottomBorder = null;
					Border leftBorder = null;

					foreach (IXmlNode child in borders.Children) {
						switch (child.Name.LocalName.Id) {
							case 5613:
								rightBorder = (Border)fieldManager.ReadLine(child);
								break;
							case 618:
								topBorder = (Border)fieldManager.ReadLine(child);
								break;
							case 2990:
								bottomBorder = (Border)fieldManager.ReadLine(child);
								break;
							case 4455:
								leftBorder = (Border)fieldManager.ReadLine(child);
								break;
						}
					}

					return new SideMap<Border>
					(bottomBorder ?? Border.Empty,
					topBorder ?? Border.Empty,
					leftBorder ?? Border.Empty,
					rightBorder ?? Border.Empty);
				}
			}
			return BoxModel.EmptyBorders;
		}

		/// <summary>
		/// Takes the Padding box of the first child whose source node has an element style and
		/// casts its four side lines to borders.
		/// </summary>
		private IMutableSideValues<Border> GetGroupBorders(ContentElement context, FormatElement box) {
			Numbering.Style style = null;

			if (context.Children3 == null) {
				return BoxModel.EmptyBorders;
			}

			foreach (ContentElement child in context.Children3) {
				// The loop stops at the first non-null style; if no child has one, style stays
				// null and the check below returns empty borders.
				style = ((ElementNode) child.SourceNode).ElementStyle;
				if (style != null) {
					break;
				}
			}

			if (style == null || style.Get<Box>(O.Padding) == null) {
				return BoxModel.EmptyBorders;
			}

			Border top = (Border)style.Get<Box>(O.Padding).Top;
			Border bottom = (Border)style.Get<Box>(O.Padding).Bottom;
			Border right = (Border)style.Get<Box>(O.Padding).Right;
			Border left = (Border)style.Get<Box>(O.Padding).Left;

			return
				new SideMap<Border>(left, bottom, right, top);
		}

		internal IMutableSideValues<Border> GetFirstGroupBorders(ContentElement context, FormatElement box, bool refresh) {
			// Like GetInlinePadding, this requires both conditions: the grandparent must be a
			// group and must have no source node.
			if (!refresh || (context.Parent3.Kind != ContentKind.Group ||
				context.Parent3.SourceNode != null)) {

				return null;
			}

			if (refresh && box.Style.Type != ContentKind.Inline && context.SourceNode != null) {
				switch (((IXmlNode) context).Name.LocalName.Id) {
					case 3874:
						// Collapsed boxes get null instead of edge borders.
						if (!box.Style.IsCollapsed) {
							return GetGroupEdgeBorders(context, box);
						} else {
							return null;
						}
				}
			}

			return null;
		}

		/// <summary>
		/// Each side's padding is the Space of the matching line in the style's Margin box, or 0
		/// when that line is null. A missing style or Margin box gives BoxModel.EmptyPaddings.
		/// </summary>
		internal IMutableSideValues<Padding> GetStylePadding(ContentElement context, FormatElement box) {
			Numbering.Style style = ((ElementNode) context.SourceNode).ElementStyle;
			if (style == null ||
				style.Get<Box>(O.Margin) == null) {

				return BoxModel.EmptyPaddings;
			}
			Padding paddingTop =
				new Padding(style.Get<Box>(O.Margin).Top == null ? 0 : style.Get<Box>(O.Margin).Top.Space, false);
			Padding paddingBottom =
				new Padding(style.Get<Box>(O.Margin).Bottom == null ? 0 : style.Get<Box>(O.Margin).Bottom.Space, false);
			Padding paddingRight =
				new Padding(style.Get<Box>(O.Margin).Right == null ? 0 : style.Get<Box>(O.Margin).Right.Space, false);
			Padding paddingLeft =
				new Padding(style.Get<Box>(O.Margin).Left == null ? 0 : style.Get<Box>(O.Margin).Left.Space, false);
			return
				new SideMap<Padding>(paddingLeft, paddingBottom, paddingRight, paddingTop);
		}

		/// <summary>
		/// Padding exists only when the Margin box has an inside line of non-zero width. Its Space
		/// fills the second constructor slot, Padding.Empty the fourth, and the other two slots are
		/// null.
		/// </summary>
		internal IMutableSideValues<Padding> GetContainerPadding(ContentElement context, FormatElement box) {
			Numbering.Style style = ((ElementNode) context.SourceNode).ElementStyle;
			if (style == null || style.Get<Box>(O.Margin) == null || style.Get<Box>(O.Margin).Inside == null ||
				style.Get<Box>(O.Margin).Inside.Width == 0) {
				return BoxModel.EmptyPaddings;
			}
			Padding paddingRight = new Padding(style.Get<Box>(O.Margin).Inside.Space, false);
			return new SideMap<Padding>(null, paddingRight, null, Padding.Empty);
		}

		internal IMutableSideValues<Border> GetStyleBorders(ContentElement context, FormatElement box) {
			Numbering.Style style = ((ElementNode) context.SourceNode).ElementStyle;
			if (style == null ||
				style.Get<Box>(O.Margin) == null) {

				return BoxModel.EmptyBorders;
			}
			BorderLine topLine = style.Get<Box>(O.Margin).Top;
			// Casting to object compares the reference itself with null, so no user-defined
			// equality operator on BorderLine is involved. Null sides become Border.Empty.
			Border top = (object)topLine == null ? Border.Empty : (Border)topLine;
			BorderLine bottomLine = style.Get<Box>(O.Margin).Bottom;
			Border bottom = (object)bottomLine == null ? Border.Empty : (Border)bottomLine;
			BorderLine rightLine = style.Get<Box>(O.Margin).Right;
			Border right = (object)rightLine == null ? Border.Empty : (Border)rightLine;
			BorderLine leftLine = style.Get<Box>(O.Margin).Left;
			Border left = (object)leftLine == null ? Border.Empty : (Border)leftLine;

			return
				new SideMap<Border>(left, bottom, right, top);
		}

		/// <summary>
		/// Without a usable inside line, only the group's outer ends stay open: the first child
		/// gets null at the start and the last child null at the end, with Border.Empty elsewhere.
		/// For three children: index 0 gets (null, Empty), index 1 (Empty, Empty), index 2 (Empty,
		/// null). A single child gets null at both ends.
		/// </summary>
		internal IMutableSideValues<Border> GetGroupEdgeBorders(ContentElement context, FormatElement box) {
			Numbering.Style style = ((ElementNode) context.SourceNode).ElementStyle;
			if (style == null ||
				style.Get<Box>(O.Margin) == null || style.Get<Box>(O.Margin).Inside == null ||
				style.Get<Box>(O.Margin).Inside.Width == 0) {

				// The cast requires Children3 to be a List. IndexOf returns -1 when context is not
				// among the children, which matches neither end.
				int tableChildIndex = ((List<ContentElement>)context.Parent3.Children3).IndexOf(context);
				return SideMap<Border>.
						FromStartEnd(box.Edges, tableChildIndex == 0 ? null : Border.Empty,
									   tableChildIndex == context.Parent3.Children3.Count - 1 ?
											null : Border.Empty, null, null);
			}
			// With an inside line, a single-style border of its width and color goes in the second
			// slot. The fourth slot is null when the parent box has no kids and Border.Empty
			// otherwise.
			Border border = new Border(style.Get<Box>(O.Margin).Inside.Width,
					style.Get<Box>(O.Margin).Inside.Color,
					BorderStyle.Single, false);
			return SideMap<Border>.
					CreateForEdges(box.Edges, null, border, null,
						 ((ChildCollection)box.Parent.Kids).Count == 0 ? null : Border.Empty);
		}

		/// <summary>
		/// Cells whose parent box is a group and whose parent element is generated with no source
		/// node get empty borders. Otherwise the lines come from the Padding box of the cell's
		/// style.
		/// </summary>
		internal IMutableSideValues<Border> GetCellBorders(ContentElement context, FormatElement box) {
			if (box.Parent.Style.Type == ContentKind.Group &&
				context.Parent3.SourceNode == null && context.Parent3.Style.IsGenerated) {

				return BoxModel.EmptyBorders;
			}
			Numbering.Style style = ((ElementNode) context.SourceNode).ElementStyle;
			if (style == null ||
				style.Get<Box>(O.Padding) == null) {

				return BoxModel.EmptyBorders;
			}
			Border bottom = (Border)style.Get<Box>(O.Padding).Top;
			Border top = (Border)style.Get<Box>(O.Padding).Bottom;
			Border left = (Border)style.Get<Box>(O.Padding).Right;
			Border right = (Border)style.Get<Box>(O.Padding).Left;

			return
				new SideMap<Border>(right, top, left, bottom);

		}

		public override Border2.ElementStyleBuilder CreateSchema() {
			return Layout;
		}

		/// <summary>
		/// A node counts as special only when its local name id is 2230; a null context or source
		/// node gives false.
		/// </summary>
		public override bool IsSpecial(ContentElement context) {
			return context != null &&
				context.SourceNode != null &&
				context.SourceNode.Name.LocalName.Id == 2230;
		}

		public bool IsDetached() {
			return Document2 == null;
		}
	}
}
