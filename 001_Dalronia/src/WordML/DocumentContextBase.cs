/*
 * Collects WordML document and custom properties and resolves DOCPROPERTY and INFO fields against
 * them. DocumentContextBase holds the shared property table and namespace manager.
 * FieldProcessor.ProcessPart walks the tree depth first and handles each node's children before
 * recursing into them. Field instructions come from a w:fldSimple w:instr attribute or from a
 * paragraph's w:instrText runs. ApplyFieldInstruction looks up the named property, and
 * ReplaceFieldResult, with CollectFieldResultTexts, writes the value into the field's result text.
 */
using System;
using System.Xml;
using System.Collections;
namespace Dalronia.WordML 
{
	internal class DocumentContextBase
	{
		/// <summary>
		/// Maps an element's local name to its inner text; ProcessPart fills it and
		/// ApplyFieldInstruction reads it.
		/// </summary>
		public Hashtable DocumentProperties;
		public XmlNamespaceManager namespaceManager;
		public DocumentContextBase(XmlNamespaceManager manager)
		{
			namespaceManager = manager;
			DocumentProperties = new Hashtable();
		}
		public DocumentContextBase()
		{
			DocumentProperties = new Hashtable();
		}
		public void SetNamespaceManager(XmlNamespaceManager manager)
		{
			namespaceManager = manager;
		}
		public virtual void ProcessPart(XmlDocument document, XmlNode node)
		{
		}
	}
	internal class FieldProcessor : DocumentContextBase
	{
        bool replaceFields = false;

		public FieldProcessor(XmlNamespaceManager manager):base(manager)
		{

		}
		public FieldProcessor():base()
		{
		}
        /// <summary>
        /// Adds each xmlns:prefix declaration on the node whose prefix the manager does not yet
        /// know, so those prefixes work in later XPath queries.
        /// </summary>
        public void RegisterNamespaces(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
                if (!namespaceManager.HasNamespace(attribute.LocalName) && attribute.Prefix == "xmlns")
                    namespaceManager.AddNamespace(attribute.LocalName, attribute.Value);
        }

