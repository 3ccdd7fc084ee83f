using System.Text;
using Dalronia.Xml;

namespace Dalronia.Numbering
{
	using XmlText = Dalronia.Charting.XmlText;
	using LevelCounter = Dalronia.Components.LevelCounter;
	using ScriptKind = Dalronia.Layout.Formatting.FormatDefaults.ScriptKind;

	/// <summary>
	/// The number of a numbered paragraph (the label StyleReader puts in front of it): the level's
	/// text (w:lvlText, e.g. "%1.%2.") with each %n replaced by the running number of level n in
	/// that level's number format. The label is taken when the node is made, from the counter as
	/// it stands for this paragraph; a level without a number format (bullet, none) adds nothing
	/// for its %n, so a bullet level gives its text as it is.
	/// </summary>
	internal class ParagraphContent : XmlText
	{
		private readonly int level;

		private readonly NumberingDefinition definition;

		public ParagraphContent(int level, NumberingDefinition definition, LevelCounter counter, QualifiedName name, IXmlNode parent, XmlTree tree, string text, ScriptKind script)
			: base(name, parent, tree, text, script)
		{
			this.level = level;
			this.definition = definition;
			NumberingLevel current = definition[level];
			if (current != null && current.LevelText != null)
			{
				Text = text + FormatLabel(current.LevelText, counter);
			}
		}

		public int Level
		{
			get { return level; }
		}

		public NumberingDefinition Definition
		{
			get { return definition; }
		}

		/// <summary>
		/// The counter holds the count of items before this one at each level (0 for the first),
		/// and a level's generator is seeded with Start - 1, so the item's number is count + 1.
		/// </summary>
		private string FormatLabel(string levelText, LevelCounter counter)
		{
			StringBuilder label = new StringBuilder();
			for (int i = 0; i < levelText.Length; i++)
			{
				if (levelText[i] == '%' && i + 1 < levelText.Length && levelText[i + 1] >= '1' && levelText[i + 1] <= '9')
				{
					int referenced = levelText[i + 1] - '1';
					NumberingLevel numbered = definition[referenced];
					if (numbered != null && numbered.Formatter != null)
					{
						label.Append(numbered.Formatter.GetString(counter[referenced] + 1));
					}
					i++;
				}
				else
				{
					label.Append(levelText[i]);
				}
			}
			return label.ToString();
		}

		/// <summary>
		/// Resolves the number's own style (the level's run style, when StyleReader gave it one)
		/// against its parents.
		/// </summary>
		public void ResolveStyle()
		{
			ElementStyle.Resolve();
		}
	}
}
