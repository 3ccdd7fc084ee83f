/*
 * Parses stroke-dasharray into a list of LengthAttribute dashes or into the none state. The text
 * comes from the value or, when that is empty, from the element's presentation attribute of the
 * same name. Commas and spaces both separate entries, an odd count is doubled, and a list whose
 * every gap is zero is reset to none.
 */
using System;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Attribute stroke-dasharray
	/// </summary>
	/// 
	internal class StrokeDashArrayAttribute : XmlAttribute
	{
		private ArrayList dashes;
		private bool isNone;

		public StrokeDashArrayAttribute(XmlLoader context): base(context)
		{
		}

		public StrokeDashArrayAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		public StrokeDashArrayAttribute(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				if(attributeName != null)
				{
					PresentationAttributeParser res = (context as SvgElement).GetResult();
					value = res.Get(attributeName);
				}
			}

			if(value == null || value.Length == 0)
			{
				// With no text at all, the method returns and leaves dashes and isNone as they
				// were.
				return;
			}

			isNone = value.Equals("none");
			if(isNone)
			{
				return;
			}

			int pos = 0;

			/** значения могут разделяться запятой или пробелом */

			while(pos != -1)
			{
				// Trace for "5, 10 3": "5" is cut at the comma, " 10 3" trims to "10 3" and gives
				// "10", then "3" has no separator and ends the loop.
				value = value.Trim();
				pos = value.IndexOfAny(new char[] {',',' '});
				if(dashes == null || dashes.Count == 0)
				{
					dashes = new ArrayList();
				}

				if(pos == -1)
				{
					dashes.Add(new LengthAttribute(context, value));
				}
				else
				{
					// A separator at position 0, such as the ",3" left by "5 ,3", is dropped by
					// itself without adding an empty dash.
					if(pos != 0)
					{
						dashes.Add(new LengthAttribute(context, 
							value.Substring(0, pos)));
						value = value.Remove(0, pos + 1);
					}
					else
					{
						value = value.Remove(0, 1);
					}
				}
			}

			int len = dashes.Count;

			/** нечетное количество итемов. Дублируем 'em */

			if((len & 1) == 1) 
			{
				for(pos = 0; pos < len; pos++)
				{
					dashes.Add(dashes[pos]);
				}
			}

			bool flag = true;

			// The odd indices hold the gaps; if every one is 0 points the pattern is a solid line,
			// so the state is reset to none and dashes becomes null.
			for(pos = 1; pos < dashes.Count; pos+=2)
			{
				if(0.0 != (dashes[pos] as LengthAttribute).ToPoints())
				{
					flag = false;
					break;
				}
			}
				

			if(flag)
			{
				InitDefaults();
				return;
			}
		}

		protected override	void InitDefaults()
		{
			isNone = true;
			dashes = null;
		}

		public IEnumerator GetDashEnumerator()
		{
			return dashes.GetEnumerator();
		}

		/// <summary>
		/// Returns 0 when dashes is null, as it is after the none reset.
		/// </summary>
		public int GetDashCount()
		{
			if(dashes == null)
			{
				return 0;
			}
			return dashes.Count;
		}

		public LengthAttribute GetDash(int position)
		{
			return (LengthAttribute)dashes[position];
		}

		public bool IsNone
		{
			get {return isNone;}
		}

		public override string ToString()
		{
			string s = "\n    stroke-dasharray: ";

			if(IsNone)
			{
				return s + "none";
			}

			for(int i = 0; i < GetDashCount(); i++)
			{
				s = s + " " + GetDash(i).ToString();
			}

			return s;
		}	// ToString
	} // StrokeDashArrayAttribute
}
