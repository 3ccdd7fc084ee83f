/*
 * Declares a property whose text is read only as a length value, with no keyword list. The mode
 * passed to the base combines the baseline-shift and margins flags.
 */
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	public class BaselineShiftAttribute : ValueListProperty
	{
		public BaselineShiftAttribute(Tag tag, Tag relatedTag)
			: base(tag, relatedTag, false, KeywordMode.BaselineShift | KeywordMode.Margins)
		{
		}

		protected internal override bool Read(ParseContext source, ref int position, ref int end, bool important, ElementNode element, out IAttribute value)
		{
			return ReadLengthValue(source, ref position, ref end, important, out value);
		}
	}
}
