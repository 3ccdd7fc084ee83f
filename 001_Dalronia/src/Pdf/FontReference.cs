/*
 * Names a font together with an optional container object, and renders both as readable text.
 */
namespace Dalronia.Pdf
{
  internal class FontReference
  {
    private object container;
    private string fontName;

    public static FontReference Create(string fontName, object container)
    {
      FontReference reference = new FontReference();
      reference.fontName = fontName;
      reference.container = container;
      return reference;
    }

    public override string ToString()
    {
      // Without a container, only the font name is shown.
      if (container != null)
        return "font " + fontName + " in " + container.ToString();
      return "font " + fontName;
    }
  }
}
