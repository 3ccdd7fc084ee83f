/*
 * Reads a maction element and keeps only the first child the element factory could build, exposing
 * it through Contents. The base constructor calls InitializeFields before ReadContent, so the
 * child list exists by the time ReadChildren runs.
 */
using System.Collections;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.MathML
{
  internal class ActionElement : MathElement
  {
    protected ArrayList children;

    public ActionElement(MathRoot root)
      : base(root)
    { }

    public ActionElement(MathRoot root, MathReader reader)
      : base(root, reader)
    { }

    protected override void ReadChildren(MathReader reader)
    {
      if (!reader.IsEmptyElement)
      {
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("maction"))
          {
            break;
          }

          if (reader.NodeType != XmlNodeType.Whitespace)
          {
            MathElement child = MathElement.CreateElement(reader, owner);
            // Each non-whitespace node before the closing maction tag goes to the factory, but
            // only the first non-null result is kept.
            if ((child != null) && (children.Count == 0))
            {
              children.Add(child);
            }
          }
        }
      }
    }

    public ArrayList Contents
    {
      get
      {
        return children;
      }
    }

    protected override void InitializeFields()
    {
      base.InitializeFields();
      n2BE9 = ActionKind;
      children = new ArrayList();
    }
  }
}
