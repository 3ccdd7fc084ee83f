/*
 * XML text reader whose constructors each install a DtdBlockingResolver and which turns named
 * entities into text through HtmlEntities. ExpandEntities rewrites the current node's Value by
 * resolving each &name; run.
 */
using System;
using System.Xml;

using Dalronia.Core;
using Dalronia.Drawing;
using EntityLookup = Dalronia.Xml.HtmlEntities;

namespace Dalronia.Xml
{
	using EntityLookup = Dalronia.Xml.HtmlEntities;
	internal class EntityTextReader : XmlTextReader
	{
		public EntityTextReader() : base() 
		{
			XmlResolver = new DtdBlockingResolver();
		}

		public EntityTextReader(System.IO.Stream stream) : base(stream)
		{
			XmlResolver = new DtdBlockingResolver();
		}

		public EntityTextReader(string url) : base(url) 
		{
			XmlResolver = new DtdBlockingResolver();
		}

		public virtual string ResolveEntityName()
		{
			return EntityLookup.GetEntity(Name);
		}

		public string ResolveEntityName(string entityName)
		{
			// Accepts "&amp;", "amp;" or "amp" alike, because a leading & and a trailing ; are
			// each removed once. A null, empty or lone & name gives an empty string.
			if (entityName == null || entityName.Length == 0)
				return "";
			
			if (entityName[0] == '&' )
				entityName = entityName.Remove(0, 1);
			
			if (entityName.Length == 0) 
				return "";

			if (entityName[entityName.Length - 1] == ';') 
				entityName = entityName.Remove(entityName.Length - 1, 1);
			
			return EntityLookup.GetEntity(entityName);
		}
		
		public string ExpandEntities()
		{
			if (Value.IndexOf('&') != -1)
			{
				string temp = Value;
				int si;
				int start = 0;
				while ((si = temp.IndexOf('&', start)) != -1)
				{
					int endsi = temp.IndexOf(';', si);
					// An & with no later ; ends expansion, returning the text with only the
					// earlier entities replaced.
					if (endsi == -1)
						return temp;
					
					// For "a&x;b", si is 1 and endsi is 3, so ename is "&x" and the overload
					// strips the &. If the lookup yields null, "&x;" is put back unchanged, and
					// start then skips past the inserted text so that text is not rescanned.
					string ename = temp.Substring(si, endsi - si);
					string replacement = ResolveEntityName(ename) ?? temp.Substring(si, endsi - si + 1);
					temp = temp.Remove(si, endsi - si + 1);
					temp = temp.Insert(si, replacement);
					start = si + replacement.Length;
				}
				return temp;
			}
			return Value;
		}
		
		public override bool CanResolveEntity
		{
			get 
			{
				return true;
			}
		}
	}
}
