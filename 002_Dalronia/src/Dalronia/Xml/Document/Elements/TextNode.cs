using System;
using System.Collections.Generic;

namespace Dalronia.Xml.Document.Elements
{
  /// <summary>
  /// Leaf holding literal text; on output only the text itself is written, never an element.
  /// </summary>
  class TextNode: FoElement
  {
    public TextNode(QualifiedName name, IXmlNode parent, XmlTree tree, string content, bool isWhitespace)
      : base(name, parent, tree)
    {
      this.content = content;
      this.isWhitespace = isWhitespace;
    }

    #region IXmlElement Members

    public override void WriteTo(System.Xml.XmlWriter writer, System.Collections.Generic.IDictionary<string, string> prefixes)
    {
      writer.WriteString(content);
    }

    #endregion
    #region object Overriding
    public override string ToString()
    {
      // Whitespace-only nodes print as a marker so they show up in debugging views.
      return isWhitespace ? "#wsp" : String.Format("#Text: {0}", content);
    }
    #endregion
    internal readonly string content;
    internal readonly bool isWhitespace;

    /// <summary>The text (content) under the name the FO formatter reads it by.</summary>
    public string Text
    {
      get { return content; }
    }

    /// <summary>Whether the node holds white space only (isWhitespace), as the FO formatter reads it.</summary>
    public bool IsWhiteSpace
    {
      get { return isWhitespace; }
    }
  }

}
