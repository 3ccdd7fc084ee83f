/*
 * Splits a style text on semicolons into a list of StringAttribute entries kept in text order, and
 * exposes a count, indexed and enumerated access, and a debug text form. Each non-empty Parse call
 * builds a fresh list through InitDefaults, so the accessors see only the last parsed text.
 */
namespace Dalronia.SVG
{
	using StyleDeclarationAttribute = Dalronia.Xml.StringAttribute;
	using System;
	using System.Collections;

	using Dalronia.Xml;

	internal class CssDeclarationList : XmlAttribute
	{
		/// <summary>
		/// Stays null until a non-empty text is parsed; HasItems checks for null before it counts.
		/// </summary>
		private ArrayList declarations;

		public CssDeclarationList(XmlLoader context) : base(context)
		{
		}

		public CssDeclarationList(XmlLoader context, string value) : base(context, value)
		{
		}

		public CssDeclarationList(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
				return;

			InitDefaults();
			if (value != null && value.Length >0)
			{
				int index = 0;
				// Each pass trims the rest, stores the text before the next ';' as an entry, and
				// drops that text along with the ';'. For "a:1; b:2;" the entries are "a:1" and
				// "b:2", and the length check skips the empty rest.
				while (index != -1)
				{
					value = value.Trim();
					index = value.IndexOf(";");
					if (index == -1)
					{
						if (value.Length != 0)
							this.declarations.Add(new StyleDeclarationAttribute(context,value));
					}
					else
					{
						this.declarations.Add(new StyleDeclarationAttribute(context,value.Substring(0, index)));
						value = value.Remove(0,index+1);
					}
				}
			}
			else
				throw new XmlNodeException("Bad string for parsing");
		}

		protected override void InitDefaults()
		{
			this.declarations = new ArrayList();
		}

		public bool HasItems()
		{
			return (this.declarations != null && !(0 == this.GetCount()));
		}

		public IEnumerator GetEnumerator()
		{
			return declarations.GetEnumerator();
		}

		public int GetCount()
		{
			return declarations.Count;
		}

		public StyleDeclarationAttribute GetItem(int position)
		{
			return (StyleDeclarationAttribute)declarations[position];
		}

		public override string ToString()
		{
			System.String result = "\n    style: ";

			if (this.HasItems())
			{
				for (int index=0; index<this.GetCount(); index++)
					result = result + "\n\t" + this.GetItem(index).ToString();
			}
			
			return result;
		}
	}
}
