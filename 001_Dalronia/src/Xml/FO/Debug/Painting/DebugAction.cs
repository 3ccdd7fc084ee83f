/*
 * Reads one <action> element of a debug description into an optional filter plus a list of debug
 * elements, then runs those elements against an alignment context when the filter accepts it.
 * Apply calls each element's Apply, ApplyWith calls each element's Prepare, and both report
 * whether the filter matched.
 */
using System.Xml;
using System.Collections;
using Dalronia.Xml.FO;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml;

namespace Dalronia.Xml.FO.Debug.Painting {
	internal class DebugAction {
		private ArrayList elements = new ArrayList();
		private FilterParser.IFilter filter;

		public static DebugAction Parse(XmlReader reader) {
			if(reader.NodeType == XmlNodeType.Element && reader.Name == "action") {
				DebugAction action = new DebugAction();
				if(reader.Read()) {
					// Each branch must leave the reader past the node it handled, since the loop
					// only stops when it reaches an end element.
					while(reader.NodeType != XmlNodeType.EndElement) {
						switch(reader.NodeType) {
							case XmlNodeType.Element:
								switch(reader.LocalName) {
									case "filter":
									case "and":
									case "or":
									case "xor":
									case "not":
									case "parent":
									case "kid":
									case "any-parent":
									case "any-kid":
										FilterParser.IFilter testExpr = FilterParser.Parse(reader);
										// Only the first filter expression counts; later ones are
										// still parsed, which moves the reader past them, and are
										// then dropped.
										if(testExpr != null && action.filter == null) {
											action.filter = testExpr;
										}
										break;
									default:
										DebugNodeParser.IDebugElement rule = DebugNodeParser.Parse(reader);
										if (rule != null) {
											action.elements.Add(rule);
										}
										break;
								}
								break;
							default:
								reader.Read();
								break;
						}
					}
				}
				// Consumes the closing </action> tag so the caller resumes at the next sibling.
				reader.Read();
				return action;
			} else {
				return null;
			}
		}

		public bool Apply(AlignmentContext context, Dalronia.Core.Point2D origin, Dalronia.Drawing.Document.Faces.PageOutput output, DebugInfo info) {
			// A missing filter means the action applies everywhere.
			if(filter == null || filter.Matches(context)) {
				foreach(DebugNodeParser.IDebugElement action in elements) {
					action.Apply(context, origin, output, info);
				}
				return true;
			} else {
				return false;
			}
		}

		public bool ApplyWith(AlignmentContext context, Dalronia.Core.Point2D origin, Dalronia.Drawing.Document.Faces.PageOutput output, DebugInfo info) {
			if(filter == null || filter.Matches(context)) {
				foreach(DebugNodeParser.IDebugElement action in elements) {
					action.Prepare(context, origin, output, info);
				}
				return true;
			} else {
				return false;
			}
		}
	}
}
