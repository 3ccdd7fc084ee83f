/*
 * Turns the text of position-related attributes into attribute values. Parse maps four keywords to
 * an XmlEnum holding one of the byte constants, or to the shared Inherit value, and on anything
 * else it warns through the factory and returns null. ParseOffsetPosition instead fills the
 * absolute-position and relative-position entries of the attribute store, writing each entry only
 * while it is still empty, and returns null.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Formatting;

namespace Dalronia.Xml.FO.Attributes
{
	class PositionAttributes
	{
		/// <summary>
		/// Codes stored in the XmlEnum values that Parse returns; ParseOffsetPosition reuses them
		/// for the absolute-position entry.
		/// </summary>
		public const byte Auto = 1;
		public const byte Absolute = 2;
		public const byte Fixed = 3;
		/// <summary>
		/// One shared value, returned for "inherit" instead of a new object on each call.
		/// </summary>
		public static readonly IAttributeValue Inherit = Values.Inherit;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore attributes, string value)
		{
			// Matching is exact and case-sensitive, so "Auto" or " auto" takes the warning path.
			switch (value)
			{
				case "auto":
					return new XmlEnum(Auto);
				case "absolute":
					return new XmlEnum(Absolute);
        case "fixed":
          return new XmlEnum(Fixed);
				case "inherit":
					return Inherit;
			}

			// Unknown text produces a warning located by element, attribute name and the factory's
			// current line info, and the attribute gets no value.
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value :" + value);
			return null;
		}

		public static IAttributeValue ParseOffsetPosition(AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
				case "inherit":
				{
          // Each entry is written only while it is still null, so whichever attribute or call
          // filled it first keeps its value; for example, "absolute" after "relative" leaves Auto
          // and 2 in place.
          if (attributes[XslFoSchema.AbsolutePositionAttribute] == null)
          {
            attributes[XslFoSchema.AbsolutePositionAttribute] = new XmlEnum(0);
          }
          if (attributes[XslFoSchema.RelativePositionAttribute] == null)
          {
            attributes[XslFoSchema.RelativePositionAttribute] = new XmlEnum(0);
          }

				  break;
				}
				case "static":
				{
          if (attributes[XslFoSchema.AbsolutePositionAttribute] == null)
          {
            attributes[XslFoSchema.AbsolutePositionAttribute] = new XmlEnum(Auto);
          }
          if (attributes[XslFoSchema.RelativePositionAttribute] == null)
          {
            attributes[XslFoSchema.RelativePositionAttribute] = new XmlEnum(1);
          }

          break;
				}
				case "relative":
				{
          if (attributes[XslFoSchema.AbsolutePositionAttribute] == null)
          {
            attributes[XslFoSchema.AbsolutePositionAttribute] = new XmlEnum(Auto);
          }
          if (attributes[XslFoSchema.RelativePositionAttribute] == null)
          {
            attributes[XslFoSchema.RelativePositionAttribute] = new XmlEnum(2);
          }
          break;
				}
				case "absolute":
				{
          if (attributes[XslFoSchema.AbsolutePositionAttribute] == null)
          {
            attributes[XslFoSchema.AbsolutePositionAttribute] = new XmlEnum(Absolute);
          }
          if (attributes[XslFoSchema.RelativePositionAttribute] == null)
          {
            attributes[XslFoSchema.RelativePositionAttribute] = new XmlEnum(1);
          }
          break;
				}
				case "fixed":
				{
          if (attributes[XslFoSchema.AbsolutePositionAttribute] == null)
          {
            attributes[XslFoSchema.AbsolutePositionAttribute] = new XmlEnum(Fixed);
          }
          if (attributes[XslFoSchema.RelativePositionAttribute] == null)
          {
            attributes[XslFoSchema.RelativePositionAttribute] = new XmlEnum(1);
          }

          break;
				}
				default:
				{
					factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value :" + value);
					return null;
				}
			}

			// Recognized keywords also end here with null, because the result lives only in the
			// two store entries.
			return null;
		}
	}
}
