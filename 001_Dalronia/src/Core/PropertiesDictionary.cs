/*
 * Wraps a given owner object; Factory returns a new wrapper around it on each call.
 */
namespace Dalronia.Core
{
	class PropertiesDictionary : PdfWrapper
	{
		internal static readonly string DictKeyName = "Properties";
		
		public PropertiesDictionary(PdfDirectObject owner) : base(owner){}
		
		internal static PdfWrapper Factory(PdfDirectObject owner)
		{
			return new PropertiesDictionary(owner);
		}
	}

}
