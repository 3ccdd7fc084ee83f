/*
 * Holds a paragraph's list settings read from a w:listPr element. w:ilvl gives the level index and
 * w:ilfo the list instance. The auxiliary wx:t and wx:font elements fill two TableIndentProperties
 * objects, returned as tab and font properties. Children are read up to the closing w:listPr, and
 * an empty element keeps the defaults.
 */
using System;
using System.Xml;
namespace Dalronia.WordML 
{
	internal class ListProperties
	{
		private TableIndentProperties m_pPr;
		/// <summary>
		/// Reading never sets this flag. It is false by default and changes only by direct
		/// assignment or through the copy constructor.
		/// </summary>
		public bool isEnabled;
		private TableIndentProperties m_font;
		private ToggleValue m_level;
		/// <summary>
		/// Has no default and stays null until a w:ilfo child is read or SetListInstance is called.
		/// </summary>
		private ValueHolder m_ilvl;				
		public ListProperties()
		{
			InitDefaults();					
		}		
		public ListProperties(ListProperties lvl)
		{
			InitDefaults();
			if (lvl == null)
				return;
			// The level index and tab properties are wrapped in new objects, and isEnabled is
			// copied as a value.
			m_level = new ToggleValue(lvl.GetLevelIndex());
			m_pPr = new TableIndentProperties(lvl.GetTabProperties());
			isEnabled = lvl.isEnabled;
		}
		public ListProperties(WordMlReader XmlReader)
		{
			InitDefaults();
			ReadFromXml(XmlReader);
		}
		protected void ReadFromXml(WordMlReader XmlReader)
		{
			XmlReader.MoveToElement();
			if (!XmlReader.IsEmptyElement)
				while(XmlReader.Read()&& !(XmlReader.NodeType == XmlNodeType.EndElement && XmlReader.Name.Equals(@"w:listPr") )) 
				{
					switch (XmlReader.Name)
					{
						case "w:ilvl":
							m_level = new ToggleValue(XmlReader);
							break;
						case "w:ilfo":
							m_ilvl = new ValueHolder(XmlReader);
							break;					
						case "wx:t":
							m_pPr = new TableIndentProperties(XmlReader);
							break;						
						case "wx:font":
							m_font = new TableIndentProperties(XmlReader);
							break;
					}
				}
		}
		public TableIndentProperties GetTabProperties()
		{
			return m_pPr;
		}
		public void SetTabProperties(TableIndentProperties tabProperties)
		{
			m_pPr = tabProperties;
		}
		public TableIndentProperties GetFontProperties()
		{
			return m_font;
		}
		public void SetFontProperties(TableIndentProperties fontProperties)
		{
			m_font = fontProperties;
		}
		public ToggleValue GetLevelIndex()
		{
			return m_level;
		}
		public void SetLevelIndex(ToggleValue level)
		{
			m_level = level;
		}
		public ValueHolder GetListInstance()
		{
			return m_ilvl;
		}
		public void SetListInstance(ValueHolder listInstance)
		{
			m_ilvl = listInstance;
		}
		protected void InitDefaults()
		{
			m_level = new ToggleValue();
			m_pPr = new TableIndentProperties();
			m_font = new TableIndentProperties();
			isEnabled = false;
		}
	}
}
