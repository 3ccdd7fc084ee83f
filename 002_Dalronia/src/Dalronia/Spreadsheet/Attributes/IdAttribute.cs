/*
 * Reads an id attribute as one string value and, when valid, stores it on the node and maps it to
 * that node in the parse context's id table.
 */
using Dalronia.n192F;
using System.Drawing.Design;
using Dalronia.n0863;
using Dalronia.Reporting.Design;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	internal class IdAttribute : EnumAttributeBase
	{
		public IdAttribute() 
		{
		}
		
		internal IdAttribute(Tag parent, Tag child)
			: base(parent, child)
		{
		}
		
		public override void Parse (ParserContext cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext parseContext)
		{
			int i = 0;
			// The string parse advances i, so the trailing check below resumes where the value
			// ended.
			Dalronia.Xml.ValueParsers.StringAttribute val = Dalronia.Xml.Attributes.AttributeDefinition.ParseStringValue (cursor, ref i, node);
			
			// A missing value or extra text leaves the node unchanged and unregistered.
			if ((val != null) && !cursor.HasTrailingData(ref i))
			{
				node.Attributes[this] = val;
				
				parseContext.IdTable[val.Value] = node;
			}
		}
	}
}
