/*
 * Turns alignment keywords into XmlEnum codes and later maps those codes, given a writing
 * orientation, to the Start, Center or End codes or passes them through. Parse and
 * ParseWithRelative differ only in that the second also accepts "relative" as code 9; both keep
 * any other text as a String value instead of warning. MapAlignmentCode resolves left, right,
 * inside and outside. MapAlignmentCodeFallback first checks for the relative code and then
 * delegates to MapAlignmentCode.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using Dalronia.Xml.ElementTree;
using Dalronia.Core;
using System.Xml.Schema;

namespace Dalronia.Xml.FO.Attributes
{
	class AlignmentParser2
	{
		public const byte Start = 1;
		public const byte Center = 2;
		public const byte End = 3;
		public const byte Justify = 4;
		public const byte Inside = 5;
		public const byte Outside = 6;
		public const byte Left = 7;
		public const byte Right = 8;
		public const byte Relative = 9;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "start":
					return new XmlEnum(1);
				case "center":
					return new XmlEnum(2);
				case "end":
					return new XmlEnum(3);
				case "justify":
					return new XmlEnum(4);
				case "inside":
					return new XmlEnum(5);
				case "outside":
					return new XmlEnum(6);
				case "left":
					return new XmlEnum(7);
				case "right":
					return new XmlEnum(8);
			}
			return new Dalronia.Xml.ElementTree.String(value);
		}

		public static IAttributeValue ParseWithRelative(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "start":
					return new XmlEnum(1);
				case "center":
					return new XmlEnum(2);
				case "end":
					return new XmlEnum(3);
				case "justify":
					return new XmlEnum(4);
				case "inside":
					return new XmlEnum(5);
				case "outside":
					return new XmlEnum(6);
				case "left":
					return new XmlEnum(7);
				case "right":
					return new XmlEnum(8);
				case "relative":
					return new XmlEnum(9);
			}
			return new Dalronia.Xml.ElementTree.String(value);
		}

		/// <summary>
		/// Left and right depend on orientation.StartDirection. With Right2, right gives 3 and left
		/// gives 1; with Left2 the two swap; any other direction gives 2 for both. Inside and
		/// outside follow insideIsStart: inside with true gives 1 and with false gives 3. Every
		/// other type, including 4 and 9, is returned unchanged, and a null attribute gives 1.
		/// </summary>
		public static int MapAlignmentCode(IAttributeValue attribute, Dalronia.Core.Orientation orientation, bool insideIsStart)
		{
			if (attribute != null)
			{
				switch (attribute.Type)
				{
					case Right:
						switch (orientation.StartDirection)
						{
							case Dalronia.Core.FlowDirection.Right2:
								return 3;
							case Dalronia.Core.FlowDirection.Left2:
								return 1;
							default:
								return 2;
						}
					case Left:
						switch (orientation.StartDirection)
						{
							case Dalronia.Core.FlowDirection.Right2:
								return 1;
							case Dalronia.Core.FlowDirection.Left2:
								return 3;
							default:
								return 2;
						}
					case Inside:
						if (insideIsStart)
						{
							return 1;
						}
						return 3;
					case Outside:
						if (insideIsStart)
						{
							return 3;
						}
						return 1;
					default:
						return attribute.Type;
				}
			}
			return 1;
		}

		/// <summary>
		/// When alignment holds code 9, the second attribute is mapped instead and a result of 4
		/// becomes 1, so relative plus justify yields 1. Otherwise alignment itself is mapped.
		/// </summary>
		public static int MapAlignmentCodeFallback(IAttributeValue alignment, IAttributeValue attribute, Dalronia.Core.Orientation orientation, bool insideIsStart)
		{
			if (alignment != null && alignment.Type == 9)
			{
				int code = MapAlignmentCode(attribute, orientation, insideIsStart);
				return (code == 4) ? 1 : code;
			}
			else
			{
				return MapAlignmentCode(alignment, orientation, insideIsStart);
			}
		}
	}
}
