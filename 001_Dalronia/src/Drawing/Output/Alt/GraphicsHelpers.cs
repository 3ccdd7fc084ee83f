/*
 * Holds static Initialize and Finish hooks that do nothing.
 */
namespace Dalronia.Drawing.Output.Alt
{
	internal class GraphicsHelpers
	{
		public static void Initialize()
		{
		}

		public static void Finish()
		{
		}

		public GraphicsHelpers()
		{
		}
	}
}
