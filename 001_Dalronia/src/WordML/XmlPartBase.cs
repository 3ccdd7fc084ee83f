/*
 * Base for classes that query a WordML part. Subclasses set document and call InitNamespaces to
 * build namespaceManager. They override Update, which always throws here.
 */
using System;
using System.Xml;
namespace Dalronia.WordML
{
	internal class XmlPartBase
	{
		protected XmlDocument document;
		protected XmlNamespaceManager namespaceManager;

		public virtual void InitNamespaces()
		{
            // document must be set and have a root element before this call.
            namespaceManager = new XmlNamespaceManager(document.NameTable);            
            foreach (XmlAttribute attribute in document.DocumentElement.Attributes)
            {
                // Only prefixed declarations count; a default xmlns attribute has prefix '' and is
                // skipped.
                if (attribute.Prefix == "xmlns" && !namespaceManager.HasNamespace(attribute.Value))
                    namespaceManager.AddNamespace(attribute.LocalName, attribute.Value);
            }
            // Each default is added only while its prefix is still free, so a prefix the document
            // declares keeps the document's URI.
            if (!namespaceManager.HasNamespace("w"))
			    namespaceManager.AddNamespace("w","http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!namespaceManager.HasNamespace("wp"))
			    namespaceManager.AddNamespace("wp","http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            if (!namespaceManager.HasNamespace("a"))
			    namespaceManager.AddNamespace("a","http://schemas.openxmlformats.org/drawingml/2006/main");
            if (!namespaceManager.HasNamespace("pic"))
			    namespaceManager.AddNamespace("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
            if (!namespaceManager.HasNamespace("r"))
                namespaceManager.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            if (!namespaceManager.HasNamespace("wx"))
                namespaceManager.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
		}
		
		public virtual void Update()
		{
			throw new Exception("Can`t use Update class");
		}
	}
}
