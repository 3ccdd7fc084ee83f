/*
 * Reads a title element by advancing the reader to its closing tag, keeping none of the text. The
 * contents list starts empty in Initialize, and ReadAttributes adds nothing to it. The accessors
 * and ToString report whatever entries that list holds.
 */
namespace Dalronia.SVG
{
  using System;
  using System.Xml;
  using System.Collections;
  using Dalronia.Xml;

  internal class SvgTitle : SvgElementBase
  {
    private ArrayList contents;

    public SvgTitle(SvgElement document) : base(document)
    {
    }
    public SvgTitle(SvgElement document, XmlReader reader) : base(document, reader)
    {
    }
    public SvgTitle(SvgElement document, XmlReader reader, string name) : base(document, reader, name)
    {
    }

    protected override void ReadAttributes(XmlReader reader)
    {
      // A different element name records an error through Document.AddError, but reading continues
      // as if the element were a title.
      if (!reader.LocalName.Equals("title")) {
        Document.AddError("svg:title is called incorrectly");
      }

      if (!reader.IsEmptyElement) {
        // Stops at the closing title tag or when the reader runs out; text and nested nodes are
        // read past and dropped.
        while (reader.Read() && (reader.NodeType !=
          XmlNodeType.EndElement || !reader.LocalName.Equals("title"))){
          if (XmlNodeType.CDATA == reader.NodeType ||
            XmlNodeType.Text == reader.NodeType){
            if (reader.NodeType == XmlNodeType.EndElement &&
              reader.LocalName.Equals("title")) {
              return;
            }
          }

          switch (reader.LocalName) {
            default:
              break;
          }
        }
      }
    }

    /// <summary>
    /// Checks for null before counting, while ContentCount, GetEnumerator and GetContent use the
    /// list directly.
    /// </summary>
    public bool HasContents()
    {
      return contents != null && 0 != ContentCount();
    }

    public IEnumerator GetEnumerator()
    {
      return contents.GetEnumerator();
    }

    public int ContentCount()
    {
      return contents.Count;
    }

    public SvgElementBase GetContent(int position)
    {
      // Casts the entry, so every stored item must be an SvgElementBase.
      return (SvgElementBase)contents[position];
    }

    protected override void Initialize()
    {
      ElementTypeCode = 2;
      contents = new ArrayList();
    }

    public override string ToString()
    {
      // Text form: a dashed line, a header, the entry count or Empty, then each entry's text
      // prefixed by its index.
      string result = "";
      result += "\n";
      for (int i = 0; i < 40; i ++) {
        result += "-";
      }
      result += "\n";

      result += "\nObj: svg:title.\nNest:";
      if (HasContents()) {
        result += "contents(" + ContentCount() + ")\n";
      }
      else {
        result += "Empty\n";
      }

      for (int index = 0; index < ContentCount(); index ++) {
        result += "\n" + index.ToString() + GetContent(index).ToString();
      }
      return result;
    }
  }
}
