/*
 * Two keyword attributes for math layout. VerticalAlignAttribute reads a list of keywords (top,
 * bottom, center, baseline, axis) and stores the whole list on the node, defaulting to baseline.
 * OperatorFormAttribute reads a single keyword (prefix, infix, function-model) and defaults to
 * function-model. Text that fails to parse is reported as invalid in both cases.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	#region VerticalAlignAttribute
	public class VerticalAlignAttribute: CssValueParser
	{
		#region Declarations
		public const int Top = 1;
		public const int Bottom = 2;
		public const int Center = 3;
		public const int Baseline = 4;
		public const int Axis = 5;

		private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Top, "top",
			Bottom, "bottom",
			Center, "center",
			Baseline, "baseline",
			Axis, "axis");
		#endregion
		public VerticalAlignAttribute(Tag name, Tag scope): base(name, scope)
		{
		}

		#region IAttribute members
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// position starts at 0 and is advanced by ReadKeyedList past what it reads. The list
			// is stored on the node only when SkipWhitespace returns false from that position;
			// otherwise the value is reported invalid.
			int position = 0;
			ListAttribute list = ReadKeyedList(context, ref position, node, values);
			if (!context.SkipWhitespace(ref position))
			{
				node.Attributes[this] = list;
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}

		/// <summary>
		/// With no value given, the baseline entry from the map is the default.
		/// </summary>
		protected override IAttribute DefaultValue
		{
			get { return values["baseline"]; }
		}
		#endregion
	}
	#endregion
  #region OperatorFormAttribute
  /// <summary>
  /// Each keyword maps to its own type code, so prefix, infix and function-model can be told apart by Type.
  /// </summary>
  public class OperatorFormAttribute: CssValueParser
  {
    #region Declarations
    public const int Prefix = 1;
    public const int Infix = 2;
    public const int FunctionModel = 3;

    private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
      Prefix, "prefix",
      Infix, "infix",
      FunctionModel, "function-model");
    #endregion
    internal OperatorFormAttribute(Tag name, Tag scope)
      : base(name, scope)
    {
    }

    #region IAttribute Members

    public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
    {
      // Unlike VerticalAlignAttribute, only a single keyword is read, and TryReadKeyword handles
      // storing it.
      if (!TryReadKeyword(context, node, values))
        ReportInvalidValue(context, node, lineInfo, tree);
    }

    protected override IAttribute DefaultValue
    {
      get { return values["function-model"]; }
    }
    #endregion
  }
  #endregion
}
