/*
 * Declares a single query: whether a glyph exists for a given character code.
 */
namespace Dalronia.Drawing.Text
{
	internal interface ICharacterSupport
	{
		bool HasGlyph(int code);
	}
}
