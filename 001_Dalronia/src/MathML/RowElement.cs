/*
 * Parses an mrow into its contents. It then gives each operator child that has no dictionary data
 * yet a form of prefix, postfix or infix, and applies the dictionary defaults. The Contents setter
 * lets other code fill a row directly without this form assignment.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using System.Collections;
	using Dalronia;
	using Dalronia.Xml;

	internal class RowElement : MathElement
	{
		protected ArrayList contents;

		public RowElement(MathRoot doc) : base(doc)
		{
		}

		public RowElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadAttributes(MathReader reader)
		{
			base.ReadAttributes(reader);
		}

		protected override void ReadChildren(MathReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mrow")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
						continue;
					MathElement el = MathElement.CreateElement(reader, this.owner);
					if (el != null)
					{
						this.contents.Add(el);
					}
				}
				AssignOperatorForms();
			}
		}

		public ArrayList Contents
		{
			get
			{
				return this.contents;
			}
			set
			{
				this.contents = value;
			}
		}

		/// <summary>
		/// With more than one non-suppressed child, an operator first among them becomes prefix and
		/// one last becomes postfix. The loop then gives infix to every collected operator whose
		/// IsDictionaryApplied is still false, including a lone operator. E.g. '- a + b' gives
		/// prefix '-' and infix '+'.
		/// </summary>
		private void AssignOperatorForms()
		{
			if (this.contents.Count > 0)
			{
				ArrayList ops = new ArrayList();
				int nonSpacesCount = 0;
				MathElement firstElement = null;
				MathElement lastElement = null;
				foreach (MathElement el in this.contents)
				{
					MathOperator op = el as MathOperator;
					if (op != null && op.IsDictionaryApplied == false) 
					{
						ops.Add(op);
					}
					// Suppressed children are still collected as operators above but are ignored
					// when picking the first and last element.
					if (!el.IsSuppressed())
					{
						if (nonSpacesCount == 0) 
						{
							firstElement = el;
						}
						nonSpacesCount++;
						lastElement = el;
					}
				}
				if (ops.Count > 0)
				{
					if (nonSpacesCount > 1) 
					{
						MathOperator op = firstElement as MathOperator;
						if (op != null && op.IsDictionaryApplied == false) 
						{
							op.Form = new FormAttribute(this.owner, "prefix");
							op.ApplyDictionaryDefaults();
						}
						op = lastElement as MathOperator;
						if (op != null && op.IsDictionaryApplied == false) 
						{
							op.Form = new FormAttribute(this.owner, "postfix");
							op.ApplyDictionaryDefaults();
						}
					}
					for (int i = 0; i < ops.Count; i++) 
					{
						MathOperator op = ops[i] as MathOperator;
						if (op.IsDictionaryApplied == false) 
						{
							op.Form = new FormAttribute(this.owner, "infix");
							op.ApplyDictionaryDefaults();
						}
					}
				}
			}
		}

		protected override void InitializeFields()
		{
			base.InitializeFields();
			this.type = 3;
			this.contents = new ArrayList();
		}
	}
}
