using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
  /// <summary>
  /// Accepts a single number or the keyword inherit or normal. Any accepted value then sets flag
  /// bit 4 on the node. A node without a value takes its parent's.
  /// </summary>
  public class DisplayModeAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
    public const int Inherit = 0;
    public const int Normal = 1;

    private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(
      0, "inherit",
      1, "normal");

		public DisplayModeAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag) {
		}

		public override bool Inherited {
			get { return true; }
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
      // The number is tried first, so the keywords are read only when it fails.
      if (!TryReadLength(context, node) && !TryReadKeyword(context, node, values)) {
				ReportInvalidValue(context, node, lineInfo, tree);
        // An invalid value returns before the flag is set.
        return;
      }

      ApplyFlags(node);
		}

    public override void ApplyFlags(IXmlNode node) {
      // OR keeps any flags already set on Depth.
      node.Depth |= 4;
		}
  }
}
