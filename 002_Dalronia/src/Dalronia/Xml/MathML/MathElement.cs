/*
 * Turns a parsed MathML element tree into painted output, and declares parsers with defaults for a
 * group of SVG presentation attributes. MathMLProcessor.Process first applies the MathML default
 * styles to the whole tree. When there is a render destination, it configures a style builder on
 * the root MathElement, lays out every text leaf into a TextLayoutBuilder, then formats and paints
 * a RowBox and takes the bounding box from the box extents. MathElementDefinition creates
 * MathElement and MathText nodes during parsing and appends them to their parent. Each element
 * computes its TextStyle lazily from its parent's style through one builder shared down the tree.
 */
namespace Dalronia.Xml.MathML {
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// A node in a MathML tree holding its definition, parent, children, attributes and source
    /// position. The style builder is created only on the root by ApplyConfiguration and borrowed
    /// by descendants through TextBuilder, so the root must be configured before any element's Text
    /// is read.
    /// </summary>
    internal class MathElement : IXmlNode {
        /// <summary>
        /// Process-wide counter read and incremented by every constructor; its value at that moment
        /// becomes the new element's Id, which MathText.Layout uses as the key for its glyph start
        /// and end entries.
        /// </summary>
        public static int InstanceCount;
        public static MathMLTags Tags;
        protected readonly int Id;
        private readonly ElementDefinition definition;
        private int depth;
        private readonly Dalronia.Xml.Collections.AttributeCollection attributes;
        private readonly System.Collections.Generic.IList<IXmlNode> children;
        private IXmlNode parent;
        private readonly XmlTree tree;
        private readonly int lineNumber;
        private readonly int linePosition;
        private Dalronia.Text.TextStyle.StyleBuilder styleBuilder;
        private Dalronia.Text.TextStyle textStyle;
        /// <summary>
        /// Line info is read from the tree at construction time, so the stored position is wherever
        /// the tree reader stands when the node is created.
        /// </summary>
        internal MathElement(ElementDefinition definition, IXmlNode parent, XmlTree tree) {
            // Post-increment: the first element gets Id 0 (the static constructor starts the count
            // at 0), the next gets 1, and so on.
            Id = InstanceCount++;
            this.definition = definition;
            this.parent = parent;
            this.tree = tree;
            attributes = new Dalronia.Xml.Collections.AttributeCollection(this);
            children = new System.Collections.Generic.List<IXmlNode>();
            if (tree.HasLineInfo()) {
                lineNumber = tree.LineNumber;
                linePosition = tree.LinePosition;
            }
            else {
                // -1 in both fields marks a node with no known source position.
                lineNumber = linePosition = -1;
            }
        }
        static MathElement() {
            InstanceCount = 0;
        }
        internal static MathElement Create(ElementDefinition definition, IXmlNode parent, XmlTree tree, string text, bool isWhitespace) {
            return new MathElement(definition, parent, tree);
        }
        /// <summary>
        /// Builds a new StyleBuilder with its own sets for frames, box data, font families,
        /// descriptors and styles. It then assigns the root defaults and turns them into the base
        /// style. Descendants obtain this same builder through TextBuilder, so this must run on the
        /// root before any Text is read; otherwise TextBuilder yields null and Text throws
        /// NullReferenceException.
        /// </summary>
        public void ApplyConfiguration(Dalronia.Configuration.ConfigurationItems configuration) {
            // The frame and box-data sets are seeded with the empty frame and the default box data
            // before any builder is created on top of them.
            Dalronia.Collections.Set<Geometry.BoxFrame> frames = new Dalronia.Collections.Set<Geometry.BoxFrame>();
            frames.Add(Geometry.Empty);
            Dalronia.Collections.Set<Geometry.Data> boxData = new Dalronia.Collections.Set<Geometry.Data>();
            boxData.Add(Geometry.DefaultBoxData);
            Dalronia.Collections.Set<Dalronia.Fonts.FontFamilyList> families = new Dalronia.Collections.Set<Dalronia.Fonts.FontFamilyList>();
            Dalronia.Collections.Set<Dalronia.Fonts.FontDescriptor> descriptors = new Dalronia.Collections.Set<Dalronia.Fonts.FontDescriptor>();
            Dalronia.Collections.Set<Dalronia.Text.TextStyle> styles = new Dalronia.Collections.Set<Dalronia.Text.TextStyle>();
            Dalronia.Fonts.FontDescriptor.FontDescriptorBuilder descriptorBuilder = new Dalronia.Fonts.FontDescriptor.FontDescriptorBuilder(descriptors, new Dalronia.Fonts.FontFamilyList.FontFamilyBuilder(families));
            Geometry.Data.BoxDataBuilder dataBuilder = new Geometry.Data.BoxDataBuilder(boxData, new Geometry.Data(double.NaN, int.MaxValue));
            // The frame builder's base frame is built from dataBuilder.BaseData, so the data
            // builder has to be constructed first.
            Geometry.BoxFrame.BoxFrameBuilder frameBuilder = new Geometry.BoxFrame.BoxFrameBuilder(dataBuilder, frames, new Geometry.BoxFrame(dataBuilder.BaseData, false));
            // The last argument is a scale of 72 divided by pixels per inch: 96 gives 0.75 and 72
            // gives 1. The division is done in double, so zero gives infinity rather than an
            // exception. Both configuration entries are cast directly, so an entry of another type
            // throws InvalidCastException.
            styleBuilder = new Dalronia.Text.TextStyle.StyleBuilder(styles, null, frameBuilder, descriptorBuilder, (Dalronia.Publisher.Configuration.PublisherFontSettings)configuration[Dalronia.Configuration.PageSetting.Margins], 72d / ((Dalronia.Publisher.Configuration.GeneralInputOptions)configuration[Dalronia.Configuration.PageSetting.Spacing]).PixelsPerInch);
            // The assignments from here to Create are captured into the base style that every
            // element's computation starts from.
            styleBuilder.FontDescriptor.Families.Add("Arial");
            styleBuilder.FontSize = 10d;
            styleBuilder.ExplicitLength = double.NaN;
            styleBuilder.FontDescriptor.Size = 100d;
            styleBuilder.FontDescriptor.Style = Dalronia.Fonts.FontStyle.Normal;
            styleBuilder.FontDescriptor.Smoothing = Dalronia.Fonts.FontSmoothing.Normal;
            styleBuilder.FontDescriptor.Weight = 400;
            styleBuilder.Width = Dalronia.Text.TextDirection.LeftToRight;
            styleBuilder.Decoration = Dalronia.Text.TextDecoration.None;
            styleBuilder.HasOutline = true;
            styleBuilder.IsFlagged = true;
            styleBuilder.Variant = Dalronia.Text.TextAlignment2.Start;
            // Create snapshots the current settings. The result is stored as BaseStyle before
            // Reset clears the builder for per-element use.
            Dalronia.Text.TextStyle baseStyle = styleBuilder.Create();
            styleBuilder.BaseStyle = baseStyle;
            styleBuilder.Reset();
        }
        /// <summary>
        /// Walks up the tree: an element without a builder takes its parent's, which recursively
        /// takes its own parent's, and caches it. As a result, every element under a configured
        /// root shares one builder instance and all of its mutable state. A null result is not
        /// cached, so the lookup is retried on the next read.
        /// </summary>
        public Dalronia.Text.TextStyle.StyleBuilder TextBuilder {
            get {
                if (styleBuilder == null && Parent is MathElement) {
                    styleBuilder = ((MathElement)Parent).TextBuilder;
                }
                return styleBuilder;
            }
        }
        /// <summary>
        /// Computed once and cached; textStyle is never cleared here, so attribute changes made
        /// after the first read do not show up.
        /// </summary>
        public Dalronia.Text.TextStyle Text {
            get {
                if (textStyle == null) {
                    if (Parent is MathElement) {
                        // The parent's Text is evaluated before the assignment. The parent's whole
                        // computation on the shared builder therefore finishes before this element
                        // begins changing that builder.
                        TextBuilder.InheritedStyle = ((MathElement)Parent).Text;
                    }
                    else {
                        // An element whose parent is not a MathElement starts with no inherited
                        // style.
                        TextBuilder.InheritedStyle = null;
                    }
                    TextBuilder.ApplyInherited(this);
                    AttributeValue first, second, third;
                    // Each attribute is dispatched on the numeric id of its key. Two ids both go
                    // to font size; ids not listed in the switch are ignored by it.
                    foreach (System.Collections.Generic.KeyValuePair<AttributeName, AttributeValue> attribute in Attributes) {
                        switch (attribute.Key.Id) {
                            case 2202:
                            case 3298: {
                                    TextBuilder.ApplyFontSize(attribute.Value);
                                    break;
                                }
                            case 2221: {
                                    TextBuilder.ApplyFontWeight(attribute.Value);
                                    break;
                                }
                            case 2212: {
                                    TextBuilder.ApplyFontStyle(attribute.Value);
                                    break;
                                }
                            case 2180: {
                                    TextBuilder.ApplyFontFamilies(attribute.Value);
                                    break;
                                }
                            case 3299: {
                                    TextBuilder.ApplyFontVariant(attribute.Value);
                                    break;
                                }
                            case 3296: {
                                    // These are reset to null before each call, so values left
                                    // over from an earlier group attribute are never passed into
                                    // ApplyFontGroup.
                                    first = null;
                                    second = null;
                                    third = null;
                                    TextBuilder.ApplyFontGroup(attribute.Value, ref first, ref second, ref third);
                                    break;
                                }
                        }
                    }
                    // ApplyAttributes runs after the per-attribute switch, and Create then
                    // snapshots the builder into this element's cached style.
                    TextBuilder.ApplyAttributes(this);
                    textStyle = TextBuilder.Create();
                }
                return textStyle;
            }
        }
        /// <summary>
        /// Depth-first traversal in document order. Children that are not MathElement are skipped,
        /// and this base version emits nothing itself. Only MathText appends glyphs, so glyph order
        /// follows the document order of the text leaves.
        /// </summary>
        public virtual void Layout(Dalronia.Text.TextLayoutBuilder builder) {
            foreach (IXmlNode child in Children) {
                if (child is MathElement) {
                    ((MathElement)child).Layout(builder);
                }
            }
        }
        public string BaseURI {
            get {
                return Tree.Source.Uri;
            }
        }
        public ElementDefinition Name {
            get {
                return definition;
            }
        }
        public int Flags { get; set; }

