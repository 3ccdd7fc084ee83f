/*
 * Reads a location in two ways. ParseUrl strips url(), quote and file: wrappers and returns the
 * remaining text as a plain String. ParseSource builds a Source from the text, the factory's
 * current source and its line position, and wraps it in this class. As a value this class has type
 * -10 and NaN lengths, and Resolve returns the value itself.
 */
using IResolveContext = Dalronia.Xml.IContext;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class UrlSourceAttribute : IAttributeValue
	{
		private Source source;
		public Source Source
		{
			get
			{
				return source;
			}
		}

		public static IAttributeValue ParseUrl(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			if (value.StartsWith("url("))
			{
				value = value.Substring(4, value.Length - 5);
			}
			// A leading single quote removes the first and last characters, while double quotes
			// are removed only when both ends hold one.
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

		public static IAttributeValue ParseSource(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			UrlSourceAttribute x = new UrlSourceAttribute();
			x.source = Source.Parse(value, factory.CurrentSource, factory.LineInfo.LineNumber, factory.LineInfo.LinePosition);
			return x;
		}

		#region Interface members

		int IAttributeValue.Type
		{
			get
			{
				return -10;
			}
		}

		IAttributeValue IAttributeValue.Resolve(IResolveContext context)
		{
			return this;
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, double reference)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference, AttributeName name)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		double IAttributeValue.GetAbsolute(IResolveContext context, AttributeName reference)
		{
			return Double.NaN;
		}

		bool IAttributeValue.HasSameUnit(IAttributeValue other)
		{
			return false;
		}
		#endregion
	}
}
