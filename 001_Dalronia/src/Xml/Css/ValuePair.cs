/*
 * Holds two values as one IXmlValue that prints as X and Y joined by a comma with no space, and
 * reports type code -9.
 */
namespace Dalronia.XML.Css
{
	using System;
	using System.Text;

	internal class ValuePair : IXmlValue
	{
		public readonly IXmlValue X;
		public readonly IXmlValue Y;

		public ValuePair(IXmlValue x, IXmlValue y)
		{
			X	=	x;
			Y	=	y;
		}

		public override string ToString()
		{
			StringBuilder v = new StringBuilder();
			
			v.Append( X.ToString() );
			v.Append( ',' );
			v.Append( Y.ToString() );
			
			return	v.ToString();
		}

		public int Type
		{ 
			get { return -9; } 
		}
	}
}
