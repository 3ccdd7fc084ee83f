/*
 * Maps the side keywords to the Bottom, Left, Right and Top codes and checks an attribute value
 * against them. It reports an error when no keyword can be read.
 */
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    /// <summary>
    /// Represents the side attribute specification.
    /// </summary>
    public class SideAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Bottom side.
        /// </summary>
        public const int Bottom = 0;
        /// <summary>
        /// Left side.
        /// </summary>
        public const int Left = 1;
        /// <summary>
        /// Right side.
        /// </summary>
        public const int Right = 2;
        /// <summary>
        /// Top side.
        /// </summary>
        public const int Top = 3;

        /// <summary>
        /// The codes and keywords alternate in this array, and each code must equal its constant
        /// above; for example "r" pairs with 2, which is Right.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
            new object[] {
				0, "b",
				1, "l",
				2, "r",
				3, "t"
			});

        /// <summary>
        /// The constructor is internal, so only this assembly can create instances.
        /// </summary>
        internal SideAttribute(Tag tag, Tag element) : base(tag, element) {}

        public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
        {
            // If TryReadKeyword returns false, the node goes to ReportInvalidValue; this method
            // does nothing else.
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
