/*
 * Parses an id value, stores it on its element, and registers that element in the nearest
 * enclosing IdElement's map under "#" plus the value.
 */
using System.Xml;

using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Dalronia.Xml;
using Dalronia.Xml.ValueParsers;
using Dalronia.Xml.Elements;

namespace Dalronia.Xml.Core.Attributes
{
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
	/// <summary>
	/// IdAttribute
	/// </summary>
	internal class IdAttribute : StyleAttributeBase
	{
		//--------------------
		internal IdAttribute( Tag tag , Tag tag_1 ):base(tag,tag_1)
		{ }
		//--------------------
		public override void Parse( ParseContext sb , ElementScope e , IXmlLineInfo info , ErrorSink errors )
		{
			// The whole parse context text becomes the id, unchanged.
			Dalronia.Xml.ValueParsers.StringAttribute attribute = new Dalronia.Xml.ValueParsers.StringAttribute( sb.ToString() );
			e.Attributes[ this ] = attribute;

			// The search starts at the element itself, so an IdElement with an id registers in its
			// own map.
			ElementScope element = e;
			// For example, value "main" is stored under "#main", and a later duplicate replaces
			// the earlier entry.
			while( !(element is Dalronia.Xml.Elements.IdElement) )
				element = element.Parent;
			( element as Dalronia.Xml.Elements.IdElement ).IdMap[ "#" + attribute.Value ] = (IElement)e;
		}
		//--------------------
	}
}
