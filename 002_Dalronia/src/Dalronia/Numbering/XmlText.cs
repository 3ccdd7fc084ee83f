using System.Collections.Generic;
using Dalronia.Xml;

namespace Dalronia.Charting
{
	using StyledElement = Dalronia.Numbering.StyledElement;
	using ScriptKind = Dalronia.Layout.Formatting.FormatDefaults.ScriptKind;

	/// <summary>
	/// A text leaf of a WordprocessingML tree (the text of a run, a field code, a generated
	/// number or separator). The text keeps the script it was read with (the layout picks the
	/// run's font family by it), and the names of the fields that refer to it (LocationIds,
	/// e.g. "TOC").
	/// </summary>
	internal class XmlText : StyledElement
	{
		private string text;

		private readonly ScriptKind script;

		private readonly List<string> locationIds = new List<string>();

		public XmlText(QualifiedName name, IXmlNode parent, XmlTree tree, string text, ScriptKind script)
			: base(name, parent, tree)
		{
			this.text = text;
			this.script = script;
		}

		public virtual string Text
		{
			get { return text; }
			set { text = value; }
		}

		public string Value
		{
			get { return Text; }
		}

		public ScriptKind Script
		{
			get { return script; }
		}

		public List<string> LocationIds
		{
			get { return locationIds; }
		}

		public bool StartsWith(string value)
		{
			return Text.StartsWith(value, System.StringComparison.Ordinal);
		}

		/// <summary>
		/// True when the text is a field code of the given field: its first word (leading blanks skipped; a formula
		/// field's "=" counts as a word of its own), compared without case. The empty name matches a blank code.
		/// </summary>
		public bool IsFieldCode(string name)
		{
			string code = (Text ?? string.Empty).TrimStart();
			int end = 0;
			if (code.StartsWith("=", System.StringComparison.Ordinal))
				end = 1;
			else
				while (end < code.Length && !char.IsWhiteSpace(code[end]) && code[end] != '\\')
					end++;
			return string.Equals(code.Substring(0, end), name, System.StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
