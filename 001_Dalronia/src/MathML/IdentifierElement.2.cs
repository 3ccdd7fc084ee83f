/*
 * Reads mi content as a token of kind 1; a one-character identifier whose font style is still the
 * default is made italic.
 */
namespace Dalronia.MathML
{
	using Dalronia;
	using Dalronia.Xml;

	internal class IdentifierElement : TokenElement
	{
		public IdentifierElement(MathRoot doc) : base(doc)
		{
		}

		public IdentifierElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadChildren(MathReader reader)
		{
			ReadContent(reader, "mi");
			if (text.Length == 1 && FontStyle.IsDefault)
			{
				FontStyle = new FontStyleAttribute(owner, "italic");
			}
		}

		protected override void InitializeFields()
		{
			base.InitializeFields();
			tokenKind = 1;
		}
	}
}
