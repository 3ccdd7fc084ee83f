/*
 * Represents one element of the styled HTML tree and generates the text that CSS adds to it:
 * before and after content, list-item markers and counter values. UpdateListNumbering first builds
 * pseudo-elements from the matched rules, inserting before-content at index 0 and appending
 * after-content. Then, for list items only, it numbers the item from a running count kept on the
 * parent. Counter state lives in each element's cnt_dic: a reset creates a scope on the element,
 * while increments and lookups walk parent links to the nearest scope holding the name. The
 * RenderContext2 is read from the tree's attached data, and the flags bitfield, reached through
 * Depth, carries the unwrap, counters, quotes, open-quote and list-item bits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Css;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Elements
{
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using Rule = Dalronia.Xml.Styles.NodeDescriptor;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    internal class ElementNode2 : IXmlNode, IElementSink
    {
        /// <summary>
        /// Ids passed to Attributes.Get to fetch style values from this element or its ancestors.
        /// </summary>
        private const int DisplayId = 1552;
        private const int ListStyleTypeId = 3125;
        private const int ListStyleId = 3120;
        private const int ListStylePositionId = 3124;
        private const int ContentId = 1082;
        private const int QuotesId = 4252;
        private const int CounterResetId = 1138;
        private const int CounterIncrementId = 1137;

        /// <summary>
        /// Bits kept in the flags field and read and written through Depth. Each is a distinct
        /// power of two, so they combine and are tested independently with &amp;.
        /// </summary>
        private const int UnwrapFlag = 4096;
        private const int CountersFlag = 8192;
        private const int QuotesFlag = 16384;
        private const int OpenQuoteFlag = 32768;
        private const int ListItemFlag = 65536;

        private readonly ElementDefinition name;
        private int flags;
        private readonly AttributeCollection attributes;
        private readonly IList<IXmlNode> contents;
        private IXmlNode parent;
        private readonly XmlTree document;

        private readonly int lineNumber;
        private readonly int column;

        /// <summary>
        /// Counter values scoped to this element, created lazily on the first reset, implicit reset
        /// or list numbering. The "#item" key holds the next list number handed to this element's
        /// children.
        /// </summary>
        private Dictionary<string, int> cnt_dic;

        /// <summary>
        /// Records the tree's LineNumber and LinePosition at the moment of construction. When the
        /// tree has no line info, both are set to -1.
        /// </summary>
        internal ElementNode2(ElementDefinition name, IXmlNode parent, XmlTree document)
        {
            this.name = name;
            this.parent = parent;
            this.document = document;

            attributes = new AttributeCollection(this);
            contents = new List<IXmlNode>();

            if (document.HasLineInfo())
            {
                this.lineNumber = document.LineNumber;
                this.column = document.LinePosition;
            }
            else
                this.lineNumber = this.column = -1;

        }

        public string BaseURI
        {
            get { return document.Source.Location; }
        }

        public ElementDefinition Name
        {
            get { return name; }
        }

        /// <summary>
        /// Independent of the flags field. The flag bits this class tests are read through Depth
        /// instead.
        /// </summary>
        public int Flags { get; set; }

        /// <summary>
        /// Exposes the flags bitfield. CreatePseudoElement seeds it from rule.Flags, and FindQuotes
        /// tests QuotesFlag and OpenQuoteFlag through it.
        /// </summary>
        public int Depth
        {
            get { return flags; }
            set { flags = value; }
        }

        public AttributeCollection Attributes
        {
            get { return attributes; }
        }

        public IList<IXmlNode> Children
        {
            get { return contents; }
        }

        public IXmlNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public IXmlNode Document
        {
            get { return parent; }
        }

        public XmlTree Tree
        {
            get { return document; }
        }

        public int LineNumber
        {
            get { return lineNumber; }
        }

        public int LinePosition
        {
            get { return column; }
        }

        /// <summary>
        /// Writes the element, then its attributes, then its children recursively. prefixes maps
        /// namespace names to prefixes; an element without a namespace, or whose namespace is not
        /// in the map, gets an empty prefix.
        /// </summary>
        public virtual void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes)
        {
            string prefix;
            if (name.Namespace == null || !prefixes.TryGetValue(name.Namespace.Name, out prefix)) prefix = "";

            writer.WriteStartElement(prefix, name.LocalName.Name, name.Namespace == null ? null : name.Namespace.Name);

            foreach (KeyValuePair<AttributeName, BaseAttribute> attribute in attributes)
            {
                var sb = new TextBuilder();
                attribute.Value.ToString(sb);

                // A namespaced attribute is written only when the map holds a prefix for its
                // namespace. Otherwise it is left out of the output.
                if (attribute.Key.Namespace != null && attribute.Key.Namespace.Length > 0)
                {
                    if (prefixes.TryGetValue(attribute.Key.Namespace.Name, out prefix))
                        writer.WriteAttributeString(prefix, attribute.Key.LocalName.Name, attribute.Key.Namespace.Name, sb.ToString());
                }
                else
                {
                    writer.WriteAttributeString(attribute.Key.LocalName.Name, sb.ToString());
                }
            }

            // Children come after the attributes because XmlWriter requires all attributes before
            // any content.
            foreach (IXmlNode content in contents)
            {
                content.WriteTo(writer, prefixes);
            }

            writer.WriteEndElement();
        }

        public LogLevel Element2Attribute { get { return LogLevel.Element2; } }

        public override string ToString()
        {
            return name.LocalName.Name;
        }

        /// <summary>
        /// Runs in two stages. It first generates pseudo-elements for every before or after rule,
        /// then, for list items only, sets the marker text and position attributes.
        /// </summary>
        public void UpdateListNumbering(List<Rule> rules, TagTable tags)
        {
            foreach (Rule rule in rules)
            {
                switch (rule.Selector.Pseudo)
                {
                    case PseudoKind.After:
                        {
                            IXmlNode after = CreatePseudoElement(rule, tags);

                            if (after != null)
                                contents.Add(after);
                            break;
                        }
                    // Inserting at index 0 puts before-content ahead of the existing children.
                    // With several Before rules, the last one processed ends up first.
                    case PseudoKind.Before:
                        {
                            IXmlNode before = CreatePseudoElement(rule, tags);

                            if (before != null)
                                contents.Insert(0, before);
                            break;
                        }
                }
            }

            // Numbering needs both the ListItemFlag bit and a display value of type 3. Any other
            // element stops after the pseudo-elements.
            if ((flags & ListItemFlag) == 0 || attributes.Get(DisplayId).Type != 3)
                return;

            // The count is kept on the parent so that siblings share it. The parent must be an
            // ElementNode2, or the cast throws.
            ElementNode2 list = (ElementNode2)parent;
            if (list.cnt_dic == null)
                list.cnt_dic = new Dictionary<string, int>();

            int index;
            // The first item reads 1 and stores 2; the next sibling reads 2 and stores 3, and so
            // on.
            if (list.cnt_dic.ContainsKey("#item"))
                index = list.cnt_dic["#item"];
            else
                list.cnt_dic["#item"] = index = 1;
            list.cnt_dic["#item"] = list.cnt_dic["#item"] + 1;

            // Searches from the parent upward and stops at the first node with a non-zero
            // list-style-type or list-style value. At each level the type value is checked first.
            IXmlNode candidate = parent;
            BaseAttribute styleType = null;
            BaseAttribute style = null;

            for (; candidate != null; candidate = candidate.Parent)
            {
                styleType = candidate.Attributes.Get(ListStyleTypeId);
                if (styleType != null && styleType.Type != 0)
                    break;

                style = candidate.Attributes.Get(ListStyleId);
                if (style != null && style.Type != 0)
                    break;
            }

            // Precedence: the found type value, else the first item of the list style, else Disc.
            CounterStyle counterStyle;
            if (styleType != null && styleType.Type != 0)
                counterStyle = (CounterStyle)styleType.Type;
            else if (style != null && style.Type != 0 && ((ListAttribute)style).Items[0] != null)
                counterStyle = (CounterStyle)((ListAttribute)style).Items[0].Type;
            else
                counterStyle = CounterStyle.Disc;

            // None suppresses the marker entirely. It also keeps None away from
            // CreateNumberGenerator, which has no case for it and throws.
            if (counterStyle == CounterStyle.None)
                return;

            Number.NumberGenerator generator = CreateNumberGenerator(counterStyle);
            StringBuilder text = new StringBuilder();

            try
            {
                // Generators take a zero-based value, so item 1 is passed as 0. If a generator
                // throws InvalidOperationException, the plain decimal index is used instead.
                text.Append(generator.GetString(index - 1));
            }
            catch (InvalidOperationException)
            {
                text.Append(index.ToString());
            }

            // Disc, square and circle markers get two trailing spaces. Every other style gets a
            // period and two spaces, so item 3 in Decimal ends in ".  ".
            switch (counterStyle)
            {
                case CounterStyle.Disc:
                case CounterStyle.Square:
                case CounterStyle.Circle:
                    text.Append("  ");
                    break;
                default:
                    text.Append(".  ");
                    break;
            }

            // The position search starts at this element itself, whereas the style search above
            // starts at the parent.
            candidate = this;
            BaseAttribute position = null;

            for (; candidate != null; candidate = candidate.Parent)
            {
                position = candidate.Attributes.Get(ListStylePositionId);

                if (position != null && position.Type != 0)
                    break;
            }

            // The RenderContext2 must have been attached to the tree under NodeKind.RenderContext2
            // before this runs. HtmlProcessor does this right after loading the document.
            RenderContext2 context = (RenderContext2)document.AttachedData[NodeKind.RenderContext2];

            Attributes[context.MarkerText] = new StringAttribute(text.ToString());

            // No position found, or a type-1 value, means outside. Any other non-zero type means
            // inside.
            if (position == null || position.Type == 1)
            {
                Attributes[context.MarkerPosition] = new AttributeValue(1, "outside");
            }
            else
            {
                Attributes[context.MarkerPosition] = new AttributeValue(2, "inside");
            }
        }

        /// <summary>
        /// Builds one pseudo-element for a rule. It returns null when the rule yields nothing to
        /// show.
        /// </summary>
        private IXmlNode CreatePseudoElement(Rule rule, TagTable tags)
        {
            RenderContext2 context = (RenderContext2)document.AttachedData[NodeKind.RenderContext2];

            // The pseudo-element inherits the rule's flag bits, except UnwrapFlag, which the next
            // line always clears.
            ElementNode2 pseudo = new ElementNode2(context.PseudoElement, this, document) { Depth = rule.Flags };
            pseudo.Depth &= ~UnwrapFlag;

            if (rule.Attributes != null)
            {
                foreach (KeyValuePair<AttributeName, BaseAttribute> attribute in rule.Attributes)
                    pseudo.Attributes[attribute.Key] = attribute.Value;
            }

            // Bindings are copied after Attributes, so a key present in both takes the Bindings
            // value.
            if (rule.Bindings != null)
            {
                foreach (KeyValuePair<AttributeName, BaseAttribute> attribute in rule.Bindings)
                    pseudo.Attributes[attribute.Key] = attribute.Value;
            }

            // Resets and increments are applied before the content is read, so counter items below
            // already see the values this pseudo-element changed.
            if ((pseudo.Depth & CountersFlag) != 0)
            {
                ApplyCounterAttributes(pseudo);
            }

            ListAttribute content = pseudo.Attributes.Get(ContentId) as ListAttribute;
            // A missing or empty content list produces no pseudo-element.
            if (content == null || content.Items.Count == 0) return null;

            StringBuilder text = new StringBuilder();
            ListAttribute quotes;
            bool nested;

            foreach (BaseAttribute part in content.Items)
            {
                switch (part.Type)
                {
                    // Pending text is flushed into the pseudo-element first, so it stays ahead of
                    // the inner element. The inner element carries the item itself under
                    // ContentAttribute.
                    case -7:
                        {
                            if (text.Length > 0)
                            {
                                context.TextParser.ParseText(text.ToString(), false, pseudo, null, document);
                                text.Remove(0, text.Length);
                            }

                            ElementNode2 inner = new ElementNode2(context.ContentElement, pseudo, document);
                            inner.Attributes[context.ContentAttribute] = part;
                            pseudo.Name.AppendChild(inner, null, document);
                            break;
                        }
                    // Types 1 and 2 abandon the whole pseudo-element, even if text or children
                    // were already built.
                    case 1:
                    case 2:
                        return null;
                    // Opening quote: nesting is checked before this element's OpenQuoteFlag is
                    // set. An un-nested quote uses item 0, and a nested one uses item 2 when the
                    // list holds four strings. With no quotes list, a plain double quote is used.
                    case 3:
                        quotes = FindQuotes(pseudo, out nested);
                        Depth |= OpenQuoteFlag;
                        if (quotes != null)
                        {
                            if (nested && quotes.Items.Count == 4)
                                text.Append(quotes.Items[2]);
                            else
                                text.Append(quotes.Items[0]);
                        }
                        else
                            text.Append('"');
                        break;
                    // Closing quote: this element's own OpenQuoteFlag is cleared first so that
                    // only the other nodes on the path decide nesting (item 3 versus item 1). The
                    // flag is then set again.
                    case 4:
                        Depth &= ~OpenQuoteFlag;
                        quotes = FindQuotes(pseudo, out nested);
                        Depth |= OpenQuoteFlag;
                        if (quotes != null)
                        {
                            if (nested && quotes.Items.Count == 4)
                                text.Append(quotes.Items[3]);
                            else
                                text.Append(quotes.Items[1]);
                        }
                        else
                            text.Append('"');
                        break;
                    // Type 7 formats the innermost value of one counter, and type 8 joins every
                    // nested level of a counter with a separator.
                    case 7:
                        text.Append(FormatCounter((CounterAttribute)part, pseudo));
                        break;
                    case 8:
                        text.Append(FormatCounters((CounterSeparatorAttribute)part, pseudo));
                        break;
                    // Reads an attribute of this element, not of the pseudo-element, by resolving
                    // the item's tag. A missing attribute adds nothing.
                    case 10:
                        {
                            Tag tag = tags.Resolve(((AttrValue)part).Tag);
                            BaseAttribute value = Attributes.Get(tag, (Tag)null);
                            if (value != null)
                                text.Append(value.ToString());
                            break;
                        }
                    case -2:
                        text.Append(((StringAttribute)part).Value);
                        break;
                }
            }

            // Text left over after the loop goes through the text parser into the pseudo-element's
            // children.
            if (text.Length > 0)
            {
                context.TextParser.ParseText(text.ToString(), false, pseudo, null, document);
            }

            // Only a pseudo-element that gained children is returned. Content that produced
            // neither text nor elements yields null.
            if (pseudo.Children.Count > 0)
                return pseudo;

            return null;
        }

        /// <summary>
        /// Walks from node up to the root. quotes comes from the nearest node that has QuotesFlag
        /// and whose quotes value is a ListAttribute, and nested becomes true once any node on the
        /// path has OpenQuoteFlag. It returns as soon as both are known. For example, a
        /// pseudo-element with no bits, an owner with OpenQuoteFlag and a grandparent with
        /// QuotesFlag give nested true and the grandparent's list.
        /// </summary>
        private static ListAttribute FindQuotes(IXmlNode node, out bool nested)
        {
            ListAttribute quotes = null;
            nested = false;

            for (; node != null; node = node.Parent)
            {
                if (quotes == null && (node.Depth & QuotesFlag) != 0)
                {
                    quotes = node.Attributes.Get(QuotesId) as ListAttribute;
                    if (nested) return quotes;
                }

                if (!nested && (node.Depth & OpenQuoteFlag) != 0)
                {
                    nested = true;
                    if (quotes != null) return quotes;
                }
            }

            return quotes;
        }

        /// <summary>
        /// Returns the innermost value of a named counter, formatted in the counter's style. The
        /// search starts at element and follows parent links for as long as they are ElementNode2.
        /// </summary>
        private static string FormatCounter(CounterAttribute counter, ElementNode2 element)
        {
            if (element == null || counter.Style == CounterStyle.None)
                return string.Empty;

            int value = 0;
            bool found = false;
            ElementNode2 level = element;

            while (level != null && !found)
            {
                if (level.cnt_dic != null && level.cnt_dic.ContainsKey(counter.Identifier))
                {
                    value = level.cnt_dic[counter.Identifier];
                    found = true;
                }
                else
                {
                    level = level.parent as ElementNode2;
                }
            }

            // An unknown counter is implicitly reset to 0 on element itself, so later lookups and
            // increments at or below it find this scope.
            if (!found)
            {
                if (element.cnt_dic == null)
                    element.cnt_dic = new Dictionary<string, int>();

                element.cnt_dic[counter.Identifier] = 0;
                value = 0;
            }

            Number.NumberGenerator generator = CreateNumberGenerator(counter.Style);

            try
            {
                // The value is passed zero-based, as in UpdateListNumbering. On
                // InvalidOperationException the decimal value is returned instead.
                return generator.GetString(value - 1);
            }
            catch (InvalidOperationException)
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Formats every scope of a counter from outermost to innermost, joined by the separator.
        /// Scopes are pushed innermost first, so popping yields the outermost first. For example,
        /// an outer value 2 and an inner value 3 give the formatted 2, then the separator, then the
        /// formatted 3.
        /// </summary>
        private static string FormatCounters(CounterSeparatorAttribute counter, ElementNode2 element)
        {
            if (element == null || counter.Style == CounterStyle.None)
                return string.Empty;

            Stack<int> values = new Stack<int>();
            ElementNode2 level = element;

            while (level != null)
            {
                if (level.cnt_dic != null && level.cnt_dic.ContainsKey(counter.Identifier))
                    values.Push(level.cnt_dic[counter.Identifier]);

                level = level.parent as ElementNode2;
            }

            // With no scope anywhere, the counter is reset to 0 on element. This leaves exactly
            // one value, so the final pop below always has something to take.
            if (values.Count == 0)
            {
                if (element.cnt_dic == null)
                    element.cnt_dic = new Dictionary<string, int>();

                element.cnt_dic[counter.Identifier] = 0;
                values.Push(0);
            }

            Number.NumberGenerator generator = CreateNumberGenerator(counter.Style);
            StringBuilder text = new StringBuilder();
            int value;

            // Every value except the last is followed by the separator. The last is popped on its
            // own, so no trailing separator is added.
            while (values.Count != 1)
            {
                value = values.Pop();

                try
                {
                    text.Append(generator.GetString(value - 1));
                }
                catch (InvalidOperationException)
                {
                    text.Append(value.ToString());
                }

                text.Append(counter.Separator);
            }

            value = values.Pop();

            try
            {
                text.Append(generator.GetString(value - 1));
            }
            catch (InvalidOperationException)
            {
                text.Append(value.ToString());
            }

            return text.ToString();
        }

        /// <summary>
        /// Maps a counter style to a number generator, with Decimal and DecimalLeadingZero sharing
        /// Number.Decimal. Styles not listed, None among them, throw ArgumentException, which is
        /// why every caller returns early on None.
        /// </summary>
        private static Number.NumberGenerator CreateNumberGenerator(CounterStyle style)
        {
            switch (style)
            {
                case CounterStyle.Armenian:
                    return new Number.AlphabetGenerator(1, string.Empty, string.Empty, "ԱԲԳԴԵԶԷԸԹԺ");
                case CounterStyle.Circle:
                    return new Number.SymbolGenerator(0, string.Empty, string.Empty, "○");
                case CounterStyle.Decimal:
                    return Number.Decimal;
                case CounterStyle.DecimalLeadingZero:
                    return Number.Decimal;
                case CounterStyle.Disc:
                    return new Number.SymbolGenerator(0, string.Empty, string.Empty, "●");
                case CounterStyle.Georgian:
                    return new Number.AlphabetGenerator(1, string.Empty, string.Empty, "აბგდევზჱთი");
                case CounterStyle.LowerGreek:
                    return new Number.LetterGenerator(1, string.Empty, string.Empty, "αβγδεζηθικλμνξοπρστυφχψω");
                case CounterStyle.LowerAlpha:
                case CounterStyle.LowerLatin:
                    return new Number.AlphabetGenerator(1, string.Empty, string.Empty, "abcdefghijklmnopqrstuvwxyz");
                case CounterStyle.LowerRoman:
                    return new Number.RomanGenerator(1, string.Empty, string.Empty, false);
                case CounterStyle.Square:
                    return new Number.SymbolGenerator(0, string.Empty, string.Empty, "■");
                case CounterStyle.UpperAlpha:
                case CounterStyle.UpperLatin:
                    return new Number.AlphabetGenerator(1, string.Empty, string.Empty, "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
                case CounterStyle.UpperRoman:
                    return new Number.RomanGenerator(1, string.Empty, string.Empty, true);
                default:
                    throw new ArgumentException("type");
            }
        }

        /// <summary>
        /// Applies counter-reset and then counter-increment for node. Each list holds name items
        /// (Type -2), and each name may be followed by an integer item (Type -3) that is consumed
        /// with it.
        /// </summary>
        private static void ApplyCounterAttributes(IXmlNode node)
        {
            ElementNode2 element = (ElementNode2)node;
            ListAttribute counters = node.Attributes.Get(CounterResetId) as ListAttribute;

            if (counters != null)
            {
                // For example, the items chapter, 5, section set chapter to 5 and section to 0 on
                // this element. These create new scopes that shadow any the ancestors hold.
                for (int i = 0; i < counters.Items.Count; i++)
                {
                    if (counters.Items[i].Type != -2)
                        continue;

                    int value = 0;
                    string counter = ((StringAttribute)counters.Items[i]).Value;

                    if (i + 1 < counters.Items.Count && counters.Items[i + 1].Type == -3)
                    {
                        value = ((IntegerAttribute)counters.Items[i + 1]).Value;
                        i++;
                    }

                    if (element.cnt_dic == null)
                        element.cnt_dic = new Dictionary<string, int>();

                    element.cnt_dic[counter] = value;
                }
            }

            // A display value of type 17 skips the increments but keeps the resets already made.
            BaseAttribute display = node.Attributes.Get(DisplayId);
            if (display != null && display.Type == 17)
                return;

            // Resets run first, so an element that both resets and increments the same name ends
            // at the reset value plus the increment.
            counters = node.Attributes.Get(CounterIncrementId) as ListAttribute;

            if (counters != null)
            {
                for (int i = 0; i < counters.Items.Count; i++)
                {
                    if (counters.Items[i].Type != -2)
                        continue;

                    // The default increment is 1. The nearest scope found from this element upward
                    // is incremented, so an ancestor holding item 3 and an increment of item 2
                    // becomes 5. With no scope, the element gets a new counter equal to the
                    // increment, as if it had been reset to 0 first.
                    int increment = 1;
                    string counter = ((StringAttribute)counters.Items[i]).Value;

                    if (i + 1 < counters.Items.Count && counters.Items[i + 1].Type == -3)
                    {
                        increment = ((IntegerAttribute)counters.Items[i + 1]).Value;
                        i++;
                    }

                    ElementNode2 level = element;
                    bool found = false;

                    while (level != null && !found)
                    {
                        if (level.cnt_dic != null && level.cnt_dic.ContainsKey(counter))
                        {
                            level.cnt_dic[counter] = level.cnt_dic[counter] + increment;
                            found = true;
                        }
                        else
                        {
                            level = level.parent as ElementNode2;
                        }
                    }

                    if (!found)
                    {
                        if (element.cnt_dic == null)
                            element.cnt_dic = new Dictionary<string, int>();

                        element.cnt_dic[counter] = increment;
                    }
                }
            }
        }

        /// <summary>
        /// Public entry that applies this element's own reset and increment lists.
        /// </summary>
        public void ApplyCounterAttributes()
        {
            ApplyCounterAttributes((IXmlNode)this);
        }
    }
}
