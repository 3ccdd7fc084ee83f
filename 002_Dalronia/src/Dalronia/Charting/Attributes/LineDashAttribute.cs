/*
 * Turns a line dash value into a list of numbers that alternate dash and gap lengths, which Parse
 * stores on the node with this attribute as the key. A value is either a preset keyword, each
 * expanded to a fixed pattern, or a run of numbers each preceded by a comma. The list is stored
 * only when the whole input has been consumed; otherwise the value is reported as invalid and
 * nothing is stored.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Charting.Attributes
{
	/// <summary>Parses a line dash attribute: a preset dash name or a list of dash lengths.</summary>
	internal class LineDashAttribute : ParsedAttribute
	{
		/// <summary>
		/// The keyword codes start at 51 and rise by one, so Solid through LongDashDotDot are 51 to
		/// 57. Parse compares the matched value's Type against these codes.
		/// </summary>
		internal const int Solid = 51;
		internal const int Dot = Solid + 1;
		internal const int Dash = Dot + 1;
		internal const int DashDot = Dash + 1;
		internal const int LongDash = DashDot + 1;
		internal const int LongDashDot = LongDash + 1;
		internal const int LongDashDotDot = LongDashDot + 1;

		/// <summary>
		/// Pairs each code with its keyword text. The switch in Parse reads the code back from the
		/// Type of the value that ReadKeyedValue returns.
		/// </summary>
		readonly Dalronia.Collections.KeywordMap<Dalronia.Xml.ValueAttribute> keywords = Dalronia.Xml.AttributeName.CreateKeywordMap(new object[]{
			Solid, "solid", 
			Dot, "dot", 
			Dash, "dash", 
			DashDot, "dashDot", 
			LongDash, "longDash",
			LongDashDot, "longDashDot", 
			LongDashDotDot, "longDashDotDot", });

		public LineDashAttribute() { }
		internal LineDashAttribute(Tag tag, Tag parentTag) : base(tag, parentTag) { }
        /// <summary>Parses a preset dash name or a list of dash lengths, each preceded by a comma.</summary>
        /// <remarks>Input that is left unparsed is reported.</remarks>
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			int pos = 0;
			ValueAttribute v;
			Dalronia.Xml.Attributes.ListAttribute result = new Dalronia.Xml.Attributes.ListAttribute();
			// A keyword match is tried first, and the input is read as a number list only if no
			// keyword matches. So one value cannot mix a keyword with numbers.
			if ((v = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadKeyedValue(context, ref pos, node, keywords)) != null)
            {
                // Each preset expands to lengths in dash, gap order; for example, dashDot gives
                // 4,3,1,3: a dash of 4, a gap of 3, a dot of 1 and a gap of 3. Solid has no case,
                // so it leaves the list empty.
                switch (v.Type)
                {
                    case Dot:
                        {
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(1));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            break;
                        }
                    case Dash:
                        {
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(4));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            break;
                        }
                    case DashDot:
                        {
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(4));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(1));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            break;
                        }
                    case LongDash:
                        {
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(8));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            break;
                        }
                    case LongDashDot:
                        {
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(8));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(1));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            break;
                        }
                    case LongDashDotDot:
                        {
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(8));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(1));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(1));
                            result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(3));
                            break;
                        }
                }
            }
            else
            {
                // A number is read only after TrySkipChar consumes a comma, so ,2,1 gives the list
                // 2,1. The loop ends when no comma follows or when the text after a comma is not a
                // number. Any text left at that point is caught by the check below.
                while (context.TrySkipChar(',', ref pos))
                {
                    Dalronia.Xml.Attributes.NumericAttribute a = ReadNumberValue(context, ref pos, node);
                    v = a;
                    if (v == null)
                        break;
                    result.Items.Add(v);
                }
            }
            // Trailing input makes the whole value invalid, whether it came from a keyword or a
            // number list. Input read to its end is stored even if the list is empty.
            if (!context.HasMoreInput(ref pos))
            {
                node.Attributes[this] = result;
                return;
            }
            ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
