/*
 * Defines an element built only through its static factory; Configure reads four attributes,
 * passes them in two pairs to AttributePairWriter calls, then sets n8107 to a fixed PaintStyle
 * value.
 */
using Dalronia.Drawing;

namespace Dalronia.Xml.Elements
{
	using IElementContext = Dalronia.Xml.QualifiedName;
	using INodeInfo = Dalronia.Xml.IXmlNode;
	using IElementSettings = Dalronia.Xml.XmlTree;
	internal class DrawingElement : ElementBase
	{
		/// <summary>
		/// Private, so Create is the only way to obtain an instance.
		/// </summary>
		private DrawingElement(IElementContext context, INodeInfo node, IElementSettings settings)
			: base(context, node, settings)
		{
		}

		internal static IElement Create(IElementContext context, INodeInfo node, IElementSettings settings)
		{
			return new DrawingElement(context, node, settings);
		}

		public override void Configure()
		{
			AttributePairWriter.n1F36(Get(AttributeNames.n0785), Get(AttributeNames.n0F7C));
			AttributePairWriter.n1F34(Get(AttributeNames.n0786), Get(AttributeNames.n0770));
			n8107 = PaintStyle.n2296;
		}
	}
}
