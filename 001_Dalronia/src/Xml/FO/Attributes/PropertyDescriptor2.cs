/*
 * Holds an immutable description of one formatting property: an element-tree attribute factory, a
 * default value, and whether the property is inherited. All three are set once in the constructor
 * and are only read back through properties. The nested AttributeFactory delegate describes a
 * function that builds an attribute value from an element.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class PropertyDescriptor2
	{
		public delegate IAttributeValue AttributeFactory( IXmlElement element );

		private Dalronia.Xml.ElementTree.AttributeFactory name;
		private object defaultValue;
		private bool inherited;

		public PropertyDescriptor2( Dalronia.Xml.ElementTree.AttributeFactory name, object defaultValue, bool inherited )
		{
			this.name = name;
			this.defaultValue = defaultValue;
			this.inherited  = inherited;
		}

		public Dalronia.Xml.ElementTree.AttributeFactory Definition
		{
			get
			{
				return this.name;
			}
		}
		public object Default
		{
			get
			{
				return this.defaultValue;
			}
		}

		public bool Inherited
		{
			get
			{
				return this.inherited ;
			}
		}
	
	}

}
