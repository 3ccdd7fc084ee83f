/*
 * Turns embedded field content into paragraph and run trees, picks a layout box descriptor for
 * each content element, and works out the display text of page-related field codes.
 * ResolveFieldContent reads a relationship id from a node and loads the target part. An HTML part
 * is built into a paragraph, run and text tree by BuildRenderedNode, BuildFieldRuns and
 * BuildRunNode, then cached in fieldCache under that id. A nested package instead adds its main
 * part's body children straight to the node. GetDisplayName carries pageOffset, pageBase,
 * lastPreviewState and autoNumber from one call to the next, so its results depend on the order in
 * which pages and fields are visited.
 */
namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
    using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
    using Dalronia.Charting;
    using Dalronia.Formatting;
    using Dalronia.Formatting.Contents;
    using Dalronia.Formatting.Contents.Positions;
    using Dalronia.Formatting.Descriptors;
    using Dalronia.Formatting.Fields;
    using Dalronia.Formatting.Layout;
    using Dalronia.IO;
    using Dalronia.Numbering;
    using Dalronia.Packaging;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Css;
    using Dalronia.Xml.Html;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using HtmlElementNode = Dalronia.Xml.Html.Elements.ElementNode;
    using ValueAttribute = Dalronia.Xml.IAttribute;
    // DECISION 4: gen A's resolver is the engine's FileProvider.
    using ResourceResolver = Dalronia.IO.FileProvider;
    // DECISION 1: gen A's resource is the engine's DataSource.
    using Resource = Dalronia.IO.DataSource;
    // The list label node that carries its own text (ReportFormatter's twin GetSourceText reads its LiteralNode first).
    using TextElement = Dalronia.Numbering.ParagraphContent;

    internal partial class SectionFormatter : ContentFormatter
    {
        /// <summary>
        /// Acts only when the grandparent has hash key 3874 and that grandparent has a child with
        /// key 486543359. The node's own style is resolved first. Then each value of that child's
        /// style is copied onto the node through Set, except text decoration and bold.
        /// </summary>
        private static void CopyParentStyle(IXmlNode node)
        {
            ElementNode source = null;
            if (node.Parent != null)
            {
                // source is first the grandparent itself. Only when its key is 3874 is source
                // replaced by the matching child.
                if (((source = (ElementNode) node.Parent.Parent) != null) && (node.Parent.Parent.Name.HashKey == 3874))
                {
                    if ((source = source.FindChild(486543359)) != null)
                    {
                        ((ElementNode) node).Style.Resolve();
                        foreach (KeyValuePair<int, object> pair in source.Style.values)
                        {
                            if ((pair.Key != Keys.TextDecoration.Id) && (pair.Key != Keys.Bold.Id))
                            {
                                ((ElementNode) node).Style.values.Set(pair.Key, pair.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the node has a child path 486543359/486541553 but no path 486543359/486543918,
        /// and its parent's key is not 5436. LayoutBox tests this on a container's first child to
        /// choose the deferred container descriptor.
        /// </summary>
        private static bool IsTrailingFieldContainer(IXmlNode node) => 
            ((((ElementNode) node).SelectSingleNode(new int[] { 486543359, 486541553 }) != null) && (((ElementNode) node).SelectSingleNode(new int[] { 486543359, 486543918 }) == null)) && (node.Parent.Name.HashKey != 5436);

        /// <summary>
        /// Checks the same child path that ShouldSkipCheckbox reads its attributes from.
        /// </summary>
        public bool HasFieldAnchor(ElementNode node) => 
            node.SelectSingleNode(new int[] { 486544684, 486544683 }) != null;

        /// <summary>
        /// There are four outcomes. With no node on the path, the result is false. If attribute
        /// 486545166 is missing or its Type is not 2, the result is true. If that Type is 2,
        /// 486544690 equals 1 and 486544688 is above 1, the result is true. Any other Type-2 case
        /// writes an empty CheckboxValue onto node and returns false. For example, Type 2 with
        /// 486544690 = 1 and 486544688 = 1 fails the strict '&gt; 1' test, gets the empty value and
        /// returns false.
        /// </summary>
        private bool ShouldSkipCheckbox(ElementNode node)
        {
            ElementNode checkbox = null;
            ElementNode found = node.SelectSingleNode(new int[] { 486544684, 486544683 });
            checkbox = found;
            if (found != null)
            {
                ValueAttribute attribute = checkbox.Attributes[486545166];
                NumberAttribute attribute2 = checkbox.Attributes[486544688] as NumberAttribute;
                NumberAttribute attribute3 = checkbox.Attributes[486544690] as NumberAttribute;
                // Both number attributes are read with 'as', so an attribute of another type
                // counts as missing and this branch is not taken.
                if ((((attribute != null) && (attribute.Type == 2)) && ((attribute3 != null) && (attribute3.Number == 1.0))) && ((attribute2 != null) && (attribute2.Number > 1.0)))
                {
                    return true;
                }
                if ((attribute == null) || (attribute.Type != 2))
                {
                    return true;
                }
                // This write happens only on the false path, and LayoutBox calls this method for
                // placeholders. Choosing a layout box can therefore change the source node.
                node.Attributes[AttributeNames.CheckboxValue] = new StringAttribute(string.Empty);
            }
            return false;
        }

        /// <summary>
        /// Attribute 285215287 serves both as the fieldCache key and as the relationship id in the
        /// owning package part. Nothing happens without that attribute or without Settings.Styles.
        /// Only the HTML branch fills the cache. The package branch stores nothing, so each call
        /// opens the package again and appends its children again.
        /// </summary>
        private void ResolveFieldContent(IXmlNode node)
        {
            ValueAttribute attribute = node.Attributes[285215287];
            // A cached tree is attached at most once per node. The Contains check stops repeat
            // calls from adding it a second time.
            if ((attribute != null) && this.fieldCache.ContainsKey(attribute.ToString()))
            {
                if (!node.Children.Contains(this.fieldCache[attribute.ToString()]))
                {
                    node.Children.Add(this.fieldCache[attribute.ToString()]);
                }
                return;
            }
            if ((attribute != null) && (this.Settings.Styles != null))
            {
                // The node's tree must carry a PackagePart as UserData, and the relationship is
                // looked up by the same id string.
                PackagePart part = ((PackagePart) node.Content.UserData).Relationships[attribute.ToString()].GetTargetPart();
                switch (part.Type)
                {
                    case Dalronia.Packaging.ContentType.Html:
                    {
                        Resource resource = Resource.Create(part.CompressedStream, part.Name, (string) null, this.Stream, attribute.ToString(), false, new ResourceResolver(false));
                        HtmlReader reader = new HtmlReader(this.Settings.Styles.Context.DefaultFont, this.Options.Fonts, this.Settings.Styles.Context.DefaultFontSize, this.Options.NameTable.Table);
                        // An empty resource or a failed load returns without caching, so a later
                        // call for the same id tries again.
                        if (resource.GetStream() == null)
                        {
                            return;
                        }
                        Log diag = new Log();
                        XmlTree document = reader.LoadDocument(resource, diag);
                        if (document == null)
                        {
                            return;
                        }
                        document.AttachedData.Add(NodeKind.Styles, this.Settings.Styles.Context);
                        // Only the first embedded resource whose name ends in default.css is
                        // parsed, as a fragment, before the main Parse call. If a matching
                        // resource has no stream, the loop moves to the next name. The finally
                        // block only disposes a stream that exists.
                        foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                        {
                            if (name.EndsWith("default.css"))
                            {
                                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                                try
                                {
                                    if (stream == null)
                                    {
                                        continue;
                                    }
                                    reader.ParseFragment(new StreamReader(stream).ReadToEnd());
                                }
                                finally
                                {
                                    if (stream != null)
                                    {
                                        stream.Dispose();
                                    }
                                }
                                break;
                            }
                        }
                        reader.Parse();
                        if (document.Element == null)
                        {
                            return;
                        }
                        // BuildRenderedNode also appends the new container to node. This first
                        // call therefore both attaches and caches the tree, and later calls take
                        // the cache branch above.
                        this.fieldCache.Add(attribute.ToString(), (IXmlNode) this.BuildRenderedNode(document.Element, node));
                        return;
                    }
                    case Dalronia.Packaging.ContentType.Package:
                    {
                        // The nested package is opened from a seekable copy of the part stream,
                        // and a null result ends the call.
                        Stream stream = EnsureSeekableStream(part.CompressedStream);
                        if (stream == null)
                        {
                            return;
                        }
                        OpcPackage package = OpcPackage.Open(stream, false, this.Settings, this.Options.NodeCache, this.Options.InputOptions, this.Options, this.Context3.ElementDefinitions);
                        if (package == null)
                        {
                            return;
                        }
                        PackagePart mainPart = null;
                        // The first root relationship of type OfficeDocument in enumeration order
                        // gives the main part. A main part without XML content adds nothing.
                        foreach (KeyValuePair<string, PackageRelationship> pair in package.RootRelationships)
                        {
                            if (pair.Value.Type == RelationshipType.OfficeDocument)
                            {
                                mainPart = pair.Value.GetTargetPart();
                                break;
                            }
                        }
                        if ((mainPart == null) || (mainPart.XmlContent == null))
                        {
                            return;
                        }
                        List<IXmlNode> list = this.CollectFieldChildren(mainPart.XmlContent);
                        foreach (IXmlNode child in list)
                        {
                            node.Children.Add(child);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Looks only one level down. For each direct child of root with key 512, it collects that
        /// child's own children except those with key 4654. A root with no such child yields an
        /// empty list.
        /// </summary>
        private List<IXmlNode> CollectFieldChildren(IXmlNode root)
        {
            List<IXmlNode> list = new List<IXmlNode>();
            foreach (IXmlNode node in root.Children)
            {
                if (node.Name.HashKey != 512)
                {
                    continue;
                }
                foreach (IXmlNode child in node.Children)
                {
                    if (child.Name.HashKey != 4654)
                    {
                        list.Add(child);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Always appends a new FieldContent container to parent and returns it, even when source
        /// has no child with key 512. In that case the container stays empty.
        /// </summary>
        private ElementNode BuildRenderedNode(IXmlNode source, IXmlNode parent)
        {
            XmlTree document = parent.Content;
            ElementNode container = new ElementNode(AttributeNames.FieldContent, parent, document);
            IXmlNode body = null;
            // body is set on the first key-512 child and the loop breaks on that same pass. Any
            // later key-512 children are ignored.
            foreach (IXmlNode child in source.Children)
            {
                if (child.Name.HashKey == 512)
                {
                    body = child;
                }
                if (body != null)
                {
                    break;
                }
            }
            // The run builder starts with newParagraph true, so the first inline content opens a
            // fresh paragraph inside the container.
            bool newParagraph = true;
            if (body != null)
            {
                this.BuildFieldRuns(body, container, ref newParagraph);
            }
            parent.Children.Add((IXmlNode) container);
            return container;
        }

        /// <summary>
        /// newParagraph is shared by reference across the recursion. True means the next inline
        /// content must open a new paragraph in target. False means inline content goes into
        /// target's last child. Keys 1 and 5197 are inline, 1593 is walked through, and 3874
        /// becomes a whole paragraph. Any other key is skipped along with its subtree. For children
        /// [text a, 3874, text b], the result is paragraph P1 holding a, the built 3874 paragraph,
        /// then a new P3 holding b.
        /// </summary>
        private void BuildFieldRuns(IXmlNode source, ElementNode target, ref bool newParagraph)
        {
            XmlTree document = target.Tree;
            // When a recursive call hands back false, target's last child must already be the open
            // paragraph.
            ElementNode paragraph = newParagraph ? null : (ElementNode) target.Children[target.Children.Count - 1];
            ElementNode run = null;
            ElementNode textNode = null;
            foreach (IXmlNode node in source.Children)
            {
                switch (node.Name.HashKey)
                {
                    case 1:
                        // Whitespace-only HTML text is dropped. Other text is wrapped as
                        // paragraph, then run, then text, then the XmlText from BuildRunNode.
                        if (!(node is HtmlElementNode) || !((FlaggedElement) node).IsWhitespace)
                        {
                            if (newParagraph)
                            {
                                paragraph = new ElementNode(AttributeNames.Paragraph, target, document);
                                target.Children.Add((IXmlNode) paragraph);
                                newParagraph = false;
                            }
                            run = new ElementNode(AttributeNames.Run, paragraph, document);
                            paragraph.Children.Add((IXmlNode) run);
                            textNode = new ElementNode(AttributeNames.Text, run, document);
                            run.Children.Add((IXmlNode) textNode);
                            textNode.Children.Add((IXmlNode) this.BuildRunNode(node, textNode));
                        }
                        break;

                    case 5197:
                        if (newParagraph)
                        {
                            paragraph = new ElementNode(AttributeNames.Paragraph, target, document);
                            target.Children.Add((IXmlNode) paragraph);
                            newParagraph = false;
                        }
                        // A key-5197 node becomes a bold run added straight to the current
                        // paragraph, without the extra text wrapper.
                        paragraph.Children.Add((IXmlNode) this.BuildRunNode(node, paragraph));
                        break;

                    case 1593:
                        this.BuildFieldRuns(node, target, ref newParagraph);
                        // The recursive call may have opened a paragraph in target, so the local
                        // reference is re-read from target's last child.
                        if (!newParagraph)
                        {
                            paragraph = (ElementNode) target.Children[target.Children.Count - 1];
                        }
                        break;

                    case 3874:
                        paragraph = this.BuildRunNode(node, target);
                        target.Children.Add((IXmlNode) paragraph);
                        // Content after a built paragraph must not be merged into it, so the flag
                        // forces a new paragraph.
                        newParagraph = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps one source node to a new node under parent. Key 1 becomes XmlText with Ascii
        /// script. Key 5197 becomes a run with bold set. Key 3874 becomes a paragraph holding one
        /// run. Children are converted recursively into the run, text or inner run that is created.
        /// Any other key, or whitespace HTML text, yields null, and callers then add nothing.
        /// </summary>
        private ElementNode BuildRunNode(IXmlNode source, ElementNode parent)
        {
            ElementNode result = null;
            ElementNode container = null;
            XmlTree document = parent.Tree;
            switch (source.Name.HashKey)
            {
                case 1:
                    if (!(source is HtmlElementNode) || !((FlaggedElement) source).IsWhitespace)
                    {
                        XmlText text = new XmlText(AttributeNames.TextContent, parent, document, ((HtmlElementNode) source).Text, FormatDefaults.ScriptKind.Ascii);
                        result = text;
                        container = text;
                    }
                    break;

                case 5197:
                    container = result = new ElementNode(AttributeNames.Run, parent, document);
                    result.Style.Set<bool>(Keys.Bold, true);
                    break;

                case 3874:
                    result = new ElementNode(AttributeNames.Paragraph, parent, document);
                    // Children of a key-3874 source go into the inner run, not into the paragraph
                    // itself.
                    container = new ElementNode(AttributeNames.Run, result, document);
                    result.Children.Add((IXmlNode) container);
                    break;
            }
            if (container != null)
            {
                foreach (IXmlNode node in source.Children)
                {
                    ElementNode child = this.BuildRunNode(node, container);
                    if (child != null)
                    {
                        container.Children.Add((IXmlNode) child);
                    }
                }
            }
            return result;
        }

        public override bool TryIsEmpty(ContentElement element, out bool isEmpty)
        {
            // Local id 5302 is reported as empty, and the call counts as handled, when its first
            // child is XmlText whose IsFieldCode accepts string.Empty. All other cases are left to
            // the base formatter.
            if ((element.SourceNode.Name.LocalName.Id == 5302) && (element.SourceNode.Children.Count != 0))
            {
                XmlText text = element.SourceNode.Children[0] as XmlText;
                if ((text != null) && text.IsFieldCode(string.Empty))
                {
                    isEmpty = true;
                    return true;
                }
            }
            return base.TryIsEmpty(element, out isEmpty);
        }

        public override string GetLabel(ContentElement element)
        {
            if (element.SourceNode != null)
            {
                int code = element.SourceNode.Name.HashKey;
                // Source nodes with key 1700 get a fixed one-character label instead of the base
                // label.
                if (code == 1700)
                {
                    return new string('ʚ', 1);
                }
            }
            return base.GetLabel(element);
        }

        public override ThemeColors Template =>
            this.fieldManager.theme;

        /// <summary>
        /// Element.Data chooses which child of a 5302 node is the field, and null means child 0.
        /// The page string is computed before the field type is checked. A PAGE field also records
        /// pageOffset and pageBase, and later pages without their own offset keep numbering from
        /// that point. Non-5302 nodes, nodes without children, and nodes whose chosen child is not
        /// XmlText go to the base formatter.
        /// </summary>
        public override string GetDisplayName(ContentElement element)
        {
            if ((element.SourceNode.Name.LocalName.Id == 5302) && (element.SourceNode.Children.Count != 0))
            {
                XmlText field = element.SourceNode.Children[(int) (element.Data ?? 0)] as XmlText;
                if (field != null)
                {
                    string page;
                    // Reads the section offset of the current page's element. The value -100 means
                    // no offset attribute was found.
                    int offset = this.ReadPageOffset(((ContentElement) this.CurrentPage.Page.PageElement).SourceNode);
                    // On the first call after leaving preliminary mode, the carried PAGE state is
                    // cleared. The final pass thus does not reuse values recorded during a
                    // preliminary one.
                    if (this.lastPreviewState && !this.IsPreliminary)
                    {
                        this.pageOffset = -1;
                        this.pageBase = -1;
                    }
                    this.lastPreviewState = this.IsPreliminary;
                    if (offset == -100)
                    {
                        if (this.pageOffset != -1)
                        {
                            // Numbering continues from the last recorded PAGE field. For example,
                            // a PAGE field on page index 4 with StartNumber 1 and offset 10 stored
                            // pageOffset 4 and pageBase 11. Page index 7 then shows 7 - 4 + 11 =
                            // 14.
                            page = ((this.CurrentPage.PageNumber.Value - this.pageOffset) + this.pageBase).ToString();
                        }
                        else
                        {
                            // With no recorded PAGE state, the page number is PageNumber.Value
                            // plus one.
                            page = (this.CurrentPage.PageNumber.Value + 1).ToString();
                            this.pageOffset = -1;
                            this.pageBase = -1;
                        }
                    }
                    else
                    {
                        // A page whose section has an offset shows StartNumber plus that offset,
                        // whatever its position.
                        page = (this.CurrentPage.StartNumber + offset).ToString();
                        if (field.IsFieldCode("PAGE"))
                        {
                            this.pageOffset = this.CurrentPage.PageNumber.Value;
                            this.pageBase = this.CurrentPage.StartNumber + offset;
                        }
                    }
                    // IF and = fields are evaluated by their mapped PageField, with PAGE and
                    // NUMPAGES supplied as variables. A mapped field of another kind shows an
                    // empty string. An unmapped one falls through to the later checks.
                    if (field.IsFieldCode("IF") || field.IsFieldCode("="))
                    {
                        if (this.Fields.FieldMap.ContainsKey(field))
                        {
                            PageField pageField;
                            Dictionary<string, string> dictionary;
                            if (!(this.Fields.FieldMap[field] is PageField))
                            {
                                return string.Empty;
                            }
                            pageField = (PageField) this.Fields.FieldMap[field];
                            dictionary = new Dictionary<string, string> {
                                { 
                                    "PAGE",
                                    page
                                },
                                { 
                                    "NUMPAGES",
                                    this.IsPreliminary ? "0" : this.Pages.Count.ToString()
                                }
                            };
                            pageField.Variables = dictionary;
                            return pageField.Evaluate().Text;
                        }
                    }
                    if (field.IsFieldCode("PAGE"))
                    {
                        string code;
                        Field pageNumber;
                        code = field.ToString();
                        // The computed page number is put in front of the field's own string with
                        // a VAL prefix, and the text of that new field is returned.
                        code = "VAL " + page + " " + code;
                        pageNumber = Field.Create(code, this.Context3, this.Fields, null, field);
                        return pageNumber.Evaluate().Text;
                    }
                    if (field.IsFieldCode("NUMPAGES"))
                    {
                        string topic;
                        string text;
                        Field pageCount;
                        FieldResult result;
                        topic = field.ToString();
                        // Builds a VAL field in the same way from the page count, or 0 when
                        // preliminary, and returns its Value.
                        text = "VAL " + (this.IsPreliminary ? "0" : this.Pages.Count.ToString()) + " " + topic;
                        pageCount = Field.Create(text, this.Context3, this.Fields, null, field);
                        result = pageCount.Evaluate();
                        return result.Value;
                    }
                    if (field.IsFieldCode("AUTONUM"))
                    {
                        // The counter only advances outside preliminary mode. A preliminary call
                        // returns the current count unchanged, and the counter is never reset
                        // here.
                        if (!this.IsPreliminary)
                        {
                            this.autoNumber++;
                        }
                        return this.autoNumber.ToString();
                    }
                    // During a preliminary pass PAGEREF is not resolved, and the raw field text at
                    // the end is returned instead.
                    if (field.IsFieldCode("PAGEREF") && !this.IsPreliminary)
                    {
                        Field pageReference;
                        FieldResult result;
                        string target;
                        int space;
                        string prefix;
                        // The text before the first space is looked up in pageMap and replaced by
                        // VAL and that page's number plus one, and the rest is kept. For example,
                        // "bm1 \h" with bm1 at PageNumber.Value 2 becomes "VAL 3 \h". A name that
                        // is not found leaves the text unchanged for Field.Create.
                        target = field.ToString().Trim();
                        space = target.IndexOf(' ');
                        prefix = "VAL ";
                        if (space == -1)
                        {
                            if (this.pageMap.ContainsKey(target))
                            {
                                target = prefix + (this.pageMap[target.Trim()].PageNumber.Value + 1).ToString();
                            }
                        }
                        else if (this.pageMap.ContainsKey(target.Substring(0, space)))
                        {
                            target = prefix + (this.pageMap[target.Substring(0, space).Trim()].PageNumber.Value + 1).ToString() + target.Substring(space);
                        }
                        pageReference = Field.Create(target, this.Context3, this.Fields, null, field);
                        result = pageReference.Evaluate();
                        return result.Value;
                    }
                    // Any other field code is shown as its raw text.
                    return field.Text;
                }
            }
            return base.GetDisplayName(element);
        }

        /// <summary>
        /// Returns the number attribute 486544353 of the child at path 486543276 as an int,
        /// truncating toward zero. When that node or attribute is missing, it returns the sentinel
        /// -100 that GetDisplayName tests for.
        /// </summary>
        private int ReadPageOffset(IXmlNode node)
        {
            ElementNode section = ((ElementNode) node).SelectSingleNode(new int[] { 486543276 });
            if ((section != null) && (section.Attributes[486544353] != null))
            {
                return (int) ((NumberAttribute) section.Attributes[486544353]).Number;
            }
            return -100;
        }

        /// <summary>
        /// Concatenates the Text of the node's children. The foreach casts each child to XmlText,
        /// so every child is expected to be text. A node without children gives an empty string.
        /// </summary>
        protected internal string GetElementText(IXmlNode node)
        {
            StringBuilder builder = new StringBuilder();
            foreach (XmlText text in node.Children)
            {
                builder.Append(text.Text);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the text that stands for a source node. TextElement nodes are checked first and
        /// use their own text. Other nodes are handled by local id, and any id not listed throws.
        /// </summary>
        protected internal override string GetSourceText(ContentElement element)
        {
            if (element.SourceNode is TextElement)
            {
                return ((TextElement) element.SourceNode).Text;
            }
            switch (element.SourceNode.Name.LocalName.Id)
            {
                case 1:
                    return ((XmlText) element.SourceNode).Text;

                case 627:
                    // Id 627 maps to a space followed by a line feed, both here and for a field
                    // child with key 627 below.
                    return " \n";

                case 1829:
                case 1830:
                    // Ids 1829 and 1830 take text already stored for this element in contentTexts.
                    return this.contentTexts[element];

                case 2235:
                case 2236:
                    return this.Columns.FormatNumber(element);

                case 5302:
                    if (element.SourceNode.Children.Count != 0)
                    {
                        if (element.SourceNode.Children[(int) (element.Data ?? 0)] is XmlText)
                        {
                            // The field child picked by Data, as in GetDisplayName, loses its line
                            // feeds. A 5302 node whose chosen child is neither text nor key 627
                            // yields an empty string, unless the node is itself XmlText.
                            return ((XmlText) element.SourceNode.Children[(int) (element.Data ?? 0)]).Text.Replace("\n", "");
                        }
                        if (element.SourceNode.Children[(int) (element.Data ?? 0)].Name.HashKey == 627)
                        {
                            return " \n";
                        }
                    }
                    if (!(element.SourceNode is XmlText))
                    {
                        return "";
                    }
                    return ((XmlText) element.SourceNode).Text;

                case 4945:
                    // Id 4945 maps to a soft hyphen and id 3574 to a non-breaking hyphen, each as
                    // one character.
                    return new string('\u00AD', 1);

                case 3574:
                    return new string('\u2011', 1);

                case 5305:
                    // Tabs are given as the marker string "#tab", not as a tab character.
                    return "#tab";

                case 5283:
                    // The character code comes from the length attribute 486540073, truncated to
                    // int.
                    return new string((char) ((int) ((Dalronia.Xml.Attributes.LengthAttribute) element.SourceNode.Attributes[486540073]).GetLength(AttributeKind.None, null, null)), 1);
            }
            throw new Exception("unknown text elemnt");
        }

        /// <summary>
        /// This formatter never absorbs an element into another, whatever force is.
        /// </summary>
        protected override bool TryAbsorb(ContentElement element, bool force) => 
            false;

        /// <summary>
        /// Non-image elements and null are never placed. The listed image ids are placed unless the
        /// effective Display value has Type 3. Id 1700 is placed only when it has a child with key
        /// 268438181. Every other image id is placed.
        /// </summary>
        private bool ShouldPlaceImage(ContentElement element)
        {
            if ((element == null) || (element.Kind != ContentKind.Image))
            {
                return false;
            }
            switch (element.SourceNode.Name.LocalName.Id)
            {
                case 1213:
                case 2384:
                case 2647:
                case 3046:
                case 3860:
                case 4083:
                case 4305:
                case 4482:
                case 4737:
                {
                    AttributeNameTable table = this.Options.DocumentReader;
                    if ((table.Display.GetEffectiveValue(element.SourceNode) != null) && (table.Display.GetEffectiveValue(element.SourceNode).Type == 3))
                    {
                        return false;
                    }
                    return true;
                }
                case 1700:
                    if (((ElementNode) element.SourceNode).FindChild(268438181) != null)
                    {
                        return true;
                    }
                    return false;
            }
            return true;
        }

        public override LayoutBox LayoutBox(ContentElement element, LayoutBox parent, ContextState state, ContentPosition position, ContentKind kind)
        {
            if (element != null)
            {
                FormatElement box;
                // An element whose Parent3 is anchored to a key-1700 or key-2230 node gets a fixed
                // descriptor, whatever kind is passed. Other anchors fall through to the kind
                // switch.
                if ((element.Parent3 != null) && (element.Parent3.Style.Anchor != null))
                {
                    switch (((ContentElement) element.Parent3.Style.Anchor).SourceNode.Name.HashKey)
                    {
                        case 1700:
                            return new FormatElement(this, WmlElementDescriptor.FixedImage, parent, element, element, this.ResolveOrientation(parent.Edges, element, state), state);

                        case 2230:
                            return new FormatElement(this, WmlElementDescriptor.FixedContainer, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                    }
                }
                switch (kind)
                {
                    case ContentKind.Block:
                        return new FormatElement(this, WmlElementDescriptor.InlineGroup, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                    // Ancestor and Cell spacers take parent.Edges unchanged, without
                    // ResolveOrientation.
                    case ContentKind.Ancestor:
                        return new FormatElement(this, WmlElementDescriptor.SpacerStart, parent, element, element, parent.Edges, state);

                    case ContentKind.Cell:
                        return new FormatElement(this, WmlElementDescriptor.SpacerEnd, parent, element, element, parent.Edges, state);

                    case ContentKind.Group:
                        // A positioned group becomes a floating group. Otherwise it is laid out
                        // like a block.
                        if (element.Style.Positioned)
                        {
                            return new FormatElement(this, WmlElementDescriptor.FloatingGroup, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                        }
                        return new FormatElement(this, WmlElementDescriptor.InlineGroup, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                    case ContentKind.Block2:
                        return new FormatElement(this, WmlElementDescriptor.InlineShape, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                    case ContentKind.Image:
                        switch (element.SourceNode.Name.LocalName.Id)
                        {
                            case 1213:
                            case 2384:
                            case 2647:
                            case 3046:
                            case 3860:
                            case 4083:
                            case 4305:
                            case 4482:
                            case 4737:
                                // For the listed image ids, the checks run in order: a value
                                // attribute gives a fixed image, then a field node gives a
                                // deferred image, and anything else is a plain image.
                                if (this.HasValueAttribute((ElementNode) element.SourceNode))
                                {
                                    return new FormatElement(this, WmlElementDescriptor.FixedImage, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                                }
                                if (this.IsFieldNode((ElementNode) element.SourceNode))
                                {
                                    return new FormatElement(this, WmlElementDescriptor.ImageDeferred, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                                }
                                return new FormatElement(this, WmlElementDescriptor.Image, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                            case 1700:
                                // A 1700 image with child 268435618 is fixed when that child has
                                // its own child 268441497, and deferred otherwise.
                                if (((ElementNode) element.SourceNode).SelectSingleNode(new int[] { 268435618 }) != null)
                                {
                                    if (((ElementNode) element.SourceNode).SelectSingleNode(new int[] { 268435618, 268441497 }) != null)
                                    {
                                        return new FormatElement(this, WmlElementDescriptor.FixedImage, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                                    }
                                    return new FormatElement(this, WmlElementDescriptor.ImageDeferred, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                                }
                                return new FormatElement(this, WmlElementDescriptor.Image, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                            default:
                                return new FormatElement(this, WmlElementDescriptor.Image, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                        }

                    case ContentKind.Text:
                        box = new FormatElement(this, WmlElementDescriptor.Text, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                        return box;

                    case ContentKind.Placeholder:
                        // ShouldSkipCheckbox may write CheckboxValue onto the source node before
                        // returning false.
                        if (this.ShouldSkipCheckbox((ElementNode) element.SourceNode))
                        {
                            return new FormatElement(this, WmlElementDescriptor.FixedPlaceholder, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                        }
                        return new FormatElement(this, WmlElementDescriptor.NoContent, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                    case ContentKind.Container:
                        if ((element.SourceNode.Children.Count > 0) && IsTrailingFieldContainer(element.SourceNode.Children[0]))
                        {
                            return new FormatElement(this, WmlElementDescriptor.DeferredContainer, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                        }
                        return new FormatElement(this, WmlElementDescriptor.InlineContainer, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);

                    case ContentKind.Tab:
                        return new FormatElement(this, WmlElementDescriptor.Tab, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
                }
            }
            // Reached for a null element, or for a kind not handled above. Only a line position
            // gets a placeholder box, and ResolveOrientation copes with a null element. Anything
            // else throws NotSupportedException.
            if (position is LineContentPosition)
            {
                return new FormatElement(this, WmlElementDescriptor.Placeholder, parent, element, this.ResolveOrientation(parent.Edges, element, state), state);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Alignment starts from the context axis. When element and state.text are present, Items
        /// can override it by element id, and a failed lookup restores the axis. Certain source ids
        /// then rotate the orientation by 90 degrees or force centred alignment. The rotated value
        /// is passed to Create as is, so 270 + 90 is handed over as 360.
        /// </summary>
        private LayoutContext ResolveOrientation(LayoutContext context, ContentElement element, ContextState state)
        {
            Justification alignment = context.Axis;
            if ((((element != null) && (state != null)) && (state.text != null)) && !this.Items.TryGetValue(element.Id, out alignment))
            {
                alignment = context.Axis;
            }
            if ((element != null) && (element.SourceNode != null))
            {
                switch (element.SourceNode.Name.LocalName.Id)
                {
                    case 5436:
                    {
                        Style style = ((ElementNode) element.SourceNode).Style;
                        // A ListStyle of Clockwise adds 90 and CounterClockwise subtracts 90. Any
                        // other value keeps the orientation.
                        switch (style.Get<CollapseMode>(Keys.ListStyle))
                        {
                            case CollapseMode.Clockwise:
                                return LayoutContext.Create(context.Orientation + 90, alignment);

                            case CollapseMode.CounterClockwise:
                                return LayoutContext.Create(context.Orientation - 90, alignment);
                        }
                        break;
                    }
                    case 5683:
                    {
                        ElementNode node = (ElementNode) element.SourceNode.Parent;
                        AttributeNameTable table = this.Options.DocumentReader;
                        // A vertical layout flow rotates one way, or the other when the alternate
                        // flow type is 2.
                        if (((node.Name.LocalName.Id == 5468) && (table.LayoutFlow.GetEffectiveValue(node) != null)) && (table.LayoutFlow.GetEffectiveValue(node).Type == 1))
                        {
                            if ((table.MsoLayoutFlowAlt.GetEffectiveValue(node) != null) && (table.MsoLayoutFlowAlt.GetEffectiveValue(node).Type == 2))
                            {
                                return LayoutContext.Create(context.Orientation + 90, alignment);
                            }
                            return LayoutContext.Create(context.Orientation - 90, alignment);
                        }
                        break;
                    }
                    case 3874:
                        // A breakable key-3874 element keeps its orientation but is always
                        // centred, whatever the alignment from Items.
                        if (((ElementNode) element.SourceNode).Style.Get<bool>(Keys.IsBreakable))
                        {
                            return LayoutContext.Create(context.Orientation, Justification.Centered);
                        }
                        break;

                    case 5407:
                        // An element with id 5407 that has Repeat set is likewise centred with its
                        // orientation unchanged.
                        if (((ElementNode) element.SourceNode).Style.Get<bool>(Keys.Repeat))
                        {
                            return LayoutContext.Create(context.Orientation, Justification.Centered);
                        }
                        break;
                }
            }
            return LayoutContext.Create(context.Orientation, alignment);
        }

        /// <summary>
        /// Returns run itself when it qualifies as a trailing field run, and null otherwise or when
        /// run is null.
        /// </summary>
        private ContentElement GetTrailingFieldRun(ContentElement run)
        {
            if (run == null)
            {
                return null;
            }
            if (!this.IsTrailingFieldRun((ElementNode) run.SourceNode))
            {
                return null;
            }
            return run;
        }

        /// <summary>
        /// Under a parent with key 738202153, the node counts only when its grandparent has key
        /// 486539776 and it is its parent's last child. Elsewhere the node counts when its direct
        /// children include both key 4010 and key 4013, in any order or number.
        /// </summary>
        private bool IsTrailingFieldRun(ElementNode node)
        {
            bool hasBegin = false;
            bool hasEnd = false;
            if (node.Parent.Name.HashKey == 738202153)
            {
                if (((node.Parent.Parent != null) && (node.Parent.Parent.Name.HashKey == 486539776)) && (node.Parent.Children.IndexOf(node) == (node.Parent.Children.Count - 1)))
                {
                    return true;
                }
                return false;
            }
            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.HashKey)
                {
                    case 4010:
                        hasBegin = true;
                        break;

                    case 4013:
                        hasEnd = true;
                        break;
                }
            }
            if (!hasBegin || !hasEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes children with local id 4654 from each content list it visits and returns the
        /// first qualifying run found, depth first. Once a run is found, later siblings are
        /// filtered but not searched. A table or a missing child list yields null. The returned run
        /// can be one that this call has just removed from its parent's list.
        /// </summary>
        private ContentElement TrimTrailingFieldRuns(ContentElement element)
        {
            ContentElement holder = null;
            if ((((IXmlNode) element).Name != null) && (((IXmlNode) element).Name.LocalName.Id == 4654))
            {
                return this.GetTrailingFieldRun(element);
            }
            List<ContentElement> list = new List<ContentElement>();
            if ((element.Children3 == null) || (element.Children3 is TableContent))
            {
                return null;
            }
            foreach (ContentElement child in element.Children3)
            {
                if (holder == null)
                {
                    // Only the first non-null result is kept. Children after it are not recursed
                    // into, so their own lists stay unfiltered.
                    holder = this.TrimTrailingFieldRuns(child);
                }
                // Children without a source node are always kept.
                if ((child.SourceNode == null) || (((IXmlNode) child).Name.LocalName.Id != 4654))
                {
                    list.Add(child);
                }
            }
            // The list is rebuilt only when at least one child was removed, so lists with nothing
            // removed are never cleared.
            if (list.Count != element.Children3.Count)
            {
                element.Children3.Clear();
                foreach (ContentElement current in list)
                {
                    element.Children3.Add(current);
                }
            }
            return this.GetTrailingFieldRun(holder);
        }
    }
}
