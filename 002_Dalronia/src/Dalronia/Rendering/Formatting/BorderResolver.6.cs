/*
 * Turns formatting data attached to content nodes into per-side borders and paddings for
 * rendering. Sides come from one of three sources: the child elements and color attributes of a
 * format node (ReadBorders together with ReadBorder), a nested XML borders node parsed through
 * Columns, or the Borders and InnerBorders entries of an element's style. Readers that check for a
 * missing source return BorderDefaults.Empty for borders or BorderDefaults.Default for padding.
 * GetGroupBorders decides whether a member of a group that has no unit of its own receives the
 * borders built by ReadFallbackBorders.
 */
using System;
using System.Collections.Generic;
using Dalronia.Styling;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Rendering.Formatting
{
    internal partial class BorderResolver : FormattedContentRenderer
    {
        /// <summary>Создаем границы по сторонам по параметрам узла</summary>
        /// <param name="node">Узел</param>
        /// <param name="context">Контекст</param>
        /// <returns>Границы</returns>
        private ISides<Dalronia.Formatting.Border> ReadBorders(XmlNode node, RenderContext context)
        {
            // Each side starts as a zero-width, None-style border whose color has three zero
            // components. A side with no matching child keeps that state.
            double bottomWidth = 0;
            Dalronia.Drawing.Colors.ColorPalette bottomPalette = Dalronia.Drawing.Colors.ColorPalette.Instance;
            double[] bottomComponents = new double[3];
            Dalronia.Formatting.Border bottom = new Dalronia.Formatting.Border(bottomWidth, new Dalronia.Drawing.Colors.ColorValue(bottomPalette, bottomComponents), BorderStyle.None, false);
            double rightWidth = 0;
            Dalronia.Drawing.Colors.ColorPalette rightPalette = Dalronia.Drawing.Colors.ColorPalette.Instance;
            double[] rightComponents = new double[3];
            Dalronia.Formatting.Border right = new Dalronia.Formatting.Border(rightWidth, new Dalronia.Drawing.Colors.ColorValue(rightPalette, rightComponents), BorderStyle.None, false);
            double topWidth = 0;
            Dalronia.Drawing.Colors.ColorPalette topPalette = Dalronia.Drawing.Colors.ColorPalette.Instance;
            double[] topComponents = new double[3];
            Dalronia.Formatting.Border top = new Dalronia.Formatting.Border(topWidth, new Dalronia.Drawing.Colors.ColorValue(topPalette, topComponents), BorderStyle.None, false);
            double leftWidth = 0;
            Dalronia.Drawing.Colors.ColorPalette leftPalette = Dalronia.Drawing.Colors.ColorPalette.Instance;
            double[] leftComponents = new double[3];
            Dalronia.Formatting.Border left = new Dalronia.Formatting.Border(leftWidth, new Dalronia.Drawing.Colors.ColorValue(leftPalette, leftComponents), BorderStyle.None, false);

            // The foreach casts every child to FormatElement, so a child of another type throws
            // InvalidCastException. A later child with the same code replaces the earlier border.
            // Code 510 and unlisted codes leave the sides unchanged.
            foreach (FormatElement child in node.Children)
            {
                switch (child.Code)
                {
                    case 504: right = this.ReadBorder(child); break;
                    case 509: bottom = this.ReadBorder(child); break;
                    case 511: top = this.ReadBorder(child); break;
                    case 510: break;
                    case 518: left = this.ReadBorder(child); break;
                    default: break;
                }
            }

            // Because this pass runs after the child pass, a color attribute overrides the {1, 1,
            // 1} color that ReadBorder assigns. It also colors a side that had no child, and that
            // side keeps width 0 and style None. These are attribute codes, separate from the
            // child codes: 510 sets the bottom color here, although a child with code 510 is
            // skipped.
            foreach (KeyValuePair<AttributeName, Dalronia.Xml.NodeAttribute> attribute in node.Attributes)
            {
                switch (attribute.Key.Code)
                {
                    // Each matched attribute value must be a ColorAttribute, or the cast throws.
                    case 505:
                        right.Color = ((ColorAttribute)attribute.Value).Color;
                        break;
                    case 512:
                        top.Color = ((ColorAttribute)attribute.Value).Color;
                        break;
                    case 510:
                        bottom.Color = ((ColorAttribute)attribute.Value).Color;
                        break;
                    case 511:
                        break;
                    case 519:
                        left.Color = ((ColorAttribute)attribute.Value).Color;
                        break;
                    default:
                        break;
                }
            }

            // The sides are passed here as left, bottom, right, top, like the other readers in
            // this class.
            return new Sides<Dalronia.Formatting.Border>(left, bottom, right, top);
        }

        /// <summary>Создаем экземпляр границы по параметрам элемента</summary>
        /// <param name="element">Элемент</param>
        /// <returns>Границу</returns>
        private Dalronia.Formatting.Border ReadBorder(FormatElement element)
        {
            // Attribute 4472 supplies the style and 4696 the width. An absent style means None
            // even when a width is given. A present style whose type is not listed below becomes
            // Solid.
            Dalronia.Xml.Attributes.BorderStyleAttribute styleAttribute = element.Attributes[4472] == null ? null : (Dalronia.Xml.Attributes.BorderStyleAttribute)element.Attributes[4472];
            BorderStyle style = BorderStyle.None;
            // The stored length is divided by 8, so a length of 12 yields a width of 1.5. Without
            // the attribute, the width is 0.
            double width = element.Attributes[4696] == null ? 0d : element.GetLength(4696) / 8d;

            if (styleAttribute != null)
            {
                switch (styleAttribute.Type)
                {
                    case 51: style = BorderStyle.Dotted; break;
                    case 52: style = BorderStyle.Dashed; break;
                    case 57: style = BorderStyle.Double; break;
                    case 58: style = BorderStyle.Triple; break;
                    case 59: style = BorderStyle.ThinThickSmallGap; break;
                    case 60: style = BorderStyle.ThickThinSmallGap; break;
                    case 139: style = BorderStyle.Solid; break;
                    case 153: style = BorderStyle.ThinThickThinSmallGap; break;
                    case 154: style = BorderStyle.ThinThickMediumGap; break;
                    case 155: style = BorderStyle.ThickThinMediumGap; break;
                    case 156: style = BorderStyle.ThinThickThinMediumGap; break;
                    case 157: style = BorderStyle.ThinThickLargeGap; break;
                    case 158: style = BorderStyle.ThickThinLargeGap; break;
                    case 159: style = BorderStyle.ThinThickThinLargeGap; break;
                    case 160: style = BorderStyle.Wave; break;
                    case 161: style = BorderStyle.DoubleWave; break;
                    case 162: style = BorderStyle.DashSmallGap; break;
                    case 163: style = BorderStyle.DashDotStroked; break;
                    case 175: style = BorderStyle.Emboss; break;
                    case 107: style = BorderStyle.Inset; break;
                    case 106: style = BorderStyle.Groove; break;
                    case 6: style = BorderStyle.DotDash; break;
                    case 7: style = BorderStyle.DotDotDash; break;
                    case 8: style = BorderStyle.Hairline; break;
                    case 9: style = BorderStyle.Engrave; break;
                    case 109: style = BorderStyle.Outset; break;
                    default: style = BorderStyle.Solid; break;
                }
            }
            else
            {
                style = BorderStyle.None;
            }

            // The color is fixed at components {1, 1, 1} from the shared palette. ReadBorders
            // replaces it when the parent node has a color attribute for that side.
            return new Dalronia.Formatting.Border(width, new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.ColorPalette.Instance,
                new double[] { 1, 1, 1 }), style, false);
        }

        private ISides<Dalronia.Formatting.Border> ReadXmlBorders(Dalronia.Formatting.Contents.ContentNode content, RenderContext context)
        {
            FormatElement element;
            // A null unit falls through to BorderDefaults.Empty, but a unit of another type makes
            // this cast throw.
            element = (FormatElement)content.Unit;

            if (element != null)
            {
                // The borders come from the child node 486542411 of the element. Each of that
                // node's children names a side by its local-name code.
                XmlNode bordersNode = element.GetUnit(486542411);
                if (bordersNode != null)
                {
                    Dalronia.Formatting.Border top = null;
                    Dalronia.Formatting.Border bottom = null;
                    Dalronia.Formatting.Border left = null;
                    Dalronia.Formatting.Border right = null;
                    // Parsing each side is left to Columns.ReadBorder. A repeated side name
                    // overwrites the earlier one, and unlisted names are ignored.
                    foreach (XmlNode child in bordersNode.Children)
                    {
                        switch (child.Name.LocalName.Code)
                        {
                            case 4405: top = (Dalronia.Formatting.Border)this.Columns.ReadBorder(child); break;
                            case 520: bottom = (Dalronia.Formatting.Border)this.Columns.ReadBorder(child); break;
                            case 2308: left = (Dalronia.Formatting.Border)this.Columns.ReadBorder(child); break;
                            case 3520: right = (Dalronia.Formatting.Border)this.Columns.ReadBorder(child); break;
                            default: break;
                        }
                    }

                    // Sides with no matching child become Border.Empty, so this result has no null
                    // side.
                    return new Sides<Dalronia.Formatting.Border>(
                        left == null ? Dalronia.Formatting.Border.Empty : left,
                        bottom == null ? Dalronia.Formatting.Border.Empty : bottom,
                        right == null ? Dalronia.Formatting.Border.Empty : right,
                        top == null ? Dalronia.Formatting.Border.Empty : top);
                }
            }
            return BorderDefaults.Empty;
        }

        private ISides<Dalronia.Formatting.Border> ReadChildStyleBorders(Dalronia.Formatting.Contents.ContentNode content, RenderContext context)
        {
            // Takes the outer Borders of the first child content whose element has a style. Later
            // children are never consulted, even when that first styled child has no Borders
            // entry.
            Style childStyle = null;

            // A null child list and an empty one both lead to BorderDefaults.Empty. The empty list
            // does so because childStyle stays null.
            if (content.ChildContents == null) { return BorderDefaults.Empty; }
            else
            {
                foreach (ContentNode child in content.ChildContents)
                {
                    childStyle = ((FormatElement)child.Unit).Style;
                    if (childStyle != null) { break; }
                }
                if (childStyle == null || childStyle.Get<Dalronia.Styling.Borders>(Keys.Borders) == null) { return BorderDefaults.Empty; }
                else
                {
                    // Unlike ReadSideBorders, this method does not replace null sides with
                    // Border.Empty.
                    Dalronia.Formatting.Border top = (Dalronia.Formatting.Border)childStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Top;
                    Dalronia.Formatting.Border bottom = (Dalronia.Formatting.Border)childStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Bottom;
                    Dalronia.Formatting.Border right = (Dalronia.Formatting.Border)childStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Right;
                    Dalronia.Formatting.Border left = (Dalronia.Formatting.Border)childStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Left;

                    return new Sides<Dalronia.Formatting.Border>(left, bottom, right, top);
                }
            }
        }

        internal ISides<Dalronia.Formatting.Border> GetGroupBorders(ContentNode content, RenderContext context, bool useGroupBorders)
        {
            // Only content whose parent is a Group node with no unit of its own qualifies. With
            // useGroupBorders false, or with any other parent, the result is null.
            if (!useGroupBorders || content.Parent.Type != Dalronia.Formatting.Layout.ContentKind.Group || content.Parent.Unit != null) { return null; }
            // Inside such a group, content in a data-table area and content without a unit also
            // get null. Only a node with local-name code 3038 outside a header area gets
            // ReadFallbackBorders.
            if (useGroupBorders && context.Area.Type != Dalronia.Formatting.Layout.ContentKind.DataTable && content.Unit != null)
            {
                // The content node itself is cast to XmlNode here so that its name can be read.
                switch (((XmlNode)content).Name.LocalName.Code)
                {
                    case 3038:
                        if (!context.Area.IsHeader) { return ReadFallbackBorders(content, context); }
                        break;
                    default:
                        break;
                }
            }
            return null;
        }

        internal ISides<Dalronia.Formatting.Padding> ReadPadding(ContentNode content, RenderContext context)
        {
            // Each padding side takes the Spacing of the matching inner-border side, or 0 when
            // that side is null. For example, inner borders with only a Top of spacing 3 give a
            // top padding of 3 and 0 on the other three sides.
            Dalronia.Styling.Style NStyle = ((FormatElement)content.Unit).Style;
            // Without a style or an InnerBorders entry, the result is BorderDefaults.Default
            // rather than zero paddings built here.
            if (NStyle == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders) == null) { return BorderDefaults.Default; }

            Dalronia.Formatting.Padding top = new Dalronia.Formatting.Padding(NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Top == null ? 0
                : NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Top.Spacing, false);
            Dalronia.Formatting.Padding bottom = new Dalronia.Formatting.Padding(NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Bottom == null ? 0
                : NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Bottom.Spacing, false);
            Dalronia.Formatting.Padding right = new Dalronia.Formatting.Padding(NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Right == null ? 0
                : NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Right.Spacing, false);
            Dalronia.Formatting.Padding left = new Dalronia.Formatting.Padding(NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Left == null ? 0
                : NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Left.Spacing, false);

            return new Sides<Dalronia.Formatting.Padding>(left, bottom, right, top);
        }

        internal ISides<Dalronia.Formatting.Padding> ReadSinglePadding(ContentNode content, RenderContext context)
        {
            // Only the Between border of InnerBorders is used. Its Spacing becomes the bottom
            // padding, the top is Padding.Empty, and left and right are null.
            Dalronia.Styling.Style NStyle = ((FormatElement)content.Unit).Style;
            // A Between border of width 0 counts as absent. For example, width 0 with spacing 5
            // still returns BorderDefaults.Default.
            if (NStyle == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders) == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between.Width == 0) { return BorderDefaults.Default; }

            Dalronia.Formatting.Padding bottom = new Dalronia.Formatting.Padding(NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between.Spacing, false);

            return new Sides<Dalronia.Formatting.Padding>(null, bottom, null, Dalronia.Formatting.Padding.Empty);
        }

        internal ISides<Dalronia.Formatting.Border> ReadSideBorders(ContentNode content, RenderContext context)
        {
            // Reads the InnerBorders entry rather than Borders.
            Style NStyle = ((FormatElement)content.Unit).Style;
            if (NStyle == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders) == null) { return BorderDefaults.Empty; }

            // Each null side is replaced with Border.Empty, so the returned sides are never null.
            Dalronia.Formatting.Border top = NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Top == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Top;
            Dalronia.Formatting.Border bottom = NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Bottom == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Bottom;
            Dalronia.Formatting.Border right = NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Right == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Right;
            Dalronia.Formatting.Border left = NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Left == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Left;

            return new Sides<Dalronia.Formatting.Border>(left, bottom, right, top);
        }

        internal ISides<Dalronia.Formatting.Border> ReadFallbackBorders(ContentNode content, RenderContext context)
        {
            Dalronia.Styling.Style NStyle = ((FormatElement)content.Unit).Style;
            int index;

            // This branch covers a missing or zero-width Between border. The two middle arguments
            // then depend on the content's position among its siblings: null for the first or last
            // child, Border.Empty otherwise. With three siblings, the first gets (null, Empty),
            // the middle gets (Empty, Empty) and the last gets (Empty, null). A single child gets
            // (null, null).
            if (NStyle == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders) == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between.Width == 0)
            {
                index = content.Parent.ChildContents.IndexOf(content);
                return Sides<Dalronia.Formatting.Border>.Create2(context.DefaultBorder, index == 0 ? null : Dalronia.Formatting.Border.Empty,
                    index == content.Parent.ChildContents.Count - 1 ? null : Dalronia.Formatting.Border.Empty, null, null);
            }
            // The Between border keeps its width and color but is always rebuilt as Solid,
            // whatever style the style entry carries.
            Dalronia.Formatting.Border between = new Dalronia.Formatting.Border(NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between.Width,
                    NStyle.Get<Dalronia.Styling.Borders>(Keys.InnerBorders).Between.Color, BorderStyle.Solid, false);

            // The last argument is null when context.Parent.Kids, cast to AreaRows, is empty, and
            // Border.Empty otherwise. Kids must be an AreaRows, or the cast throws.
            return Sides<Dalronia.Formatting.Border>.Create(context.DefaultBorder, null, between, null, ((AreaRows)context.Parent.Kids).Count == 0 ? null : Dalronia.Formatting.Border.Empty);
        }

        internal ISides<Dalronia.Formatting.Border> ReadStyleBorders(Dalronia.Formatting.Contents.ContentNode content, RenderContext context)
        {
            // When the parent area is a Group, the content's parent has no unit and that parent's
            // SuppressBorders option is set, the content gets no borders at all.
            if (context.Parent.Area.Type == Dalronia.Formatting.Layout.ContentKind.Group && content.Parent.Unit == null && content.Parent.Options.SuppressBorders)
            { return BorderDefaults.Empty; }
            Style NStyle = ((FormatElement)content.Unit).Style;
            // Otherwise the sides come straight from the style's outer Borders entry, and null
            // sides are not replaced with Border.Empty.
            if (NStyle == null || NStyle.Get<Dalronia.Styling.Borders>(Keys.Borders) == null) { return BorderDefaults.Empty; }

            Dalronia.Formatting.Border top = (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Top;
            Dalronia.Formatting.Border bottom = (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Bottom;
            Dalronia.Formatting.Border right = (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Right;
            Dalronia.Formatting.Border left = (Dalronia.Formatting.Border)NStyle.Get<Dalronia.Styling.Borders>(Keys.Borders).Left;

            return new Sides<Dalronia.Formatting.Border>(left, bottom, right, top);
        }

        public override Dalronia.Xml.Formatting.Common.FormatInfo GetFormatInfo()
        {
            // Returns the class's defaultStyle field unchanged.
            return defaultStyle;
        }
    }
}
