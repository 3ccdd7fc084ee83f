/*
 * Parses an alignment value written inside braces, picking among left, right, center and
 * decimalpoint, and stores it in the element's attributes keyed by this definition. Parse checks
 * for the braces around the n3FB7 result, and any mismatch goes to n23AB.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementContext = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
  internal class AlignmentAttribute : AttributeDefinition
  {
    public const int Left = 1;
    public const int Right = 2;
    public const int Center = 3;
    public const int DecimalPoint = 4;

    readonly n2FA0Attribute defaultValue;

    /// <summary>
    /// Pairs each numeric constant with its keyword; the constructor looks entries up by keyword.
    /// </summary>
    readonly ChoiceCollection<IAttribute> choices = DictionaryBuilder.n23A9(
      Left, "left",
      Right, "right",
      Center, "center",
      DecimalPoint, "decimalpoint"
    );

    public AlignmentAttribute()
      : base()
    {
    }

    public AlignmentAttribute(Tag start, Tag end)
      : base(start, end)
    {
      // Only this constructor builds the default, Left holding the "left" choice; after the
      // parameterless constructor DefaultValue is null.
      defaultValue = new n2FA0Attribute(Left);
      defaultValue.Items.Add(choices["left"]);
    }

    public override void Parse(CharCursor position, ElementContext element, IXmlLineInfo lineInfo, ErrorSink info)
    {
      int index = 0;
      position.n2318(ref index);
      if (position[index] != '{')
      {
        n23AB(position, element, lineInfo, info);
        return;
      }
      index++;
      n2FA0Attribute varietyAttribute = n3FB7(position, ref index, element, choices);
      position.n2318(ref index);
      if (position[index] != '}')
      {
        n23AB(position, element, lineInfo, info);
        return;
      }
      index++;
      // The value is stored only when a choice was read and this final n2318 call returns false;
      // otherwise n23AB handles it like a brace mismatch.
      if (varietyAttribute != null && !position.n2318(ref index))
      {
        element.Attributes[this] = varietyAttribute;
        return;
      }
      n23AB(position, element, lineInfo, info);
    }

    protected override IAttribute DefaultValue
    {
      get { return defaultValue; }
    }
  }
}