        public int Depth {
            get {
                return depth;
            }
            set {
                depth = value;
            }
        }
        public Dalronia.Xml.Collections.AttributeCollection Attributes {
            get {
                return attributes;
            }
        }
        public System.Collections.Generic.IList<IXmlNode> Children {
            get {
                return children;
            }
        }
        public IXmlNode Parent {
            get {
                return parent;
            }
            set {
                parent = value;
            }
        }
        public virtual IXmlNode Document {
            get {
                return parent;
            }
        }
        public XmlTree Tree {
            get {
                return tree;
            }
        }
        public int LineNumber {
            get {
                return lineNumber;
            }
        }
        public int LinePosition {
            get {
                return linePosition;
            }
        }
        /// <summary>
        /// The element prefix is looked up by namespace name. With no namespace, or no mapping for
        /// it, the empty prefix is used. Attributes are written next, then the children
        /// recursively; MathText writes its text instead of an element.
        /// </summary>
        public virtual void WriteTo(System.Xml.XmlWriter writer, System.Collections.Generic.IDictionary<string, string> prefixes) {
            string prefix;
            if (definition.Namespace == null || !prefixes.TryGetValue(definition.Namespace.Name, out prefix)) {
                prefix = "";
            }
            // For example, with prefixes mapping the element's namespace to "m", an element with
            // local name "mi" is written as m:mi.
            writer.WriteStartElement(prefix, definition.LocalName.Name, definition.Namespace == null ? null : definition.Namespace.Name);
            foreach (System.Collections.Generic.KeyValuePair<AttributeName, AttributeValue> attribute in attributes) {
                // Each attribute value is rendered into a fresh TextBuilder through
                // IAttribute.ToString.
                Dalronia.Xml.TextBuilder value = new Dalronia.Xml.TextBuilder();
                attribute.Value.ToString(value);
                // An attribute whose namespace has an Id above 0 is written only when that
                // namespace has a prefix; if not, it is not written at all. An attribute with no
                // namespace, or a namespace Id of 0 or below, is written with no prefix.
                if (attribute.Key.Namespace != null && attribute.Key.Namespace.Id > 0) {
                    if (prefixes.TryGetValue(attribute.Key.Namespace.Name, out prefix)) {
                        writer.WriteAttributeString(prefix, attribute.Key.LocalName.Name, attribute.Key.Namespace.Name, value.ToString());
                    }
                }
                else {
                    writer.WriteAttributeString(attribute.Key.LocalName.Name, value.ToString());
                }
            }
            foreach (IXmlNode child in children) {
                child.WriteTo(writer, prefixes);
            }
            writer.WriteEndElement();
        }
        public Dalronia.Publisher.Events.LogLevel Level {
            get {
                return Dalronia.Publisher.Events.LogLevel.Element2;
            }
        }
        /// <summary>
        /// Always uses the fixed "m:" prefix, whatever map WriteTo receives; for example, local
        /// name mi gives "m:mi".
        /// </summary>
        public override string ToString() {
            return string.Format("m:{0}", Name.LocalName.Name);
        }
    }
    /// <summary>
    /// Registers MathML handling: it maps a prefix tag to the MathML namespace tag, attaches to the
    /// math element definition, and renders a tree onto a single page.
    /// </summary>
    internal class MathMLProcessor : Dalronia.Publisher.Paging.IProcessor, Dalronia.Publisher.Paging.INamedItem {
        private readonly MathMLTags tags;
        private readonly Dalronia.Collections.TagTable tagTable;
        private Dalronia.Xml.Styles.PropertyRegistry attributeNames;
        private readonly Dalronia.Collections.TagMap<Tag, Tag> mappings;
        private readonly ElementDefinition[] attachments;
        /// <summary>
        /// Empty, so Aliases reports no alternative names.
        /// </summary>
        private string[] aliases = new string[0];
        public MathMLProcessor(Dalronia.Publisher.PublisherContext context) {
            tagTable = context.TagTable;
            tags = new MathMLTags(tagTable, context.AttributeNames);
            mappings = new Dalronia.Collections.TagMap<Tag, Tag>();
            // The single mapping pairs the prefix tag "m" with the MathML namespace tag.
            mappings.Add(tagTable.PrefixTag("m", 3207), tagTable.NamespaceTag("http://www.w3.org/1998/Math/MathML"));
            // The math element is the only attachment.
            attachments = new ElementDefinition[] {
                tags.Math
            };
            attributeNames = context.AttributeNames;
        }
        public string Name {
            get {
                return LanguageName;
            }
        }
        public bool IsEnabled {
            get {
                return true;
            }
        }
        public ElementDefinition[] Attachments {
            get {
                return attachments;
            }
        }
        public string[] Aliases {
            get {
                return aliases;
            }
        }
        Dalronia.Collections.TagMap<Tag, Tag> Dalronia.Publisher.Paging.IProcessor.Mappings {
            get {
                return mappings;
            }
        }
        /// <summary>
        /// Applies the default styles to the whole tree (ParseScope.All), then creates one PageSet
        /// holding one page with the given bounds. Rendering happens only when context.Dest is
        /// non-null; otherwise the single empty page is returned. BeginItem and SkipItem bracket
        /// the work using the returned item handle.
        /// </summary>
        public Dalronia.Publisher.Paging.PageSet Process(IXmlNode root, Dalronia.Xml.Css.StyleSheet styleSheet, Dalronia.Publisher.Rendering.IRenderContext context, Log log, BoundingBox bounds) {
            Dalronia.Xml.Css.ContentParser parser = new Dalronia.Xml.Css.ContentParser(tagTable, attributeNames.Properties);
            Dalronia.Xml.Css.ContentWriter contentWriter = new Dalronia.Xml.Css.ContentWriter(root.Tree.Store, tags.DefaultStyles, parser);
            contentWriter.Apply(root, Dalronia.Xml.Css.ParseScope.All, true);
            Dalronia.Publisher.Paging.PageSet pageSet = new Dalronia.Publisher.Paging.PageSet(root.Tree.Source);
            Dalronia.Publisher.Paging.PageContext page = new Dalronia.Publisher.Paging.PageContext(pageSet, bounds);
            pageSet.Pages.Add(page);
            int item = context.BeginItem(bounds, page);
            if (context.Dest != null) {
                // Root is expected to be a MathElement here.
                MathElement element = root as MathElement;
                // Must run before Layout, because MathText.Layout reads Text, which needs the
                // builder this call creates.
                element.ApplyConfiguration(context.Target.Configuration);
                Dalronia.Text.TextLayoutBuilder layout = new Dalronia.Text.TextLayoutBuilder();
                element.Layout(layout);
                // Build runs only after every text leaf has been appended by the recursive Layout.
                layout.Build(0, false, context.Target.Resources.Fonts);
                Dalronia.Xml.Formula.Layout.RowBox box = new Dalronia.Xml.Formula.Layout.RowBox(element, null, null);
                box.Style = tags;
                box.Format();
                // The left and bottom extents are negated. With extents left 3, top 8, right 20
                // and bottom 2, the box is (-3, 8, 20, -2); the page then copies the same box.
                context.Dest.BBox = new BoundingBox(-box.Extents[Side.Left], box.Extents[Side.Top], box.Extents[Side.Right], -box.Extents[Side.Bottom]);
                page.BBox = context.Dest.BBox;
                // The formula is painted at the origin; the bounding box carries its offsets.
                box.Paint(context.Dest, new Vector(0d, 0d));
            }
            context.SkipItem(item);
            return pageSet;
        }
        /// <summary>
        /// Public and mutable; Name returns its current value.
        /// </summary>
        public static string LanguageName = "MathML";
    }
    /// <summary>
    /// Parser-side factory that creates MathElement and MathText nodes for one element definition.
    /// options is assigned only by the four-argument constructor.
    /// </summary>
    internal class MathElementDefinition : ElementDefinition {
        private readonly MathOptions options;
        public MathElementDefinition(Tag name, Tag ns, Dalronia.Collections.BoundsMap<AttributeName> attributes, MathOptions options) : base(name, ns, attributes) {
            this.options = options;
        }
        public MathElementDefinition(Tag name, Tag ns, Dalronia.Collections.BoundsMap<AttributeName> attributes) : base(name, ns, attributes) {
        }
        /// <summary>
        /// The position comes from the tree's current line info inside the MathElement constructor,
        /// not from lineInfo. The node is appended to a non-null parent; a root node is only
        /// returned.
        /// </summary>
        public override IXmlNode CreateElement(IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
            IXmlNode element = new MathElement(this, parent, tree);
            if (parent != null) {
                parent.Children.Add(element);
            }
            return element;
        }
        /// <summary>
        /// The text node gets this definition as its Name. It is not returned, so it can be reached
        /// only through the parent's Children.
        /// </summary>
        public override void CreateText(string text, bool isWhitespace, Dalronia.Xml.IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
            IXmlNode node = new MathText(this, parent, tree, text, isWhitespace);
            if (parent != null) {
                parent.Children.Add(node);
            }
        }
    }
    /// <summary>
    /// Leaf node holding a text run. Layout records the glyph range the run occupies, keyed by the
    /// node's Id.
    /// </summary>
    internal class MathText : MathElement {
        internal readonly string text;
        internal readonly bool isWhitespace;
        private Dalronia.Text.TextRange layoutItem;
        public MathText(ElementDefinition definition, IXmlNode parent, XmlTree tree, string text, bool isWhitespace) : base(definition, parent, tree) {
            this.text = text;
            this.isWhitespace = isWhitespace;
        }
        internal static MathText Create(ElementDefinition definition, IXmlNode parent, XmlTree tree, string text, bool isWhitespace) {
            return new MathText(definition, parent, tree, text, isWhitespace);
        }
        /// <summary>
        /// Writes the stored text untrimmed, whitespace nodes included, with escaping left to the
        /// XmlWriter.
        /// </summary>
        public override void WriteTo(System.Xml.XmlWriter writer, System.Collections.Generic.IDictionary<string, string> prefixes) {
            writer.WriteString(text);
        }
        public Dalronia.Text.TextRange LayoutItem {
            get {
                return layoutItem;
            }
        }
        /// <summary>
        /// Records the builder cursor before and after appending the text. Only spaces are trimmed,
        /// so "  x+1 " becomes "x+1" while tabs and newlines are kept. Reading Text here needs the
        /// root to have been configured.
        /// </summary>
        public override void Layout(Dalronia.Text.TextLayoutBuilder builder) {
            // Resets the range first, so a second layout pass overwrites the earlier cursors.
            layoutItem = default(Dalronia.Text.TextRange);
            builder.Glyphs.Starts.Add(Id, layoutItem.StartCursor = builder.Cursor);
            builder.AppendText(text.Trim(' '), Text);
            builder.Glyphs.Ends.Add(Id, layoutItem.EndCursor = builder.Cursor);
        }
        /// <summary>
        /// Whitespace nodes print as "#wsp" in place of their text.
        /// </summary>
        public override string ToString() {
            if (isWhitespace) {
                return "#wsp";
            }
            return text;
        }
        public string Text2 {
            get {
                return text;
            }
        }
        public bool IsWhitespace {
            get {
                return isWhitespace;
            }
        }
    }
}
namespace Dalronia.Xml.Svg.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using Dalronia.Xml.Layout;

    /// <summary>
    /// Accepts only a number. The effective value is the node's own attribute if set. Otherwise two
    /// attribute ids get a percentage default on two element ids, and anything else gets the
    /// constructor default.
    /// </summary>
    internal class PresentationAttribute : AttributeDefinition {
        protected readonly AttributeValue defaultValue;
        internal PresentationAttribute(Tag name, Tag ns, AttributeValue defaultValue) : base(name, ns) {
            this.defaultValue = defaultValue;
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            // On failure the invalid value is reported; this method does nothing else with the
            // input.
            if (!TryParseNumber(input, node)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
        public override AttributeValue GetEffectiveValue(Node node) {
            AttributeValue value = node.Attributes.Get(this);
            if (value == null) {
                // Trace: for attribute id 5996 with no value, an element with id 5274 gets 100
                // percent, one with id 3277 gets 120 percent, and any other element falls through
                // to defaultValue. A new NumberAttribute is created on each such call.
                if (LocalName.Id == 5996 || LocalName.Id == 2486) {
                    if (node.Name.LocalName.Id == 5274) {
                        return new Dalronia.Xml.Attributes.NumberAttribute(100d, Dalronia.Xml.Attributes.AttributeKind.Percent);
                    }
                    else if (node.Name.LocalName.Id == 3277) {
                        return new Dalronia.Xml.Attributes.NumberAttribute(120d, Dalronia.Xml.Attributes.AttributeKind.Percent);
                    }
                }
                return defaultValue;
            }
            else {
                return value;
            }
        }
    }
    /// <summary>
    /// Looks up the node's own value first, then calls the computeDefault delegate for
    /// StyledElement nodes only, then falls back to the static default. A null result from the
    /// delegate also reaches the static default.
    /// </summary>
    internal class ComputedDefaultAttribute : PresentationAttribute {
        private readonly DefaultAttribute computeDefault;
        internal ComputedDefaultAttribute(Tag name, Tag ns, AttributeValue defaultValue, DefaultAttribute computeDefault) : base(name, ns, defaultValue) {
            this.computeDefault = computeDefault;
        }
        /// <summary>
        /// This replaces the base lookup completely, so the percentage special case in
        /// PresentationAttribute does not apply here.
        /// </summary>
        public override AttributeValue GetEffectiveValue(Node node) {
            AttributeValue value = node.Attributes.Get(this);
            if (value == null && node is Dalronia.Xml.Svg.Elements.StyledElement) {
                value = computeDefault(node, this);
            }
            if (value == null) {
                value = defaultValue;
            }
            return value;
        }
    }
    /// <summary>
    /// Parses a single value starting at position 0.
    /// </summary>
    internal class FallbackAttribute : AttributeDefinition {
        private readonly AttributeValue defaultValue;
        internal FallbackAttribute(Tag name, Tag ns, AttributeValue defaultValue) : base(name, ns) {
            this.defaultValue = defaultValue;
        }
        protected override AttributeValue DefaultValue {
            get {
                return defaultValue;
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            int position = 0;
            AttributeValue value = ParseValue(input, ref position, node);
            // The value is stored directly only when ParseValue returns one and SkipWhitespace
            // then returns false; any other outcome is reported as invalid.
            if (value != null && !input.SkipWhitespace(ref position)) {
                node.Attributes[this] = value;
            }
            else {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Tries a reference first, then the inherit and none keywords. Its default is the value mapped
    /// to "none".
    /// </summary>
    internal class OptionalNoneAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int None = 1;
        /// <summary>
        /// The numeric codes in this keyword map match the constants above, and the same holds for
        /// the keyword classes below.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "none");
        internal OptionalNoneAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        protected override AttributeValue DefaultValue {
            get {
                return keywords["none"];
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryParseReference(input, node) && !TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// The only class here that reports Inherited as true. Its default is the value mapped to
    /// "nonzero".
    /// </summary>
    internal class FillRuleAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int NonZero = 1;
        public const int EvenOdd = 2;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "nonzero", 2, "evenodd");
        internal FillRuleAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        protected override AttributeValue DefaultValue {
            get {
                return keywords["nonzero"];
            }
        }
        public override bool Inherited {
            get {
                return true;
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Keyword only. No DefaultValue is overridden, so the base class default applies.
    /// </summary>
    internal class ColorInterpolationAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRgb = 2;
        public const int LinearRgb = 3;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "sRGB", 3, "linearRGB");
        internal ColorInterpolationAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Same keywords and codes as ColorInterpolationAttribute, parsed the same way.
    /// </summary>
    internal class ColorInterpolationFiltersAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRgb = 2;
        public const int LinearRgb = 3;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "sRGB", 3, "linearRGB");
        internal ColorInterpolationFiltersAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Keywords are tried first, so a string matching a keyword is stored as that keyword rather
    /// than as a reference or an identifier.
    /// </summary>
    internal class ColorRenderingAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRgb = 2;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "sRGB");
        internal ColorRenderingAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords) && !TryParseReference(input, node) && !TryParseIdentifier(input, node)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Keyword only, with no default of its own.
    /// </summary>
    internal class TextRenderingAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int OptimizeSpeed = 2;
        public const int OptimizeQuality = 3;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "optimizeSpeed", 3, "optimizeQuality");
        internal TextRenderingAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// No inherit keyword exists here, so "inherit" is reported as invalid. Codes start at 1.
    /// </summary>
    internal class GradientUnitsAttribute : AttributeDefinition {
        public const int UserSpaceOnUse = 1;
        public const int ObjectBoundingBox = 2;
        private readonly AttributeValue defaultValue;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(1, "userSpaceOnUse", 2, "objectBoundingBox");
        internal GradientUnitsAttribute(Tag name, Tag ns, AttributeValue defaultValue) : base(name, ns) {
            // A null default passed to the constructor falls back to the objectBoundingBox keyword
            // value.
            this.defaultValue = defaultValue ?? keywords["objectBoundingBox"];
        }
        protected override AttributeValue DefaultValue {
            get {
                return defaultValue;
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Code order differs from TextRenderingAttribute: here 2 is optimizeQuality and 3 is
    /// optimizeSpeed.
    /// </summary>
    internal class ImageRenderingAttribute : AttributeDefinition {
        public const int Auto = 1;
        public const int OptimizeQuality = 2;
        public const int OptimizeSpeed = 3;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(1, "auto", 2, "optimizeQuality", 3, "optimizeSpeed");
        internal ImageRenderingAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Tries a value list first and falls back to the inherit and auto keywords.
    /// </summary>
    internal class DisplayModeAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int Auto = 1;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto");
        internal DisplayModeAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryParseValueList(input, node) && !TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Keyword only; the default is the value mapped to "spacing".
    /// </summary>
    internal class TextSpacingAttribute : AttributeDefinition {
        public const int Spacing = 1;
        public const int SpacingAndGlyphs = 2;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(1, "spacing", 2, "spacingAndGlyphs");
        internal TextSpacingAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        protected override AttributeValue DefaultValue {
            get {
                return keywords["spacing"];
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    /// <summary>
    /// Keyword only; the default is the value mapped to "strokeWidth".
    /// </summary>
    internal class StrokeUnitsAttribute : AttributeDefinition {
        public const int StrokeWidth = 1;
        public const int UserSpaceOnUse = 2;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(1, "strokeWidth", 2, "userSpaceOnUse");
        internal StrokeUnitsAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        protected override AttributeValue DefaultValue {
            get {
                return keywords["strokeWidth"];
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
}
