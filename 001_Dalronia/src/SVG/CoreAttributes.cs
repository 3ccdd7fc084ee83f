/*
 * Groups an element's core attributes: id, class and xml:space each as its own attribute object,
 * and language as a URL attribute. The internal fields are filled directly, and the properties are
 * read-only.
 */
namespace Dalronia.SVG 
{
	using Dalronia.Xml;

	internal class CoreAttributes
	{
		#region member vars
		internal Dalronia.Xml.StringAttribute		id;
		internal Dalronia.Xml.UrlAttribute		language;
		internal Dalronia.Xml.StringAttribute			className;
		internal XmlSpaceAttribute		xmlSpace;
		#endregion

		#region propertys
		public Dalronia.Xml.StringAttribute Id 
		{
			get{return this.id;}
		}
		public Dalronia.Xml.UrlAttribute Language
		{
			get{return this.language;}
		}
		public Dalronia.Xml.StringAttribute ClassName
		{
			get{return this.className;}
		}
		public XmlSpaceAttribute XmlSpace 
		{
			get{return this.xmlSpace;}
		}
		#endregion
	}
}
