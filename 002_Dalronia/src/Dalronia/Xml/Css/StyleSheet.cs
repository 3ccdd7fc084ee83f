/*
 * Keeps CSS rules in order along with a separate list of page entries. AddRule stamps each rule
 * with its position, Sort reorders rules by Rule's default ordering, and WriteTo prints rules as
 * text, wrapping any rule not scoped to All in an @media block.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Xml.Css
{
	internal class StyleSheet
	{
		private List<Rule> rules;
		private List<Page2> pages;

        public StyleSheet()
		{
			rules = new List<Rule>();
			pages = new List<Page2>();
		}

		public void AddRule(Rule rule)
		{
			// The index is the count before adding, so the third rule gets 2. RemoveRange and
			// Clear do not renumber later rules.
			rule.Index = rules.Count;
			rules.Add(rule);
		}

		public void AddPage(Page2 page)
		{
			pages.Add(page);
		}

		public StyleSheet Clone()
		{
			// The new lists mean adding or removing rules on the clone leaves the original's lists
			// unchanged.
			StyleSheet clone = new StyleSheet
			{
				rules = new List<Rule>(rules),
				pages = new List<Page2>(pages)
			};
			return clone;
		}

		public void SetMediaType(ParseScope mediaType)
		{
			foreach (Rule rule in rules)
			{
				// Overwrites the media type of every rule, including rules that already had one.
				rule.Selector.MediaType = mediaType;
			}
		}

		public void Clear()
		{
			// Pages are kept.
			rules.Clear();
		}

		public void Sort()
		{
			rules.Sort();
		}

		public int Count
		{
			get
			{
				return rules.Count;
			}
		}

		public Rule this[int index]
		{
			get
			{
				return rules[index];
			}
		}

		public List<Page2> Pages
		{
			get
			{
				return pages;
			}
		}

		public int RuleCount
		{
			get { return rules.Count; }
		}

		internal void RemoveRange(int index, int count)
		{
			rules.RemoveRange(index, count);
		}

		public void WriteTo(StreamWriter writer)
		{
			foreach (var rule in rules)
			{
				bool useMediaSelector = rule.Selector.MediaType != ParseScope.All;
				if (useMediaSelector)
				{
					writer.WriteLine("@media " + rule.Selector.MediaType.ToString() + " {");
				}
				var indent = useMediaSelector ? "\t" : "";

				// The bracketed index is the insertion index, so it shows the original order even
				// after Sort.
				writer.WriteLine(indent + rule.Selector.ToString() + " [" + rule.Index + "] {");
				foreach (var property in rule.Properties)
				{
					writer.WriteLine("\t{0}{1}: {2};", indent, property.Key, property.Value);
				}
				if (rule.ImportantProperties != null)
				{
					foreach (var property in rule.ImportantProperties)
					{
						writer.WriteLine("\t{0}{1}: {2} !important;", indent, property.Key, property.Value);
					}
				}

				writer.WriteLine(indent + "}");

				if (useMediaSelector)
				{
					writer.WriteLine("}");
				}
			}
		}
	}
}
