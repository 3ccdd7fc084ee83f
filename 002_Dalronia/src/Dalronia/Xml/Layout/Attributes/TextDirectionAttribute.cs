/*
 * Parses a text-direction attribute from a fixed keyword set only: inherit plus sixteen direction
 * names, each mapped to the int constant with the matching name. The initial value is lr-tb and
 * the attribute is marked inherited. Any text that is not one of the keywords is reported as
 * invalid rather than stored.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.Attributes
{
	public class TextDirectionAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int LrTb = 1;
		public const int RlTb = 2;
		public const int TbRl = 3;
		public const int TbLr = 4;
		public const int BtLr = 5;
		public const int BtRl = 6;
		public const int LrBt = 7;
		public const int RlBt = 8;
		public const int LrAlternatingRlBt = 9;
		public const int LrAlternatingRlTb = 10;
		public const int LrInvertingRlBt = 11;
		public const int LrInvertingRlTb = 12;
		public const int TbLrInLrPairs = 13;
		public const int Lr = 14;
		public const int Rl = 15;
		public const int Tb = 16;

		/// <summary>
		/// Each number equals the constant with the matching name, for example 3 for tb-rl and
		/// TbRl. The numbers are written separately from the constants, so changing one side does
		/// not change the other.
		/// </summary>
		readonly StringKeyDictionary<IAttribute> values = 
			AttributeFactory.CreateAttributeMap(
				0, "inherit",
				1, "lr-tb",
				2, "rl-tb",
				3, "tb-rl",
				4, "tb-lr",
				5, "bt-lr",
				6, "bt-rl",
				7, "lr-bt",
				8, "rl-bt",
				9, "lr-alternating-rl-bt",
				10, "lr-alternating-rl-tb",
				11, "lr-inverting-rl-bt",
				12, "lr-inverting-rl-tb",
				13, "tb-lr-in-lr-pairs",
				14, "lr",
				15, "rl",
				16, "tb");

		internal TextDirectionAttribute(Tag tag, Tag owner)
			: base(tag, owner)
		{
			InitialValue = values["lr-tb"];
			// Inherited is set only for this attribute among those shown here.
			Inherited = true;
		}

		public override void Parse(ParseContext text, IXmlNode context, IXmlLineInfo info, XmlTree source)
		{
			if (TryReadKeyword(text, context, values))
				return;

			ReportInvalidValue(text, context, info, source);
		}
	}
}
