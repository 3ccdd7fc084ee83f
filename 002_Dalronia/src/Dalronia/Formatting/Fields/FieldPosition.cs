/*
 * Names four positions in a field: begin, separator, end and result.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Formatting;
using Dalronia.Formatting.Fields;
using Dalronia.Numbering;

namespace Dalronia.Formatting.Fields
{
	internal enum FieldPosition
	{
		Begin,
		Separator,
		End,
		Result
	}
}
