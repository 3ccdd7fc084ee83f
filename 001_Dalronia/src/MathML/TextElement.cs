/*
 * Parses an mtext element: BindFields sets its token kind to 4, and ReadSuffix reads its text
 * content up to the closing mtext tag through the shared ReadText helper.
 */
using Dalronia.Xml;
using Dalronia.Core;
using Dalronia.MathML;


namespace Dalronia.MathML
{
	using System.Drawing.Text;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Summary description for MTEXT.
	/// </summary>
	internal class TextElement : AttributeHelper
	{
		public TextElement(MathMlParser parser) : base(parser)
		{
		}

		public TextElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			ReadText(reader, "mtext");
		}

		protected override void BindFields()
		{
			base.BindFields();
			tokenKind = 4;
		}
	}
}
