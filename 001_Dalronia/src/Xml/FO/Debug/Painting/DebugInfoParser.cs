/*
 * Builds a list of debug actions from a <debug-info> XML element and runs them over alignment
 * contexts. DebugInfo holds the parsed actions, named counters and two open dictionaries, and
 * passes itself to every action it runs. FilterParser turns filter elements into IFilter objects:
 * boolean combinators over child filters, walks to the parent, ancestors, children or descendants,
 * and a leaf Filter testing area class, generating element name, page number and id. Each filter
 * constructor consumes its own element, so parsing is one forward pass over the reader.
 */
using Area = Dalronia.Xml.PropertyName;
using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml.FO;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml;

namespace Dalronia.Xml.FO.Debug.Painting {
	
	internal class DebugInfo {
		private ArrayList actions = new ArrayList();
		private System.Collections.IDictionary counters = new System.Collections.Hashtable();

		public Dalronia.Drawing.Document.Content.LayerOrder.DocumentModel Context;
		public System.Collections.IDictionary Extras = new System.Collections.Hashtable();
		public System.Collections.IDictionary Metadata = new System.Collections.Hashtable();

		public static DebugInfo Parse(XmlReader reader) {
			// Skips leading nodes such as the XML declaration or whitespace to reach the first
			// element; if the reader runs out, the name test below fails and null is returned.
			do {
				if(reader.NodeType == XmlNodeType.Element) break;
			} while(reader.Read());
			if(reader.LocalName == "debug-info") {
				DebugInfo debugInfo = new DebugInfo();
				if(reader.Read()) {
					while(reader.NodeType != XmlNodeType.EndElement) {
						switch(reader.NodeType) {
							case XmlNodeType.Element:
								DebugAction action = DebugAction.Parse(reader);
								// Elements that are not actions are skipped whole so the loop
								// continues with the next sibling.
								if(action == null) {
									if(!reader.IsEmptyElement) reader.Skip();
									else reader.Read();
								} else {
									debugInfo.actions.Add(action);
								}
								break;
							default:
								reader.Read();
								break;
						}
					}
				}
				return debugInfo;
			} else {
				return null;
			}
		}

		public void Apply(AlignmentContext context, Dalronia.Core.Point2D origin, Dalronia.Drawing.Document.Faces.PageOutput output) {
			foreach(DebugAction action in actions) {
				action.Apply(context, origin, output, this);
			}
		}

		public void ApplyWith(AlignmentContext context, Dalronia.Core.Point2D origin, Dalronia.Drawing.Document.Faces.PageOutput output) {
			foreach(DebugAction action in actions) {
				action.ApplyWith(context, origin, output, this);
			}
		}

		/// <summary>
		/// Named counters that start at 1: reading an unknown name stores and returns 1, so reading
		/// "x" gives 1, and after this["x"] = 5 it gives 5.
		/// </summary>
		public int this[string name] {
			get {
				if(counters.Contains(name)) {
					return (int)counters[name];
				} else {
					this[name] = 1;
					return 1;
				}
			}
			set {
				counters[name] = value;
			}
		}
	}

	internal class FilterParser {
		/// <summary>
		/// Used only to evaluate page-number attribute values.
		/// </summary>
		internal static Dalronia.Xml.ElementTree.Factory Factory = new Dalronia.Xml.ElementTree.Factory(null, null, null);

		/// <summary>
		/// Dispatches on the element name to a filter class whose constructor consumes that
		/// element; unknown elements are skipped and non-element nodes stepped over, both returning
		/// null so callers can ignore them.
		/// </summary>
		public static FilterParser.IFilter Parse(XmlReader reader) {
			switch(reader.NodeType) {
				case XmlNodeType.Element:
					switch(reader.LocalName) {
						case "filter":     return new Filter(reader);
						case "and":        return new AndFilter(reader);
						case "or":         return new OrFilter(reader);
						case "xor":        return new XorFilter(reader);
						case "not":        return new NotFilter(reader);
						case "parent":     return new ParentFilter(reader);
						case "any-parent": return new AnyParentFilter(reader);
						case "kid":        return new KidFilter(reader);
						case "any-kid":    return new AnyKidFilter(reader);
						default:
							reader.Skip();
							return null;
					}
				default:
					reader.Read();
					return null;
			}
		}

		public interface IFilter {
			bool Matches(AlignmentContext context);
		}

