/*
 * Turns a field instruction string into a typed field object, which then yields a display string
 * or rewrites nodes in the parsed document tree. Field.Create takes the first word of the trimmed
 * instruction as the field kind and passes the rest to a subclass. ArgumentField splits that rest
 * into tokens, and CollectParts sorts them into plain arguments and backslash switches.
 * CreateResult runs the first argument through each switch in turn, and subclasses first swap in
 * their own value, such as a date, a property or an IF branch. CollectParts appends to the
 * instance's shared parts lists, so each further CreateResult call on one object adds the same
 * arguments and switches again.
 */
using System;
using System.Collections.Generic;

using Dalronia.Styling;
using Dalronia.Rendering.Formatting;
using Dalronia.IO;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Formatting.Fields
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	/// <summary>
	/// Base field: an unrecognised name becomes a plain Field, which yields an empty FieldResult
	/// and handles no nodes.
	/// </summary>
	internal class Field
	{
		string name;
		protected string argumentText;
		/// <summary>
		/// Holds the third constructor argument, exposed as FormatSwitch; CheckBoxField reads it as
		/// Base64 data.
		/// </summary>
		string result;
		/// <summary>
		/// Exposed as Content; CheckBoxField and FormTextField read it when FormatSwitch gives them
		/// nothing.
		/// </summary>
		XmlNode fldData;
		
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public string FormatSwitch
		{
			get
			{
				return result;
			}
			set
			{
				result = value;
			}
		}
		public XmlNode Content
		{
			get
			{
				return fldData;
			}
			set
			{
				fldData = value;
			}
		}
		
		public Field(string name, string instruction, string result)
		{
			this.name = name;
			this.argumentText = instruction;
			this.result = result;
		}
		public Field(string name, string instruction)
		{
			this.name = name;
			this.argumentText = instruction;
			this.result = null;
		}
		
		/// <summary>
		/// Example: " PAGE \* Arabic " trims to "PAGE \* Arabic", so name is "PAGE" and inst is "
		/// \* Arabic"; the leading space is harmless because the tokenizer skips whitespace. The
		/// name is matched case-insensitively through ToUpper.
		/// </summary>
		public static Field Create(string inst, DocumentPart sec, FieldCollection body)
		{
			inst = inst.Trim();
			// An empty instruction gives an empty name, which reaches the default branch.
			string name = inst.Split(' ', '\t', '\n')[0];
			inst = inst.Substring(name.Length);
			
			switch(name.ToUpper())
			{
				case "DATE":
					return new DateField(name, sec, inst, body.CreationDate);
				case "PAGE":
					return new PageField(name, sec, inst);
				case "VAL":
					return new ArgumentField(name, sec, inst);
				case "NUMPAGES":
					return new PageField(name, sec, inst);
				case "PAGEREF":
					return new PageField(name, sec, inst);
				case "TOC":
					return new ArgumentField(name, sec, inst);
				case "IF":
					return new IfField(name, body, sec, inst);
				case "AUTHOR":
					return new ArgumentField(name, sec, inst);
				case "DOCPROPERTY":
					return new DocPropertyField(name, body, sec, inst);
				case "TIME":
					return new TimeField(name, sec, inst, body.CreationDate);
				case "HYPERLINK":
					return new HyperlinkField(name, body, sec, inst);
				case "FORMCHECKBOX":
					return new CheckBoxField(name, sec, inst);
				case "FORMTEXT":
					return new FormTextField(name, sec, inst);
				case "MACROBUTTON":
					return new MacroButtonField(name, sec, inst);
				case "INCLUDETEXT":
					return new IncludeTextField(name, body, sec, inst);
				case "AUTONUM":
					return new AutoNumField(name, body, sec, inst);
				default:
					return new Field(name, inst);
			}
		}

		public virtual FieldResult CreateResult()
		{
			return new FieldResult();
		}

		/// <summary>
		/// Returning false without touching action leaves the caller's current action in place.
		/// </summary>
		public virtual bool TryProcessNode(XmlNode node, ref FieldCollection.FieldAction action)
		{
			return false;
		}
	}
	//---
	internal class ArgumentField : Field
	{
		/// <summary>
		/// Document part whose body is passed to new FormatElement replacements in TryProcessNode.
		/// </summary>
		protected DocumentPart context;
		protected List<string> tokens = new List<string>();
		/// <summary>
		/// Consulted in CreateResult for switch names other than \*, \@ and \#; nothing in these
		/// classes adds entries, so such switches are ignored here.
		/// </summary>
		protected Dictionary<string, FieldSwitchHandler> switchHandlers = new Dictionary<string, FieldSwitchHandler>();
		protected FieldParts parts = new FieldParts();
		
		public ArgumentField(string name, DocumentPart sec, string inst) : base(name, inst)
		{
			this.context = sec;
			// Doubled backslashes collapse to one and single quotes become double quotes, so both
			// quoting styles go through the same quoted-token branch.
			inst = inst.Replace(@"\\", @"\");
			inst = inst.Replace("'", "\"");
			
			for(int i = 0; i < inst.Length; i++)
			{
				if(inst[i] == '"')
				{
					// A quote preceded by a backslash does not open a token; it is picked up by
					// the unquoted branch below as punctuation.
					if(i == 0 || inst[i - 1] != '\\')
					{
						int j = i + 1;
						for(; j < inst.Length; j++)
						{
							if(inst[j] == '"' && inst[j - 1] != '\\')
							{
								tokens.Add(inst.Substring(i + 1, j - i - 1));
								break;
							}
						}
						// An unterminated quote takes the rest of the string as one token.
						if(j == inst.Length)
						{
							tokens.Add(inst.Substring(i + 1));
						}
						// Setting i to the closing quote lets the loop increment step past it.
						i = j;
						continue;
					}
				}
				// An unquoted token is a run of letters, digits, symbols and punctuation, so "\*"
				// and "<>" stay whole, and a quote directly after unquoted text is absorbed into
				// that token.
				if(Char.IsLetterOrDigit(inst, i) || Char.IsSymbol(inst, i) || Char.IsPunctuation(inst, i))
				{
					int j = i + 1;
					for(; j < inst.Length && (Char.IsLetterOrDigit(inst, j) || Char.IsSymbol(inst, j) || Char.IsPunctuation(inst, j)); j++)
					{}
					tokens.Add(inst.Substring(i, j - i));
					// The character at j ends the run and is skipped by the loop increment.
					i = j;
				}
			}
		}

		public override FieldResult CreateResult()
		{
			CollectParts();
			return CreateResult(parts.Arguments.ToArray(), parts.Switches.ToArray());
		}

		protected FieldResult CreateResult(FieldParts fieldParts)
		{
			return CreateResult(fieldParts.Arguments.ToArray(), fieldParts.Switches.ToArray());
		}

		/// <summary>
		/// A backslash token is a switch, and the next token becomes its value unless it is another
		/// switch or absent. Example: tokens Title, \*, Upper, \h give argument Title and switches
		/// (\*, Upper) and (\h, empty).
		/// </summary>
		protected void CollectParts()
		{
			for(int i = 0; i < tokens.Count; i++)
			{
				if(tokens[i].StartsWith("\\"))
				{
					if(i == tokens.Count - 1 || tokens[i + 1].StartsWith("\\"))
					{
						parts.Switches.Add(new FieldSwitch(tokens[i], string.Empty));
					}
					else
					{
						parts.Switches.Add(new FieldSwitch(tokens[i], tokens[i + 1]));
						i++;
					}
				}
				else
				{
					parts.Arguments.Add(tokens[i]);
				}
			}
		}

		/// <summary>
		/// Only the first parameter is used as the value; switches are applied in order, each
		/// rewriting the running result, so the order of switches in the instruction matters.
		/// </summary>
		protected virtual FieldResult CreateResult(string[] parameters, FieldSwitch[] keys)
		{
			FieldResult answer = new FieldResult();
			string result = parameters != null && parameters.Length > 0 ? parameters[0] : string.Empty;
			
			if(keys != null)
			{
				foreach(FieldSwitch key in keys)
				{
					switch(key.Name)
					{
						case @"\*":
							GeneralFormatter.Apply(ref result, key.Value);
							break;
						case @"\@":
							DateFormatter.Apply(ref result, key.Value);
							break;
						case @"\#":
							NumericFormatter.Apply(ref result, key.Value);
							break;
						default:
							if(switchHandlers.ContainsKey(key.Name))
							{
								switchHandlers[key.Name](key.Value, ref result);
							}
							break;
					}
				}
			}
			// An empty result is reported as a null Answer.
			answer.Answer = (result == string.Empty) ? null : result;
			answer.Name = Name;
			return answer;
		}

		protected class FieldParts
		{
			public List<string> Arguments = new List<string>();
			public List<FieldSwitch> Switches = new List<FieldSwitch>();
		}

		protected delegate bool FieldSwitchHandler(string value, ref string result);
	}
	//---
	internal class DateField : ArgumentField
	{
		System.DateTime dateTime;
		/// <summary>
		/// Caches the last answer so TryProcessNode can write it into the text node; before
		/// CreateResult runs it is still empty.
		/// </summary>
		string result = "";

		public DateField(string name, DocumentPart sec, string inst, System.DateTime dateTime) : base(name, sec, inst)
		{
			this.dateTime = dateTime;
		}
		
		public override FieldResult CreateResult()
		{
			CollectParts();
			System.IFormatProvider culture = System.Globalization.CultureInfo.CurrentCulture;
			
			// The date always starts as dd/MM/yyyy in the current culture; an \@ switch then
			// passes that string to DateFormatter.
			string r = dateTime.ToString("dd/MM/yyyy", culture);
			FieldResult Answer = CreateResult(new string[]{r}, parts.Switches.ToArray());
			result = Answer.Answer;
			return Answer;
		}

		public override bool TryProcessNode(XmlNode node, ref FieldCollection.FieldAction action)
		{
			// When action is already Skip the node is left alone. Otherwise a new element takes
			// the node's place in its parent, holding only the first child with its text set to
			// the cached result.
			if(node.Name.LocalName.Key == 2150 || node.Name.Space == 4207)
			{
				if(action == FieldCollection.FieldAction.Skip)
				{
					return false;
				}
				XmlNode element = new FormatElement(context.body, node.Parent, node.Document);

				foreach(Dalronia.Rendering.Formatting.TextNode n in node.Items)
				{
					n.Text = result;
					
					element.Items.Add(n);
					break; // Берём только первую запись
				}
				node.Parent.Items.Insert(node.Parent.Items.IndexOf(node), element);
				node.Parent.Items.Remove(node);
				action = FieldCollection.FieldAction.Skip;
				return true;
			}
			// Any other node also sets Skip, so later nodes of this field are skipped.
			action = FieldCollection.FieldAction.Skip;
			return false;
		}
	}
	//---
	internal class TimeField : ArgumentField
	{
		System.DateTime dateTime;

		public TimeField(string name, DocumentPart sec, string inst, System.DateTime dateTime) : base(name, sec, inst)
		{
			this.dateTime = dateTime;
		}
		
		public override FieldResult CreateResult()
		{
			CollectParts();
			// A fixed en-US culture and the 24-hour pattern keep the time text independent of the
			// machine's culture.
			System.IFormatProvider culture = new System.Globalization.CultureInfo("EN-US");

			string r = dateTime.ToString("HH:mm:ss", culture);
			return CreateResult(new string[]{r}, parts.Switches.ToArray());
		}
	}
	//---
	internal class DocPropertyField : ArgumentField
	{
		protected FieldCollection document;

		public DocPropertyField(string name, FieldCollection body, DocumentPart sec, string inst) : base(name, sec, inst)
		{
			this.document = body;
		}
		
		public override FieldResult CreateResult()
		{
			CollectParts();

			// The first argument is the property key; the argument list is then replaced by the
			// looked-up value, or left empty when it is null, which produces a null Answer while
			// switches still apply.
			string key = parts.Arguments[0];
			string value = document[key];
			parts.Arguments.Clear();
			if(value != null)
			{
				parts.Arguments.Add(value);
			}
			return CreateResult(parts);
		}
	}
	//---
	internal class AutoNumField : ArgumentField
	{
		public AutoNumField(string name, FieldCollection body, DocumentPart sec, string inst) : base(name, sec, inst)
		{}

		public override FieldResult CreateResult()
		{
			// Always yields "1"; passing null keys means no switch is applied.
			return CreateResult(new string[]{"1"}, null);
		}

		public override bool TryProcessNode(XmlNode node, ref FieldCollection.FieldAction action)
		{
			return false;
		}
	}
	//---
	internal class IncludeTextField : ArgumentField
	{
		private FieldCollection document;

		public IncludeTextField(string name, FieldCollection body, DocumentPart sec, string inst) : base(name, sec, inst)
		{
			this.document = body;
		}

		/// <summary>
		/// The first token names the source, which is parsed as XML through the document's parser
		/// and workstation storage. The parsed root is recorded in Translations under the node's
		/// grandparent, and an existing entry for that grandparent is kept. Action is always set to
		/// Skip and false returned.
		/// </summary>
		public override bool TryProcessNode(XmlNode node, ref FieldCollection.FieldAction action)
		{
			string source = tokens[0];
			XmlParser parser = document.Parser;

			InputFile file = InputFile.Create(source, "xml", document.Workstation.FileName, source, document.Workstation.Storage.Storage);
			ParseContext parsed = parser.Parse(file, new Log());

			if(!document.Translations.ContainsKey((FormatElement)node.Parent.Parent))
			{
				document.Translations.Add((FormatElement)node.Parent.Parent, (FormatElement)parsed.Root);
			}
			action = FieldCollection.FieldAction.Skip;
			return false;
		}
	}
	//---
	internal class IfField : ArgumentField
	{
		protected FieldCollection document;
		
		public IfField(string name, FieldCollection body, DocumentPart sec, string inst) : base(name, sec, inst)
		{
			this.document = body;
		}

		public override FieldResult CreateResult()
		{
			CollectParts();
			// Expects operand, operator, operand, then-text and an optional else-text; with fewer
			// than four arguments only the name "IF" is returned. Example: IF 10 > 9 "yes" "no"
			// compares numerically, 10 against 9 gives a positive result, so "yes" is chosen.
			if(parts.Arguments.Count >= 4)
			{
				string par1 = parts.Arguments.Count > 0 ? parts.Arguments[0] : string.Empty; // Parameter 1
				string comp = parts.Arguments.Count > 1 ? parts.Arguments[1] : string.Empty; // Comparison operator
				string par2 = parts.Arguments.Count > 2 ? parts.Arguments[2] : string.Empty; // Parameter 2
				string res1 = parts.Arguments.Count > 3 ? parts.Arguments[3] : string.Empty; // Then...
				string res2 = parts.Arguments.Count > 4 ? parts.Arguments[4] : string.Empty; // Else...

				string rem = null;
				
				switch(comp)
				{
					case "=":
						rem = CompareOperands(par1, par2) == 0 ? res1 : res2;
						break;
					case "<>":
						rem = CompareOperands(par1, par2) != 0 ? res1 : res2;
						break;
					case "<=":
						rem = CompareOperands(par1, par2) <= 0 ? res1 : res2;
						break;
					case "<":
						rem = CompareOperands(par1, par2) < 0 ? res1 : res2;
						break;
					case ">=":
						rem = CompareOperands(par1, par2) >= 0 ? res1 : res2;
						break;
					case ">":
						rem = CompareOperands(par1, par2) > 0 ? res1 : res2;
						break;
				}
				// An unknown operator leaves rem null, so the argument list ends up empty and the
				// Answer is null.
				this.parts.Arguments.Clear();
				if(rem != null)
				{
					this.parts.Arguments.Add(rem);
				}
				return CreateResult(this.parts);
			}
			return new FieldResult("IF");
		}

		/// <summary>
		/// Numbers are compared numerically when both sides parse as invariant floats; otherwise
		/// the strings are compared with the current culture, where "10" sorts before "9".
		/// </summary>
		private static int CompareOperands(string a, string b)
		{
			double x, y;
			if(double.TryParse(a, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
				&& double.TryParse(b, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
			{
				return x.CompareTo(y);
			}
			return a.CompareTo(b);
		}
	}
	//---
	internal class HyperlinkField : ArgumentField
	{
		protected FieldCollection document;
		
		public HyperlinkField(string name, FieldCollection body, DocumentPart sec, string inst) : base(name, sec, inst)
		{
			this.document = body;
		}

		public override bool TryProcessNode(XmlNode node, ref FieldCollection.FieldAction action)
		{
			// A matching node is replaced in place by a new element carrying all of its children;
			// handling it leaves action unchanged, while any other node sets Skip.
			if(node.Name.LocalName.Key == 2150)
			{
				XmlNode element = new FormatElement(context.body, node.Parent, node.Document);

				foreach(XmlNode n in node.Items)
				{
					element.Items.Add(n);
				}

				node.Parent.Items.Insert(node.Parent.Items.IndexOf(node), element);
				node.Parent.Items.Remove(node);
				return true;
			}
			action = FieldCollection.FieldAction.Skip;
			return false;
		}
	}
	//---
	internal class CheckBoxField : ArgumentField
	{
		double fontSize = double.NaN;
			
		public CheckBoxField(string name, DocumentPart sec, string inst) : base(name, sec, inst)
		{}

		public override FieldResult CreateResult()
		{
			CollectParts();
			bool mark = false;
			// Newlines are removed before Base64 decoding; the last non-zero byte decides the
			// mark, checked only when it equals 1, and all-zero data leaves it unchecked.
			if(FormatSwitch != null)
			{
				FormatSwitch = FormatSwitch.Replace("\n", "");
				byte[] data = System.Convert.FromBase64String(FormatSwitch);
				for(int i = data.Length - 1; i >= 0; i--)
				{
					if(data[i] != 0)
					{
						mark = data[i] == 1;
						break;
					}
				}
				if(data[5] == 4 || data[5] == 6)
				{
					fontSize = data[8];
				}
			}
			else if(Content != null)
			{
				// Without Base64 data the mark comes from Content: any child with key 707 or 712
				// marks it checked unless that child carries the attribute with a value other than
				// True. A found number such as 10 gives a font size of 11.3.
				FormatElement element = (Content as FormatElement).SelectSingleNode(new int[]{486539952});
				if(element != null)
				{
					foreach(FormatElement e in element.Items)
					{
						if(e.Key == 707 || e.Key == 712)
						{
							if(e.Attributes[486543851] == null || e.Attributes[486543851].Type == Types.True)
							{
								mark = true;
							}
						}
					}
					FormatElement el = element.SelectSingleNode(new int[]{486543145});
					if(el != null)
					{
						fontSize = ((NumberAttribute)el.Attributes[486543851]).Number * 1.13;
					}
				}
			}
			else
			{
				// With neither data source the field returns just its name.
				return new FieldResult("FORMCHECKBOX"); // Если за данными нет поля, то выходим
			}
			// The result is a single glyph, one for checked and another for unchecked, with no
			// switches applied.
			string point = mark ? new string('T', 1) : new string('£', 1);
			return CreateResult(new string[]{point}, null);
		}

		public override bool TryProcessNode(XmlNode node, ref FieldCollection.FieldAction action)
		{
			// Restyles the parent element rather than replacing the node: font name set under both
			// key spellings and bold turned off; never returns true or changes action.
			if(node.Parent is FormatElement)
			{
				((FormatElement)node.Parent).mems.Set<string>(Keys.FontName, "Windings 2");
				((FormatElement)node.Parent).mems.Set<string>(Keys.fontName, "Windings 2");
				((FormatElement)node.Parent).mems.Set<bool>(Keys.Bold, false);
				((FormatElement)node.Parent).mems.Set<bool>(Keys.bold, false);
				// fontSize stays NaN unless CreateResult found one, so CreateResult must run first
				// for the size to apply.
				if(!double.IsNaN(fontSize))
				{
					((FormatElement)node.Parent).mems.Set<double>(Keys.size, fontSize);
				}
			}

			return false;
		}
	}
	//---
	internal class FormTextField : ArgumentField
	{
		double fontSize = double.NaN;

		public FormTextField(string name, DocumentPart sec, string inst) : base(name, sec, inst)
		{}

		public override FieldResult CreateResult()
		{
			CollectParts();
			string res = "";
			if(Content != null)
			{
				// Looks up the given key path in Content; the attribute's string form becomes the
				// text, otherwise the empty default yields a null Answer.
				FormatElement element = ((FormatElement)Content).SelectSingleNode(new int[]{486543603, 486539976});
				if(element != null && element.Attributes[486543851] != null)
				{
					res = element.Attributes[486543851].ToString();
				}
			}
			return CreateResult(new string[]{res}, null);
		}
	}
}
