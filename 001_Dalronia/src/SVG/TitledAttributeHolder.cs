/*
 * Pairs a title string attribute with a description held as an AttributeTypeAttribute, both
 * exposed read-only.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class TitledAttributeHolder
	{
		#region member vars
		internal Dalronia.Xml.StringAttribute title;
		internal AttributeTypeAttribute description;
		#endregion		

		#region propertys
		public Dalronia.Xml.StringAttribute Title
		{
			get{return this.title;}
		}
		public AttributeTypeAttribute Description
		{
			get{return this.description;}
		}
		#endregion

	}
}
