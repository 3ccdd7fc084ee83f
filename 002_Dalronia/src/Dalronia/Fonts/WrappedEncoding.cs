/*
 * An identity encoding over a post table: a character code and its glyph index are the same
 * number, names come from the post table, and IsEmpty reports when no post table was given.
 */
using System.Text;

namespace Dalronia.Fonts
{
	internal class WrappedEncoding : Encoding
	{
		PostTable postTable = null;
		int codePage;

		public WrappedEncoding(PostTable postTable, int codePage)
		{
			this.postTable = postTable;
			this.codePage = codePage;
		}

		public override string GetName(int glyphIndex)
		{
			return postTable.GetName(glyphIndex);
		}

		public override int GetGlyphIndex(string name)
		{
			return postTable.IndexOfName(name);
		}

		public override int GetGlyphIndex(int code)
		{
			return code;
		}

		public override int GetCharCode(int glyphIndex)
		{
			return glyphIndex;
		}

		public bool IsEmpty
		{
			get { return postTable == null; }
		}

		public override int CodePage
		{
			get { return codePage; }
		}
	}
}
