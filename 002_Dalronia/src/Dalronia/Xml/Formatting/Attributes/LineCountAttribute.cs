using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Formatting.Attributes
{
    /// <summary>
    /// Default is the number 1; only a bare number is accepted, with no keyword or unit.
    /// </summary>
    internal class LineCountAttribute : AttributeBase
    {
        public LineCountAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = new NumberAttribute(1);
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadNumberOnly(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
