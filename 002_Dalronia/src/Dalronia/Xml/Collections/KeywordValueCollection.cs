/*
 * A string-keyed attribute table whose Add wraps a keyword and its code in an attribute value,
 * stores it under the keyword and returns it.
 */
namespace Dalronia.Xml.Collections
{
	public class KeywordValueCollection : Dalronia.Collections.StringKeyDictionary<IAttribute>
	{
		public KeywordValueCollection() : base(7, true) { }

		public IAttribute Add(string keyword, int code)
		{
			IAttribute value = new Dalronia.Xml.Attributes.AttributeValue(code, keyword);
			Add(keyword, value);
			return value;
		}
	}
}
