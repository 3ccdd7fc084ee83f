/*
 * Passes the whole text to GraphicsPathAttribute.Parse from position 0 and stores the resulting
 * list on the node; when that returns null, the text goes to n34C3 instead.
 */
using Dalronia.Layout.TextPaths;

namespace Dalronia.Shapes.Attributes
{
	internal class PathListParser : ShapeAttributeParser
	{
		public PathListParser()
		{
		}

		internal PathListParser(Tag name, Tag owner)
			: base(name, owner)
		{
		}

		public override void Parse(TokenReader text, Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			int position = 0;
			Dalronia.Xml.Attributes.n4079Attribute paths;
			if ((paths = GraphicsPathAttribute.Parse(text, ref position)) != null)
			{
				node.Attributes[this] = paths;
			}
			else
			{
				this.n34C3(text, node, lineInfo, context);
			}
		}
	}
}
