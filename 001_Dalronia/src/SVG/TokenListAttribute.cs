using System;
using System.Collections;
using Dalronia.Xml;
using Dalronia.SVG;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute & property contains list of names.
	/// Names must not be empty strings.
	/// You can get one name from list by index
	/// </summary> 
	internal class TokenListAttribute : XmlAttribute
	{
		#region private fields

		/// <summary>
		/// Property value storing array (strings)
		/// </summary>
		private ArrayList items;//array of names

		#endregion

		#region constructors
        
		public TokenListAttribute(XmlLoader context) : base(context)
        {
		}
        
		public TokenListAttribute(XmlLoader context, string text) : base(context, text)
        {
		}
        
		public TokenListAttribute(XmlLoader context, string text, string name) : base(context, text, name)
        {
		}
        
		#endregion
		
		#region public methods

		/// <summary>
		/// Splits on single spaces only, so "a  b" yields an empty item between the two spaces.
		/// Each item keeps the text between separators exactly, without trimming.
		/// </summary>
		protected override void Parse(string text)
        {

            // A null text leaves items as they were, and items may still be null, which ItemCount
            // and GetItem do not guard against.
            if (text == null)
            {
            	return;
            };
            InitDefaults();
			
			// Empty text is rejected after SetDefaults, so the list is already empty when the
			// exception leaves.
			if(text == null || text.Length == 0) throw new XmlNodeException("Bad string for parsing");

			int index = 0;
			while (text.Length > 0 && index != -1)
			{
				// The loop stops after the last token, which has no space after it and is added
				// whole.
				index = text.IndexOf(" ");
				if (index == -1)
				{
					items.Add(new StringAttribute(context, text));
				}
				else
				{
					items.Add(new StringAttribute(context, text.Substring(0, index)));
					// A trailing space leaves empty text, which ends the loop without adding an
					// empty item.
					text = text.Remove(0, index + 1);
				}
			}//while(str.Length > 0 && index != -1)
		}

		/// <summary>
		/// Method initializes inner variables of class
		/// </summary>
		protected override void InitDefaults()
        {
			items = new ArrayList();
		}
		
		public bool HasItems()
		{
			// This null check matters because a null parse never creates the list.
			return ( items != null && (0 != ItemCount()) );
		}

        public System.Collections.IEnumerator GetItemEnumerator()
        {
			return items.GetEnumerator();
		}

		public int ItemCount()
		{
			return items.Count;
		}
		
		public StringAttribute GetItem(int position)
		{
			return (StringAttribute)items[position];
		}

		#endregion

		#region overriden methods

		/// <summary>
		/// The dump starts with a "class:" label and then lists one item per line.
		/// </summary>
		public override string ToString()
		{
			string str = "\n    class: ";

			if(HasItems()) 
			{
				for(int i = 0; i < ItemCount(); i++)
				{
					str += "\n\t" + GetItem(i).ToString();
				}
			} 
			
			return str;
		}
		
		#endregion

	} //class TokenListAttribute
}
