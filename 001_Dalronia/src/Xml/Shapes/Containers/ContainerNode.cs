/*
 * A ShapeContext subtype that adds no members of its own.
 */
using Dalronia.XML.Geometry;

namespace Dalronia.XML.Shapes.Containers
{
	internal class ContainerNode : ShapeContext
	{
		public ContainerNode()
		{
		}
	}
}
