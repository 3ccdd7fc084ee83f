/*
 * Holds the shared Inherit marker, an enumeration value with code 0.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class Values
	{
		public static readonly IAttributeValue Inherit = new XmlEnum( 0 );
		
		public Values()
		{	
		}
	}

}
