/*
 * Reads a w:listDef element from a forward-only reader. The w:listDefId attribute becomes the id,
 * and child elements up to the closing w:listDef supply the template code, the style link and the
 * levels. Levels sit in a table keyed by their ilvl value, and the copy constructor shares that
 * same table object with its source.
 */
using System;
using System.Xml;
using System.Collections;
namespace Dalronia.WordML 
{
	internal class ListDefinition
	{
		private string m_shortName;
		private ValueHolder m_plt;
		private Hashtable m_lvls;		
		private ValueHolder m_styleLink;
		public ListDefinition()
		{
			InitDefaults();
		}
		public ListDefinition(ListDefinition ilbd)
		{
			InitDefaults();
			if (ilbd == null)
				return;
			m_lvls = ilbd.GetLevels();
			m_shortName = ilbd.GetListDefinitionId();
			m_styleLink = new ValueHolder(ilbd.GetStyleLink());
		}

		public ListDefinition(WordMlReader XmlReader)
		{
			InitDefaults();
			ReadFromXml(XmlReader);
		}
		protected void ReadFromXml(WordMlReader XmlReader)
		{
			string sv;
			if (XmlReader.HasAttributes)
			{
				sv = null;
				sv = XmlReader.GetAttribute("w:listDefId");
				if (sv != null)
				{
					m_shortName = sv;
				}
			}
			ArrayList levels= new ArrayList();
			XmlReader.MoveToElement();
			if (!XmlReader.IsEmptyElement)
				while(XmlReader.Read()&& !(XmlReader.NodeType == XmlNodeType.EndElement && XmlReader.Name.Equals(@"w:listDef") )) 
				{
					switch (XmlReader.Name)
					{
						case "w:plt":
							m_plt = new ValueHolder(XmlReader);
							break;
						case "w:lvl":
							levels.Add(new ListLevel(XmlReader));
							break;
						case "w:listStyleLink":
							m_styleLink = new ValueHolder(XmlReader);
							break;
					}
				}
			// levelNumber is the 1-based position in document order, so the third w:lvl gets 3
			// whatever its ilvl. Two levels with the same ilvl make Hashtable.Add throw.
			for (int i = 0; i < levels.Count; i++)
			{
				ListLevel level = levels[i] as ListLevel;
				level.levelNumber = i + 1;
				if (level.GetLevelIndex() != null)
				{
					m_lvls.Add(level.GetLevelIndex(), level);
				}
			}
		}
		public string GetListDefinitionId()
		{
			return m_shortName;
		}
		public ValueHolder GetTemplateCode()
		{
			return m_plt;
		}
		public Hashtable GetLevels()
		{
			return m_lvls;
		}
		public void SetLevels(Hashtable levels)
		{
			m_lvls = levels;
		}
		public ValueHolder GetStyleLink()
		{
			return m_styleLink;
		}
		/// <summary>
		/// The template code gets no default and stays null unless w:plt is read.
		/// </summary>
		protected void InitDefaults()
		{
			m_lvls= new Hashtable();
			m_shortName = "";
			m_styleLink = null;
		}
	}
}
