namespace Dalronia.Xml.Collections
{
	using n1CE3Attribute = Dalronia.Xml.IAttribute;
	public class KeywordValueCollection : Dalronia.Collections.StringKeyDictionary<n1CE3Attribute>
	{
		/// <summary>
		/// Arguments are passed through to StringKeyDictionary; their meaning is set there.
		/// </summary>
		public KeywordValueCollection() : base(7, true) { }

		public n1CE3Attribute Add(string keyword, int code)
		{
			// Builds the value once, so every match of a keyword returns the same instance.
			n1CE3Attribute value = new Dalronia.Xml.Attributes.AttributeValue(code, keyword);
			Add(keyword, value);
			return value;
		}
	}
}
