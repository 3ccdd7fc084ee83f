/*
 * Base for handlers that process one element, given the renderer and shape context.
 */
namespace Dalronia.Diagrams.Shapes
{
    abstract class ElementProcessor
    {
		public abstract void Process(
			ShapeRenderer convertor,
			ShapeContext pp);

		protected ElementProcessor()
		{
		}
    }
}
