/*
 * Lays out an HTML-style element tree as sectioned, table-aware content. Flags gives each source
 * node a content kind and an element kind, and may resolve image sources along the way. Prepare
 * builds the body's content elements, uses Split to cut them into sections wherever a named page
 * rule starts, and emits a ContentBuilder for each section. Style and box builders are created
 * lazily by EnsureLayout and then reused by CreateOutput and BuildBoxFormat, which set per-node
 * presets on them before each build. LayoutTable, AddRowGroup and AddRow share three scratch lists
 * that LayoutTable clears at the start of each table.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Fonts;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Dom;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Formatting.Layout
{
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using BorderSide = Dalronia.Edges;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using Layout2 = Dalronia.TextData;
	using Vector = Dalronia.Formatting.EdgeValues;
	using ElementNode = Dalronia.Xml.Dom.ElementNode;
    /// <summary>
    /// Supplies the formatter hooks that the ContentFormatter base calls: node classification, text
    /// formats, box spacing, layout blocks, page regions and table row and cell layout.
    /// </summary>
    public class TableFormatter : Dalronia.Formatting.Contents.ContentFormatter
    {
        /// <summary>
        /// Style builder with a base style made from its own first Create call; set up by
        /// EnsureLayout.
        /// </summary>
        internal Dalronia.Xml.Styles.Style.ElementStyleBuilder decorationBuilder;
        /// <summary>
        /// Per-side border builders. BuildBoxFormat writes preset lengths, styles and colours into
        /// them just before each Build call.
        /// </summary>
        internal Dalronia.Formatting.Border.BorderCollection borders;
        /// <summary>
        /// Per-side padding builders. All four sides share one padding set, and BuildBoxFormat
        /// fills in cellpadding presets before building.
        /// </summary>
        private Dalronia.Formatting.Padding.PaddingCollection paddings;
        /// <summary>
        /// Per-side margin builders, reused for every block; spacing presets are written into them
        /// before Build.
        /// </summary>
        private Dalronia.Formatting.Margin.MarginCollection margins;
        /// <summary>
        /// Root node of the source tree; its child with local name id 74 is the only one Prepare
        /// builds into content.
        /// </summary>
        private readonly ElementNode document;
        private readonly HtmlSchema schema;
        private readonly Dalronia.Xml.Styles.PropertyRegistry registry;
        /// <summary>
        /// Interns tag names such as "body", so repeated Intern calls for the same name return the
        /// same Tag.
        /// </summary>
        private readonly Dalronia.Collections.TagTable tags = new Dalronia.Collections.TagTable(7, true);
        /// <summary>
        /// Span values from col children of the current table; LayoutTable clears the list for each
        /// table and adds only spans of 1 or more.
        /// </summary>
        private readonly List<int> columnSpans = new List<int>();
        /// <summary>
        /// Cells with rowspan 0 in the current row group. AddRow grows each of them by one row per
        /// later row, and the list is cleared at the end of each group and of each table.
        /// </summary>
        private readonly List<Dalronia.Formatting.Contents.TableContent.Cell> spanningCells = new List<Dalronia.Formatting.Contents.TableContent.Cell>();
        /// <summary>
        /// Scratch list that BuildNodes appends to during table layout; each caller takes the last
        /// entry and removes it, so the list returns to its earlier size.
        /// </summary>
        private readonly List<Dalronia.Formatting.Contents.ContentElement> builtNodes = new List<Dalronia.Formatting.Contents.ContentElement>();
        private readonly Dalronia.Publisher.Configuration.HtmlInputSettings settings;

        /// <summary>
        /// Hands the document's source, the host, the page bounds and the publisher to the base
        /// class, and keeps the schema and registry used for node classification.
        /// </summary>
        public TableFormatter(ElementNode document, HtmlSchema schema, Dalronia.Xml.Styles.PropertyRegistry registry, Dalronia.Publisher.DocumentPublisher publisher, Dalronia.Publisher.Rendering.IProcessingContext host, PageBounds context)
            : base(document.LineInfo.Source, host, context, publisher)
        {
            this.document = document;
            this.schema = schema;
            this.registry = registry;
            // The cast goes through object, so a configuration entry of any other type throws
            // InvalidCastException here rather than later.
            settings = (Dalronia.Publisher.Configuration.HtmlInputSettings)(object)host.Factory.Configuration[Dalronia.Configuration.PageSetting.HtmlInputSettings];
        }

        /// <summary>
        /// Creates the default text format and the margin, padding and border builders the first
        /// time it is called. Callers invoke it at the top of BuildBoxFormat and CreateOutput, and
        /// the early return makes every later call free.
        /// </summary>
        protected internal override void EnsureLayout()
        {
            // Builder is assigned part way through this method, so a non-null Builder is taken to
            // mean all the fields below are set.
            if (Builder != null)
            {
                return;
            }
            // These sets start with their empty values and are passed to several builders created
            // below, so those builders draw from the same collections.
            Dalronia.Collections.Set<Layout2.SimpleFuzzy> elements = new Dalronia.Collections.Set<Layout2.SimpleFuzzy>() { (Layout2.SimpleFuzzy)(object)Layout2.Empty };
            Dalronia.Collections.Set<Layout2.Data> data = new Dalronia.Collections.Set<Layout2.Data>() { Layout2.EmptyData };
            Dalronia.Collections.Set<Dalronia.Fonts.FontStack> fontStacks = new Dalronia.Collections.Set<Dalronia.Fonts.FontStack>();
            Dalronia.Collections.Set<Dalronia.Fonts.FontSpec> fonts = new Dalronia.Collections.Set<Dalronia.Fonts.FontSpec>();
            Dalronia.Collections.Set<Dalronia.Text.TextFormat> formats = new Dalronia.Collections.Set<Dalronia.Text.TextFormat>();
            // Options starts from EmptyData and Layout2.Empty.
            Options = new Layout2.SimpleFuzzy.SimpleBuilder(new Layout2.Data.TriangularBuilder(data, Layout2.EmptyData), elements, (Layout2.SimpleFuzzy)(object)Layout2.Empty);
            Dalronia.Fonts.FontSpec.FontBuilder fontBuilder = new Dalronia.Fonts.FontSpec.FontBuilder(fonts, new Dalronia.Fonts.FontStack.Builder(fontStacks));
            // Unlike Options, this metrics builder starts from a Data of NaN and int.MaxValue, and
            // formatOptions uses that value as its initial element.
            Layout2.Data.TriangularBuilder metrics = new Layout2.Data.TriangularBuilder(data, new Layout2.Data(double.NaN, int.MaxValue));
            Layout2.SimpleFuzzy.SimpleBuilder formatOptions = new Layout2.SimpleFuzzy.SimpleBuilder(metrics, elements, new Layout2.SimpleFuzzy(metrics.Initial, false));
            // The last argument is the pixel scale: 72 divided by PixelsPerInch turns pixel values
            // into 1/72-inch units, so at 96 pixels per inch it is 0.75.
            Builder = new Dalronia.Text.TextFormat.StyleBuilder(formats, null, formatOptions, fontBuilder, (Dalronia.Publisher.Configuration.FontSettings) (object) Host.Factory.Configuration[Dalronia.Configuration.PageSetting.FontSettings], 72d / Configuration.PixelsPerInch);

            // The defaults below describe the base text format every element inherits from before
            // its own styles apply.
            Builder.Font.Families.Add("Times" );
            Builder.Paint = Locales.Find("en", Dalronia.Text.GlyphCode.Latin, "US");
            Builder.Size = 10.0;
            Builder.Spacing = double.NaN;
            Builder.Font.ItalicAngle = 100.0;
            Builder.Font.Style = Dalronia.Fonts.FontStyle.Normal;
            Builder.Font.Stretch = Dalronia.Fonts.FontWidth.Normal;
            Builder.Font.Weight = 400;
            Builder.Script = Dalronia.Text.HyphenKind.Collapse;
            Builder.Capitalization = Dalronia.Text.JustifyKind.None;
            Builder.IsDecorationActive = true;
            Builder.IsScriptActive = true;
            Builder.Decoration = Dalronia.Text.LineBreakKind.Wrap;
            Builder.Element.Data.Set(11.47, true, true, true, 1);

            // The format built from the defaults becomes both Output and the builder's
            // DefaultFormat, and then the builder is reset before CreateOutput starts using it
            // element by element.
            Output = Builder.Create();
            Builder.DefaultFormat = Output;
            Builder.Reset();

            Layout2.Data defaultData = Layout2.EmptyData;
            Layout2.SimpleFuzzy emptyElement = (Layout2.SimpleFuzzy)(object)Layout2.Empty;
            // One margin factory per side, each with its own TriangularBuilder over the shared
            // data set. Only the second factory has IsCollapsing set.
            margins = new Dalronia.Formatting.Margin.MarginCollection(new SideMap<Dalronia.Formatting.Margin.MarginFactory>(
                new Dalronia.Formatting.Margin.MarginFactory(new Layout2.SimpleFuzzy.SimpleBuilder(new Layout2.Data.TriangularBuilder(data, defaultData), elements, emptyElement)),
                new Dalronia.Formatting.Margin.MarginFactory(new Layout2.SimpleFuzzy.SimpleBuilder(new Layout2.Data.TriangularBuilder(data, defaultData), elements, emptyElement)) { IsCollapsing = true },
                new Dalronia.Formatting.Margin.MarginFactory(new Layout2.SimpleFuzzy.SimpleBuilder(new Layout2.Data.TriangularBuilder(data, defaultData), elements, emptyElement)),
                new Dalronia.Formatting.Margin.MarginFactory(new Layout2.SimpleFuzzy.SimpleBuilder(new Layout2.Data.TriangularBuilder(data, defaultData), elements, emptyElement))));
            // The padding set is seeded with Padding.Empty, and all four side factories share it.
            Dalronia.Collections.Set<Dalronia.Formatting.Padding> paddingSet = new Dalronia.Collections.Set<Dalronia.Formatting.Padding>() { Dalronia.Formatting.Padding.Empty };
            SideMap<Dalronia.Formatting.Padding.PaddingFactory> paddingSides = new SideMap<Dalronia.Formatting.Padding.PaddingFactory>(new Dalronia.Formatting.Padding.PaddingFactory(paddingSet), new Dalronia.Formatting.Padding.PaddingFactory(paddingSet), new Dalronia.Formatting.Padding.PaddingFactory(paddingSet), new Dalronia.Formatting.Padding.PaddingFactory(paddingSet));
            paddings = new Dalronia.Formatting.Padding.PaddingCollection(paddingSides);
            Dalronia.Collections.Set<Dalronia.Formatting.Border> borderSet = new Dalronia.Collections.Set<Dalronia.Formatting.Border>();
            borderSet.Add(Dalronia.Formatting.Border.Empty);
            // Each border side builder gets settings.BorderMedium as its width.
            double mediumWidth = settings.BorderMedium;
            SideMap<Dalronia.Formatting.Border.BorderBuilder> borderSides = new SideMap<Dalronia.Formatting.Border.BorderBuilder>(new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth), new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth), new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth), new Dalronia.Formatting.Border.BorderBuilder(borderSet, mediumWidth));
            borders = new Dalronia.Formatting.Border.BorderCollection(borderSides);
            decorationBuilder = new Dalronia.Xml.Styles.Style.ElementStyleBuilder(null, null, null, null);
            // The decoration builder's base style is the style it creates with nothing applied.
            decorationBuilder.SetBaseStyle(decorationBuilder.Create());
        }

        /// <summary>
        /// Builds the margin, border and padding for one block. Each part either comes from the
        /// shared side builders, with presets taken from HTML attributes when the node matches, or
        /// from a default. The result is a plain ContentMargins when border and padding are both
        /// the shared empty instances, and a SpacingBox otherwise.
        /// </summary>
        internal Dalronia.Formatting.ContentMargins BuildBoxFormat(IXmlNode node, FormattedBlock block, bool leading, bool trailing, bool hasMargins, bool hasBorders, bool hasPaddings, Dalronia.Formatting.LayoutState state)
        {
            EnsureLayout();

            // Same pixel scale as in EnsureLayout; attribute numbers below are multiplied by it,
            // so a value of 10 at 96 pixels per inch becomes 7.5.
            double scale = 72d / Configuration.PixelsPerInch;
            SideMap<Dalronia.Formatting.Margin> margin;
            if (hasMargins)
            {
                // Tells margins.Build whether presets were written into the side builders for this
                // node.
                bool hasSpacing = false;
                if (node.Name != null)
                {
                    switch (node.Name.Id)
                    {
                        // For these two element ids, attribute 347 sets the left and right margins
                        // and attribute 863 sets the top and bottom margins. The sides are
                        // resolved through block.Span, so they follow the block's direction
                        // mapping.
                        case 362:
                        case 519:
                            Dalronia.Xml.Attributes.NumberAttribute vertical = node.Attributes.Get(863) as Dalronia.Xml.Attributes.NumberAttribute;
                            Dalronia.Xml.Attributes.NumberAttribute horizontal = node.Attributes.Get(347) as Dalronia.Xml.Attributes.NumberAttribute;
                            // A horizontal value of zero or less is ignored, while any vertical
                            // value, including zero, is applied.
                            if (horizontal != null && horizontal.Number > 0)
                            {
                                margins.Sides[block.Span.Left].SetValue(horizontal.Number * scale, 0);
                                margins.Sides[block.Span.Right].SetValue(horizontal.Number * scale, 0);
                                hasSpacing = true;
                            }
                            if (vertical != null)
                            {
                                margins.Sides[block.Span.Top].SetValue(vertical.Number * scale, 0);
                                margins.Sides[block.Span.Bottom].SetValue(vertical.Number * scale, 0);
                                hasSpacing = true;
                            }
                            break;
                    }
                }
                // Spacing presets are measured against the parent's span, and the leading and
                // trailing flags go through to the builder.
                margin = margins.Build(node, block, block.Parent.Span, leading, trailing, hasSpacing);
            }
            else
            {
                // With margins turned off, defaults are built from the leading and trailing flags
                // and the parent's span alone.
                margin = margins.BuildDefault(leading, block.Parent.Span, trailing);
            }

            IMutableSideValues<Dalronia.Formatting.Padding> padding;
            if (hasPaddings)
            {
                bool hasPadding = false;
                if (node.Name != null)
                {
                    switch (node.Name.Id)
                    {
                        // For a table cell, the nearest ancestor with element id 780 supplies
                        // attribute 139, which is applied as the same padding on all four sides.
                        case 800:/* th */
                        case 816:/* td */
                            IXmlNode table = node.Parent;
                            // The walk stops at the first such ancestor or at the root; when there
                            // is none, table is null and no preset is written.
                            while (table != null && table.Name.Id != 780)
                            {
                                table = table.Parent;
                            }
                            if (table != null)
                            {
                                Dalronia.Xml.Attributes.NumberAttribute cellPadding = table.Attributes.Get(139) as Dalronia.Xml.Attributes.NumberAttribute;
                                if (cellPadding != null)
                                {
                                    // Each side gets the scaled number; at a 0.75 scale, a value
                                    // of 4 gives 3 on every side.
                                    paddings.Sides[block.Span.Left].SetLength(cellPadding.Number * scale, 0);
                                    paddings.Sides[block.Span.Right].SetLength(cellPadding.Number * scale, 0);
                                    paddings.Sides[block.Span.Top].SetLength(cellPadding.Number * scale, 0);
                                    paddings.Sides[block.Span.Bottom].SetLength(cellPadding.Number * scale, 0);
                                    hasPadding = true;
                                }
                            }
                            break;
                    }
                }
                // hasPadding tells the builder whether cellpadding presets are present.
                padding = paddings.Build(node, block, hasPadding);
            }
            else
            {
                // The shared EmptyPaddings instance is returned as is, because the reference check
                // at the end of this method relies on it.
                padding = Dalronia.Formatting.ContentMargins.EmptyPaddings;
            }

            IMutableSideValues<Dalronia.Formatting.Border> border;
            // A container placed directly inside a Fixed parent while a left run is active gets
            // dotted before and after borders. Their width is the gap between the left run and the
            // current run on each side.
            if (block.Definition.Kind == Dalronia.Formatting.Layout.ElementKind.Container &&
                block.Parent.Definition.Kind == Dalronia.Formatting.Layout.ElementKind.Fixed &&
                state.leftRun != null)
            {
                SideNames sides = block.Parent.Span;
                // Example: if leftRun is 30 on the before side and currentRun is 20, the dotted
                // border there is 10 wide. The last argument of the setters here is 1, while the
                // attribute presets below use 0.
                borders.Sides[sides.Before].SetLength(state.leftRun[sides.Before] - state.currentRun[sides.Before], 1);
                borders.Sides[sides.Before].SetStyle(Dalronia.Formatting.BorderStyle.Dotted, 1);
                borders.Sides[sides.After].SetLength(state.leftRun[sides.After] - state.currentRun[sides.After], 1);
                borders.Sides[sides.After].SetStyle(Dalronia.Formatting.BorderStyle.Dotted, 1);
                // This path is taken whether or not hasBorders is set, and it builds without a
                // source node.
                border = borders.Build(null, block, true);
            }
            else if (hasBorders)
            {
                bool hasBorder = false;
                if (node.Name != null)
                {
                    switch (node.Name.Id)
                    {
                        case 362:
                        case 519:
                            // For the same two element ids as the margin presets, a positive
                            // attribute 78 gives a solid black border of that scaled width.
                            // Otherwise, a block whose Definition.Type is Container gets a light
                            // grey border one pixel wide.
                            Dalronia.Xml.Attributes.NumberAttribute borderValue = node.Attributes.Get(78) as Dalronia.Xml.Attributes.NumberAttribute;
                            // NaN means no preset; it remains NaN only when neither branch below
                            // applies.
                            double borderWidth = double.NaN;
                            Dalronia.Drawing.Colors.ColorValue borderColor = null;
                            if (borderValue != null && borderValue.Number > 0)
                            {
                                borderWidth = borderValue.Number * scale;
                                borderColor = new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { 0, 0, 0 });
                            }
                            else if (block.Definition.Type == Dalronia.Formatting.Layout.ElementKind.Container)
                            {
                                borderWidth = scale;
                                borderColor = new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { 0.7, 0.7, 0.7});
                            }

                            if (!double.IsNaN(borderWidth))
                            {
                                hasBorder = true;
                                // These presets use the physical sides Top, Bottom, Left and
                                // Right, not sides mapped through block.Span as margins and
                                // padding do.
                                borders.Sides[Side.Top].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
                                borders.Sides[Side.Top].SetColor(borderColor, 0);
                                borders.Sides[Side.Top].SetLength(borderWidth, 0);
                                borders.Sides[Side.Bottom].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
                                borders.Sides[Side.Bottom].SetColor(borderColor, 0);
                                borders.Sides[Side.Bottom].SetLength(borderWidth, 0);
                                borders.Sides[Side.Left].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
                                borders.Sides[Side.Left].SetColor(borderColor, 0);
                                borders.Sides[Side.Left].SetLength(borderWidth, 0);
                                borders.Sides[Side.Right].SetStyle(Dalronia.Formatting.BorderStyle.Solid, 0);
                                borders.Sides[Side.Right].SetColor(borderColor, 0);
                                borders.Sides[Side.Right].SetLength(borderWidth, 0);
                            }
                            break;
                    }
                }

                // hasBorder is true only when a width was chosen above.
                border = borders.Build(node, block, hasBorder);
            }
            else
            {
                border = Dalronia.Formatting.ContentMargins.EmptyInsets;
            }

            // The comparison is by reference: only the shared empty instances lead to the lighter
            // ContentMargins, so an empty result built as a new object still gives a SpacingBox.
            if (object.ReferenceEquals(border, Dalronia.Formatting.ContentMargins.EmptyInsets) && object.ReferenceEquals(padding, Dalronia.Formatting.ContentMargins.EmptyPaddings))
            {
                return new Dalronia.Formatting.ContentMargins(block, new Vector(), margin);
            }
            return new Dalronia.Formatting.SpacingBox(block, new Vector(), margin, border, padding);
        }

        /// <summary>
        /// Builds the text format for one element from the parent format. The builder applies the
        /// node's format, then element-specific font-family and flag changes, then the node's
        /// attributes, then size and whitespace overrides that must come after the attributes. It
        /// then creates the final format.
        /// </summary>
        protected internal override Dalronia.Text.TextFormat CreateOutput(Dalronia.Formatting.Contents.ContentElement element, Dalronia.Text.TextFormat parentFormat)
        {
            EnsureLayout();
            Builder.ParentFormat = parentFormat;
            // Element-specific changes are made between ApplyFormat and ApplyAttributes, so
            // attribute values applied next can still change them.
            Builder.ApplyFormat(element.SourceNode);
            if (element.SourceNode != null)
            {
                switch (element.SourceNode.Name.LocalName.Id)
                {
                    case 289:
                        // For element id 289, each item in the face list adds a family to the font
                        // in list order. Known type codes map to generic families, type -2 adds a
                        // named family from the string value, and any other type is skipped.
                        Dalronia.Xml.Attributes.ListAttribute faces = element.SourceNode.Attributes[this.Options2.FontFaceAttribute] as Dalronia.Xml.Attributes.ListAttribute;
                        if (faces != null)
                        {
                            foreach (Dalronia.Xml.IAttribute face in faces.Items)
                            {
                                switch (face.Type)
                                {
                                    case 3:
                                        Builder.Font.Families.Add(Dalronia.Fonts.FontCharset.Italic2);
                                        break;
                                    case 4:
                                        Builder.Font.Families.Add(Dalronia.Fonts.FontCharset.Serif);
                                        break;
                                    case 5:
                                        Builder.Font.Families.Add(Dalronia.Fonts.FontCharset.Monospace);
                                        break;
                                    case 2:
                                        Builder.Font.Families.Add(Dalronia.Fonts.FontCharset.Width2);
                                        break;
                                    case 1:
                                        Builder.Font.Families.Add(Dalronia.Fonts.FontCharset.Weight);
                                        break;
                                    case -2:
                                        Builder.Font.Families.Add(new Dalronia.Fonts.FontFamily(((Dalronia.Xml.Attributes.StringAttribute)(object)face).Value));
                                        break;
                                }
                            }
                        }
                        break;
                    case 5004:
                        // Depth is used as a set of flag bits. The 4096 bit is the one
                        // PrepareElement sets on a generated marker node whose attribute 930 has
                        // Type 1.
                        if ((element.SourceNode.Depth & 4096) != 0)
                        {
                            Builder.IsScriptActive = false;
                            Builder.Decoration = Dalronia.Text.LineBreakKind.None;
                            // The forced right padding of zero is written into the node's
                            // attributes, so it stays on the node after this call.
                            element.SourceNode.Attributes[registry.PaddingRight] = new Dalronia.Xml.Attributes.NumberAttribute(0d, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
                            // Bit 16 is added to the node's Depth flags after its script and
                            // decoration settings are turned off here.
                            element.SourceNode.Depth |= 16;
                        }
                        break;
                }
            }

            // Applied after the first switch, so attribute values win over the changes made there,
            // while the switch below overrides the attributes.
            Builder.ApplyAttributes(element.SourceNode);
            if (element.SourceNode != null)
            {
                switch (element.SourceNode.Name.LocalName.Id)
                {
                    case 289:
                        // The size value is a two-item list: item 1 holds the number and item 0's
                        // type marks it as relative. For example, relative +2 gives 3 + 2 = 5.
                        Dalronia.Xml.Attributes.ListAttribute sizeValue = element.SourceNode.Attributes[schema.SizeAttributeField] as Dalronia.Xml.Attributes.ListAttribute;
                        if (sizeValue == null)
                        {
                            break;
                        }
                        Dalronia.Xml.Attributes.IntegerAttribute sizeNumber = (Dalronia.Xml.Attributes.IntegerAttribute)(object)sizeValue.Items[1];
                        int fontSize;
                        // A number of zero gives size 3 whatever the relative flag says.
                        if (sizeNumber.Value == 0)
                        {
                            fontSize = 3;
                        }
                        else
                        {
                            if (sizeValue.Items[0].Type == 1)
                            {
                                fontSize = 3 + sizeNumber.Value;
                            }
                            else
                            {
                                fontSize = sizeNumber.Value;
                            }
                        }

                        // The result is clamped to 1 through 7, so relative -4 gives -1, which
                        // becomes 1.
                        if (fontSize < 1)
                        {
                            fontSize = 1;
                        }
                        else if (fontSize > 7)
                        {
                            fontSize = 7;
                        }

                        // Sizes 1 to 6 map to size values 2 to 7, and size 7 also maps to 7; so 5
                        // applies AttributeValue(6).
                        switch (fontSize)
                        {
                            case 1:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(2, null));
                                break;
                            case 2:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(3, null));
                                break;
                            case 3:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(4, null));
                                break;
                            case 4:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(5, null));
                                break;
                            case 5:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(6, null));
                                break;
                            case 6:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(7, null));
                                break;
                            case 7:
                                Builder.ApplySize(new Dalronia.Xml.Attributes.AttributeValue(7, null));
                                break;
                        }
                        break;
                    case 128:
                        // Element id 128 only changes Script to Preserve.
                        Builder.Script = Dalronia.Text.HyphenKind.Preserve;
                        break;
                    case 618:
                        // Element id 618 sets Script to Preserve, turns off decoration and script
                        // handling, and sets Decoration to Preserve.
                        Builder.Script = Dalronia.Text.HyphenKind.Preserve;
                        Builder.IsDecorationActive = false;
                        Builder.IsScriptActive = false;
                        Builder.Decoration = Dalronia.Text.LineBreakKind.Preserve;
                        break;
                }
            }
            return Builder.Create();
        }

        /// <summary>
        /// Returns null when the owner document has no page directives. Otherwise it maps each
        /// page-rule name to its region alternatives; the first rule with a given name creates the
        /// entry and unnamed rules are skipped here.
        /// </summary>
        private ChainedDictionary<Tag, SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector>> CreatePageRegions(IXmlNode body)
        {
            if (document.LineInfo.Owner.Directives.Count == 0)
            {
                return null;
            }
            // The page box runs from the origin to the page size. The margin vector is filled in
            // left, bottom, right, top order from the page settings.
            Vector pageBox = new Vector(0d, 0d, settings.Page.Width, settings.Page.Height);
            Vector pageMargins = new Vector(settings.Page.LeftMargin, settings.Page.BottomMargin, settings.Page.RightMargin, settings.Page.TopMargin);
            Tag bodyTag = tags.Intern("body");
            // The body content carries the body node in UserData, which CreateLayoutBox later
            // casts back to IXmlNode.
            Dalronia.Formatting.Contents.FormatContent content = new Dalronia.Formatting.Contents.FormatContent(bodyTag, new Vector(), BorderSide.Fill) { UserData = body };
            List<Dalronia.Formatting.Contents.TaggedRegion> tagged = new List<Dalronia.Formatting.Contents.TaggedRegion>() { new Dalronia.Formatting.Contents.TaggedRegion(bodyTag, content) };
            // All alternatives built here share this contents map and tagged list, each holding
            // only the body content.
            ChainedDictionary<Tag, Dalronia.Formatting.Contents.FormatContent> contents = new ChainedDictionary<Tag, Dalronia.Formatting.Contents.FormatContent>() { { content.Name, content } };
            ChainedDictionary<Tag, SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector>> regions = new ChainedDictionary<Tag, SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector>>();
            foreach (Dalronia.Xml.Styles.StyleTable rule in document.LineInfo.Owner.Directives)
            {
                if (rule.Name != null && !regions.ContainsKey(rule.Name))
                {
                    Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector alternatives = CreateAlternatives(rule.Name, pageBox, pageMargins, contents, tagged);
                    regions.Add(rule.Name, new SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector>(0, alternatives));
                }
            }
            return regions;
        }

        /// <summary>
        /// Builds the regions used when no named page applies: one plain region when there are no
        /// page directives, and otherwise the alternatives for rules with a null name.
        /// </summary>
        private SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector> CreateDefaultRegions(IXmlNode body)
        {
            Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector alternatives = new Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector();
            Vector pageBox = new Vector(0d, 0d, settings.Page.Width, settings.Page.Height);
            Vector pageMargins = new Vector(settings.Page.LeftMargin, settings.Page.BottomMargin, settings.Page.RightMargin, settings.Page.TopMargin);
            Tag bodyTag = tags.Intern("body");
            Dalronia.Formatting.Contents.FormatContent content = new Dalronia.Formatting.Contents.FormatContent(bodyTag, new Vector(), BorderSide.Fill) { UserData = body };
            List<Dalronia.Formatting.Contents.TaggedRegion> tagged = new List<Dalronia.Formatting.Contents.TaggedRegion>() { new Dalronia.Formatting.Contents.TaggedRegion(bodyTag, content) };
            ChainedDictionary<Tag, Dalronia.Formatting.Contents.FormatContent> contents = new ChainedDictionary<Tag, Dalronia.Formatting.Contents.FormatContent>() { { content.Name, content } };
            if (document.LineInfo.Owner.Directives.Count == 0)
            {
                // Clones are passed so that the region does not share its vectors with pageBox and
                // pageMargins.
                alternatives.Add(new Dalronia.Formatting.Contents.ContentRegions(pageBox.Clone(), pageMargins.Clone(), contents, tagged));
            }
            else
            {
                alternatives = CreateAlternatives(null, pageBox, pageMargins, contents, tagged);
            }
            // Both branches wrap the selector in a SegmentList that starts at 0.
            return new SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector>(0, alternatives);
        }

        /// <summary>
        /// Gathers the page rules whose Name is the same reference as pageName, where null matches
        /// unnamed rules, and sorts them by Owner into four slots. It then returns three region
        /// alternatives, each built from its own clones of the page box and margins.
        /// </summary>
        private Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector CreateAlternatives(Tag pageName, Vector pageBox, Vector pageMargins, ChainedDictionary<Tag, Dalronia.Formatting.Contents.FormatContent> contents, List<Dalronia.Formatting.Contents.TaggedRegion> tagged)
        {
            Dalronia.Xml.Styles.StyleTable[] rules = new Dalronia.Xml.Styles.StyleTable[4];
            Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector alternatives = new Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector();
            foreach (Dalronia.Xml.Styles.StyleTable rule in document.LineInfo.Owner.Directives)
            {
                // Names are compared by reference, not by string, so pageName must be the same Tag
                // instance as the rule's Name.
                if (object.ReferenceEquals(rule.Name, pageName))
                {
                    switch (rule.Owner)
                    {
                        case Dalronia.Xml.Styles.TextAlignMode.All:
                            // A later rule with the same Owner replaces an earlier one in its
                            // slot.
                            rules[0] = rule;
                            break;
                        case Dalronia.Xml.Styles.TextAlignMode.First:
                            rules[1] = rule;
                            break;
                        case Dalronia.Xml.Styles.TextAlignMode.Left:
                            rules[2] = rule;
                            break;
                        case Dalronia.Xml.Styles.TextAlignMode.Right:
                            rules[3] = rule;
                            break;
                    }
                }
            }
            // Only slot 2 is read. Both branches add the first alternative with the same flag
            // pattern, built from clones of the given box and margins.
            if (rules[2] != null)
            {
                Vector leftBox = pageBox.Clone();
                Vector leftMargins = pageMargins.Clone();
                alternatives.Add(true, null, null, null, null, null, new Dalronia.Formatting.Contents.ContentRegions(leftBox, leftMargins, contents, tagged));
            }
            else
            {
                alternatives.Add(true, null, null, null, null, null, new Dalronia.Formatting.Contents.ContentRegions(pageBox.Clone(), pageMargins.Clone(), contents, tagged));
            }
            // The other two alternatives use the flag patterns false and null, null, true, true,
            // each with fresh clones of the box and margins.
            alternatives.Add(false, null, null, null, null, null, new Dalronia.Formatting.Contents.ContentRegions(pageBox.Clone(), pageMargins.Clone(), contents, tagged));
            alternatives.Add(null, null, true, true, null, null, new Dalronia.Formatting.Contents.ContentRegions(pageBox.Clone(), pageMargins.Clone(), contents, tagged));
            return alternatives;
        }

        /// <summary>
        /// Picks the ElementFormatter for a new layout block. Elements of a floating parent and
        /// positioned elements are handled first; other elements are dispatched on kind. A null
        /// element, or a kind with no case, is handled only when the position is an
        /// IndexedContentPosition.
        /// </summary>
        public override Dalronia.Formatting.Layout.CellLayout BuildLayout(Dalronia.Formatting.Contents.ContentElement element, Dalronia.Formatting.Layout.CellLayout parent, Dalronia.Formatting.LayoutState state, Dalronia.Formatting.Contents.Positions.Position position, Dalronia.Formatting.Layout.ElementKind kind)
        {
            if (element != null)
            {
                // When the parent element has a float source, the block is formatted with margins
                // whatever its kind.
                if (element.ParentElement.Options.FloatSource != null)
                {
                    return new FormattedBlock(this, new ElementFormatter(true, false, element.Kind) { withMargins = true }, parent, element, element, parent.Span, state);
                }

                // GetCellKind returns 1, 3 or 4 in the code shown, so only positioned nodes, kinds
                // 3 and 4, take the clipped path below.
                int cellKind = this.GetCellKind(element);
                if (cellKind != 1 && cellKind != 2)
                {
                    return new FormattedBlock(this, new ElementFormatter(element.Options.IsBlock, element.Options.IsInline, element.Kind) { clipped = true }, parent, element, element, parent.Span, state);
                }

                switch (kind)
                {
                    case Dalronia.Formatting.Layout.ElementKind.Table:
                        return new FormattedBlock(this, ElementFormatter.Table, parent, element, parent.Span, state);
                    case Dalronia.Formatting.Layout.ElementKind.Block:
                        return new FormattedBlock(this, ElementFormatter.Span, parent, element, element, parent.Span, state);
                    case Dalronia.Formatting.Layout.ElementKind.Root:
                        return new FormattedBlock(this, ElementFormatter.Anchor, parent, element, element, parent.Span, state);
                    // An inline Row gets the TableFloat formatter and a block Row gets the Table
                    // formatter.
                    case Dalronia.Formatting.Layout.ElementKind.Row:
                        if (element.Options.IsInline)
                        {
                            return new FormattedBlock(this, ElementFormatter.TableFloat, parent, element, parent.Span, state);
                        }
                        else
                        {
                            return new FormattedBlock(this, ElementFormatter.Table, parent, element, parent.Span, state);
                        }
                    case Dalronia.Formatting.Layout.ElementKind.Field:
                        return new FormattedBlock(this, ElementFormatter.Section, parent, element, parent.Span, state);
                    case Dalronia.Formatting.Layout.ElementKind.Image:
                        return new FormattedBlock(this, element.Options.IsInline ? ElementFormatter.ImageInline : ElementFormatter.ImageBlock, parent, element, parent.Span, state);
                    case Dalronia.Formatting.Layout.ElementKind.Text:
                        return new FormattedBlock(this, ElementFormatter.Text, parent, element, parent.Span, state);
                    case Dalronia.Formatting.Layout.ElementKind.Fixed:
                        return new FormattedBlock(this, ElementFormatter.Cell, parent, element, parent.Span, state);
                    // A block Container gets Wrapper and any other Container gets WrapperFloat.
                    case Dalronia.Formatting.Layout.ElementKind.Container:
                        return new FormattedBlock(this, element.Options.IsBlock ? ElementFormatter.Wrapper : ElementFormatter.WrapperFloat, parent, element, parent.Span, state);
                }
            }

            if (position is Dalronia.Formatting.Contents.Positions.IndexedContentPosition)
            {
                return new FormattedBlock(this, ElementFormatter.Item, parent, element, parent.Span, state);
            }

            // Reached for a non-null element whose kind has no case above and whose position is
            // not indexed, or for a null element at such a position.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Builds content for the body, then cuts it into sections at named page rules. Each
        /// section becomes a ContentBuilder in sectionList with the region alternatives in force
        /// for it. A stack of regions records which named page is active as splits nest.
        /// </summary>
        public override void Prepare()
        {
            // The root wraps the whole document; current is an unnamed child of it that receives
            // the built body nodes and is the first piece to be split.
            ContentElement root = new ContentElement(document, this, null, new List<ContentElement>(), Dalronia.Formatting.Layout.ElementKind.Undefined, ContentKind.Block);
            ContentElement current = new ContentElement(null, this, root, new List<ContentElement>(), Dalronia.Formatting.Layout.ElementKind.Undefined, ContentKind.Block);

            IXmlNode body = null;
            foreach (IXmlNode child in document.Children)
            {
                // Only the first child with local name id 74 is built, and it is also the node
                // given to both region builders; if there is none, body stays null.
                if (child.Name.LocalName.Id == 74)
                {
                    body = child;
                    BuildNodes(child, current, (List<ContentElement>)current.Children2, false);
                    break;
                }
            }

            ChainedDictionary<Tag, SegmentList<ContentRegions.AlternativeSelector>> pageRegions = CreatePageRegions(body);
            SegmentList<ContentRegions.AlternativeSelector> defaultRegions = CreateDefaultRegions(body);

            Stack<ContentElement> pending = new Stack<ContentElement>();
            Stack<SegmentList<ContentRegions.AlternativeSelector>> regions = new Stack<SegmentList<ContentRegions.AlternativeSelector>>();
            // The default regions sit at the bottom of the stack and apply until a split pushes a
            // named page's regions.
            regions.Push(defaultRegions);

            while (current != null)
            {
                ContentElement before, after;
                Tag page;
                // Split trims current in place so that it keeps only the branch that starts the
                // named page; the parts before and after that branch come back as separate clones.
                if (Split(current, out before, out after, pageRegions, out page))
                {
                    if (after != null)
                    {
                        // The part after the split is saved and handled later, once current and
                        // anything split from it are finished.
                        pending.Push(after);
                    }
                    // The part before the split is emitted under the regions active before the
                    // named page, and only when it holds exactly one child.
                    if (before != null && before.Children2.Count == 1)
                    {
                        ContentBuilder builder = new ContentBuilder(this, before, regions.Peek());
                        bool first = true;
                        // Each section gets its own first flag, so the first in-flow block of
                        // every section loses its default top margin.
                        PrepareElement(((List<ContentElement>)before.Children2)[0], ref first);
                        builder.MapTag(((List<ContentElement>)before.Children2)[0], tags.Intern("body"));
                        sectionList.Add(builder);
                    }
                    // The indexer is only reached after a successful split, and Split reports one
                    // only when the page key is present, so the lookup finds an entry. The loop
                    // then runs again on the trimmed current, which may split again deeper down.
                    regions.Push(pageRegions[page]);
                    continue;
                }

                // With no split left, current is emitted under the regions at the top of the
                // stack, again only when it holds exactly one child.
                if (current.Children2.Count == 1)
                {
                    ContentBuilder builder = new ContentBuilder(this, current, regions.Peek());
                    bool first = true;
                    PrepareElement(((List<ContentElement>)current.Children2)[0], ref first);
                    builder.MapTag(((List<ContentElement>)current.Children2)[0], tags.Intern("body"));
                    sectionList.Add(builder);
                }

                current = pending.Count > 0 ? pending.Pop() : null;
                // One entry is popped for each element emitted without a split, and the next
                // pending piece becomes current.
                regions.Pop();
            }
        }


        /// <summary>
        /// Walks an element tree depth-first. It removes the default top margin from the first
        /// in-flow block and inserts generated marker content for elements whose effective display
        /// type is 3 and that have attribute 457. Float sources are walked separately with a first
        /// flag of their own.
        /// </summary>
        private void PrepareElement(Dalronia.Formatting.Contents.ContentElement element, ref bool first)
        {
            // Only the default top margin is removed; an explicit MarginTop on the element stays.
            if (first && element.Options.IsBlock && element.Options.FloatSource == null && element.Attributes != null)
            {
                element.Attributes.Remove(registry.DefaultMarginTop);
            }
            Dalronia.Xml.IAttribute display = null;
            Dalronia.Xml.IAttribute marker = null;
            if (element != null && element.Attributes != null)
            {
                display = registry.Display.GetEffectiveValue(element);
                marker = element.Attributes.Get(457);
            }
            if (display != null && display.Type == 3 && marker != null)
            {
                // The generated node takes its name from the schema's GeneratedElement and the
                // source node and content from the element. Its text is the marker attribute's
                // string value.
                IXmlNode generated = new ElementNode(this.Options2.GeneratedElement, element.SourceNode, element.SourceNode.Content);

                if (element.Attributes.Get(930) != null && element.Attributes.Get(930).Type == 1)
                {
                    // This 4096 bit is what CreateOutput tests to turn off script and decoration
                    // and zero the right padding.
                    generated.Depth = 4096;
                }

                List<ContentElement> markerChildren = new List<ContentElement>(1);

                ContentElement markerElement = new ContentElement(generated, this, element, markerChildren,
                    Dalronia.Formatting.Layout.ElementKind.Row,
                    ContentKind.Inline);

                // AppendText adds the marker text under the generated node, which is why
                // generated.Children[0] can be read on the next statement.
                this.Options2.TextContent.AppendText(marker.ToString(), false, generated, null, element.SourceNode.Content);

                ContentElement markerText = new ContentElement(generated.Children[0], this, markerElement, new List<ContentElement>(1),
                    Dalronia.Formatting.Layout.ElementKind.Text,
                    ContentKind.Inline);
                markerChildren.Add(markerText);

                ContentElement field = null;
                List<ContentElement> col = (List<ContentElement>)element.Children2;
                if (element.Children2 == null)
                {
                    col = new List<ContentElement>(1);
                }

                // The marker goes into the first Field found along the chain of first children. If
                // there is none, a new Field wrapping the marker is inserted as the element's
                // first child.
                if (col.Count > 0)
                {
                    field = FindField(col[0]);
                }
                if (field == null)
                {
                    col.Insert(0, new ContentElement(null, this, element, new List<ContentElement>() { markerElement },
                        Dalronia.Formatting.Layout.ElementKind.Field,
                        ContentKind.Block));
                }
                else
                {
                    col = (List<ContentElement>)field.Children2;
                    col.Insert(0, markerElement);
                }

            }

            // Children are walked before first is cleared, so nested first blocks are handled too.
            // For example, in div > p as the first content, both div and p lose their default top
            // margin; then p clears the flag.
            if (element != null && element.Children2 != null)
            {
                foreach (Dalronia.Formatting.Contents.ContentElement child in element.Children2)
                {
                    PrepareElement(child, ref first);
                }
            }
            if (first && element.Options.IsBlock && element.Options.FloatSource == null)
            {
                first = false;
            }
            // A float source starts a new first flag, so its first block also loses its default
            // top margin without affecting the outer walk.
            if (element != null && element.Options.FloatSource != null)
            {
                bool nestedFirst = true;
                PrepareElement((ContentElement)(object)element.Options.FloatSource, ref nestedFirst);
            }
        }

        /// <summary>
        /// Follows the chain of first children and returns the first Field. The search stops with
        /// null at an Image or Fixed element, or at an element with no children; Page and other
        /// kinds are descended.
        /// </summary>
        private static ContentElement FindField(Dalronia.Formatting.Contents.ContentElement element)
        {
            switch (element.Kind)
            {
                case Dalronia.Formatting.Layout.ElementKind.Image:
                    return null;
                case Dalronia.Formatting.Layout.ElementKind.Field:
                    return element;
                case Dalronia.Formatting.Layout.ElementKind.Page:
                    break;
                case Dalronia.Formatting.Layout.ElementKind.Fixed:
                    return null;
            }
            List<ContentElement> col = element.Children2 as List<ContentElement>;
            if (col != null && col.Count > 0)
            {
                return FindField(col[0]);
            }
            return null;
        }

        /// <summary>
        /// No element is treated as static content by this formatter.
        /// </summary>
        protected override bool IsStaticContent(Dalronia.Formatting.Contents.ContentElement element)
        {
            return false;
        }

        /// <summary>
        /// Reports whether the element, or a descendant along its child lists, starts a named page
        /// found in pages. On a split, element keeps only the splitting child, while before and
        /// after receive clones holding the siblings on either side together with the child's own
        /// before and after parts.
        /// </summary>
        private bool Split(Dalronia.Formatting.Contents.ContentElement element, out Dalronia.Formatting.Contents.ContentElement before, out Dalronia.Formatting.Contents.ContentElement after, IDictionary<Tag, SegmentList<Dalronia.Formatting.Contents.ContentRegions.AlternativeSelector>> pages, out Tag page)
        {
            before = after = null;
            page = null;

            bool hasNamedPage = false;
            if (element.SourceNode != null)
            {
                Dalronia.Xml.IAttribute pageValue = element.SourceNode.Attributes[registry.Page];
                // A page value with Type 1 means no named page; any other type is read as a string
                // name and interned.
                if (pageValue.Type != 1)
                {
                    hasNamedPage = true;
                }
                if (hasNamedPage)
                {
                    page = registry.Names.Intern(((Dalronia.Xml.Attributes.StringAttribute)(object)pageValue).Value);
                    // Depth bit 1024 marks an element that has already started its page, so when
                    // Prepare runs Split again on the trimmed tree the same element does not split
                    // a second time.
                    if (pages != null && pages.ContainsKey(page) && (element.SourceNode.Depth & 1024) == 0)
                    {
                        element.SourceNode.Depth |= 1024;
                        return true;
                    }
                }
            }
            // Fixed elements are never searched for named pages inside them.
            if (element.Kind == Dalronia.Formatting.Layout.ElementKind.Fixed)
            {
                return false;
            }

            List<ContentElement> col = element.Children2 as List<ContentElement>;
            if (col == null)
            {
                return false;
            }

            // Only the first child that splits is handled; siblings after it move to after
            // unchanged. Example: with children A, B, C where B splits with no parts of its own,
            // before gets A, after gets C, and element keeps only B.
            for (int index = 0; index < col.Count; index++)
            {
                ContentElement child = col[index];
                ContentElement childBefore, childAfter;
                // The recursive call overwrites page, so the name reported is the one from the
                // deepest element that started a page.
                if (Split(child, out childBefore, out childAfter, pages, out page))
                {
                    if (childBefore != null || index > 0)
                    {
                        before = element.Clone(new List<ContentElement>(index + 1));
                        for (int i = 0; i < index; i++)
                        {
                            col[i].AttachTo(before);
                        }

                        if (childBefore != null)
                        {
                            childBefore.AttachTo(before);
                        }

                        if (index > 0)
                        {
                            // The moved siblings are removed from the front, and index is reset to
                            // 0, which is now the splitting child's position.
                            col.RemoveRange(0, index);
                        }

                        index = 0;
                    }
                    if (childAfter != null || index < col.Count - 1)
                    {
                        after = element.Clone(new List<ContentElement>(col.Count - index));
                        if (childAfter != null)
                        {
                            childAfter.AttachTo(after);
                        }

                        for (int i = index + 1; i < col.Count; i++)
                        {
                            col[i].AttachTo(after);
                        }

                        if (index < col.Count - 1)
                        {
                            // Trimming the tail leaves the splitting child as the only entry in
                            // col.
                            col.RemoveRange(index + 1, col.Count - index - 1);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a text node that is entirely whitespace and whose white-space,
        /// white-space-collapse and text-wrap effective values all have Type 1; any other element
        /// gives false.
        /// </summary>
        protected override bool TryAddFlow(Dalronia.Formatting.Contents.ContentElement element, bool isFirst)
        {
            TextNode text = element.SourceNode as TextNode;
            if (text != null && text.IsWhiteSpace &&
                registry.WhiteSpace.GetEffectiveValue(element).Type == 1 &&
                registry.WhiteSpaceCollapse.GetEffectiveValue(element).Type == 1 &&
                registry.TextWrap.GetEffectiveValue(element).Type == 1)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// An inline Row whose children are all out of flow is marked not to merge and gets new
        /// options that keep its float source. An empty child list also qualifies, because the loop
        /// then finds nothing to return on.
        /// </summary>
        protected override void FinalizeGroup(Dalronia.Formatting.Contents.ContentElement element, List<Dalronia.Formatting.Contents.ContentElement> children, ref bool merge)
        {
            if (element.Options.IsInline && element.Kind == Dalronia.Formatting.Layout.ElementKind.Row)
            {
                foreach (Dalronia.Formatting.Contents.ContentElement child in children)
                {
                    if (child.Options.IsOutOfFlow == false)
                    {
                        return;
                    }
                }
                merge = false;
                element.Options = new ContentKind(element.Options.FloatSource, false, false, true);
            }
        }

        /// <summary>
        /// Decides how a node becomes content. The effective display value is checked first, and
        /// some display types settle everything at once. Otherwise position and float are read, the
        /// element's local name id sets its kind and may resolve an image source, and a float found
        /// on the way turns the node into an atomic out-of-flow Row.
        /// </summary>
        protected override void Flags(IXmlNode node, Dalronia.Formatting.Contents.ContentElement parent, bool inherited, out bool inline, out Dalronia.Formatting.Contents.ContentKind contentKind, out Dalronia.Formatting.Layout.ElementKind elementKind, out bool skipChildren, out bool isAtomic, out bool isHidden)
        {
            skipChildren = false;
            isHidden = false;
            isAtomic = false;
            contentKind = null;
            elementKind = Dalronia.Formatting.Layout.ElementKind.Undefined;
            inline = false;
            Dalronia.Xml.IAttribute display = registry.Display.GetEffectiveValue(node);
            if (display != null)
            {
                bool handled = true;
                // Display types 1 and 2 only preset inline or block and go on to the name checks
                // below. Types 4, 5, 6, 8 and 17 settle the result here, and any other type is
                // ignored.
                switch (display.Type)
                {
                    case 2:
                        handled = false;
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        break;
                    case 1:
                        handled = false;
                        inline = true;
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                        break;
                    case 5:
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        break;
                    case 8:
                        elementKind = Dalronia.Formatting.Layout.ElementKind.Fixed;
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                        break;
                    case 6:
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        break;
                    case 4:
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        break;
                    case 17:
                        skipChildren = true;
                        isAtomic = true;
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        break;
                    default:
                        handled = false;
                        break;
                }
                if (handled)
                {
                    return;
                }
            }
            Dalronia.Xml.IAttribute position = registry.Position.GetEffectiveValue(node);
            Dalronia.Xml.IAttribute floating = registry.Float.GetEffectiveValue(node);
            int floatSide = 0;
            bool positioned = false;
            // Position types 3 and 4 count as positioned, and a positioned node never floats
            // through the float property.
            if (position != null)
            {
                switch (position.Type)
                {
                    case 3:
                    case 4:
                        positioned = true;
                        break;
                }
            }
            if (floating != null && !positioned)
            {
                switch (floating.Type)
                {
                    case 1:
                    case 2:
                        floatSide = floating.Type;
                        // A float can only be Inline here when display type 1 made it so; it is
                        // turned into Block.
                        if (object.ReferenceEquals(contentKind, Dalronia.Formatting.Contents.ContentKind.Inline))
                        {
                            contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        }
                        break;
                }
            }

            Dalronia.Xml.IAttribute align;
            Dalronia.Xml.Alignment.Attributes.ImageAttribute image;
            Dalronia.Xml.Attributes.CssUrlAttribute url;
            Dalronia.Publisher.Layout.PageBuilder resource;
            string location;
            Dalronia.IO.DataSource source;
            switch (node.Name.LocalName.Id)
            {
                case 1:
                case 128:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Text;
                    inline = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    break;
                // A Row that is inline unless display already made it block, or the node is
                // positioned, in which case it is a block.
                case 2:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    if (contentKind != null && !contentKind.IsInline)
                    {
                        break;
                    }
                    if (positioned)
                    {
                        inline = false;
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                        break;
                    }
                    inline = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    break;
                case 3:
                case 10:
                case 43:
                case 53:
                case 60:
                case 65:
                case 156:
                case 165:
                case 208:
                case 212:
                case 230:
                case 289:
                case 356:
                case 384:
                case 397:
                case 627:
                case 680:
                case 681:
                case 704:
                case 732:
                case 757:
                case 768:
                case 770:
                case 772:
                case 826:
                case 828:
                case 849:
                    // These ids become Rows that stay block only when display set a non-inline
                    // kind, and are inline otherwise.
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    if (contentKind != null && !contentKind.IsInline)
                    {
                        break;
                    }
                    inline = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    break;
                case 15:
                case 73:
                case 141:
                case 219:
                case 344:
                case 512:
                case 821:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    // These ids become block Rows unless display made them inline, in which case
                    // the inline kind is kept.
                    if (contentKind != null && !contentKind.IsBlock)
                    {
                        break;
                    }
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 36:
                case 800:
                case 816:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Container;
                    // A cell-like Container that display made inline is turned into a Row instead.
                    if (contentKind != null && !contentKind.IsBlock)
                    {
                        elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                        break;
                    }
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 74:
                case 135:
                    // Ids 74 and 135 are always block Rows, whatever display said.
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 131:
                case 214:
                case 268:
                case 310:
                case 383:
                case 390:
                case 414:
                case 430:
                case 460:
                case 489:
                case 554:
                case 555:
                case 597:
                case 690:
                case 693:
                case 812:
                    // These ids are blocks whose children are skipped; elementKind stays as
                    // display left it, Undefined unless set there.
                    skipChildren = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 202:
                case 221:
                case 223:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Container;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 312:
                case 314:
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 330:
                case 331:
                case 332:
                case 333:
                case 334:
                case 335:
                case 564:
                case 618:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    inline = false;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 337:
                case 509:
                    skipChildren = true;
                    isAtomic = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 359:
                    inline = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    skipChildren = true;
                    isAtomic = true;
                    break;
                case 439:
                case 523:
                case 831:
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    if (contentKind != null)
                    {
                        break;
                    }
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 780:
                    // Attribute 16 with type 1 or 2 sets the float side only when neither the
                    // float property nor a position already applies. The same rule is used for ids
                    // 362 and 519 below.
                    align = node.Attributes.Get(16);
                    if (align != null && floatSide == 0 && !positioned)
                    {
                        switch (align.Type)
                        {
                            case 1:
                                floatSide = 1;
                                break;
                            case 2:
                                floatSide = 2;
                                break;
                        }
                    }
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Fixed;
                    if (contentKind != null)
                    {
                        break;
                    }
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    break;
                case 362:
                    align = node.Attributes.Get(16);
                    if (align != null && floatSide == 0 && !positioned)
                    {
                        switch (align.Type)
                        {
                            case 1:
                                floatSide = 1;
                                break;
                            case 2:
                                floatSide = 2;
                                break;
                        }
                    }
                    // A node that already holds an ImageAttribute, for example from an earlier
                    // call, reuses it without loading again. Its float side is kept, so the float
                    // handling at the end still applies.
                    image = node.Attributes.Get(741) as Dalronia.Xml.Alignment.Attributes.ImageAttribute;
                    if (image != null)
                    {
                        if (image.IsImage)
                        {
                            elementKind = Dalronia.Formatting.Layout.ElementKind.Image;
                            isAtomic = true;
                        }
                        else
                        {
                            elementKind = Dalronia.Formatting.Layout.ElementKind.Container;
                        }
                        if (contentKind == null)
                        {
                            contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                        }
                        break;
                    }
                    url = node.Attributes.Get(741) as Dalronia.Xml.Attributes.CssUrlAttribute;
                    resource = null;
                    location = string.Empty;
                    if (url != null)
                    {
                        // The resolved absolute location is used to open the source. The stored
                        // location is then reset to the attribute's own value, which goes into the
                        // ImageAttribute.
                        location = Dalronia.IO.DataSource.ResolveUri(url.Value, url.BaseUri).OriginalString;
                        source = Dalronia.IO.DataSource.TryCreate(location, string.Empty, Stream, url.Origin, Document3.InputOptions, Host.Log);
                        location = url.Value;
                        resource = source != null ? Host.Factory.Resources.GetOrAppend(source, Host.Log, null) : null;
                    }
                    // With no loaded resource, a node with alt text (attribute 23) has its
                    // children replaced by a single text node holding that text and is marked with
                    // a non-image "#alt" attribute. Without alt text the node becomes an atomic
                    // leaf that never floats.
                    if (resource == null)
                    {
                        elementKind = Dalronia.Formatting.Layout.ElementKind.Container;
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                        Dalronia.Xml.IAttribute altText = node.Attributes.Get(23);
                        if (altText != null)
                        {
                            node.Children.Clear();
                            node.Children.Add(new TextNode(this.Options2.TextContent, node, node.Content, altText.ToString(), false));
                            image = new Dalronia.Xml.Alignment.Attributes.ImageAttribute(null, "#alt", false);
                        }
                        else
                        {
                            skipChildren = true;
                            isAtomic = true;
                            floatSide = 0;
                            break;
                        }
                    }
                    else
                    {
                        image = new Dalronia.Xml.Alignment.Attributes.ImageAttribute(resource.Blocks[0], location, true);
                    }
                    // Storing the attribute on the node lets later calls take the early path
                    // above.
                    node.Attributes[this.Options2.SourceAttribute] = image;
                    // A floating image leaves its kind to the float handling at the end of this
                    // method.
                    if (floatSide != 0)
                    {
                        break;
                    }
                    if (image.IsImage)
                    {
                        elementKind = Dalronia.Formatting.Layout.ElementKind.Image;
                        isAtomic = true;
                    }
                    else
                    {
                        elementKind = Dalronia.Formatting.Layout.ElementKind.Container;
                    }
                    if (contentKind == null)
                    {
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    }
                    break;
                case 519:
                    align = node.Attributes.Get(16);
                    if (align != null && floatSide == 0 && !positioned)
                    {
                        switch (align.Type)
                        {
                            case 1:
                                floatSide = 1;
                                break;
                            case 2:
                                floatSide = 2;
                                break;
                        }
                    }
                    image = node.Attributes.Get(741) as Dalronia.Xml.Alignment.Attributes.ImageAttribute;
                    if (image != null)
                    {
                        elementKind = Dalronia.Formatting.Layout.ElementKind.Image;
                        if (contentKind == null)
                        {
                            contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                        }
                        isAtomic = true;
                        break;
                    }
                    bool isData = false;
                    // Attribute 199 is tried first and marks the data case; otherwise attribute
                    // 158 is used. The type is then read from attribute 827 or 167 to match.
                    url = node.Attributes.Get(199) as Dalronia.Xml.Attributes.CssUrlAttribute;
                    if (url != null)
                    {
                        isData = true;
                    }
                    else
                    {
                        url = node.Attributes.Get(158) as Dalronia.Xml.Attributes.CssUrlAttribute;
                    }
                    resource = null;
                    location = string.Empty;
                    if (url != null)
                    {
                        location = Dalronia.IO.DataSource.ResolveUri(url.Value, url.BaseUri).OriginalString;
                        string mimeType = string.Empty;
                        Dalronia.Xml.IAttribute typeValue = isData ? node.Attributes.Get(827) : node.Attributes.Get(167);
                        if (typeValue != null)
                        {
                            mimeType = typeValue.ToString();
                        }
                        // A source is created only when the resource cache accepts the type
                        // string; otherwise resource stays null and the node is dropped below.
                        if (Host.Factory.Resources.IsCached(mimeType))
                        {
                            source = Dalronia.IO.DataSource.TryCreate(location, mimeType, Stream, url.Origin, Document3.InputOptions, Host.Log);
                            resource = source != null ? Host.Factory.Resources.GetOrAppend(source, Host.Log, null) : null;
                            location = url.Value;
                        }
                    }
                    if (resource == null)
                    {
                        // With no resource, the node keeps whatever kind display gave it, loses
                        // its children and does not float.
                        skipChildren = true;
                        floatSide = 0;
                        break;
                    }
                    node.Attributes[this.Options2.SourceAttribute] = new Dalronia.Xml.Alignment.Attributes.ImageAttribute(resource.Blocks[0], location, true);
                    if (floatSide != 0)
                    {
                        break;
                    }
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Image;
                    if (contentKind == null)
                    {
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    }
                    isAtomic = true;
                    break;
                case 5004:
                    // Id 5004 is always an inline Row, and takes the Inline content kind when
                    // display set none.
                    if (contentKind == null)
                    {
                        contentKind = Dalronia.Formatting.Contents.ContentKind.Inline;
                    }
                    elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                    inline = true;
                    break;
                default:
                    // Any other id is a block whose children are skipped; the return also skips
                    // the float handling below.
                    skipChildren = true;
                    contentKind = Dalronia.Formatting.Contents.ContentKind.Block;
                    return;
            }
            if (floatSide != 0)
            {
                // When the parent element already carries this node as its source, only the
                // parent's link is cleared and the node stays non-inline.
                if (object.ReferenceEquals(parent.SourceNode, node))
                {
                    inline = false;
                    parent.SourceNode = null;
                    return;
                }
                inline = false;
                elementKind = Dalronia.Formatting.Layout.ElementKind.Row;
                isAtomic = true;
                // Otherwise the float becomes an atomic block Row whose content kind carries the
                // node as its float source. That float source is what BuildLayout and
                // PrepareElement check.
                contentKind = new Dalronia.Formatting.Contents.ContentKind(node, false, false, true);
            }
        }

        /// <summary>
        /// Element id 128 gives a line break and id 1 gives the text node's text, matching the two
        /// ids Flags marks as Text; any other element gives an empty string.
        /// </summary>
        protected internal override String GetSourceText(Dalronia.Formatting.Contents.ContentElement element)
        {
            switch (element.SourceNode.Name.LocalName.Id)
            {
                case 128:
                    return "\n";
                case 1:
                    return ((TextNode)element.SourceNode).Text;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Nodes without Depth bit 64 are kind 1. For flagged nodes, position types 4 and 3 give 4
        /// and 3, and any other type gives 1.
        /// </summary>
        internal int GetCellKind(IXmlNode node)
        {
            if ((node.Depth & 64) == 0)
            {
                return 1;
            }

            switch (registry.Position.GetEffectiveValue(node).Type)
            {
                case 4:
                    return 4;
                case 3:
                    return 3;
                default:
                    return 1;
            }
        }

        protected override Dalronia.Formatting.Layout.CellLayout CreateContext(Dalronia.Formatting.Contents.ContentBuilder builder,
            Dalronia.Formatting.Contents.ContentRegions regions)
        {
            // The section root block has no parent and uses the regions' Unit.
            return new FormattedBlock(this, ElementFormatter.Root, null, builder.Source, regions.Unit, null);
        }

        protected override Dalronia.Formatting.Layout.CellLayout CreateLayoutBox(Dalronia.Formatting.Layout.CellLayout page, Dalronia.Formatting.Contents.FormatContent content)
        {
            // UserData is the body node stored by CreatePageRegions and CreateDefaultRegions, so
            // the cast holds for content built there.
            return new FormattedBlock(this, ElementFormatter.Plain, page, page.Content2, (IXmlNode)content.UserData, content.Mode, null);
        }

        /// <summary>
        /// Feeds a table's rows and cells into TableContent in source order. Rows placed directly
        /// under the table share one implicit group. thead and tfoot become their own groups, and
        /// the tbody is added after all other children. The caption is built separately and takes
        /// over the table's top margins.
        /// </summary>
        protected override void LayoutTable(Dalronia.Formatting.Contents.ContentElement table, Dalronia.Formatting.Contents.TableContent content)
        {
            // The scratch lists keep entries from the previous table, so they are cleared first.
            columnSpans.Clear();
            spanningCells.Clear();

            bool rowGroupOpen = false;
            IXmlNode body = null;
            foreach (IXmlNode child in table.SourceNode.Children)
            {
                switch (child.Name.LocalName.Id)
                {

                    case 799:/* thead*/
                        // A thead or tfoot closes the implicit group, so a later direct row opens
                        // a new one.
                        rowGroupOpen = false;
                        AddRowGroup(child, table, content, ContentLayout.Body);
                        break;
                    case 821:/* tr */
                        // Rows directly under the table begin one implicit group the first time
                        // and join it afterwards.
                        if (!rowGroupOpen)
                        {
                            rowGroupOpen = true;
                            content.BeginGroup(ContentLayout.Body);
                        }
                        content.BeginRow(child);
                        AddRow(child, table, content);
                        break;
                    case 817:/* tfoot */
                        AddRowGroup(child, table, content, ContentLayout.Body);
                        rowGroupOpen = false;
                        break;
                    case 169:/* col */
                        // Spans below 1 are ignored.
                        int span = ((Dalronia.Xml.Attributes.IntegerAttribute)(object)child.Attributes[schema.SpanCountAttribute]).Value;
                        if (span >= 1)
                        {
                            columnSpans.Add(span);
                        }

                        break;
                    case 135:/* caption */
                        int captionStart = builtNodes.Count;
                        BuildNodes(child, table, builtNodes, false);
                        // A caption that builds no element, such as a hidden one, is left out.
                        if (builtNodes.Count == captionStart)
                        {
                            break;
                        }
                        // The caption's element is moved out of the scratch list, which returns
                        // builtNodes to the size it had before.
                        content.Caption = builtNodes[builtNodes.Count - 1];
                        builtNodes.RemoveAt(builtNodes.Count - 1);
                        // The table's top margin stands above its caption.
                        foreach (Dalronia.Xml.AttributeFactory margin in new Dalronia.Xml.AttributeFactory[] { registry.DefaultMarginTop, registry.MarginTop })
                        {
                            if (table.Attributes.Get(margin) != null)
                            {
                                child.Attributes[margin] = table.Attributes.Get(margin);
                                table.Attributes.Remove(margin);
                            }
                        }
                        break;
                    case 815/* tbody */:
                        // A later tbody replaces an earlier one, so only the last is laid out, and
                        // it comes after every other child.
                        body = child;
                        break;
                }
            }
            if (body != null)
            {
                AddRowGroup(body, table, content, ContentLayout.Body);
            }
            // Flush runs once, after all groups and rows have been added.
            content.Flush();
        }

        /// <summary>
        /// Adds one row group: children that are not rows are skipped. Before each row is added,
        /// every pending rowspan-0 cell is placed in its starting column, and the pending list is
        /// cleared at the end so such cells stop at the end of the group.
        /// </summary>
        private void AddRowGroup(IXmlNode group, Dalronia.Formatting.Contents.ContentElement parent, Dalronia.Formatting.Contents.TableContent content, ContentLayout layout)
        {
            // The group element has no children list of its own; it only serves as parent for the
            // row elements.
            ContentElement groupElement = new ContentElement(group, this, parent, null, Dalronia.Formatting.Layout.ElementKind.Undefined, Dalronia.Formatting.Contents.ContentKind.Block);

            content.BeginGroup(layout);

            foreach (IXmlNode row in group.Children)
            {
                if (IsRow(row) == false)
                {
                    continue;
                }

                content.BeginRow(row);
                foreach (Dalronia.Formatting.Contents.TableContent.Cell cell in spanningCells)
                {
                    content[cell.Column] = cell;
                }

                AddRow(row, groupElement, content);
            }
            spanningCells.Clear();
        }

        /// <summary>
        /// Adds one row. It first carries every pending rowspan-0 cell down into this row, then
        /// builds and adds each th or td child with its spans corrected.
        /// </summary>
        private void AddRow(IXmlNode row, Dalronia.Formatting.Contents.ContentElement parent, Dalronia.Formatting.Contents.TableContent content)
        {
            ContentElement rowElement = new ContentElement(row, this, parent, null,
                Dalronia.Formatting.Layout.ElementKind.Undefined, Dalronia.Formatting.Contents.ContentKind.Block);

            int colSpan;
            int rowSpan;
            if (spanningCells.Count > 0)
            {
                foreach (Dalronia.Formatting.Contents.TableContent.Cell spanning in spanningCells)
                {
                    // A cell that spans to the end of the group gets one more row for each row it
                    // covers. For example, a cell with rowspan 0 that begins in row 1 has a
                    // RowSpan of 3 after rows 2 and 3.
                    spanning.RowSpan += 1;
                    // Every column the spanning cell covers is filled, so a cell at column 2 with
                    // ColSpan 3 fills columns 2, 3 and 4.
                    for (colSpan = spanning.Column; colSpan < spanning.Column + spanning.ColSpan; colSpan++)
                    {
                        content[colSpan] = spanning;
                    }
                }
            }

            foreach (IXmlNode cellNode in row.Children)
            {
                if (IsCell(cellNode) == false)
                {
                    continue;
                }

                colSpan = ((Dalronia.Xml.Attributes.IntegerAttribute)(object)cellNode.Attributes[schema.ColumnSpanAttribute]).Value;
                rowSpan = ((Dalronia.Xml.Attributes.IntegerAttribute)(object)cellNode.Attributes[schema.RowSpanAttribute]).Value;

                // Both spans being zero gives a plain 1 by 1 cell. Otherwise a colspan of zero or
                // less becomes 1, a negative rowspan becomes 1, and a rowspan of zero is kept to
                // mean the rest of the group. Example: colspan 0 with rowspan 3 gives a 1-column
                // cell spanning 3 rows.
                if (colSpan == 0 && rowSpan == 0)
                {
                    colSpan = 1;
                    rowSpan = 1;
                }
                else
                {
                    if (colSpan <= 0)
                    {
                        colSpan = 1;
                    }

                    if (rowSpan < 0)
                    {
                        rowSpan = 1;
                    }
                }

                // BuildNodes appends the cell's element to the scratch list; it is taken off the
                // end and removed, leaving the list as it was.
                BuildNodes(cellNode, rowElement, builtNodes, false);
                Dalronia.Formatting.Contents.ContentElement cellElement = builtNodes[builtNodes.Count - 1];
                builtNodes.RemoveAt(builtNodes.Count - 1);

                TableContent.Cell cell = content.AddCell(cellElement, rowSpan, colSpan);
                // A rowspan-0 cell is added with span 0, then recorded and given RowSpan 1 so that
                // AddRow can grow it by one for each later row in the group.
                if (rowSpan == 0)
                {
                    spanningCells.Add(cell);
                    cell.RowSpan = 1;
                }
            }
        }

        /// <summary>
        /// Only element id 821 counts as a row.
        /// </summary>
        private static Boolean IsRow(IXmlNode node)
        {
            return node.Name.LocalName.Id == 821/* tr */;
        }

        private static Boolean IsCell(IXmlNode node)
        {
            switch (node.Name.LocalName.Id)
            {
                case 800:/* th*/
                case 816:/* td */
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Exposes the schema passed to the constructor; the class reads the generated element
        /// name, text content and attribute keys through it.
        /// </summary>
        public HtmlSchema Options2
        {
            get
            {
                return this.schema;
            }
        }

        /// <summary>
        /// Exposes the property registry passed to the constructor.
        /// </summary>
        public Dalronia.Xml.Styles.PropertyRegistry AttributeMap
        {
            get
            {
                return this.registry;
            }
        }
    }
}
