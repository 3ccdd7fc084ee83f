/*
 * Reads a w:list element. A non-empty w:ilfo attribute becomes the instance id, w:ilst gives the
 * list index and w:lvlOverride gives the level override. Without them the index defaults to '0'
 * and the override is empty.
 */
using System;
using System.Xml;
namespace Dalronia.WordML 
{
	internal class ListInstance
	{
		
		private string m_lsid;
		private ValueHolder m_lt1;
		private ListLevelOverride m_listOverride;
		
		public ListInstance()
		{
			InitDefaults();
		}		
		/// <summary>
		/// Wraps the source's index and override in new objects, but the new override still shares
		/// the source's level table through ListLevelOverride's copy constructor.
		/// </summary>
		public ListInstance(ListInstance ss)
		{
			InitDefaults();
			if (ss == null)
				return;
			m_lt1 = new ValueHolder(ss.GetListIndex());
			m_listOverride = new ListLevelOverride(ss.GetLevelOverride());
			m_lsid = ss.GetListInstanceId();
		}
		public ListInstance(WordMlReader XmlReader)
		{
			InitDefaults();
			ReadFromXml(XmlReader);
		}
		protected void ReadFromXml(WordMlReader XmlReader)
		{
			
			if (XmlReader.HasAttributes)
			{
				string sv = null;
				sv = XmlReader.GetAttribute("w:ilfo");
				if(sv != null && sv.Length != 0)
				{
					m_lsid = sv;
				}
				
			}
			XmlReader.MoveToElement();
			if (!XmlReader.IsEmptyElement)
			
				while(XmlReader.Read()&& !(XmlReader.NodeType == XmlNodeType.EndElement && XmlReader.Name.Equals(@"w:list") )) 
				{
					switch (XmlReader.Name)
					{
					
						case "w:ilst":
						
							m_lt1 = new ValueHolder(XmlReader);
							break;
							
						// Each w:lvlOverride replaces the previous one, so only the last is kept.
						case "w:lvlOverride":
						
							m_listOverride = new ListLevelOverride(XmlReader);
							break;
						
					}
				}
			}
		public string GetListInstanceId()
		{
			return m_lsid;	
		}
		public ValueHolder GetListIndex()
		{
			return m_lt1;
		}
		public ListLevelOverride GetLevelOverride()
		{
			return m_listOverride;
		}		
		protected void InitDefaults()
		{
			m_lt1 = new ValueHolder("0");
			m_listOverride = new ListLevelOverride();
			m_lsid = null;
				
		}
		
	}
}
