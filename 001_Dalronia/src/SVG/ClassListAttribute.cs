/*
 * Splits a space-separated class list into StringAttribute items held in an ArrayList and exposes
 * them by index or by enumerator. Parse resets the list through InitDefaults before filling it, so
 * each parse replaces the earlier items. ToString prints each item on its own tab-indented line.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ClassListAttribute:XmlAttribute
	{
		private System.Collections.ArrayList items;
		
		public ClassListAttribute(XmlLoader context):base(context)
		{
		}
		
		public ClassListAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		public ClassListAttribute(XmlLoader context, System.String value, System.String name):base(context, value, name)
		{
		}
		
		/// <value>  initialize the class list
		/// </value>
		/// <parameter>  the String representation of the class list
		/// </parameter>
		/// <parameter>  could not parse the string to value
		/// </parameter>
		protected override void  Parse(System.String value)
		{
			// A null value returns before InitDefaults and leaves items untouched.
			if (value == null)
				return ;
			
			//first init to default values
			InitDefaults();
			
			if (value != null && value.Length != 0)
			{
				int position = System.Int32.MaxValue;
				do 
				{
					// Each pass cuts off the text before the first space, so "a b" gives "a" and
					// then "b". A trailing space ends the loop once the remainder is empty.
					position = value.IndexOf(" ");
					if (position == - 1)
					{
						items.Add(new Dalronia.Xml.StringAttribute(context, value));
					}
					else
					{
						items.Add(new Dalronia.Xml.StringAttribute(context, value.Substring(0, (position) - (0))));
						value = value.Remove(0, (position + 1) - (0));
					}
				}
				while (position != - 1 && value.Length > 0);
			}
			else
			{
				// Only an empty string reaches here, since null returned above.
				throw new XmlNodeException("Bad string for parsing");
			}
		}
		
		
		protected override void  InitDefaults()
		{
			items = new System.Collections.ArrayList();
		}
		
		/// <summary>
		/// Checks items for null first, because ItemCount and ItemAt use the list directly.
		/// </summary>
		public bool HasItems()
		{
			return (items != null) && (0 != ItemCount());
		}
		
		public System.Collections.IEnumerator GetItemEnumerator()
		{
			return items.GetEnumerator();
		}
		
		public int ItemCount()
		{
			return items.Count;
		}
		
		public StringAttribute ItemAt(int position)
		{
			return (StringAttribute) (items[position]);
		}
		
		public override System.String ToString()
		{
			System.String s = "\n    class: ";
			
			if (HasItems())
			{
				for (int i = 0; i < ItemCount(); i++)
				{
					s = s + "\n\t" + ItemAt(i).ToString();
				}
			}
			
			return s;
		}
	}
}
