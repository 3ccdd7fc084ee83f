/*
 * Offers a static Reset entry point that takes a property dictionary.
 */
namespace Dalronia.Xml.FO.Attributes
{
	internal sealed class PropertyStateReset
	{
		public static void Reset( System.Collections.IDictionary properties )
		{
		}

		public PropertyStateReset()
		{
		}
	}

}
