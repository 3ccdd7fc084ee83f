/*
 * Splits a list of tokens into two groups at the first comma, storing each token as a
 * WhitespaceAttribute in primary or secondary. Parse first resets both lists, then cuts tokens at
 * spaces or at the comma. It switches to secondary after the token that the comma ends. ToString
 * writes the primary tokens, then a comma, then the secondary tokens.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class GroupedListAttribute:XmlAttribute
	{
		private System.Collections.ArrayList primary;
		private System.Collections.ArrayList secondary;

		public GroupedListAttribute(XmlLoader context):base(context)
		{
		}
		
		public GroupedListAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		/// <value>  initialize the animatedPoints
		/// </value>
		/// <parameter>  the String representation of the animatedPoints
		/// </parameter>
		/// <parameter>  could not parse the string to value
		/// </parameter>
		protected override void  Parse(System.String value)
		{
			//first init to default values
			InitDefaults();

			int pos = value.IndexOf(",");
			if (pos == - 1)
			{
				throw new XmlNodeException("Bad string for parsing");
			}
			else
			{
				//remove the spaces before ','
				while (pos > 0 && value[pos - 1] == ' ')
				{
					value = value.Remove(pos - 1, 1);
					pos--;
				}
			}

			bool found = false;
			if (value != null && value.Length != 0)
			{
				System.String s;
				do 
				{
					value = value.Trim();
					pos = value.IndexOf(" ");
					
					//test for ',' declared before " "
					bool reverse = false;
					// The comma wins when it comes before the next space or when no space is left,
					// and reverse marks that this cut was made at a comma.
					if (pos == - 1 || pos > value.IndexOf(",") && value.IndexOf(",") != - 1)
					{
						pos = value.IndexOf(",");
						reverse = true;
					}
					if (pos == - 1)
					{
						s = value;
					}
					else
					{
						s = value.Substring(0, (pos) - (0));
						value = value.Remove(0, (pos + 1) - (0));
					}

					// Empty pieces, such as the gap left by a comma at the front of the remainder,
					// are skipped.
					if (s.Length != 0)
					{
						if (found)
							secondary.Add(new Dalronia.SVG.WhitespaceAttribute(context, s));
						else
							primary.Add(new Dalronia.SVG.WhitespaceAttribute(context, s));
					};

					// found turns on after the comma-ended token is stored, so for "1 2, 3 4"
					// primary holds 1 and 2 and secondary holds 3 and 4. Later commas act only as
					// separators.
					if (reverse && !found)
						found = true;
				}
				while (pos != - 1 && value.Length > 0);
			}
			else
			{
				throw new XmlNodeException("Bad string for parsing");
			}
		}
		
		
		protected override void  InitDefaults()
		{
			primary = new System.Collections.ArrayList();
			secondary = new System.Collections.ArrayList();
		}
		
		public bool HasPrimary()
		{
			return (primary != null) && (0 != PrimaryCount());
		}
		
		public System.Collections.IEnumerator GetPrimaryEnumerator()
		{
			return primary.GetEnumerator();
		}
		
		public int PrimaryCount()
		{
			return primary.Count;
		}
		
		public WhitespaceAttribute PrimaryAt(int position)
		{
			return (WhitespaceAttribute) (primary[position]);
		}
		
		public bool HasSecondary()
		{
			return (secondary != null) && (0 != SecondaryCount());
		}
		
		public System.Collections.IEnumerator GetSecondaryEnumerator()
		{
			return secondary.GetEnumerator();
		}
		
		public int SecondaryCount()
		{
			return secondary.Count;
		}

		public WhitespaceAttribute SecondaryAt(int position)
		{
			return (WhitespaceAttribute) (secondary[position]);
		}
		
		public override System.String ToString()
		{
			System.String s = "";
			if (HasPrimary())
			{
				for (int i = 0; i < PrimaryCount(); i++)
				{
					s = s + " " + PrimaryAt(i).ToString();
				}
			}
			s += ",";
			if (HasSecondary())
			{
				for (int i = 0; i < SecondaryCount(); i++)
				{
					s = s + " " + SecondaryAt(i).ToString();
				}
			}
			return s;
		}
	}
}
