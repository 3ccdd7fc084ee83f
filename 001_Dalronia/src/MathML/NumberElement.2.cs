/*
 * Reads mn content as a token of kind 2, taking text and entities through ReadContent with no
 * further changes.
 */
namespace Dalronia.MathML
{
	using Dalronia;
	using Dalronia.Xml;

	internal class NumberElement : TokenElement
	{
		public NumberElement(MathRoot doc) : base(doc)
		{
		}

		public NumberElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadChildren(MathReader reader)
		{
			ReadContent(reader, "mn");
		}

		protected override void InitializeFields()
		{
			base.InitializeFields();
			tokenKind = 2;
		}
	}
}
