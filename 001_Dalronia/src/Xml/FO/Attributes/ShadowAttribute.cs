/*
 * Parses a shadow list into a CompositeExpression of ShadowAttribute items, each holding a color,
 * x and y offsets and an optional blur in four slots named by its own table. Parse reads tokens
 * with the shared expression reader, checks each token's kind, and advances one position through
 * the string. Any malformed shadow discards the whole list with a warning. inherit and none (code
 * 1) are returned before any tokenizing.
 */
using CompoundAttribute = Dalronia.Xml.ElementTree.CompoundAttribute;
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ValueResolver = Dalronia.Xml.AttributeParser;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Core;
using System.Xml.Schema;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class ShadowAttribute : CompoundAttribute
	{
		#region Static members
		static AttributeNameTable nameTable = new AttributeNameTable();
		public static readonly AttributeName XOffset = nameTable["x-offset"];
		public static readonly AttributeName YOffset = nameTable["y-offset"];
		public static readonly AttributeName Color = nameTable["color"];
		public static readonly AttributeName Blur = nameTable["blur"];
		#endregion

		public const byte None = 1;

		public ShadowAttribute()
		{
			items = new IAttributeValue[4];
		}

		#region IAttributeCollection Members
		public override AttributeNameTable PropertyNames
		{
			get
			{
				return nameTable;
			}
		}
		#endregion

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			int position = 0;
			IAttributeValue token = null;
			bool failed = false;
			ArrayList shadows = new ArrayList();
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "none":
					return new XmlEnum(1);
			}
			token = null;
			while (position < value.Length)
			{
				// A token left over from the previous shadow's optional blur read is reused here
				// as this shadow's color instead of reading a new one.
				if (token == null)
				{
					token = ValueResolver.ReadExpression(ref value, ref position, factory.Resolver, factory.NameTable, false);
				}
				if (token == null)
				{
					failed = true;
					break;
				}
				ShadowAttribute x = new ShadowAttribute();
				switch (token.Type)
				{
					// A color token is kept as it is and a name is passed to ResolveColor; any
					// other kind leaves the color unset, which fails the check below.
					case ObjectKind.Color:
						x[Color] = token;
						break;
					case ObjectKind.Name:
						x[Color] = ValueResolver.ResolveColor(name, element, factory, attributes, token.ToString());
						break;
				}
				if (x[Color] == null || x[Color].Type != ObjectKind.Color)
				{
					failed = true;
					break;
				}
				token = ValueResolver.ReadExpression(ref value, ref position, factory.Resolver, factory.NameTable, false);
				if (token == null || token.Type != ObjectKind.Length)
				{
					failed = true;
					break;
				}
				x[XOffset] = token;
				token = ValueResolver.ReadExpression(ref value, ref position, factory.Resolver, factory.NameTable, false);
				if (token == null || token.Type != ObjectKind.Length)
				{
					failed = true;
					break;
				}
				x[YOffset] = token;
				// The optional fourth read is kept only when it is a length; any other token is
				// carried into the next loop turn as the next shadow's color.
				token = ValueResolver.ReadExpression(ref value, ref position, factory.Resolver, factory.NameTable);
				if (token != null)
				{
					if (token.Type == ObjectKind.Length)
					{
						x[Blur] = token;
						token = null;
					}
				}
				// A comma is skipped only when no token is pending, so a carried token starts the
				// next shadow without one.
				if (token == null && position < value.Length && value[position] == ',')
				{
					++position;
				}
				shadows.Add(x);
			}
			
			if (failed) 
			{
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
			
			// An empty value skips the loop and yields a CompositeExpression with no items,
			// without a warning.
			IAttributeValue[] result = new IAttributeValue[shadows.Count];
			shadows.CopyTo(result);
			return new CompositeExpression(result);
		}
	}
}