		public void ProcessPart(XmlDocument document, XmlNode node)
		{
			if(namespaceManager == null)
			{
				namespaceManager = new XmlNamespaceManager(document.NameTable);
				namespaceManager.AddNamespace("w","http://schemas.microsoft.com/office/word/2003/wordml");
				namespaceManager.AddNamespace("v","rn:schemas-microsoft-com:vml");
				namespaceManager.AddNamespace("w10","urn:schemas-microsoft-com:office:word");
				namespaceManager.AddNamespace("sl","http://schemas.microsoft.com/schemaLibrary/2003/core");
				namespaceManager.AddNamespace("aml","http://schemas.microsoft.com/aml/2001/core");
				namespaceManager.AddNamespace("wx","http://schemas.microsoft.com/office/word/2003/auxHint");
				namespaceManager.AddNamespace("o","urn:schemas-microsoft-com:office:office");
                namespaceManager.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                namespaceManager.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
                namespaceManager.AddNamespace("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
                namespaceManager.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			}
            if (node.Name == "w:wordDocument")
                RegisterNamespaces(node);

			// All direct children are handled before recursion starts, so when this runs on the
			// root element, an o:DocumentProperties directly under it is read before any body
			// paragraph's field is evaluated.
			foreach(XmlNode child in node.ChildNodes)
			{
				string instruction = "";
				switch(child.Name)
				{
					case "o:DocumentProperties":
						foreach(XmlNode property in child.ChildNodes)
						{
							// Only element children count, and the first value seen for a local
							// name wins, also across the built-in and custom lists, which share
							// one table.
							if (!DocumentProperties.Contains(property.LocalName) && property.NodeType == XmlNodeType.Element)
								DocumentProperties.Add(property.LocalName,property.InnerText);
						}
						break;
					case "o:CustomDocumentProperties":
						foreach(XmlNode property in child.ChildNodes)
						{
							if (!DocumentProperties.Contains(property.LocalName) && property.NodeType == XmlNodeType.Element)
								DocumentProperties.Add(property.LocalName,property.InnerText);
						}
						break;
					case "w:fldSimple":
						XmlAttribute instrAttribute = child.Attributes["w:instr"];
						if (instrAttribute != null)
						{
							// Drops the \* MERGEFORMAT switch and all after it: 'DOCPROPERTY Title
							// \* MERGEFORMAT' becomes 'DOCPROPERTY Title '.
							if (instrAttribute.Value.IndexOf("\\* MERGEFORMAT") != -1)
							{
								instruction += instrAttribute.Value.Substring(0, instrAttribute.Value.IndexOf("\\* MERGEFORMAT"));
							}
							else
							{
								instruction += instrAttribute.Value;
							}
						}
						// replaceFields is tested first, so while it is false the instruction is
						// not evaluated and the field is left as is. When it succeeds, the field's
						// child nodes are copied before it and the w:fldSimple element is removed.
						if(replaceFields && ApplyFieldInstruction(document, node, child, instruction))
						{
							foreach(XmlNode fieldChild in child.ChildNodes)
							{
								child.ParentNode.InsertBefore(fieldChild.Clone(), child);
							}
							child.RemoveAll();
							node.RemoveChild(child);
						}
						break;
					case "w:p": 
						// Every instrText of the paragraph is appended to one instruction string,
						// so several fields in one paragraph are evaluated together and the first
						// resolvable DOCPROPERTY or INFO wins.
						XmlNodeList instrNodes = child.SelectNodes("w:r/w:instrText", namespaceManager);
						foreach(XmlNode instrNode in instrNodes)
						{
							string text = instrNode.InnerText;
							if(text.IndexOf(@"\* MERGEFORMAT") != -1)
							{
								instruction += text.Substring(0, text.IndexOf(@"\* MERGEFORMAT"));
							}
							else 
							{
								instruction += text;
							}
						}
						// ApplyFieldInstruction runs first and rewrites the result text whatever
						// replaceFields is. The flag only decides whether the instruction and
						// fldChar runs are then removed, leaving only result runs.
						if(ApplyFieldInstruction(document, node, child, instruction) && replaceFields)
						{
							XmlNodeList fieldNodes = child.SelectNodes("w:r/w:instrText", namespaceManager);
							foreach(XmlNode fieldNode in fieldNodes)
							{
                                child.RemoveChild(fieldNode.ParentNode);
							}
							fieldNodes = child.SelectNodes("w:r/w:fldChar", namespaceManager);
							foreach(XmlNode fieldNode in fieldNodes)
							{
                                child.RemoveChild(fieldNode.ParentNode);
							}
						}
						break;
					default:break;
				}
			}
			foreach(XmlNode child in node.ChildNodes)
				ProcessPart(document, child);
		}
		/// <summary>
		/// Walks the subtree with level as depth and shares state through ref. The first fldChar of
		/// type separate opens the result at its depth, and w:t elements inside w:r are queued
		/// while it is open. An end fldChar at that depth closes it and stops that sibling loop.
		/// Because resultLevel stays set, a later separate is ignored, so only the first field
		/// result is collected.
		/// </summary>
		private void CollectFieldResultTexts(XmlNode node, ref Queue texts, int level, ref bool inResult, ref int resultLevel)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
                    if (child.Attributes["w:fldCharType"] != null)
                    {
                        if (child.Attributes["w:fldCharType"].Value == "separate" && resultLevel == -1)
                        {
                            inResult = true;
                            resultLevel = level;
                        }
                        if (child.Attributes["w:fldCharType"].Value == "end" && level == resultLevel)
                        {
                            inResult = false;
                            break;
                        }
                    }
					if (child.LocalName == "t" && child.ParentNode.LocalName == "r")
					{
						if (inResult)
						{
							texts.Enqueue(child);
						}
					}
					CollectFieldResultTexts(child, ref texts, level + 1, ref inResult, ref resultLevel);
				}
			}
		}

		private bool ReplaceFieldResult(XmlDocument document, XmlNode node, XmlNode field, string value)
		{
			if(value != "" && value != null)
			{
				Queue texts = new Queue();
				bool inResult = false;
				int resultLevel = -1;
				// The queue is filled before any change, so removing runs below does not disturb
				// the walk.
				CollectFieldResultTexts(field, ref texts, 0, ref inResult, ref resultLevel);				
				if(texts.Count != 0)
				{
					bool replaced = false;
					// The first result text gets the value, and the run of every later result text
					// is removed: results 'Old' and 'Name' in two runs become one run holding the
					// value.
					foreach(XmlNode text in texts)
					{
						if(replaced)
						{
							field.RemoveChild(text.ParentNode);
						}
						else 
						{
							text.RemoveAll();
							text.PrependChild(document.CreateTextNode(value));
							replaced = true;
						}
					}
				}
				else 
				{
					// When no result text was found, a new w:r/w:t holding the value is put at the
					// start of the field.
					XmlNode text = document.CreateNode(XmlNodeType.Element, "w", "t", namespaceManager.LookupNamespace("w"));
					text.PrependChild(document.CreateTextNode(value));
					XmlNode run = document.CreateNode(XmlNodeType.Element, "w","r", namespaceManager.LookupNamespace("w"));
					run.PrependChild(text);
					field.PrependChild(run);
				}
				return true;
			}
			return false;
		}

		public bool ApplyFieldInstruction(XmlDocument document, XmlNode node, XmlNode field, string instruction)
		{
			// Splitting on single spaces, newlines and tabs leaves empty tokens for repeated
			// separators. ' DOCPROPERTY  Title' gives '', 'DOCPROPERTY', '', 'Title', so the loop
			// skips the empty token and looks up 'Title' as the exact key.
			if(instruction != "")
			{
				char [] separators = {' ', '\n', '\t'};
				string [] tokens = instruction.Split(separators);
				for(int i = 0; i < tokens.Length; i++)
				{
					string value = "";
					switch(tokens[i])
					{
						case "DOCPROPERTY":
						case "INFO":
							while(i + 1 < tokens.Length && tokens[i+1] == "")
							{
								i++;
								if (i == tokens.Length)
									return false;
							}
							if(i < tokens.Length - 1 && DocumentProperties[tokens[i+1]] != null)
							{
								value = (string) DocumentProperties[tokens[i+1]];
								i++;
							}
							// An unknown property leaves value empty, ReplaceFieldResult returns
							// false, and scanning continues with later tokens.
							if(ReplaceFieldResult(document, node, field, value))
							{
								return true;
							}
							break;
						default:break;
					}
				}
			}
			return false;
		}
	}
}
