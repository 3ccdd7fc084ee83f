/*
 * Parses a stroke dash list into LengthAttribute entries. When its own text is empty and the
 * attribute is named, it reads the element's presentation attribute of that name. An odd-length
 * list is doubled. If every odd-position entry is zero, the list resets to the "none" state, so
 * renderers read IsNone and GetCount.
 */
namespace Dalronia.SVG
{
	using System;
	using System.Collections;

	using Dalronia.Xml;

	internal class DashArrayAttribute : XmlAttribute
	{
		private ArrayList dashes;
		private bool isNone;

		public DashArrayAttribute(XmlLoader context) : base(context)
		{
		}

		public DashArrayAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public DashArrayAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			PresentationAttributeParser ss;

			if (value == null || value.Length == 0)
			{
				if (this.attributeName != null)
				{
					ss = (context as SvgElement).GetResult();
					value = ss.Get(this.attributeName);
				}
			}

			if (value == null || value.Length == 0)
				return;

			
			this.isNone = value.Equals("none");

			if (this.isNone)
				return;


			// Tokens are split on commas or spaces. A separator that is still at the front after
			// trimming is dropped one character per pass: in "5 ,3" the rest ",3" loses its comma.
			int index = 0;

			while (index != -1)
			{
				value = value.Trim();
				index = value.IndexOfAny(new char[] {',',' '});

				if (this.dashes == null || this.dashes.Count == 0)
					this.dashes = new ArrayList();


				if (index == -1)
				{
					this.dashes.Add(new LengthAttribute(this.context,value));
				}
				else if (index != 0)
				{
					this.dashes.Add(new LengthAttribute(this.context,value.Substring(0, index)));
					value = value.Remove(0,index+1);
				}
				else
				{
					value = value.Remove(0,1);
				}
			}

			// An odd count is doubled by appending a copy of each entry, so "5 3 2" becomes "5 3 2
			// 5 3 2".
			int count = this.dashes.Count;
			if ((count & 1) == 1)  //  aka odd numbers of array according to SVG specification
			{
				for (index = 0; index < count; index++)
					this.dashes.Add(this.dashes[index]);
			}

			// Only positions 1, 3 and so on are checked. If each of them converts to zero points,
			// InitDefaults sets IsNone and clears the list, so GetCount returns 0. For example,
			// "0" doubles to "0 0" and resets, while "5" doubles to "5 5" and is kept.
			bool OnlyZero = true;

			for (index = 1; index < this.dashes.Count; index += 2)
			{
				if (0 != (this.dashes[index] as LengthAttribute).ToPoints())
				{
					OnlyZero = false;
					break;
				}
			}

			if (OnlyZero)
				this.InitDefaults();
		}

		protected override void InitDefaults()
		{
			this.isNone = true;
			this.dashes = null;
		}

		public IEnumerator GetValues()
		{
			return dashes.GetEnumerator();
		}

		public int GetCount()
		{
			if (dashes == null)
				return 0;
			return dashes.Count;
		}
		
		public LengthAttribute GetDash(int position)
		{
			return (LengthAttribute)dashes[position];
		}

		public bool IsNone {get{return isNone;}}

		public override string ToString()
		{
			System.String result = "\n    stroke-dasharray: ";

			if (this.IsNone)
				return result + "none";

			for (int index=0; index<GetCount(); index++)
				result = result + " " + GetDash(index).ToString();

			return result; 
		}
	}
}
