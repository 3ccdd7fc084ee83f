/*
 * Moves the text of w:binData elements into the caller's table, keyed by each element's w:name
 * attribute, and deletes every w:binData element from the document so later passes no longer meet
 * it.
 */
using System;
using System.Xml;
using System.Collections;

namespace Dalronia.BinaryData
{
	internal class BinaryDataExtractor
	{
		public static void ExtractBinaryData(XmlDocument document, XmlNamespaceManager namespaceManager, ref Hashtable binaryData)
		{
			XmlNodeList binDataNodes = document.SelectNodes("//w:binData",namespaceManager);
			if (binDataNodes.Count != 0)
			{
				for (int i = 0; i < binDataNodes.Count; i++)
				{
					string name = ((XmlElement)binDataNodes[i]).GetAttribute("name", namespaceManager.LookupNamespace("w"));
					// A name already in the table keeps its first value.
					if (!binaryData.ContainsKey(name))
					{
						foreach (XmlNode child in binDataNodes[i].ChildNodes)
						{
							if (child.NodeType == XmlNodeType.Text)
							{
								binaryData.Add(name, child.Value.Trim());
							}
						}
					}
					binDataNodes[i].ParentNode.RemoveChild(binDataNodes[i]);
				}
			}
		}
	}
}
