using System.Xml;
using Dalronia.Drawing;
using Dalronia.Components;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Layout.Attributes;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;

namespace Dalronia.Layout.Attributes
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	/// <summary>
	/// Внутренний класс point2D.
	/// </summary>
	internal class LengthPairAttribute : AttributeNode
	{
		/// <summary>
		/// Значение, подставляемое вместо пропущенной координаты.
		/// </summary>
		private NumericAttribute defaultValue;

		/// <summary>
		/// Создает экземпляр класса LengthPairAttribute с заданными параметрами.
		/// </summary>
		/// <param name="defaultValue">Значение, подставляемое вместо пропущенной координаты.</param>
		internal LengthPairAttribute(Tag namespaceTag, Tag nameTag, NumericAttribute defaultValue) :
			base(namespaceTag, nameTag)
		{
			this.defaultValue = defaultValue;
		}
		/// <summary>
		/// Создает экземпляр класса LengthPairAttribute с заданными параметрами.
		/// </summary>
		/// <param name="namespaceTag">Пространство имен тэгов.</param>
		/// <param name="nameTag">Имя атрибута.</param>
		internal LengthPairAttribute(Tag namespaceTag, Tag nameTag) :
			base(namespaceTag, nameTag)
		{
			this.defaultValue = new LengthValue(0);
		}

		private LengthPair ReadPair(ParseContext source, ref int position)
		{
			int cPos = position;
			NumericAttribute x = ReadLength(source, ref position);
			// A missing x before a comma takes the default value, so ",5" reads as (default, 5).
			if (x == null && source.SkipSeparator(',', ref position))
			{
				x = this.defaultValue;
			}
			else
			{
				source.SkipOptionalSeparator(',', ref position);
			}

			NumericAttribute y = ReadLength(source, ref position);
			// A missing y at the end of the input takes the default; any text left after y rewinds
			// the position and fails the pair.
			if (y == null && !source.SkipWhitespace(ref position))
			{
				y = defaultValue;
			}
			else if (source.SkipWhitespace(ref position))
			{
				position = cPos;
				return null;
			}
			return new LengthPair(x,y);
		}

		public override void Parse(ParseContext source, Dalronia.Xml.IXmlNode owner, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			int position = 0;
			LengthPair pair = ReadPair(source, ref position);
			// An unreadable pair is reported and nothing is stored on the owner.
			if (pair == null)
			{
				ReportInvalidValue(source, owner, lineInfo, tree);
				return;
			}
			owner.Attributes[this] = pair;
		}
	}
}
