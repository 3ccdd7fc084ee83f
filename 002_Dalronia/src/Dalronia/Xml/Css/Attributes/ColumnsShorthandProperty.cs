/*
 * Parses a two-part columns shorthand, trying two sub-readers in either order over one shared
 * position in the text. Unless the value is inherit, it stores both results as a two-item list on
 * the node.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
	using IAttributeReader = Dalronia.Xml.Css.CompoundReader;
   public class ColumnsShorthandProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      private readonly IAttributeReader[] readers;

      /// <summary>
      /// The array is kept as passed, not copied. Parse reads entries 0 and 1, so it needs at least
      /// two readers.
      /// </summary>
      internal ColumnsShorthandProperty(Tag elementTag, Tag attributeTag, params IAttributeReader[] readers) : base(elementTag, attributeTag)
      {
         this.readers = readers;
      }

      public override void Parse(ParseContext context,
         IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo,
         XmlTree aparms)
      {
         if (TryReadInherit(context, node))
         {
            return;
         }

         int index = 0;
         int lastIndex = -1;
         Dalronia.Xml.Attributes.ListAttribute values =
            new Dalronia.Xml.Attributes.ListAttribute(2, context);
         CssValue first =
            readers[0].Read(context, ref index, ref lastIndex, node);
         CssValue second =
            readers[1].Read(context, ref index, ref lastIndex, node);
         // If reader 0 found nothing at the start, reader 1 has read first, and reader 0 gets a
         // second try at the next position. This lets the two parts appear in either order.
         if (first == null)
         {
            first =
               readers[0].Read(context, ref index, ref lastIndex, node);
         }
         if (first == null || second == null)
         {
            ReportInvalidValue(context, node, lineInfo, aparms);
            return;
         }
         // A second result of type -3 is placed first in the list, so the list order then differs
         // from the text order.
         if (second.Type == -3)
         {
            values.Items[0] = second;
            values.Items[1] = first;
         }
         else
         {
            values.Items[0] = first;
            values.Items[1] = second;
         }
         // The list is stored only when SkipWhitespace returns false after both parts; a true
         // result is reported as invalid.
         if (!context.SkipWhitespace(ref index))
         {
            node.Attributes[this] = values;
         }
         else
         {
            ReportInvalidValue(context, node, lineInfo, aparms);
         }
      }
   }
}
