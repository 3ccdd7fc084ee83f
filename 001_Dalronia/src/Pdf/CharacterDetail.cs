/*
 * Pairs a character with a FontReference so the two can be described together as text, for example
 * "x in font F1".
 */
namespace Dalronia.Pdf
{
  internal class CharacterDetail
  {
    private FontReference font;
    private char character;

    /// <summary>
    /// The font reference is created here from the name and container, so ToString always has one.
    /// </summary>
    public static CharacterDetail Create(char character, string fontName, object container)
    {
      CharacterDetail detail = new CharacterDetail();
      detail.character = character;
      detail.font = FontReference.Create(fontName, container);
      return detail;
    }

    public override string ToString()
    {
      return character.ToString() + " in " + font.ToString();
    }
  }
}
