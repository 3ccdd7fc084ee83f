/*
 * Parses a VML dash style into a list of percentage values or the keyword any. The initial value
 * is the any keyword, and the value is inherited. Parse stores a list only when every character of
 * the input was read.
 */
using System;
using System.Xml;

using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeItem = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// For VML dashStyle attribute
	/// </summary>
	public class WildcardAttribute : AttributeBase
	{
		public const int MatchNone = 0;
		public const int MatchAny = 1;

		/// <summary>
		/// Keywords of the attribute.
		/// </summary>
		private readonly StringKeyDictionary<AttributeItem> keywords = AttributeFactory.CreateAttributeMap(1,"any");

		/// <summary>
		/// Create instance.
		/// </summary>
		/// <param name="nameTag">Parent name of tags.</param>
		/// <param name="namespaceTag">Namespace of tags.</param>
		internal WildcardAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
			this.InitialValue = this.keywords["any"];
			IsInherited = true;
		}

		/// <summary>
		/// Parse attribute.
		/// </summary>
		/// <param name="owner">Owner.</param>
		/// <param name="source">String to parse.</param>
		public override void Parse(ParseContext source, IXmlNode owner, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInherit(source,owner))
			{
				ListAttribute list = new ListAttribute();
				int position = 0;
				while (position < source.Length)
				{
					AttributeItem item;
					// Each item is tried as a percentage first and only then as a keyword from the
					// table.
					if ((item = CssValueParser.ReadPercentage(source, ref position, owner)) == null)
					{
						item = CssValueParser.ReadTableValue(source, ref position, owner, keywords);
					}

					if (item == null)
					{
						// The first unreadable item ends the loop with position short of the end,
						// and that case is reported as invalid below.
						break;
					}

					list.Items.Add(item);
				}
				
				// An empty string reads no items and is also reported as invalid, and the owner's
				// attributes are not changed here.
				if (position == source.Length && list.Items.Count > 0)
				{
					owner.Attributes[this] = list;
					return;
				}
				ReportInvalidValue(source, owner, lineInfo, tree);
			}
		}
	}
}
