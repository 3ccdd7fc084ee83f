/*
 * A ValueList whose text form joins its items with semicolons instead of commas.
 */
using System.Collections;
using System.Text;

namespace Dalronia.XML.Shapes
{
	internal class SemicolonList : ValueList
	{
		public SemicolonList(ICollection elements)
		{
			this.Elements = new ArrayList(elements);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();

			int i = 0;
			// A separator follows every item but the last, so items a, b, c give "a;b;c".
			for (; i < Items.Count - 1; i++)
			{
				stringBuilder.Append(Items[i].ToString());
				stringBuilder.Append(';');
			}

			if (Items.Count > 0)
				stringBuilder.Append(Items[i].ToString());
			return stringBuilder.ToString();
		}
	}
}
