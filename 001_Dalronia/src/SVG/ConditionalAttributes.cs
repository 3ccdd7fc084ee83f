/*
 * Holds an element's three conditional-processing attributes as string attributes. The fields are
 * internal so other code in the assembly can fill them, and the properties only return them.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class ConditionalAttributes
	{
		//required
		internal Dalronia.Xml.StringAttribute requiredFeatures;

		internal Dalronia.Xml.StringAttribute requiredExtensions;
		internal Dalronia.Xml.StringAttribute systemLanguage;
		
		public Dalronia.Xml.StringAttribute SystemLanguage 
		{
			get{return this.systemLanguage;}
		}
		public Dalronia.Xml.StringAttribute RequiredFeatures
		{
			get{return this.requiredFeatures;}
		}
		public Dalronia.Xml.StringAttribute RequiredExtensions
		{
			get{return this.requiredExtensions;}
		}
	}
}
