using System;
using System.Collections;
using Dalronia.Xml;
using Dalronia.SVG;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute & property contains 3 parts:
	/// 1) first number
	/// 2) list of values (see CommaGroupListAttribute)
	/// 3) last number
	/// You can use 3 properties FirstValue, Pairs, LastValue
	///  to get value.
	/// </summary> 
	internal class CoordinateListAttribute : XmlAttribute
	{
		#region private fields

		/// <summary>
		/// The value before the first comma or '#'
		/// </summary>
		protected NumberAttribute firstValue;
		/// <summary>
		/// The value after the list of values
		/// </summary>
		protected NumberAttribute lastValue;
		/// <summary>
		/// The list of values between the first and the last value
		/// </summary>
		protected CommaGroupListAttribute pairs;

		/// <summary>
		/// List of values before the comma
		/// </summary>
		private ArrayList leftItems;
		
		/// <summary>
		/// List of values after the comma
		/// </summary>
		private ArrayList rightItems;
		
		/// <summary>
		/// List of child CoordinateListAttribute values
		/// </summary>
		private ArrayList children;
		#endregion

		#region constructors
        
		public CoordinateListAttribute(XmlLoader context) : base(context)
        {
		}
        
		public CoordinateListAttribute(XmlLoader context, string text) : base(context, text)
        {
		}

		#endregion

		#region public methods

		/// <summary>
		/// Empty text returns without calling SetDefaults, so the list fields stay null.
		/// </summary>
		protected override void Parse(string text)
        {
			if(text == null || text.Length == 0) 
				return;
			
			// Despite its name, this is the index of the first comma. A '#' that comes earlier,
			// or any '#' when there is no comma, replaces it. If neither character is present,
			// the index is -1 and Substring throws.
			int	firstSpaceIndex	= text.IndexOf(',');
			int	firstHashIndex	= text.IndexOf('#');
			
			if (firstHashIndex != -1 && (firstSpaceIndex == -1 || firstSpaceIndex > firstHashIndex))
				firstSpaceIndex = firstHashIndex;

			firstValue = new NumberAttribute(context, text.Substring(0, firstSpaceIndex).Trim());
			// This saves where the pairs start, which is the first separator itself.
			int thirdHashIndex = firstSpaceIndex;

			firstHashIndex = text.LastIndexOf('#');

			// If a '#' appears after the first separator, the pairs end at the first space after
			// the last '#'. The loop needs such a space to exist.
			if(firstSpaceIndex < firstHashIndex)
			{
				firstSpaceIndex = firstHashIndex;
				while(text[firstSpaceIndex] != ' ') firstSpaceIndex++;
			}

			// For example, "1,a b#c 5" gives first "1", pairs ",a b#c" and last "5".
			pairs = new CommaGroupListAttribute(context, text.Substring(thirdHashIndex, firstSpaceIndex - thirdHashIndex + 1).Trim());
			lastValue = new NumberAttribute(context, text.Remove(0, firstSpaceIndex + 1).Trim());
		}

		/// <summary>
		/// Method initializes inner variables of class
		/// </summary>
		protected override void InitDefaults()
        {
			firstValue = new NumberAttribute(context);
			lastValue = new NumberAttribute(context);
			pairs = new CommaGroupListAttribute(context);
			leftItems = new ArrayList();
			rightItems = new ArrayList();
			children = new ArrayList();
		}
		
		/// <summary>
		/// Returns true if the list of values before the comma is not empty
		/// </summary>
		public bool HasLeftItems()
		{
			return ( leftItems != null && (0 != LeftItemCount()) ); 
		}


		/// <summary>
		/// Returns enumerator of the list of values before the comma
		/// </summary>
		/// <returns>System.Collections.IEnumerator</returns>
		public System.Collections.IEnumerator GetLeftEnumerator()
        {
			return leftItems.GetEnumerator();
		}

		/// <summary>
		/// Returns count of values before the comma
		/// </summary>
		public int LeftItemCount()
		{
			return leftItems.Count;
		}

		/// <summary>
		/// Returns value before the comma
		/// </summary>
		/// <param name="position">index in the list</param>
		public WhitespaceAttribute GetLeftItem(int position)
		{
			return (WhitespaceAttribute)leftItems[position];
		}
		
		/// <summary>
		/// Returns true if the list of values after the comma is not empty
		/// </summary>
		public bool HasRightItems()
		{
			return ( rightItems != null && (0 != RightItemCount()) ); 
		}
		
		
		/// <summary>
		/// Returns enumerator of the list of values after the comma
		/// </summary>
		/// <returns>System.Collections.IEnumerator</returns>
		public System.Collections.IEnumerator GetRightEnumerator()
        {
			return rightItems.GetEnumerator();
		}

		/// <summary>
		/// Returns count of values after the comma
		/// </summary>
		public int RightItemCount()
		{
			return rightItems.Count;
		}

		/// <summary>
		/// Returns value after the comma
		/// </summary>
		/// <param name="position">index in the list</param>
		public WhitespaceAttribute GetRightItem(int position)
		{
			return (WhitespaceAttribute)rightItems[position];
		}		
		
		/// <summary>
		/// Returns true if the list of child values is not empty
		/// </summary>
		public bool HasChildren()
		{
			// This tests RightItemCount, not ChildCount.
			return ( children != null && (0 != RightItemCount()) ); 
		}
		
		
		/// <summary>
		/// Returns enumerator of the list of child values
		/// </summary>
		/// <returns>System.Collections.IEnumerator</returns>
		public System.Collections.IEnumerator GetChildEnumerator()
        {
			return children.GetEnumerator();
		}

		/// <summary>
		/// Returns count of child values
		/// </summary>
		public int ChildCount()
		{
			return children.Count;
		}

		/// <summary>
		/// Returns child value
		/// </summary>
		/// <param name="position">index in the list</param>
		public CoordinateListAttribute GetChild(int position)
		{
			return (CoordinateListAttribute)children[position];
		}	

		/// <summary>
		/// Returns the first value
		/// </summary>
		public NumberAttribute FirstValue
		{
			get
			{
				return firstValue;
			}
		}
		
		/// <summary>
		/// Returns the last value
		/// </summary>
		public NumberAttribute LastValue
		{
			get
			{
				return lastValue;
			}
		}
		
		/// <summary>
		/// Returns the list of values between the first and the last value
		/// </summary>
		public CommaGroupListAttribute Pairs
		{
			get
			{
				return pairs;
			}
		}


		#endregion

		#region overriden methods

		public override string ToString()
		{
			return "\n " + FirstValue.ToString() + " " + Pairs.ToString() + " " + LastValue.ToString();
		}
		#endregion

	} //class CoordinateListAttribute
}
