using IResolveContext = Dalronia.Xml.IContext;
using n1B74Attribute = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class UrlSourceAttribute : n1B74Attribute
	{
		private Source source;
		public Source Source
		{
			get
			{
				return source;
			}
		}

		public static n1B74Attribute ParseUrl(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			if (value.StartsWith("url("))
			{
				// Drops "url(" and the final character, assumed to be ")".
				value = value.Substring(4, value.Length - 5);
			}
			// A leading single quote is removed together with the last character, without checking
			// that it is a quote.
			if (value.StartsWith("'"))
			{
				value = value.Substring(1, value.Length - 2);
			}
			if (value.StartsWith("\"") && value.EndsWith("\""))
			{
				value = value.Substring(1, value.Length - 2);
			}
			if (value.StartsWith("file:///"))
			{
				value = value.Remove(0, 8);
			}
			else if (value.StartsWith("file:"))
			{
				value = value.Remove(0, 5);
			}
			return new Dalronia.Xml.ElementTree.String(value);
		}

		/// <summary>
		/// Parses the value relative to the current source and records the current line and
		/// position.
		/// </summary>
		public static n1B74Attribute ParseSource(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			UrlSourceAttribute x = new UrlSourceAttribute();
			x.source = Source.Parse(value, factory.CurrentSource, factory.LineInfo.LineNumber, factory.LineInfo.LinePosition);
			return x;
		}

		#region Interface members

		int n1B74Attribute.Type
		{
			get
			{
				return -10;
			}
		}

		n1B74Attribute n1B74Attribute.Resolve(IResolveContext context)
		{
			return this;
		}

		LengthValue n1B74Attribute.ToLength(IResolveContext context, double reference)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue n1B74Attribute.ToLength(IResolveContext context, AttributeName reference)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue n1B74Attribute.ToLength(IResolveContext context, AttributeName reference, AttributeName name)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		double n1B74Attribute.GetAbsolute(IResolveContext context, AttributeName reference)
		{
			return Double.NaN;
		}

		bool n1B74Attribute.HasSameUnit(n1B74Attribute other)
		{
			return false;
		}
		#endregion
	}
}
