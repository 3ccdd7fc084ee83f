/*
 * Lists the kinds of COS object a PDF reader tells apart, operators included.
 */
namespace Dalronia.PDF.Input.CosLevel
{
	internal enum CosType
	{
		Array,

		Boolean,

		Dictionary,

		Number,

		Stream,

		String,

		Name,

		Null,

		Reference,

		Operator,
	}
}
