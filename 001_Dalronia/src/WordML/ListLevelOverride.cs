/*
 * Reads a w:lvlOverride element. A non-empty w:ilvl attribute sets the override's index, and
 * nested w:lvl children become levels keyed by their own ilvl and numbered from 1 in document
 * order. The copy constructor shares the source's level table.
 */
using System;
using System.Xml;
using System.Collections;
namespace Dalronia.WordML 
{
	internal class ListLevelOverride
	{
		
		private string m_ilvl;
		private Hashtable m_lfo1;
		
		public ListLevelOverride()
		{
			InitDefaults();
		}		
		public ListLevelOverride(ListLevelOverride lvlo)
		{
			InitDefaults();
			if (lvlo == null)
				return;
			m_lfo1 = lvlo.GetLevels();
			m_ilvl = lvlo.GetLevelIndex();
		}
		public ListLevelOverride(WordMlReader XmlReader)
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
				if (sv != null && sv.Length != 0)
				{
					m_ilvl = sv;
				}
			}
			ArrayList levels= new ArrayList();
			XmlReader.MoveToElement();
			if (!XmlReader.IsEmptyElement)
				while(XmlReader.Read()&& !(XmlReader.NodeType == XmlNodeType.EndElement && XmlReader.Name.Equals(@"w:lvlOverride") )) 
				{
					switch (XmlReader.Name)
					{
						case "w:lvl":
							// Keeps w:lvl children only while fewer than ilvl+1 are kept. With
							// ilvl '1' the first two are kept and a third is parsed and dropped,
							// which still moves the reader past it. A missing ilvl converts to 0,
							// so only the first is kept.
							if (levels.Count <= Convert.ToInt32(m_ilvl))
							{
								levels.Add(new ListLevel(XmlReader));
							}
							else
							{
								ListLevel ignore = new ListLevel(XmlReader);
							}
							break;
					}
				}
			for (int i = 0; i < levels.Count; i++)
			{
				ListLevel level = levels[i] as ListLevel;
				level.levelNumber = i+1;
				if (level.GetLevelIndex() != null)
				{
					m_lfo1.Add(level.GetLevelIndex(), level);
				}
			}
		}
		public string GetLevelIndex()
		{
			return m_ilvl;
		}
		public Hashtable GetLevels()
		{
			return m_lfo1;
		}
		public void SetLevels(Hashtable levels)
		{
			m_lfo1 = levels;
		}
		protected void InitDefaults()
		{
			m_lfo1 = new Hashtable();
			m_ilvl = null;
				
		}
		
	}
}
