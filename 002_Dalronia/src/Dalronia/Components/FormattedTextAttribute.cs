/*
 * Builds the text of a numbered-list label from the current level's template, n85BC, replacing
 * each %N with the counter of level N as rendered by that level's n311E. The result is cached in
 * text.
 */
using Dalronia.Xml;
using Dalronia.Document.Styling;

namespace Dalronia.Components
{
	internal class FormattedTextAttribute : TextNode
	{
		public FormattedTextAttribute(QualifiedName context, IXmlNode owner, XmlTree tree, string text, TextRunContainer.CharClass charClass) : base(context, owner, tree, text, charClass)
		{
		}

		public FormattedTextAttribute(int listId, int level, ListStyle listStyle, n72A5 counters, QualifiedName context, IXmlNode owner, XmlTree tree, string text, TextRunContainer.CharClass charClass) : base(context, owner, tree, text, charClass)
		{
			this.listId = listId;
			this.level = level;
			this.listStyle = listStyle;
			this.counters = counters;
			Format();
		}

		public void Format()
		{
			if (this.listStyle[this.level] == null)
			{
				this.text = "";
				return;
			}
			string text = this.listStyle[this.level].n85BC;
			string[] array = new string[this.level + 1];
			for (int i = 0; i < this.level + 1; i++)
			{
				// Counters are zero-based, hence the + 1. Every level is rendered with its own
				// n311E, and a missing level or null n311E leaves that entry empty.
				array[i] = ((this.listStyle[i] != null && this.listStyle[i].n311E != null) ? this.listStyle[i].n311E.GetString(this.counters[i] + 1) : "");
			}
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			int j = 0;
			while (j < text.Length)
			{
				if (text[j] != '%')
				{
					stringBuilder.Append(text[j]);
				}
				else
				{
					System.Text.StringBuilder stringBuilder2 = new System.Text.StringBuilder();
					// Every digit after a % is collected, so multi-digit markers such as %12 work.
					// N must be between 1 and level + 1. A % followed by no digit passes an empty
					// string to int.Parse, which throws a FormatException.
					while (j + 1 < text.Length && char.IsNumber(text[j + 1]))
					{
						stringBuilder2.Append(text[j + 1]);
						j++;
					}
					// With template "%1.%2.", level 1, counters 0 and 2, and renderers that output
					// digits, the result is "1.3.".
					stringBuilder.Append(array[int.Parse(stringBuilder2.ToString()) - 1]);
				}
				j++;
			}
			this.text = stringBuilder.ToString();
		}

		public override string Text
		{
			get
			{
				// A cached empty result counts as unformatted, so a level with no style runs
				// Format again on every read.
				if (string.IsNullOrEmpty(this.text))
				{
					Format();
				}
				return this.text;
			}
		}

		private int listId;

		private readonly int level;

		private readonly ListStyle listStyle;

		private readonly n72A5 counters;

		private string text;
	}
}
