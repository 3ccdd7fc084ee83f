/*
 * Holds one numbering level of a list, read from a w:lvl element. The w:ilvl attribute gives its
 * index. Child elements up to the closing w:lvl set the start value, restart level, number format,
 * level text, justification, picture bullet, paragraph style, and paragraph and run properties.
 * ListDefinition and ListLevelOverride build these from their readers and set levelNumber
 * afterwards.
 */
using System;
using System.Xml;
namespace Dalronia.WordML 
{
	internal class ListLevel
	{
		private ValueHolder m_startAt;
		private ValueHolder m_lvlRestart;
		private ToggleValue m_numberStyle;
		private ValueHolder m_lvlText;
		private ValueHolder m_lvlJc;
		private string m_ilvl;
		private ValueHolder m_lvlPicBulletId;
		private ValueHolder m_paraStyle;
		private ParagraphProperties m_pPr;
		private RunProperties m_rPr;
		/// <summary>
		/// 1-based position among its siblings, assigned by the containing ListDefinition or
		/// ListLevelOverride. It is 0 until then, and the copy constructor copies it.
		/// </summary>
		public int levelNumber;
		
		public ListLevel()
		{
			InitDefaults();
		}		
		/// <summary>
		/// Each property is wrapped in a new object through its copy constructor; the index string
		/// is shared as is.
		/// </summary>
		public ListLevel(ListLevel lvl)
		{
			InitDefaults();
			if (lvl == null)
				return;
			m_startAt = new ValueHolder (lvl.GetStartValue());
			m_lvlRestart = new ValueHolder(lvl.GetRestartLevel());
			m_numberStyle = new ToggleValue(lvl.GetNumberFormat());
			m_lvlText = new ValueHolder(lvl.GetLevelText());
			m_lvlJc = new ValueHolder(lvl.GetJustification());
			m_lvlPicBulletId = new ValueHolder(lvl.GetPictureBulletId());
			m_paraStyle = new ValueHolder(lvl.GetParagraphStyle());
			m_rPr = new RunProperties(lvl.GetRunProperties());
			m_pPr = new ParagraphProperties(lvl.GetParagraphProperties());
			m_ilvl = lvl.GetLevelIndex();
			levelNumber = lvl.levelNumber;
		}

		public ListLevel(WordMlReader XmlReader)
		{
			InitDefaults();
			ReadFromXml(XmlReader);
		}
		protected void ReadFromXml(WordMlReader XmlReader)
		{
			if (XmlReader.HasAttributes)
			{
				string sv = null;
				sv = XmlReader.GetAttribute("w:ilvl");
				if (sv != null)
				{
					m_ilvl = sv;
				}
			}
			XmlReader.MoveToElement();
			// An empty w:lvl element keeps all defaults. Otherwise reading stops at the first
			// closing w:lvl, and unrecognized children are passed over.
			if (!XmlReader.IsEmptyElement)
				while(XmlReader.Read()&& !(XmlReader.NodeType == XmlNodeType.EndElement && XmlReader.Name.Equals(@"w:lvl") )) 
				{
					switch (XmlReader.Name)
					{
						case "w:start":
							m_startAt = new ValueHolder(XmlReader);
							break;
						case "w:lvlRestart":
							m_lvlRestart = new ValueHolder(XmlReader);
							break;
						case "w:nfc":
							m_numberStyle = new ToggleValue(XmlReader);
							break;						
						case "w:lvlText":
							m_lvlText = new ValueHolder(XmlReader);
							break;
						case "w:lvlJc":
							m_lvlJc = new ValueHolder(XmlReader);
							break;
						case "w:lvlPicBulletId":
							m_lvlPicBulletId = new ValueHolder(XmlReader);
							break;
						case "w:pStyle":
							m_paraStyle = new ValueHolder(XmlReader);
							break;
						case "w:pPr":
							m_pPr = new ParagraphProperties(XmlReader);
							break;
						case "w:rPr":
							m_rPr = new RunProperties(XmlReader);
							break;
					}
				}
		}
		public ValueHolder GetStartValue()
		{
			return m_startAt;
		}
		public ValueHolder GetRestartLevel()
		{
			return m_lvlRestart;
		}
		public ToggleValue GetNumberFormat()
		{
			return m_numberStyle;
		}
		public ValueHolder GetLevelText()
		{
			return m_lvlText;
		}
		public ValueHolder GetJustification()
		{
			return m_lvlJc;
		}
		public string GetLevelIndex()
		{
			return m_ilvl;
		}
		public ValueHolder GetPictureBulletId()
		{
			return m_lvlPicBulletId;
		}
		public ValueHolder GetParagraphStyle()
		{
			return m_paraStyle;
		}
		public ParagraphProperties GetParagraphProperties()
		{
			return m_pPr;
		}
		public RunProperties GetRunProperties()
		{
			return m_rPr;
		}		
		/// <summary>
		/// Every field starts as an empty holder and the index as '0', so a level lacking some
		/// child element still returns an object from that getter rather than null.
		/// </summary>
		protected void InitDefaults()
		{
			m_startAt = new ValueHolder();
			m_lvlRestart = new ValueHolder();
			m_numberStyle = new ToggleValue();
			m_lvlText = new ValueHolder();
			m_lvlJc = new ValueHolder();
			m_lvlPicBulletId = new ValueHolder();
			m_paraStyle = new ValueHolder();
			m_rPr = new RunProperties();
			m_pPr = new ParagraphProperties();
			m_ilvl = "0";
			levelNumber = 0;
		}
	}
	
}
