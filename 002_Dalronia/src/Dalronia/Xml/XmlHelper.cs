/*
 * Declares an internal class whose only member is a public parameterless constructor.
 */
namespace Dalronia.Xml
{
	internal class XmlHelper
	{
		public XmlHelper()
		{
		}
	}
}
