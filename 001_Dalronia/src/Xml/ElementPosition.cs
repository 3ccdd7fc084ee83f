using System.Xml;
using System.Runtime.Serialization.Formatters.Soap;
using System.EnterpriseServices;

namespace Dalronia.Xml
{
	internal class ElementPosition
	{
		/// <summary>
		/// Gives "in &lt;name..&gt; at line L position P" when line information exists, otherwise
		/// just "in &lt;name..&gt;". The element must not be null.
		/// </summary>
		public static ElementPosition Create( IXmlElement element, IXmlLineInfo lineInfo )
		{
			if( lineInfo != null )
			{
				if( lineInfo.HasLineInfo() )
				{
					return new ElementPosition( "in <" + element.Name.Name + "..> at line " + ( lineInfo.LineNumber ) + " position " + ( lineInfo.LinePosition ) );
				}				
			}
			return new ElementPosition( "in <" + element.Name.Name + "..>" );
		}
		
		protected ElementPosition( string source )
		{
			Source = source;
		}
		
		public override string ToString()
		{
			return  Source;
		}

		protected string Source;
	}
}
