/*
 * Declares an empty class with no members or behavior.
 */
namespace Dalronia.Drawing.Layout
{
	public class ShapeBase
	{
	}
}
