/*
 * Parses layout attribute text into attribute values. Each Parse reads a keyword through a string
 * lookup built by AttributeKey.CreateLookup and requires that nothing but whitespace follows it.
 * The value is then stored in element.Attributes under this attribute; anything else goes to
 * ThrowException. AlignmentAttribute also accepts a keyword followed by a unit value and stores
 * the two together as an AttributeWrapper.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using TextCursor = Dalronia.Xml.ParseContext;
   #region Attribute values
   class AlignmentAttribute : AttributeBase
   {
      /// <summary>
      /// These constants match the numbers paired with keywords in _values, and TableBox compares
      /// alignment Types against them.
      /// </summary>
      public const int Top = 1;
      public const int Bottom = 2;
      public const int Center = 3;
      public const int Baseline = 4;
      public const int Axis = 5;

      private readonly StringKeyDictionary<AttributeValue> _values = AttributeKey.CreateLookup(new object[]
       {
          1, "top",
          2, "bottom",
          3, "center",
          4, "baseline",
          5, "axis"
       });

      public AlignmentAttribute() { }
      public AlignmentAttribute(Tag name, Tag defaultValue) : base(name, defaultValue) { }

      protected override AttributeValue DefaultValue
      {
         // When no value is given, alignment falls back to axis.
         get { return _values["axis"];  }
      }

      public override void Parse(TextCursor cursor, XmlNode element, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
      {
         // i is the shared read position, and each parse step and SkipWhitespace advance it
         // through the ref.
         int i = 0;
         AttributeValue attrtype = ParseLocation(cursor, ref i, element, _values);
         if (attrtype == null)
         {
            ThrowException(cursor, element, lineInfo, context); //Unknown attribute's value
            return;
         }
         // A false result from SkipWhitespace is taken as nothing left, so the keyword alone
         // becomes the value.
         if (cursor.SkipWhitespace(ref i) == false)
         {
            element.Attributes[this] = attrtype;
            return;
         }

         // A keyword followed by a unit, such as "baseline 2", is kept as a two-item wrapper: item
         // 0 is the keyword and item 1 the unit value, which is the order TableBox reads.
         AttributeWrapper attrwr = new AttributeWrapper(2);
         attrwr.Items.Add(attrtype);
         AttributeValue inttype = ParseUnitValue(cursor, ref i, element);
         if (inttype == null)
         {
            ThrowException(cursor, element, lineInfo, context); //Unknown attribute's value
            return;
         }
         attrwr.Items.Add(inttype);
         if (cursor.SkipWhitespace(ref i) == false)
         {
            element.Attributes[this] = attrwr;
            return;
         }
         // Any third token is rejected.
         ThrowException(cursor, element, lineInfo, context); //Unknown attribute's value
      }

   }

   class BooleanAttribute : AttributeBase
   {
      public const int False = 1;
      public const int True = 2;

      private readonly StringKeyDictionary<AttributeValue> _values = AttributeKey.CreateLookup(1, "false", 2, "true");

      public BooleanAttribute() : base() { }
      public BooleanAttribute(Tag name, Tag defaultValue) : base(name, defaultValue) { }

      public override void Parse(TextCursor cursor, XmlNode element, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
      {
         int i = 0;
         // Only a single known keyword is accepted; a null result and trailing text both fall
         // through to the error.
         AttributeWrapper attrtype = ParseCount(cursor, ref i, element, _values);
         if (attrtype != null && cursor.SkipWhitespace(ref i) == false)
         {
            element.Attributes[this] = attrtype;
            return;
         }
         ThrowException(cursor, element, lineInfo, context); //Unknown attribute's value
      }
   }
   #endregion
}
