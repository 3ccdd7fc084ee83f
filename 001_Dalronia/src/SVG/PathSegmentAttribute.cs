/*
 * Parses a segment of the form start, middle group, end into two NumberAttribute values on either
 * side of a GroupedListAttribute. These are exposed as X/Start2, Y/End2 and Middle2. Parse finds
 * the middle either at the first comma or, when '#' marks are present, from the first '#' through
 * the space after the last one. Everything before the middle is the start number and everything
 * after it is the end number. ToString joins the three parts with spaces.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class PathSegmentAttribute:XmlAttribute
	{
		private System.Collections.ArrayList primary;
		private System.Collections.ArrayList secondary;
		private System.Collections.ArrayList nested;

		protected Dalronia.Xml.NumberAttribute Start;
		protected Dalronia.Xml.NumberAttribute End;
		protected GroupedListAttribute Middle;
		
		public PathSegmentAttribute(XmlLoader context):base(context)
		{
		}
		
		public PathSegmentAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		/// <value>  initialize the path segment
		/// </value>
		/// <parameter>  the String representation of the path segment
		/// </parameter>
		protected override void Parse(System.String value)
		{
			
			// Null or empty input returns without creating any parts, so Start, End and Middle
			// keep whatever they held before.
			if (value == null || value.Length == 0)
				return ;
			
			int position = value.IndexOf(',');
			int position2 = value.IndexOf('#');
			// Whichever comes first, the first comma or the first '#', marks where the start
			// number ends.
			if (position > position2 && position2 != - 1)
			{
				position = position2;
			}
			
			Start = new Dalronia.Xml.NumberAttribute(context, value.Substring(0, (position) - (0)).Trim());
			int middleStart = position;
			
			// When a '#' lies beyond that point, the cut moves to the first space after the last
			// '#'.
			position2 = value.LastIndexOf('#');
			if (position < position2)
			{
				position = position2;
				while (value[position] != ' ')
				{
					position++;
				}
			}
			// For "1,2" there is no '#', so Start is "1", Middle is built from "," alone and holds
			// no tokens, and End is "2".
			Middle = new GroupedListAttribute(context, value.Substring(middleStart, position - middleStart + 1).Trim());
			
			// Remove drops everything through position, so the end number begins just after the
			// middle's last character.
			End = new Dalronia.Xml.NumberAttribute(context, value.Remove(0, position + 1).Trim());
		}
		
		
		/// <summary>
		/// Besides the three parts, this creates the lists read by the Primary, Secondary and
		/// Nested accessors.
		/// </summary>
		protected override void  InitDefaults()
		{
			Start = new Dalronia.Xml.NumberAttribute(context);
			End = new Dalronia.Xml.NumberAttribute(context);
			Middle = new GroupedListAttribute(context);
			primary = new System.Collections.ArrayList();
			secondary = new System.Collections.ArrayList();
			nested = new System.Collections.ArrayList();
		}
		
		/// <summary>
		/// The leading number: x of an "x,y" point.
		/// </summary>
		public Dalronia.Xml.NumberAttribute X
		{
			get { return Start; }
		}

		/// <summary>
		/// The trailing number: y of an "x,y" point.
		/// </summary>
		public Dalronia.Xml.NumberAttribute Y
		{
			get { return End; }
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
		
		public bool HasNested()
		{
			return (nested != null) && (0 != SecondaryCount());
		}
		
		public System.Collections.IEnumerator GetNestedEnumerator()
		{
			return nested.GetEnumerator();
		}
		
		public int NestedCount()
		{
			return nested.Count;
		}
		
		public Dalronia.SVG.PathSegmentAttribute NestedAt(int position)
		{
			return (Dalronia.SVG.PathSegmentAttribute) (nested[position]);
		}
		
		public Dalronia.Xml.NumberAttribute Start2
		{
            get
            {
                return Start;
            }
			
		}
		
		public Dalronia.Xml.NumberAttribute End2
		{
            get
            {
                return End;
            }
			
		}
		
		public GroupedListAttribute Middle2
		{
            get
            {
                return Middle;
            }
			
		}
		
		public override System.String ToString()
		{
			return "\n " + Start2.ToString() + " " + Middle2.ToString() + " " + End2.ToString();
		}
	}
}
