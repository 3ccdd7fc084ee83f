/*
 * An empty public class with no members or behavior.
 */
namespace Dalronia.Xml {
	public class XmlSupport {

	}
}
