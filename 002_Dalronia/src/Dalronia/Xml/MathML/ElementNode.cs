/*
 * ElementNode is a MathML element. It holds its name, parent, tree content, attributes, children
 * and source position, all captured in the constructor. WriteTo writes the element to an
 * XmlWriter, including its attributes, and then recurses into its children. It uses a map from
 * namespace name to prefix. Three attribute parsers follow. One takes the affix keywords. One
 * accepts only a number and has a default set by its creator. The last reads a list of lengths or
 * namedspace keywords and defaults to 0.8 em.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.MathMl
{
	using ValueWriter = Dalronia.TextBuilder;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    public class ElementNode: IXmlNode
    {
        /// <summary>
        /// Static, so every instance shares one schema. Nothing in this class assigns it.
        /// </summary>
        public static MathMlSchema Schema;
        private readonly QualifiedName name;
        private int depth;
        private readonly AttributeCollection2 attributes;
        private readonly IList<IXmlNode> children;
        private readonly IXmlNode parent;
        private readonly XmlTree content;
        private readonly int lineNumber;
        private readonly int linePosition;

        internal ElementNode(QualifiedName name, IXmlNode parent, XmlTree content)
        {
            this.name = name;
            this.parent = parent;
            this.content = content;
            this.attributes = new AttributeCollection2(this);
            this.children = new List<IXmlNode>();

            // Both positions are -1 when the content carries no line information.
            if (content.HasLineInfo())
            {
                this.lineNumber = content.LineNumber;
                this.linePosition = content.LinePosition;
            }
            else this.lineNumber = this.linePosition = -1;

        }
        public QualifiedName Name { get { return this.name; } }

        public int Flags { get; set; }

        public int Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        public AttributeCollection2 Attributes { get { return this.attributes; } }

        public IList<IXmlNode> Children { get { return this.children; } }

        /// <summary>
        /// Gets parent.
        /// </summary>
        public IXmlNode Parent { get { return this.parent; } }

        /// <summary>
        /// Gets logical parent.
        /// </summary>
        public virtual IXmlNode NextSibling { get { return this.parent; } }

        public XmlTree Content { get { return this.content; } }

        /// <summary>
        /// Gets line number in the source document.
        /// </summary>
        public int LineNumber { get { return this.lineNumber; } }

        /// <summary>
        /// Gets line position in the source document.
        /// </summary>
        public int LinePosition { get { return this.linePosition; } }

        public virtual void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes)
        {
            string namespaceUri;
            // The value found in prefixes is passed to WriteStartElement as the prefix argument.
            // The prefix is empty when the name has no namespace or the namespace is not in the
            // map.
            if (this.name.Namespace == null || !prefixes.TryGetValue(this.name.Namespace.Name, out namespaceUri)) namespaceUri = "";

            // A name with no namespace passes a null namespace URI.
            writer.WriteStartElement(namespaceUri, this.name.LocalName.Name, this.name.Namespace == null ? null : this.name.Namespace.Name);

            // Each attribute value is rendered to text through a ValueWriter before it is written.
            foreach (KeyValuePair<AttributeFactory, AttributeValue> pair in this.attributes)
            {
                var value = new ValueWriter();
                pair.Value.ToString(value);

                if (pair.Key.Namespace != null && pair.Key.Namespace.Length > 0)
                {
                    // An attribute whose namespace is not in prefixes is not written at all.
                    if (prefixes.TryGetValue(pair.Key.Namespace.Name, out namespaceUri)) writer.WriteAttributeString(namespaceUri, pair.Key.LocalName.Name, pair.Key.Namespace.Name, value.ToString());
                }
                else
                    writer.WriteAttributeString(pair.Key.LocalName.Name, value.ToString());
            }
            // Children are written depth-first before the closing tag.
            foreach (var child in children) child.WriteTo(writer, prefixes);
            writer.WriteEndElement();
        }

        public ElementEventKind EventKind { get { return ElementEventKind.Element2; } }
    }
}

namespace Dalronia.Xml.Layout.MathAttributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    public class AffixAttribute : CssValueParser
    {
        public const int Prefix = 1;
        public const int Infix = 2;
        public const int Postfix = 3;

        /// <summary>
        /// Maps prefix to 1, infix to 2 and postfix to 3; no other text is accepted.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(Prefix, "prefix", Infix, "infix", Postfix, "postfix");

        internal AffixAttribute(Tag localName, Tag namespaceName): base(localName, namespaceName) { }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!this.TryReadKeyword(context, node, this.keywords)) this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class DefaultLengthAttribute : CssValueParser
    {
        /// <summary>
        /// Supplied by the creator and returned through DefaultValue.
        /// </summary>
        private readonly LengthValue defaultValue;

        internal DefaultLengthAttribute(Tag localName, Tag namespaceName, LengthValue defaultValue)
            : base(localName, namespaceName)
        {
            this.defaultValue = defaultValue;
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!this.TryReadNumberOnly(context, node)) this.ReportInvalidValue(context, node, lineInfo, tree);
        }

        protected override AttributeValue DefaultValue
        {
            get { return this.defaultValue; }
        }
    }
    
    public class NamedSpaceAttribute: CssValueParser
    {
        public const int NamedSpace = 1;
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(NamedSpace, "namedspace");
        /// <summary>
        /// A length of 0.8 em, returned through DefaultValue.
        /// </summary>
        private readonly LengthValue defaultValue = new LengthValue(0.8, AttributeKind.Em);

        internal NamedSpaceAttribute(Tag localName, Tag namespaceName)
            : base(localName, namespaceName)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            var position = 0;
            var items = new ListAttribute(10);
            // Each pass reads a length, or failing that a namedspace keyword, and adds it to the
            // list. The loop stops at the end of the input or at the first token that is neither.
            while (position < context.Length)
            {
                var value = this.ReadLength(context, ref position);
                AttributeValue attribute = value;

                if (value == null)
                {
                    if ((attribute = CssValueParser.ReadTableValue(context, ref position, node, this.keywords)) == null)
                        break;
                }

                items.Items.Add(attribute);
            }

            // The list is stored on the node only when SkipWhitespace returns false at the stop
            // position. Otherwise the value is reported as invalid and nothing is stored.
            if (!context.SkipWhitespace(ref position))
            {
                // The node's attribute is keyed by this parser instance.
                node.Attributes[this] = items;
            }
            else
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }

        protected override AttributeValue DefaultValue
        {
            get { return this.defaultValue; }
        }
    }
}
