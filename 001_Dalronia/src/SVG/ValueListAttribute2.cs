/*
 * Splits a semicolon-separated values string into StringAttribute entries. Each call starts with a
 * fresh empty list, so null or empty input leaves no values rather than a null list.
 */
using System;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ValueListAttribute2 : XmlAttribute
	{
		private ArrayList values;

		public ValueListAttribute2(XmlLoader context): base(context)
		{
		}

		public ValueListAttribute2(XmlLoader context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			InitDefaults();
			if(value == null || value.Length == 0)
			{
				return;
			}

			int pos = 0;

			// The length test ends the loop once a trailing semicolon has used up the rest: "0;
			// 5;" yields "0" and "5" with no empty entry, while "a;;b" keeps an empty entry
			// between the semicolons.
			while(pos != -1 && value.Length > 0)
			{
				value = value.Trim();
				pos = value.IndexOf(";");
				if(pos == -1)
				{
					values.Add(new StringAttribute(context, value));
				}
				else
				{
					values.Add(
						new StringAttribute(context, value.Substring(0, pos)));
					value = value.Remove(0, pos + 1);
				}
			}
		}// Parse

		protected override	void InitDefaults()
		{
			values = new ArrayList();
		}

		public bool HasValues()
		{
			return (values == null || 0 == GetValueCount())?false:true;
		}

		public IEnumerator GetValueEnumerator()
		{
			return values.GetEnumerator();
		}

		public int GetValueCount()
		{
			return values.Count;
		}

		public	StringAttribute GetValue(int position)
		{
			return (StringAttribute)values[position];
		}

		/// <summary>
		/// HasValues guards the loop, and the result is the label followed by one tab-indented line
		/// per value.
		/// </summary>
		public override string ToString()
		{
			string s = "\n    values: ";

			if(HasValues())
			{
				for(int i = 0; i < GetValueCount(); i++)
				{
					s = s + "\n\t" + GetValue(i).ToString();
				}
			}

			return s;
		}//ToString
	} // ValueListAttribute2
}
