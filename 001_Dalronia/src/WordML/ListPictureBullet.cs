/*
 * Reads a w:listPicBullet element. A non-empty w:listPicBulletId attribute becomes the id. Each
 * w:pict child is passed to PictureReader with this object's FoWriter, and its output builds up in
 * the StringWriter that GetWriter returns.
 */
using System;
using System.Xml;
using System.IO;
namespace Dalronia.WordML 
{
	internal class ListPictureBullet
	{
		
		private string m_listPicBulletId;
		private StringWriter m_output;
		private FoWriter m_writer;

		
		public ListPictureBullet()
		{
			InitDefaults();
		}		
		/// <summary>
		/// The copy shares the source's StringWriter and wraps it in a new FoWriter, so writes
		/// through either object land in the same buffer.
		/// </summary>
		public ListPictureBullet(ListPictureBullet lpb)
		{
			InitDefaults();
			if (lpb == null)
				return;
			m_listPicBulletId = lpb.GetBulletId();
			m_output = lpb.GetWriter();
			m_writer = new FoWriter(m_output);
		}
		public ListPictureBullet(WordMlReader XmlReader)
		{
			InitDefaults();
			ReadFromXml(XmlReader);
		}
		protected void ReadFromXml(WordMlReader XmlReader)
		{
			if (XmlReader.HasAttributes)
			{
				string sv = null;
				sv = XmlReader.GetAttribute("w:listPicBulletId");
				if(sv != null && sv.Length != 0)
				{
					m_listPicBulletId = sv;
				}
			}
			XmlReader.MoveToElement();
			if (!XmlReader.IsEmptyElement)
				while(XmlReader.Read()&& !(XmlReader.NodeType == XmlNodeType.EndElement && XmlReader.Name.Equals(@"w:listPicBullet") )) 
				{
					switch (XmlReader.Name)
					{
						case "w:pict":
							new PictureReader(XmlReader,null,m_writer,new ParagraphProperties());
							break;
					}
				}
		}
		public string GetBulletId()
		{
			return m_listPicBulletId;	
		}
		
		public StringWriter GetWriter()
		{
			return m_output;
		}
		protected void InitDefaults()
		{
			m_output = new StringWriter();
			m_writer = new FoWriter(m_output);
			m_writer.Formatting = System.Xml.Formatting.Indented;
			m_listPicBulletId = null;
		}				
	}
	
}
