/*
 * Rewrites a WordprocessingML document in place. It pulls out binary data, pads empty paragraphs,
 * removes hidden runs and stray paragraphs, adds a space after paragraphs that hold only
 * absolutely positioned shapes, and finally merges neighbouring runs with the same formatting. The
 * rules table maps element or attribute local names to an ElementMatchRule that steers the run
 * comparison. If a Disable rule's element occurs anywhere in the document, Process stops before
 * merging. The namespace manager built from the root element serves every XPath query here and is
 * handed on to the extractor and to ParagraphNormalizer.
 */
namespace Dalronia.BinaryData
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Xml;

    internal class WRAnalyzer
    {
        /// <summary>
        /// Keyed by local name only, so a rule applies to elements and attributes of that name in
        /// any namespace; Hashtable.Add throws on a duplicate name, both here and in Add.
        /// </summary>
        private Hashtable rules;
        private XmlDocument document;
        private XmlNamespaceManager namespaceManager;

        public WRAnalyzer(ref XmlDocument document)
        {
            this.rules = new Hashtable();
			this.document = document;
			this.InitializeRules();
			this.InitializeNamespaces();
		}

		private void InitializeRules()
		{
			// Skip means a run holding that child (break, tab, no-break hyphen) never merges.
			// Ignore drops the element or attribute from the comparison, so differing proof or
			// rsidR values do not stop a merge. Disable turns off merging for the whole document
			// when that element is present.
			rules.Add("br", ElementMatchRule.Skip);
			rules.Add("tab", ElementMatchRule.Skip);
			rules.Add("noBreakHyphen", ElementMatchRule.Skip);
			rules.Add("autoHyphenation", ElementMatchRule.Disable);
			rules.Add("proof", ElementMatchRule.Ignore);
			rules.Add("rsidR", ElementMatchRule.Ignore);
		}

		private void InitializeNamespaces()
		{
			namespaceManager = new XmlNamespaceManager(document.NameTable);
			// Only prefixed declarations are copied: a default xmlns attribute has an empty
			// prefix, so it is not registered here, and w then comes from the fallbacks below.
			foreach (XmlAttribute attr in document.DocumentElement.Attributes)
			{
				if (attr.Prefix == "xmlns")
				{
					namespaceManager.AddNamespace(attr.LocalName, attr.Value);
				}
			}
			// The fallbacks keep every prefix used by the queries here and in ParagraphNormalizer
			// resolvable when the root omits it; a prefix the root does declare keeps the root's
			// URI.
			if (!namespaceManager.HasNamespace("w"))
				namespaceManager.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (!namespaceManager.HasNamespace("wp"))
				namespaceManager.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			if (!namespaceManager.HasNamespace("a"))
				namespaceManager.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
			if (!namespaceManager.HasNamespace("pic"))
				namespaceManager.AddNamespace("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			if (!namespaceManager.HasNamespace("r"))
				namespaceManager.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			if (!namespaceManager.HasNamespace("wx"))
				namespaceManager.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
			if (!namespaceManager.HasNamespace("v"))
				namespaceManager.AddNamespace("v", "urn:schemas-microsoft-com:vml");
		}





		#region общие методы

		/// <summary>
		/// Установка соотношения Аттрибут-правило обработки
		/// </summary>
		/// <param name="name">имя аттрибута</param>
		/// <param name="type">правило</param>
		public void Add(string name, ElementMatchRule type)
		{
			this.rules.Add(name, type);
		}

        public void Process(ref System.Collections.Hashtable binaryData)
        {
            // Normalization and the removal passes run before the Disable check, so they take
            // effect even when merging is turned off; PreserveWhitespace is set only on the path
            // that merges.
            Dalronia.BinaryData.BinaryDataExtractor.ExtractBinaryData(document, namespaceManager, ref binaryData);

            Dalronia.BinaryData.ParagraphNormalizer.NormalizeParagraphs(document, namespaceManager);
			RemoveTrailingEmptyParagraphs();
			RemoveHiddenRuns();
			AddSpaceAfterAbsoluteShapes();

			foreach (DictionaryEntry entry in rules)
			{
				// For example, a document containing any w:autoHyphenation element returns here
				// with its runs unmerged.
				if ((ElementMatchRule)entry.Value == ElementMatchRule.Disable && document.SelectSingleNode("//w:" + entry.Key.ToString(), namespaceManager) != null)
				{
					return;
				}
			}

			XmlNodeList paragraphs = document.DocumentElement.SelectNodes("//w:p", namespaceManager);
			foreach (XmlNode paragraph in paragraphs)
			{
				MergeRuns(paragraph);
			}


			document.PreserveWhitespace = true;
		}

		private void AddSpaceAfterAbsoluteShapes()
		{
			// Only VML shapes at w:p/w:r/w:pict/v:shape are selected, so the three ParentNode
			// steps below always reach the w:p.
			System.Xml.XmlNodeList list1 = document.SelectNodes("//w:p/w:r/w:pict/v:shape/@style", namespaceManager);
			foreach (System.Xml.XmlAttribute attr in list1)
			{
				// Spaces are removed and the text is lower-cased, so a style such as 'Position:
				// Absolute' also matches.
				if (attr.Value.Replace(" ","").ToLower().IndexOf("position:absolute") != -1)
				{
					XmlElement paragraph = attr.OwnerElement.ParentNode.ParentNode.ParentNode as XmlElement;

					bool controlDel = true;
					// The space run is added only when every run of the paragraph holds a w:pict.
					// The added run has no w:pict, so a second absolute shape in the same
					// paragraph finds it and adds nothing more.
					XmlNodeList child = paragraph.SelectNodes("w:r", namespaceManager);
					foreach (XmlElement c in child)
					{
						if (c.SelectSingleNode("w:pict", namespaceManager) == null)
						{
							controlDel = false;
							break;
						}
					}	

					if (controlDel)
					{
						XmlElement run = document.CreateElement("w", "r", namespaceManager.LookupNamespace("w"));
						XmlElement text = document.CreateElement("w", "t", namespaceManager.LookupNamespace("w"));

						text.AppendChild(document.CreateTextNode(" "));
						run.AppendChild(text);
						paragraph.AppendChild(run);
					}
				}
			}
		}

		private void RemoveHiddenRuns()
		{
			XmlNodeList hiddenRuns = document.SelectNodes("//w:r/w:rPr/w:vanish", namespaceManager);
			foreach (XmlNode vanish in hiddenRuns)
			{
				// vanish.ParentNode.ParentNode is the w:r; hidden runs that carry a field
				// character or field instruction are kept.
				if (vanish.ParentNode.ParentNode.SelectSingleNode("w:fldChar", namespaceManager) != null || vanish.ParentNode.ParentNode.SelectSingleNode("w:instrText", namespaceManager) != null)
				{
					if (vanish.SelectSingleNode("w:t", namespaceManager) != null)
					{
						XmlNode text = vanish.SelectSingleNode("w:t", namespaceManager);
						text.ParentNode.RemoveChild(text);
					}
				}
				else
				{
					// Any other hidden run is removed unless its nearest preceding element sibling
					// contains a 'separate' field character, so hidden text right after a field
					// separator stays; a run with no preceding sibling node is kept too.
					XmlNode previous = vanish.ParentNode.ParentNode.PreviousSibling;
					if (previous != null)
					{
						while (previous.NodeType !=  XmlNodeType.Element)
							previous = previous.PreviousSibling;
						if (previous.NodeType == XmlNodeType.Element &&previous.SelectSingleNode("*//w:fldChar[@w:fldCharType='separate'] | w:fldChar[@w:fldCharType='separate']", namespaceManager) == null)
						{
							vanish.ParentNode.ParentNode.ParentNode.RemoveChild(vanish.ParentNode.ParentNode);
						}
					}
				}
			}

			// Second pass: a paragraph whose mark is hidden is removed when it has no w:r and no
			// w:sectPr at any depth; three ParentNode steps from w:vanish reach the w:p.
			XmlNodeList nn = document.SelectNodes("//w:p/w:pPr/w:rPr/w:vanish", namespaceManager);
			foreach (XmlNode vanish in nn)
			{
				if (vanish.ParentNode.ParentNode.ParentNode.SelectSingleNode("w:r", namespaceManager) == null && vanish.ParentNode.ParentNode.ParentNode.SelectSingleNode("w:sectPr | *//w:sectPr", namespaceManager) == null)
				{
					vanish.ParentNode.ParentNode.ParentNode.ParentNode.RemoveChild(vanish.ParentNode.ParentNode.ParentNode);
				}
			}
		}

		private void RemoveTrailingEmptyParagraphs()
		{
			XmlNodeList nodes = document.SelectNodes("//w:p", namespaceManager);

			foreach (XmlNode node in nodes)
			{


				// Removes a paragraph in a table cell that directly follows a nested w:tbl and has
				// no run and no following element sibling. PreviousSibling counts any node, so a
				// whitespace text node between the table and the paragraph keeps the paragraph.
				if (node.SelectSingleNode("w:r | following-sibling::*", namespaceManager) == null && node.PreviousSibling != null && node.PreviousSibling.LocalName == "tbl" && node.ParentNode.LocalName == "tc")
				{
					node.ParentNode.RemoveChild(node);
				}

			}
		}


		private void MergeRuns(XmlNode paragraph)
		{
			XmlNodeList children = paragraph.SelectNodes("*", namespaceManager);
			// The run at i takes in the text of each following run that compares equal and holds
			// no w:instrText, and each such run is removed. Example: with runs A, B, C, where B
			// matches A and C does not, B's text is appended to A, B is removed, and the next scan
			// starts at C. The last element never starts a scan.
			for (int i = 0; i < children.Count - 1; i++)
			{
				if (children[i].LocalName == "r")
				{
					StringBuilder mergedText = new StringBuilder(20);

					for (int j = i + 1; j < children.Count; j++)
					{
						if (AreEquivalent(children[i], children[j]) && children[j].SelectSingleNode("w:instrText", namespaceManager) == null)
						{
							mergedText.Append(GetRunText(children[j]));
							children[j].ParentNode.RemoveChild(children[j]);
						}
						else
						{
							if (mergedText.Length != 0)
							{
								AppendText(children[i], mergedText.ToString());
							}
							// Together with the outer i++, this makes the next scan start at the
							// element that broke the chain.
							i = j - 1;
							break;
						}

						// Reaching the last element ends the paragraph, since nothing is left to
						// start a new chain.
						if (j == children.Count - 1)
						{
							if (mergedText.Length != 0)
							{
								AppendText(children[i], mergedText.ToString());
							}
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Joins all w:t text of the run with the given text into the first w:t; the other w:t
		/// nodes are removed from the run.
		/// </summary>
		private void AppendText(XmlNode run, string text)
		{
			XmlNodeList texts = run.SelectNodes("w:t", namespaceManager);

			StringBuilder builder = new StringBuilder(20);

			bool isFirst = true;
			XmlNode firstText = null;

			foreach (XmlNode textNode in texts)
			{
				if (textNode.LocalName == "t")
				{
					builder.Append(textNode.InnerText);
					if (!isFirst)
					{
						textNode.ParentNode.RemoveChild(textNode);
					}
					else
					{
						isFirst = false;
						firstText = textNode;
					}
				}
			}
			builder.Append(text);
			
			if (firstText != null)
			{
				// XmlNode.RemoveAll clears the attributes of the first w:t as well as its text,
				// leaving only the new text node.
				firstText.RemoveAll();
				firstText.AppendChild(document.CreateTextNode(builder.ToString()));
			}
		}


		private bool AreEquivalent(XmlNode left, XmlNode right)
		{
			// Only structure is compared: '*' selects elements, so text is never compared, and two
			// runs with equal w:rPr and one w:t each match whatever their text.
			if (left.LocalName != right.LocalName)
			{
				return false;
			}
			// Checked in both directions, so neither node may carry an attribute without a rule
			// that the other lacks or holds with a different value.
			if (!AttributesMatch(left, right) || !AttributesMatch(right, left))
			{
				return false;
			}
			XmlNodeList leftChildren = left.SelectNodes("*", namespaceManager);
			XmlNodeList rightChildren = right.SelectNodes("*", namespaceManager);

			// Two cursors walk the child elements. A Skip-rule child on either side fails the
			// match, an Ignore-rule child is stepped over on its own side, and any other child,
			// Disable-rule ones included, is compared recursively. Example: left [proof, b] and
			// right [b]; proof is stepped over, b matches b, and the result is true.
			int l = 0;
			int r = 0;
			while (l < leftChildren.Count)
			{
				if (r >= rightChildren.Count)
				{
					return false;
				}
				if (rules.ContainsKey(leftChildren[l].LocalName))
				{
					ElementMatchRule applyRule = (ElementMatchRule)rules[leftChildren[l].LocalName];
					switch (applyRule)
					{
						case ElementMatchRule.Skip:
							return false;
						case ElementMatchRule.Ignore:
							l++;
							continue;
					}
				}
				if (rules.ContainsKey(rightChildren[r].LocalName))
				{
					ElementMatchRule applyRule2 = (ElementMatchRule)rules[rightChildren[r].LocalName];
					switch (applyRule2)
					{
						case ElementMatchRule.Skip:
							return false;
						case ElementMatchRule.Ignore:
							r++;
							continue;
					}
				}
				if (!AreEquivalent(leftChildren[l], rightChildren[r]))
				{
					return false;
				}
				l++;
				r++;
			}
			// Any right children left after the left list ends must all carry the Ignore rule.
			for (int i = r; i < rightChildren.Count; i++)
			{
				if (rules.ContainsKey(rightChildren[i].LocalName))
				{
					if ((ElementMatchRule)rules[rightChildren[i].LocalName] != ElementMatchRule.Ignore)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		private bool AttributesMatch(XmlNode left, XmlNode right)
		{
			// Attributes named in rules are not compared, except that Skip fails the match. Any
			// other attribute must exist on right under the same qualified name with the same
			// value, so runs differing only in rsidR still match.
			foreach (XmlAttribute attribute in left.Attributes)
			{
				if (rules.ContainsKey(attribute.LocalName))
				{
					switch ((ElementMatchRule)rules[attribute.LocalName])
					{
						case ElementMatchRule.Ignore:
							continue;
						case ElementMatchRule.Skip:
							return false;
						default:
							continue;
					}
				}
				else
				{
					XmlAttribute other = null;
					if ((other = (XmlAttribute)right.Attributes[attribute.Name]) == null)
					{
						return false;
					}
					if (attribute.Value != other.Value)
					{
						return false;
					}
				}
			}
			return true;
		}


		private string GetRunText(XmlNode run)
		{
			// Only direct w:t children count; text inside other children of the run is left out.
			XmlNodeList texts = run.SelectNodes("w:t", namespaceManager);

			StringBuilder builder = new StringBuilder(20);

			foreach (XmlNode textNode in texts)
			{
				if (textNode.LocalName == "t")
				{
					builder.Append(textNode.InnerText);
				}
			}

			return builder.ToString();
		}

		#endregion
	}
}
