/*
 * Holds an ordered list of style rules and a separate list of directives, and can print the rules
 * in a CSS-like text form. Each rule gets its insertion position as Index when added, and WriteTo
 * prints that Index in brackets. After SortRules, the printed numbers still show the order in
 * which the rules were added.
 */
namespace Dalronia.Xml.Styles{
	using AttributeValue = Dalronia.Xml.IAttribute;
using Dalronia.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

	public class StyleSheet{
		private List<NodeDescriptor> rules;
		private List<StyleTable> directives;
		
		public StyleSheet(){
			rules = new List<NodeDescriptor>();
			directives = new List<StyleTable>();
		}
		
		public void AddRule(NodeDescriptor rule){
			rule.Index = rules.Count;
			rules.Add(rule);
		}
		
		public void AddDirective(StyleTable directive){
			directives.Add(directive);
		}
		
		/// <summary>
		/// The copy gets new lists holding the same rule and directive entries, so adding or
		/// removing rules in one sheet leaves the other unchanged.
		/// </summary>
		public StyleSheet Clone(){
			StyleSheet copy = new StyleSheet();
			copy.rules = new List<NodeDescriptor>(rules);
			copy.directives = new List<StyleTable>(directives);
			return copy;
		}
		
		public void SetMedia(PrintFlags media){
			foreach(NodeDescriptor rule in rules){
				rule.Selector.Media = media;
			}
		}
		
		/// <summary>
		/// Only the rules are removed; the directives stay.
		/// </summary>
		public void Clear(){
			rules.Clear();
		}
		
		public void SortRules(){
			rules.Sort();
		}
		
		public int Count{
			get{
				return rules.Count;
			}
		}
		
		public NodeDescriptor this[int index]{
			get{
				return rules[index];
			}
		}
		
		public List<StyleTable> Directives{
			get{
				return directives;
			}
		}
		
		public int RuleCount{
			get{
				return rules.Count;
			}
		}
		
		internal void RemoveRange(int index, int count){
			rules.RemoveRange(index, count);
		}
		
		public void WriteTo(StreamWriter writer){
			bool hasMedia;
			string indent;
			foreach(NodeDescriptor rule in rules){
				hasMedia = !(rule.Selector.Media == PrintFlags.All);
				// A rule whose media is not All is wrapped in an @media block and indented one
				// tab.
				if(hasMedia){
					writer.WriteLine("@media " + rule.Selector.Media.ToString() + " {");
				}
				indent = hasMedia ? "\t" : "";
				writer.WriteLine(indent + rule.Selector.ToString() + " [" + rule.Index + "] {");
				foreach(KeyValuePair<AttributeFactory, AttributeValue> property in rule.Properties){
					writer.WriteLine("\t{0}{1}: {2};", indent, property.Key, property.Value);
				}
				// ImportantProperties may be null, and is then skipped.
				if(rule.ImportantProperties != null){
					foreach(KeyValuePair<AttributeFactory, AttributeValue> property in rule.ImportantProperties){
						writer.WriteLine("\t{0}{1}: {2} !important;", indent, property.Key, property.Value);
					}
				}
				writer.WriteLine(indent + "}");
				if(hasMedia){
					writer.WriteLine("}");
				}
			}
		}
	}
}
