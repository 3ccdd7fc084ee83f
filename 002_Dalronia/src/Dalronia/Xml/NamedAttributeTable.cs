/*
 * Keyword table mapping names to AttributeValue objects. Add builds the value from id and name,
 * stores it under the name, and returns it so the caller can keep a reference.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	namespace Collections
	{
	using PropertyValue = Dalronia.Xml.IAttribute;
		public class NamedAttributeTable : StringKeyDictionary<PropertyValue>
		{
			public NamedAttributeTable()
				: base(7, true)
			{
			}
			public PropertyValue Add(string name, int id)
			{
				PropertyValue value = new AttributeValue(id, name);
				Add(name, value);
				return value;
			}
		}
	}
}
