/*
 * Sixteen byte-sized codes numbered by declaration order, Restore = 0 through Stroke = 15, so
 * inserting or moving one renumbers every member after it.
 */
namespace Dalronia.PDF.Input
{
	internal enum CosFlags : byte
	{
		Restore,

		Save,

		Concat,

		LineWidth,

		LineCap,

		LineJoin,

		MiterLimit,

		Dash,

		Intent,

		Flatness,

		GraphicsState,

		Matrix,

		Clip,

		Setup,

		Fill,

		Stroke,
	}
}