		private class OrFilter : IFilter {
			private ArrayList filters = new ArrayList();
			/// <summary>
			/// Steps into the children, parses until the closing tag and then reads past it; null
			/// results from unknown or non-element nodes are dropped.
			/// </summary>
			public OrFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null) {
						filters.Add(fltr);
					}
				}
				reader.Read();
			}


			/// <summary>
			/// True at the first matching child; with no children the result is false.
			/// </summary>
			bool IFilter.Matches(AlignmentContext context) {
				foreach(IFilter fltr in filters) {
					if(fltr.Matches(context)) return true;
				}
				return false;
			}
		}

		private class AndFilter : IFilter {
			private ArrayList filters = new ArrayList();
			public AndFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null) {
						filters.Add(fltr);
					}
				}
				reader.Read();
			}

			/// <summary>
			/// False at the first failing child; with no children the result is true.
			/// </summary>
			bool IFilter.Matches(AlignmentContext context) {
				foreach(IFilter fltr in filters) {
					if(fltr.Matches(context) == false) return false;
				}
				return true;
			}
		}

		private class XorFilter : IFilter {
			private ArrayList filters = new ArrayList();
			public XorFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null) {
						filters.Add(fltr);
					}
				}
				reader.Read();
			}

			/// <summary>
			/// Accepts exactly one match: with three children of which two match, n is 2 and the
			/// result is false.
			/// </summary>
			bool IFilter.Matches(AlignmentContext context) {
				int n = 0;
				foreach(IFilter fltr in filters) {
					if(fltr.Matches(context)) n++;
				}
				return n == 1;
			}
		}

		private class NotFilter : IFilter {
			private IFilter inner;
			public NotFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					// Only the first parsed child is kept; Parent, AnyParent, Kid and AnyKid
					// follow the same rule.
					if (fltr != null && inner == null) {
						inner = fltr;
					}
				}
				reader.Read();
			}

			bool IFilter.Matches(AlignmentContext context) {
				return !inner.Matches(context);
			}
		}

		private class ParentFilter : IFilter {
			private IFilter inner;
			public ParentFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null && inner == null) {
						inner = fltr;
					}
				}
				reader.Read();
			}

			bool IFilter.Matches(AlignmentContext context) {
				// A null context is passed on as null, so the inner filter decides what a missing
				// parent means.
				return inner.Matches(context != null ? context.Parent : null);
			}
		}

		private class AnyParentFilter : IFilter {
			private IFilter inner;
			public AnyParentFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null && inner == null) {
						inner = fltr;
					}
				}
				reader.Read();
			}

			bool IFilter.Matches(AlignmentContext context) {
				// Moves up before testing, so the starting context itself is never tested; past
				// the root the inner filter is asked once with null before the walk returns false.
				for(;;) {
					if(context == null) return false;
					context = context.Parent;
					if(inner.Matches(context)) return true;
				}
			}
		}

		private class KidFilter : IFilter {
			private IFilter inner;
			public KidFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null && inner == null) {
						inner = fltr;
					}
				}
				reader.Read();
			}

			bool IFilter.Matches(AlignmentContext context) {
				// Tests only direct children, stopping at the first match.
				if(context == null || context.Children == null) return false;
				foreach(AlignmentContext kid in context.Children) {
					if(inner.Matches(kid)) return true;
				}
				return false;
			}
		}

		private class AnyKidFilter : IFilter {
			private IFilter inner;
			public AnyKidFilter(XmlReader reader) {
				reader.Read();
				while(reader.NodeType != XmlNodeType.EndElement) {
					IFilter fltr = FilterParser.Parse(reader);
					if (fltr != null && inner == null) {
						inner = fltr;
					}
				}
				reader.Read();
			}

			/// <summary>
			/// Depth-first test of a context and all its descendants, stopping at the first match.
			/// </summary>
			private bool MatchesSubtree(AlignmentContext context) {
				if(inner.Matches(context)) return true;
				if(context.Children != null) {
					foreach(AlignmentContext kid in context.Children) {
						if(MatchesSubtree(kid)) return true;
					}
				}
				return false;
			}

			bool IFilter.Matches(AlignmentContext context) {
				// Starts from the children, so the context itself is excluded while every deeper
				// descendant is searched.
				if(context == null || context.Children == null) return false;
				foreach(AlignmentContext kid in context.Children) {
					if(MatchesSubtree(kid)) return true;
				}
				return false;
			}
		}


		private class Filter : IFilter {
			private Area areaClass;
			private string generatedByName;
			private string id;
			/// <summary>
			/// -1 marks page-number as unset; Matches tests it only when it is 0 or more.
			/// </summary>
			private int pageNumber = -1;

			public Filter(XmlReader reader) {
				// Reads the attributes it knows and ignores the rest, then returns to the element
				// and skips it, so nested content is never parsed.
				if(reader.MoveToFirstAttribute()) do {
					switch(reader.Name) {
						case "area-name":
							areaClass = AreaClasses.Registry[reader.Value];
							break;
						case "generated-by-name":
							generatedByName = reader.Value;
							break;
						case "page-number":
							// The text goes through the general attribute parser, is resolved to a
							// length, converted to a number and truncated to int.
							pageNumber = (int)AttributeParser.ParseValue(FilterParser.Factory, reader.Value).ToLength(FilterParser.Factory.Resolver, 0d).ToNumber(null);
							break;
						case "id":
							id = reader.Value;
							break;
					}
				} while(reader.MoveToNextAttribute());
				reader.MoveToElement();
				if(!reader.IsEmptyElement) reader.Skip();
				else reader.Read();
			}

			public bool Matches(AlignmentContext context) {
				// Every criterion that was set must hold. The area test follows the Left chain
				// from the context's Display, passing when any name on that chain is the requested
				// area; with a null context this test is skipped.
				if(areaClass != null && context != null) {
					Area areaName = context.Display;
					bool contains = false;
					while(areaName != null) {
						if(areaName == areaClass) {
							contains = true;
							break;
						}
						areaName = areaName.Left;
					}
					if(!contains) {
						return false;
					}
				}

				if(generatedByName != null) {
					if(context == null || context.Element == null || context.Element.Name.Name != generatedByName) return false;
				}

				if(pageNumber >= 0) {
					AlignmentContext page;
					// Finds the nearest Page at or above the context and compares its Index with
					// the requested number.
					for(page = context; page != null; page = page.Parent) {
						if(page is Dalronia.Xml.FO.Layout.Columns.Page) break;
					}
					if(page == null) return false;
					if(((Dalronia.Xml.FO.Layout.Columns.Page)page).Index != pageNumber) return false;
				}

				if(id != null) {
					if(context == null) return false;
					// Compares the element's id attribute, as a string, with the requested id; a
					// context without an element fails.
					if((context.Element == null ? null : (context.Element[XslFoSchema.IdAttribute] as INamedAttribute)?.ToString()) != id) return false;
				}

				return true;
			}
		}
	}
}
