/*
 * Splits an inline style string at semicolons into a list of StringAttribute items, each starting
 * after trimmed whitespace. Null or empty input returns before InitDefaults runs, so items can
 * stay null, and HasItems treats that as having no items.
 */
using System;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class StyleAttribute : XmlAttribute
	{
		private	ArrayList items;

		public StyleAttribute(XmlLoader context): base(context)
		{
		}

		public StyleAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		public StyleAttribute(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				return;
			}
			// Each parse starts a new list, so a second call replaces the earlier items.
			InitDefaults();

			int pos = 0;

			while(pos != -1)
			{
				// Example: "fill:red; stroke:blue;" gives "fill:red" and "stroke:blue" and skips
				// the empty rest, but "a;;b" keeps an empty item between the two semicolons.
				value = value.Trim();
				pos = value.IndexOf(";");
				if(pos == -1)
				{
					if(value.Length != 0)
					{
						items.Add(new StringAttribute(context, value));
					}
				}
				else
				{
					items.Add(
						new StringAttribute(context, value.Substring(0, pos)));
					value = value.Remove(0, pos + 1);
				}
			}
				
		}

		protected override	void InitDefaults()
		{
			items = new ArrayList();
		}

		public bool HasItems()
		{
			return (items == null || 0 == GetItemCount())?false:true;
		}

		public IEnumerator GetItemEnumerator()
		{
			return items.GetEnumerator();
		}

		public int GetItemCount()
		{
			return items.Count;
		}

		public	StringAttribute GetItem(int position)
		{
			return (StringAttribute)items[position];
		}

		public override string ToString()
		{
			string s = "\n    style: ";

			if(HasItems())
			{
				for(int i = 0; i < GetItemCount(); i++)
				{
					s = s + "\n\t" + GetItem(i).ToString();
				}
			}

			return s;
		}	// ToString
	} // StyleAttribute
}
