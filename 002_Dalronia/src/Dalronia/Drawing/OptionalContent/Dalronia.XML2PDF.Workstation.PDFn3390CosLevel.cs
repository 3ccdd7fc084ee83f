namespace Dalronia.PDF.n3390.CosLevel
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
