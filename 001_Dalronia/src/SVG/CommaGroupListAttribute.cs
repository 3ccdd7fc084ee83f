using Dalronia.Xml;
using Dalronia.SVG;
using System;
using System.Collections;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute & property contains two lists of values:
	/// 1) values before the first comma;
	/// 2) values after the first comma.
	/// Values are separated by white-spaces or commas.
	/// </summary> 
	internal class CommaGroupListAttribute : XmlAttribute
	{
		#region private fields

		/// <summary>
		/// List of values after the first comma
		/// </summary>
		private ArrayList rightItems;
        
		/// <summary>
		/// List of values before the first comma
		/// </summary>
		private ArrayList leftItems;

		#endregion
		
		#region constructors
        
		public CommaGroupListAttribute(XmlLoader context) : base(context)
        {
		}
        
		public CommaGroupListAttribute(XmlLoader context, string text) : base(context, text)
        {
		}

		#endregion

		#region public methods

		/// <summary>
		/// Only the first comma splits the two groups. Later commas act as plain separators and do
		/// not start a third group.
		/// </summary>
		protected override void Parse(string text)
        {
			InitDefaults();//init fields
            
			int index = text.IndexOf(",");
			// At least one comma is required, so a single group is rejected.
			if (index == -1) throw new XmlNodeException("Bad string for parsing");
            
			// Spaces directly before the first comma are removed so that the last left token ends
			// at the comma. For example, "1 2 , 3" becomes "1 2, 3".
			while(index > 0 && text[index - 1] == ' ') 
			{
				text = text.Remove(index - 1, 1);
				index--;
			}
            
			bool isAPointF = false;
            
			if(text == null || text.Length == 0) throw new XmlNodeException("Bad string for parsing");
            
			while (text.Length > 0 && index != -1)
			{
				text = text.Trim();
				index = text.IndexOf(" ");//index of white-space

				bool isNext = false;
				// The nearer of the next space and the next comma ends the token. Ending at a
				// comma marks that a group boundary was crossed.
				if (index == -1 || index > text.IndexOf(",") && text.IndexOf(",") != -1)
				{
					index = text.IndexOf(",");
					isNext = true;
				}


				string xmlAttributeString = "";
				if (index == -1)
				{
					xmlAttributeString = text;
				}
				else
				{
					xmlAttributeString = text.Substring(0, index);
					text = text.Remove(0, index + 1);
				}

				// Empty tokens, such as those produced by ", " after a comma, are skipped.
				if (xmlAttributeString.Length != 0)
					if(!isAPointF)
						leftItems.Add(new WhitespaceAttribute(context, xmlAttributeString));
					else 
						rightItems.Add(new WhitespaceAttribute(context, xmlAttributeString));
                
				// The switch comes after the add, so the token just before the comma still goes to
				// the left list.
				if (isNext && !isAPointF) isAPointF = true;

			}//while
		}

		/// <summary>
		/// Method initializes inner variables of class
		/// </summary>
		protected override void InitDefaults()
        {
			leftItems = new ArrayList();
			rightItems = new ArrayList();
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
		
		#endregion

		#region overriden methods

		/// <summary>
		/// The output always contains one comma, even when both lists are empty.
		/// </summary>
		public override string ToString()
		{
			string str = "";

			if (HasLeftItems()) 
			{
				for(int i = 0; i < LeftItemCount(); i++)
				{
					str += " " + GetLeftItem(i).ToString();
				}
			} 
			
			str += ",";

			if (HasRightItems()) 
			{
				for(int i = 0; i < RightItemCount(); i++)
				{
					str += " " + GetRightItem(i).ToString();
				}
			} 

			return str;
		}
		
		#endregion

	} //class CommaGroupListAttribute
}
