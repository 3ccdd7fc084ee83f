/*
 * Wraps an XmlUrlResolver so that DTD requests load as empty streams, unless a static table shared
 * by every instance allows or redirects them.
 */
namespace Dalronia.Xml{
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

	// This class exists, because of XHTML references in our dtds, 
	// and subsequent exceptions.
	public class DtdBlockingResolver: XmlResolver{
		/// <summary>
		/// Keys are identifiers or URI strings; a value of true lets the request through, and a Uri
		/// redirects it. Allow, Disallow and MapLocation share keys, so the last call for an id
		/// wins, and all access is under a lock on this table.
		/// </summary>
		private static readonly Hashtable locations = new Hashtable();
		private readonly XmlResolver inner;
		
		public DtdBlockingResolver(){
			inner = new XmlUrlResolver();
		}

		public static void Allow(string id){
			lock(locations){
				locations[id] = true;
			}
		}

		public static void Disallow(string id){
			lock(locations){
				locations.Remove(id);
			}
		}

		public static void MapLocation(string id, Uri location){
			lock(locations){
				locations[id] = location;
			}
		}

		/// <summary>
		/// Lookup tries the absolute URI, then the original string. Example: an unlisted URI ending
		/// in ".dtd" gets an empty MemoryStream, while a mapped one is fetched from its Uri.
		/// </summary>
		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn){
			object entry;
			lock(locations){
				entry = locations[absoluteUri.AbsoluteUri];
				if(entry == null){
					entry = locations[absoluteUri.OriginalString];
				}
			}
			if(entry is Uri){
				return inner.GetEntity((Uri)entry, role, ofObjectToReturn);
			}
			if(entry != null){
				return inner.GetEntity(absoluteUri, role, ofObjectToReturn);
			}
			Regex dtdPattern = new Regex("-//?W3C//?DTD");
			if(absoluteUri.AbsoluteUri.EndsWith(".dtd") ||
				dtdPattern.IsMatch(absoluteUri.AbsoluteUri)
			){
				return new MemoryStream();
			}
			return inner.GetEntity(absoluteUri, role, ofObjectToReturn);
		}

		public override Uri ResolveUri(Uri baseUri, string relativeUri){
			return inner.ResolveUri(baseUri, relativeUri);
		}

		public override ICredentials Credentials{
			set{
				inner.Credentials = value;
			}
		}
	}
}
