using n1B74Attribute = Dalronia.Xml.FO.IAttributeValue;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class Values
	{
		/// <summary>
		/// A shared marker for inherit, using enum code 0.
		/// </summary>
		public static readonly n1B74Attribute Inherit = new XmlEnum( 0 );
		
		public Values()
		{	
		}
	}

}
