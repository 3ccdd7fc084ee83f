/*
 * Reads an SVG metadata element: core attributes are parsed, and everything between the opening
 * and closing metadata tags is read past and discarded. The children list and its accessors
 * support a text dump through ToString. No code here adds to that list, so after parsing it is
 * empty.
 */
using System;
using System.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.SVG
{
   #region MetadataElement
   internal class MetadataElement : SvgElementBase
   {
      private CoreAttributes core = null;
      private ArrayList children = null;
      public MetadataElement(SvgElement document) : base(document)
      {}
      public MetadataElement(SvgElement document, XmlReader reader) : base(document, reader)
      {}
      public MetadataElement(SvgElement document, XmlReader reader, string name) : base(document, reader, name)
      {}
      /// <summary>
      /// A misnamed element is logged as a document error and still parsed.
      /// </summary>
      protected override void ReadAttributes(XmlReader reader)
      {
         if (!(reader.LocalName.Equals("metadata")))
            Document.AddError("svg:metadata is called incorrectly");

         if (reader.HasAttributes)
         {
            Document.renderer.ReadCoreAttributes(core);
            reader.MoveToElement();
         }
         // Consumes nodes until an end tag named metadata and leaves the reader on it. Nothing in
         // between is kept.
         if (false == reader.IsEmptyElement)
         {
            while (reader.Read())
            {
               if (reader.NodeType == XmlNodeType.EndElement)
                  if (reader.LocalName.Equals("metadata"))
                     break;
            }
         }
      }
      /// <summary>
      /// Returns false for a missing list as well as for an empty one.
      /// </summary>
      public bool HasChildren()
      {
         if (children != null)
         {
            if (0 != ChildCount())
               return true;
            else
               return false;
         }
         else
            return false;
      }
      /// <summary>
      /// EnumerateChildren, ChildCount and GetChild use the list directly, so they rely on
      /// Initialize having created it.
      /// </summary>
      public IEnumerator EnumerateChildren()
      {
         return children.GetEnumerator();
      }
      public int ChildCount()
      {
         return children.Count;
      }
      public SvgElementBase GetChild(int position)
      {
         return (SvgElementBase)this.children[position];
      }
      protected override void Initialize()
      {
         ElementTypeCode = 4;
         children = new ArrayList();
         core = new CoreAttributes();
      }
      /// <summary>
      /// Builds a line of 40 dashes, then either contents(n) or Empty, then each child's text after
      /// a newline and its index. For example, with two children the output ends with "contents(2)"
      /// and entries prefixed 0 and 1.
      /// </summary>
      public override string ToString()
      {
         string res = "";
         res = res + "\n";
         for (int i = 0; i < 40; i++)
         {
            res = res + "-";
         }
         res = res + "\n";
         res = res + "\nObj: svg:metadata.\nNest:";
         if (HasChildren())
         {
            res = res + "contents(" + ChildCount().ToString() + ")\n";
         }
         else
         {
            res = res + "Empty\n";
         }
         for (int i = 0; i < ChildCount(); i++)
         {
            res = res + "\n" + i.ToString() + GetChild(i).ToString();
         }
         return res;
      }
   }
   #endregion
}
