/*
 * TextShape adds nothing to ShapeContext, and its public constructor forwards all three arguments
 * to the base.
 */
namespace Dalronia.XML.Geometry
{
	internal class TextShape : ShapeContext
	{
		private TextShape()
		{
		}

		public TextShape(AttributeName name, ParseContext namespaceURI, PropertyParser localName) : base(name, namespaceURI, localName)
		{
		}
	}
}
