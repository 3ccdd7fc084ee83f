/*
 * A document package that exposes streams keyed by string name. At construction it takes them from
 * the images a DocxTransformer collects over the package's document.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Dalronia.Xml;
using Tag = Dalronia.Xml.Tag;
using Dalronia.Packaging;

namespace Packaging
{
	public class ResourcePackage : DocumentPackage
	{
		private System.Collections.Generic.Dictionary<string, System.IO.Stream> streams = new System.Collections.Generic.Dictionary<string, System.IO.Stream>();

		public System.Collections.Generic.Dictionary<string, System.IO.Stream> Streams
		{
			get
			{
				return streams;
			}
		}

		public ResourcePackage(string uri)
			: base(uri)
		{
			// The empty dictionary from the field initializer is replaced, so Streams is the
			// transformer's Images dictionary.
			streams = new DocxTransformer(Document, DocumentPackage.Names).Images;
		}
	}
}
