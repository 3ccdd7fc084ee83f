/*
 * Builds a tree of debug-drawing instructions from XML and runs it against laid-out areas to draw
 * box outlines, baselines, edge spaces, direction arrows and glyph boxes into a page, grouped into
 * optional-content layers. Parse picks a nested element class from the element's local name. That
 * class's constructor reads attributes through the virtual LoadAttribute chain; container elements
 * parse their children by calling Parse again until their end tag. Every element has a Prepare
 * pass and an Apply pass that receive the same area, origin point, page output and DebugInfo. Most
 * drawing elements act in Prepare, while counters and layers act in Apply. DebugInfo is the shared
 * state: it holds named counters, layers and layer lists registered by id, and the current layer
 * context that layer-dir swaps in and restores around its children.
 */
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.Debug.Painting {
    using RgbColor = Dalronia.Drawing.Colors.RgbColor;
    using AttributeExpression = Dalronia.Xml.FO.IAttributeValue;
	using System;
	using System.Collections;
	using Dalronia.Core;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Document.Content;
	using Dalronia.Drawing.Document.Faces;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Xml.FO.Borders;
	using Dalronia.Xml.FO.Flow.Iterators;
	using Dalronia.Xml.FO.IndexRanges;

	/// <summary>
	/// Holds the parser entry point and every debug element type as nested classes.
	/// </summary>
	internal class DebugNodeParser {
		/// <summary>
		/// Returns the element object for a recognized name, or null otherwise. Callers loop until
		/// an EndElement, so every path here moves the reader forward. An unknown element is
		/// skipped together with its whole subtree. Any non-element node, such as text, whitespace
		/// or a comment, is stepped over with a single Read so the caller's loop makes progress.
		/// </summary>
		public static IDebugElement Parse(System.Xml.XmlReader reader) {
			switch (reader.NodeType) {
				case System.Xml.XmlNodeType.Element:
					switch (reader.LocalName) {
						case "paint-box":
							return new PaintBoxElement(reader);
						case "box":
							return new BoxElement(reader);
						case "baselines":
							return new BaselinesElement(reader);
						case "spaces":
							return new SpacesElement(reader);
						case "glyph-boxes":
							return new GlyphBoxesElement(reader);
						case "end-path":
							return new EndPathElement(reader);
						case "layer":
							return new LayerElement(reader);
						case "layer-dir":
							return new LayerDirElement(reader);
						case "direction":
							return new DirectionElement(reader);
						case "counter":
							return new CounterElement(reader);
						case "pre-process":
							return new PreProcessElement(reader);
						default:
							reader.Skip();
							return null;
					}
				default:
					// Returning null lets callers drop the node; they add only non-null results.
					reader.Read();
					break;
			}
			return null;
		}

		/// <summary>
		/// Base of every element class; its constructor walks all attributes of the current element
		/// and hands each to LoadAttribute before the derived constructor body runs. C# runs a
		/// derived class's field initializers before the base constructor, so defaults such as
		/// LayerElement's action or SpacesElement's direction are already set when attributes
		/// override them.
		/// </summary>
		private class AttributeReaderBase {
			public AttributeReaderBase(System.Xml.XmlReader reader) {
				if (reader.MoveToFirstAttribute()) {
					do {
						this.LoadAttribute(reader);
					} while (reader.MoveToNextAttribute());
					// Moves the reader from the last attribute back to the element node so the
					// derived constructor's IsEmptyElement test and child reading see the element;
					// with no attributes the reader never left it.
					reader.MoveToElement();
				}
			}

			/// <summary>
			/// Returns true when an attribute was consumed. Overrides first ask the base and only
			/// then try their own names, so a class accepts its parent's attributes too; the
			/// constructor ignores the result, so unrecognized attributes are dropped.
			/// </summary>
			protected virtual bool LoadAttribute(System.Xml.XmlReader reader) {
				return false;
			}
		}

		/// <summary>
		/// Changes a named integer counter in DebugInfo during the Apply pass; expressions can read
		/// it back with $counter('name').
		/// </summary>
		private class CounterElement : AttributeReaderBase, IDebugElement {
			/// <summary>
			/// Operand of the action; stays 0 when value is missing or does not resolve to a
			/// number.
			/// </summary>
			private int counterValue;
			private string action;
			private ValueExpression name;

			public CounterElement(System.Xml.XmlReader reader) : base(reader) {
				// Child content is discarded; only the attributes carry meaning.
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "value":
							// The text is parsed like an FO length expression with a NaN base and
							// reduced to a plain number. A NaN result keeps the previous value,
							// and a fractional one is truncated by the int cast, so "2.7" gives 2
							// and "-1.5" gives -1.
							double value = AttributeParser.ParseValue(FilterParser.Factory, reader.Value).ToLength(FilterParser.Factory.Resolver, double.NaN).ToNumber(null);
							if (!double.IsNaN(value)) {
								this.counterValue = (int)value;
							}
							return true;
						case "action":
							this.action = reader.Value;
							return true;
						case "name":
							int pos = 0;
							// The key is itself an expression, so it can be built from the area,
							// e.g. "c$id;" evaluates to "c" followed by the area's id.
							this.name = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			/// <summary>
			/// The key is evaluated against the current area on each call. Without a name, or with
			/// an action other than set, inc or dec, nothing changes. Example: value 5 with inc on
			/// a counter holding 3 leaves 8.
			/// </summary>
			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				if (this.name != null) {
					string key = this.name.Evaluate(area, v, paintBox, envir).ToString();
					if (this.action != null) {
						switch (this.action) {
							case "set":
								envir[key] = this.counterValue;
								break;
							case "inc":
								envir[key] += this.counterValue;
								break;
							case "dec":
								envir[key] -= this.counterValue;
								break;
						}
					}
				}
			}

			/// <summary>
			/// Counters do nothing in Prepare, so one inside pre-process changes state only when
			/// its Apply runs.
			/// </summary>
			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }
		} // Counter

		/// <summary>
		/// A small template language for attribute values: plain text mixed with $name segments. A
		/// segment may take arguments in parentheses and carry one or more "parent." prefixes.
		/// Parsing builds a tree of literal strings and nested expressions, and Evaluate walks that
		/// tree against an area and the debug environment.
		/// </summary>
		public class ValueExpression {
			/// <summary>
			/// Function to evaluate; the empty string marks a top-level expression that only
			/// concatenates its parts.
			/// </summary>
			private string name;
			/// <summary>
			/// Each entry is a literal string or a nested ValueExpression, in source order.
			/// </summary>
			private object[] arguments;
			/// <summary>
			/// Set only on a "parent." node; holds the rest of the dotted name together with the
			/// original arguments.
			/// </summary>
			private ValueExpression inner;

			/// <summary>
			/// Scans from pos, collecting literal runs and $ segments as the arguments of a
			/// nameless expression. With sq true it stops at the first single quote and leaves pos
			/// on it; that is how quoted arguments inside a segment end. With sq false it runs to
			/// the end of the string. Example: "L$id;x" yields the parts "L", segment id and "x".
			/// </summary>
			public static ValueExpression ParseExpression(string s, ref int pos, bool sq) {
				System.Collections.ArrayList ar = new ArrayList();
				int si = pos;
				bool fl = true;
				while (pos < s.Length && fl != false) {
					switch (s[pos]) {
						case '$':
							// Flushes literal text gathered before the $ so the parts keep source
							// order.
							if (pos > si) {
								ar.Add(s.Substring(si, pos - si));
								si = pos;
							}
							pos = pos + 1;
							ar.Add(ParseSegment(s, ref pos));
							// The character right after a segment, such as ';' or '$', is consumed
							// as its terminator and never appears in the output, so "$id$x"
							// becomes segment id followed by "x".
							pos = pos + 1;
							si = pos;
							continue;
						case '\'':
							if (sq) {
								if (pos > si) {
									ar.Add(s.Substring(si, pos - si));
									si = pos;
								}
								// The closing quote is not consumed here; ParseSegment steps over
								// it after this call returns.
								fl = false;
								continue;
							}
							break;
					}
					pos = pos + 1;
				}
				// Trailing literal text after the last segment.
				if (pos > si) {
					ar.Add(s.Substring(si, pos - si));
					si = pos;
				}
				ValueExpression vd = new ValueExpression();
				vd.name = "";
				vd.arguments = new object[ar.Count];
				ar.CopyTo(vd.arguments);
				vd.Load();
				return vd;
			}

			/// <summary>
			/// Reads one segment name made of letters, digits, '-', '_' and '.', after optional
			/// leading white space, then an optional argument list in parentheses. Inside the
			/// parentheses only quoted expressions and comma-introduced segments become arguments,
			/// and any other character is skipped. So "counter('a')" passes the expression "a", and
			/// "f(,id)" passes the segment id. pos ends just past the ')' or on the first character
			/// that is not part of the name.
			/// </summary>
			public static ValueExpression ParseSegment(string s, ref int pos) {
				while (pos < s.Length && System.Char.IsWhiteSpace(s[pos])) {
					pos++;
				}
				int sp = pos;
				while (pos < s.Length && (System.Char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '_' || s[pos] == '.')) {
					pos++;
				}
				System.Collections.ArrayList ar = new System.Collections.ArrayList();
				string name = s.Substring(sp, pos - sp);
				if (pos < s.Length && s[pos] == '(') {
					pos++;
					while (pos < s.Length && s[pos] != ')') {
						switch (s[pos]) {
							case '\'':
								pos++;
								ar.Add(ParseExpression(s, ref pos, true));
								pos++;
								break;
							case ',':
								pos++;
								ar.Add(ParseSegment(s, ref pos));
								break;
							default:
								pos++;
								break;
						}
					}
					// Steps over the closing ')'.
					pos++;
				}
				ValueExpression vd = new ValueExpression();
				vd.name = name;
				vd.arguments = new object[ar.Count];
				ar.CopyTo(vd.arguments);
				vd.Load();
				return vd;
			}

			/// <summary>
			/// Splits a "parent." prefix off the name. This node becomes a "parent." step, and a
			/// new inner node receives the remainder and this node's arguments; it is then split
			/// again. Example: "parent.parent.id" becomes parent. → parent. → id, so Evaluate
			/// climbs two parent areas before reading id. Substring(7) drops the seven characters
			/// of "parent.".
			/// </summary>
			public void Load() {
				if (this.name.StartsWith("parent.")) {
					this.inner = new ValueExpression();
					this.inner.name = this.name.Substring(7, this.name.Length - 7);
					this.name = "parent.";
					this.inner.arguments = this.arguments;
					this.arguments = new object[0];
					this.inner.Load();
				}
			}

			/// <summary>
			/// Arguments are evaluated first, depth first, and then the name selects a built-in
			/// that reads the area or the environment. Any other name, including the empty
			/// top-level name, returns the name followed by each argument's string form. So segment
			/// foo with argument "x" gives "foox", and an unknown segment without arguments gives
			/// its own name.
			/// </summary>
			public virtual object Evaluate(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				object[] parm = new object[this.arguments.Length];
				for (int i = 0; i < this.arguments.Length; i++) {
					if (this.arguments[i] is string) {
						parm[i] = this.arguments[i];
					} else if (this.arguments[i] is ValueExpression) {
						parm[i] = (this.arguments[i] as ValueExpression).Evaluate(area, v, paintBox, envir);
					} else {
						parm[i] = this.arguments[i];
					}
				}
				switch (this.name) {
					case "counter":
						// Quoted arguments evaluate to strings, so $counter('n') reads counter n;
						// without a string argument, the counter stored under the empty key is
						// read.
						if (parm.Length > 0 && parm[0] is string) {
							return envir[parm[0] as string];
						}
						return envir[""];
					case "generated-by-name":
						return area.Element.Name.Name;
					case "generated-by-line-number":
						return area.Element.LineNumber;
					case "generated-by-line-position":
						return area.Element.LinePosition;
					case "area-name":
						// Follows Left links from the area's Display name while the current node
						// has no Right part, and returns the first node that has one, or null if
						// the chain runs out.
						Dalronia.Xml.PropertyName aan = area.Display;
						while (aan != null && aan.Right == null) {
							aan = aan.Left;
						}
						return aan;
					case "id":
						return area.Properties.Id;
					case "area-id":
						// Joins the display name, source line, source position and the area's hash
						// code so individual areas can be told apart.
						return area.Display + " " + area.Element.LineNumber + " " + area.Element.LinePosition + " " + area.GetHashCode();
					case "parent.":
						// Evaluates the rest of the chain against the parent area; at the top of
						// the tree the result is the empty string.
						if (area.Parent != null) {
							return this.inner.Evaluate(area.Parent, v, paintBox, envir);
						} else {
							return "";
						}
				}
				string ret = this.name;
				for (int i = 0; i < parm.Length; i++) {
					ret += (parm[i] as object);
				}
				return ret;
			}
		} // ValueExpression

		/// <summary>
		/// Draws an arrow across a chosen box of the area. It runs in the inline direction by
		/// default, or in the block direction when direction is "block", and optional shifts move
		/// its two ends.
		/// </summary>
		private class DirectionElement : AttributeReaderBase, IDebugElement {
			/// <summary>
			/// Bp shifts are resolved against the box's cross extent and ip shifts against its main
			/// extent, so relative values follow the box size.
			/// </summary>
			private AttributeExpression startIpShift;
			private AttributeExpression startBpShift;
			private AttributeExpression endIpShift;
			private AttributeExpression endBpShift;
			private string box;
			private string direction;

			public DirectionElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "direction":
							this.direction = reader.Value;
							return true;
						case "box":
							this.box = reader.Value;
							return true;
						case "start-ip-shift":
							this.startIpShift = AttributeParser.ParseValue(FilterParser.Factory, reader.Value);
							return true;
						case "start-bp-shift":
							this.startBpShift = AttributeParser.ParseValue(FilterParser.Factory, reader.Value);
							return true;
						case "end-ip-shift":
							this.endIpShift = AttributeParser.ParseValue(FilterParser.Factory, reader.Value);
							return true;
						case "end-bp-shift":
							this.endBpShift = AttributeParser.ParseValue(FilterParser.Factory, reader.Value);
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				if (area != null) {
					FlowBox c = area.ClipRange;
					// Nothing is drawn without an area. Content is used by default and for unknown
					// box names. Padding and border stay on content when the area has no
					// Placement, and allocation clones FlowRange with the parent's block
					// progression.
					switch (this.box) {
						case "content":
							c = area.ClipRange;
							break;
						case "allocation":
							c = area.FlowRange.Clone(area.Parent.BlockProgression, area.ChildCount);
							break;
						case "padding":
							if (area.Placement != null) {
								c = area.Placement.PaddedArea;
							}
							break;
						case "border":
							if (area.Placement != null) {
								c = area.Placement.BorderArea;
							}
							break;
					}
					// p1 is the box's start corner: v moved by the cross start along EndVector and
					// by the main start along StartVector. For block, p2 differs from p1 only in
					// the EndVector term (CrossEnd); otherwise it differs only in the StartVector
					// term (End). Either way the arrow runs along one axis.
					Point2D p1 = v - area.BlockProgression.EndVector * c.CrossStart - area.BlockProgression.StartVector * c.Start;
					Point2D p2;
					if (this.direction != null && this.direction == "block") {
						p2 = v + area.BlockProgression.EndVector * c.CrossEnd - area.BlockProgression.StartVector * c.Start;
					} else {
						p2 = v - area.BlockProgression.EndVector * c.CrossStart + area.BlockProgression.StartVector * c.End;
					}
					// Each shift is skipped when absent or when it resolves to NaN. Start shifts
					// push p1 along the positive vectors, and end shifts pull p2 back the opposite
					// way.
					if (this.startBpShift != null) {
						double d = this.startBpShift.ToLength(FilterParser.Factory.Resolver, c.CrossExtent).Value;
						if (!double.IsNaN(d)) {
							p1 += area.BlockProgression.EndVector * d;
						}
					}
					if (this.startIpShift != null) {
						double d = this.startIpShift.ToLength(FilterParser.Factory.Resolver, c.MainExtent).Value;
						if (!double.IsNaN(d)) {
							p1 += area.BlockProgression.StartVector * d;
						}
					}
					if (this.endBpShift != null) {
						double d = this.endBpShift.ToLength(FilterParser.Factory.Resolver, c.CrossExtent).Value;
						if (!double.IsNaN(d)) {
							p2 -= area.BlockProgression.EndVector * d;
						}
					}
					if (this.endIpShift != null) {
						double d = this.endIpShift.ToLength(FilterParser.Factory.Resolver, c.MainExtent).Value;
						if (!double.IsNaN(d)) {
							p2 -= area.BlockProgression.StartVector * d;
						}
					}
					// No paint call happens here; the shaft and head stay in the current path
					// until a later PaintPath, such as the one end-path issues.
					paintBox.CurrentDocument.MoveTo(p1);
					paintBox.CurrentDocument.LineTo(p2);
					// Arrowhead: dif becomes a unit vector and ww is perpendicular to it, and the
					// two barbs start l back along the shaft and ds to either side. For p1 (0,0)
					// and p2 (10,0): dif is (1,0), ww is (0,-1), and the barbs run from (9,-0.5)
					// and (9,0.5) to (10,0). Arrows of length 1 or less get no head, which also
					// avoids dividing by a zero length.
					Point2D dif = p2 - p1;
					var m = Math.Sqrt(dif.X * dif.X + dif.Y * dif.Y);
					const double l = 1.0;
					const double ds = 0.5;
					if (m > 1) {
						dif.X = dif.X / m;
						dif.Y = dif.Y / m;
						Point2D ww = new Point2D(dif.Y, -dif.X);
						paintBox.CurrentDocument.MoveTo(p2 - dif * l + ww * ds);
						paintBox.CurrentDocument.LineTo(p2);
						paintBox.CurrentDocument.LineTo(p2 - dif * l - ww * ds);
					}
				}
			}
		} // Direction

		/// <summary>
		/// Adds baseline lines to the current path, one set per line of a formatting object, or for
		/// a single line area.
		/// </summary>
		private class BaselinesElement : AttributeReaderBase, IDebugElement {
			/// <summary>
			/// "nominal" makes GetLines receive true; any other value passes false.
			/// </summary>
			private string table;
			/// <summary>
			/// "dominant", "non-dominant", or all baselines when missing or anything else.
			/// </summary>
			private string baselines;

			public BaselinesElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "table":
							this.table = reader.Value;
							return true;
						case "baselines":
							this.baselines = reader.Value;
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				System.Collections.ArrayList lst = null;
				if (area != null) {
					DebugEntry lineEntry;
					FormattingObject ln = area as FormattingObject;
					if (ln != null) {
						lst = ln.GetLines("nominal" == this.table);
					} else if (area is LineArea) {
						lst = new System.Collections.ArrayList();
						lineEntry = new DebugEntry();
						lineEntry.Box = area.ClipRange;
						lineEntry.Y = 0;
						lineEntry.Length = new ScaledLength(new TextDirection(0, area.BlockProgression), area.Font.Metrics, area.Font.Metrics.GetBox(BaselineMode.Latin, area.BlockProgression.IsVertical), area.FontSize);
						lst.Add(lineEntry);
					}
				}
				if (lst != null) {
					double coord;
					FlowBox pb;
					foreach (DebugEntry ln in lst) {
						// Each baseline reuses the entry's box with CrossStart set to coord + Y
						// and CrossEnd set to its negation, and the segment is drawn from the
						// box's left to its right edge at that offset.
						if ("dominant" == this.baselines) {
							coord = ln.Length[ln.Length.Direction];
							pb = ln.Box.Clone();
							pb.CrossStart = coord + ln.Y;
							pb.CrossEnd = -coord - ln.Y;
							paintBox.CurrentDocument.MoveTo(v.X - pb.Left, v.Y + pb.Top);
							paintBox.CurrentDocument.LineTo(v.X + pb.Right, v.Y - pb.Bottom);
						} else if ("non-dominant" == this.baselines) {
							// The dominant key is compared as an int so the loop over keys 0
							// through 9 can leave it out; keys whose offset is NaN are skipped.
							var dom = (int)ln.Length.Direction;
							for (int i = 0; i < 10; i++) {
								if (i != dom) {
									coord = ln.Length[(MetricKey)i];
									if (!double.IsNaN(coord)) {
										pb = ln.Box.Clone();
										pb.CrossStart = coord + ln.Y;
										pb.CrossEnd = -coord - ln.Y;
										paintBox.CurrentDocument.MoveTo(v.X - pb.Left, v.Y + pb.Top);
										paintBox.CurrentDocument.LineTo(v.X + pb.Right, v.Y - pb.Bottom);
									}
								}
							}
						} else {
							for (int i = 0; i < 10; i++) {
								coord = ln.Length[(MetricKey)i];
								if (!double.IsNaN(coord)) {
									pb = ln.Box.Clone();
									pb.CrossStart = coord + ln.Y;
									pb.CrossEnd = -coord - ln.Y;
									paintBox.CurrentDocument.MoveTo(v.X - pb.Left, v.Y + pb.Top);
									paintBox.CurrentDocument.LineTo(v.X + pb.Right, v.Y - pb.Bottom);
								}
							}
						}
					}
				}
			}
		} // Baselines

		/// <summary>
		/// Groups children and runs both passes on them from its own Apply: every child's Prepare
		/// first, then every child's Apply, in document order. Its own Prepare does nothing.
		/// </summary>
		private class PreProcessElement : AttributeReaderBase, IDebugElement {
			private System.Collections.ArrayList children = new System.Collections.ArrayList();

			public PreProcessElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Read();
					// Children are parsed until this element's end tag; the loop relies on Parse
					// advancing the reader, and the final Read steps past the end tag or the empty
					// element.
					while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
						IDebugElement p = DebugNodeParser.Parse(reader);
						if (p != null) {
							this.children.Add(p);
						}
					}
				}
				reader.Read();
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				foreach (IDebugElement p in this.children) {
					p.Prepare(area, v, paintBox, envir);
				}
				foreach (IDebugElement p in this.children) {
					p.Apply(area, v, paintBox, envir);
				}
			}

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
			}
		} // Pre-Process

		/// <summary>
		/// Wraps its children's Apply calls in an optional-content layer. The layer comes from
		/// name, found or created in the current layer context, or from ref, looked up among layers
		/// registered earlier by id. id registers the chosen layer for later refs.
		/// </summary>
		private class LayerElement : AttributeReaderBase, IDebugElement {
			/// <summary>
			/// Expressions evaluated at Apply time, so layer names and ids can vary per area.
			/// </summary>
			protected ValueExpression Name;
			protected ValueExpression Ref;
			protected ValueExpression Id;

			/// <summary>
			/// Visibility and print flags are used only when a new layer is created; any value
			/// except "true" means false.
			/// </summary>
			protected bool Show;
			protected bool Print;
			/// <summary>
			/// Chooses whether Apply opens the layer, closes it, or both; Both is the default, so a
			/// layer normally brackets its children.
			/// </summary>
			private PathEvent action = PathEvent.Both;
			private System.Collections.ArrayList children = new System.Collections.ArrayList();

			public LayerElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Read();
					while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
						IDebugElement p = DebugNodeParser.Parse(reader);
						if (p != null) {
							this.children.Add(p);
						}
					}
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					int pos;
					switch (reader.Name) {
						case "name":
							pos = 0;
							this.Name = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
						case "ref":
							pos = 0;
							this.Ref = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
						case "id":
							pos = 0;
							this.Id = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
						case "show":
							this.Show = reader.Value.Equals("true");
							return true;
						case "print":
							this.Print = reader.Value.Equals("true");
							return true;
						// "start" gives Begin only, "end" gives End only, and any other value also
						// gives Begin only.
						case "action":
							switch (reader.Value) {
								case "start":
									this.action = PathEvent.Begin;
									return true;
								case "end":
									this.action = PathEvent.End;
									return true;
								default:
									this.action = PathEvent.Begin;
									return true;
							}
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			/// <summary>
			/// Public and virtual, this method also serves as the interface's Apply; the Prepare
			/// pass does nothing for layers.
			/// </summary>
			public virtual void Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				LayerOrder.Entry l = null;
				if (this.Name != null) {
					string vd = this.Name.Evaluate(area, v, paintBox, envir).ToString();
					LayerOrder.DocumentModel pgs = paintBox.CurrentDocument.Parent.Document.Layers.Entries;
					// A context set by an enclosing layer-dir takes priority over the document's
					// top-level layer list.
					if (envir.Context != null) {
						pgs = envir.Context;
					}
					l = pgs[vd];
					// Lookup is by evaluated name, so repeated applies reuse one layer instead of
					// creating a new one each time.
					if (l == null) {
						OptionalContentGroup pg = new OptionalContentGroup(vd, this.Show, this.Print);
						l = pgs.Add(pg);
					}
				} else if (this.Ref != null) {
					string vd = this.Ref.Evaluate(area, v, paintBox, envir).ToString();
					l = (envir.Extras[vd] as LayerOrder.Entry);
				}
				if (this.Id != null && l != null) {
					string vd = this.Id.Evaluate(area, v, paintBox, envir).ToString();
					// The first layer registered under an id wins; later registrations with the
					// same id are ignored.
					if (!envir.Extras.Contains(vd)) {
						envir.Extras[vd] = l;
					}
				}
				// Opening and closing are gated separately by the action flags, and both need a
				// resolved layer.
				if (l != null && (this.action & PathEvent.Begin) != 0) {
					paintBox.CurrentDocument.BeginOptionalContent(l.Layer);
				}
				foreach (IDebugElement p in this.children) {
					p.Apply(area, v, paintBox, envir);
				}
				if (paintBox != null && l != null && (this.action & PathEvent.End) != 0) {
					paintBox.CurrentDocument.EndOptionalContent(l.Layer);
				}
			}

			/// <summary>
			/// Bit flags; Both equals Begin | End.
			/// </summary>
			[Flags]
			public enum PathEvent : int {
				Begin = 0x01,
				End = 0x02,
				Both = 0x03,
			}
		} // Layer

		/// <summary>
		/// Works in the Prepare pass. It picks a layer list: the document's root, one registered by
		/// ref, or a new named entry in the current context. That list becomes the current context
		/// while the children run their Apply pass, and then the context is restored.
		/// </summary>
		private class LayerDirElement : AttributeReaderBase, IDebugElement {
			private ValueExpression name;
			private ValueExpression reference;
			private ValueExpression id;

			/// <summary>
			/// Set only by is-root="true"; selects the document's top-level list and clears the
			/// context afterwards.
			/// </summary>
			private bool isRoot = false;
			private System.Collections.ArrayList children = new System.Collections.ArrayList();

			public LayerDirElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Read();
					while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
						IDebugElement p = DebugNodeParser.Parse(reader);
						if (p != null) {
							this.children.Add(p);
						}
					}
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					int pos;
					switch (reader.Name) {
						case "name":
							pos = 0;
							this.name = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
						case "ref":
							pos = 0;
							this.reference = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
						case "id":
							pos = 0;
							this.id = ValueExpression.ParseExpression(reader.Value, ref pos, false);
							return true;
						case "is-root":
							if (reader.Value == "true") {
								this.isRoot = true;
							}
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				// The previous context is saved so it can be restored after the children.
				LayerOrder.DocumentModel t = envir.Context;
				LayerOrder.DocumentModel t2 = null;
				if (this.isRoot) {
					t2 = paintBox.CurrentDocument.Parent.Document.Layers.Entries;
				}
				if (this.reference != null) {
					string vd = this.reference.Evaluate(area, v, paintBox, envir).ToString();
					// A ref replaces the root choice; an entry that is missing or not a layer list
					// leaves t2 null.
					t2 = envir.Metadata[vd] as LayerOrder.DocumentModel;
				}
				// A name is used only when neither root nor ref produced a list. It is looked up
				// in the current context or the root list, and a newly added entry's sub-items
				// become the list.
				if (t2 == null && this.name != null) {
					string vd = this.name.Evaluate(area, v, paintBox, envir).ToString();
					LayerOrder.DocumentModel pgs = paintBox.CurrentDocument.Parent.Document.Layers.Entries;
					if (envir.Context != null) {
						pgs = envir.Context;
					}
					LayerOrder.Entry l = pgs[vd];
					if (l == null) {
						l = pgs.Add(vd, false);
						t2 = l.SubItems;
					}
				}
				if (t2 != null) {
					if (this.id != null) {
						string vd = this.id.Evaluate(area, v, paintBox, envir).ToString();
						if (!envir.Metadata.Contains(vd)) {
							// Ids are first come, first kept: an existing registration is not
							// replaced.
							envir.Metadata[vd] = t2;
						}
					}
					// Layer elements among the children now look up and create their entries
					// inside this list.
					envir.Context = t2;
				}
				foreach (IDebugElement p in this.children) {
					p.Apply(area, v, paintBox, envir);
				}
				// Order matters: a named element restores the saved context, and is-root then sets
				// null over that, so with is-root the context ends as null.
				if (this.name != null) {
					envir.Context = t;
				}
				if (this.isRoot) {
					envir.Context = null;
				}
			}
		} // Layer-Dir

		/// <summary>
		/// Consumes an element and does nothing in either pass.
		/// </summary>
		private class NoOpElement : AttributeReaderBase, IDebugElement {
			public NoOpElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
			}
		} // No-Op

		/// <summary>
		/// Asks a text area to draw its glyphs at v; type="expanded" passes true and anything else
		/// false. Other kinds of area are ignored.
		/// </summary>
		private class GlyphBoxesElement : AttributeReaderBase, IDebugElement {
			private bool expanded;

			public GlyphBoxesElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "type":
							if (reader.Value == "expanded") {
								this.expanded = true;
							}
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				if (area != null && area is Dalronia.Xml.FO.Flow.Rules.Text) {
					(area as Dalronia.Xml.FO.Flow.Rules.Text).DrawText(v, paintBox, this.expanded);
				}
			}
		} // Glyph Boxes

		/// <summary>
		/// Shared paint attributes: stroke and fill colors with transparency, line width and fill
		/// rule. Colors start null, which means that paint is not set. Setting either the color or
		/// the transparency first creates black, so the two attributes can appear in either order
		/// and both survive.
		/// </summary>
		private class PaintElementBase : AttributeReaderBase { // Attr
			protected IColor StrokeColor;
			protected IColor FillColor;
			/// <summary>
			/// Nonzero winding unless fill-rule is "even-odd".
			/// </summary>
			protected bool UseNonZeroFill = true;
			/// <summary>
			/// NaN means the line width is left unchanged.
			/// </summary>
			protected double LineWidth = double.NaN;

			public PaintElementBase(System.Xml.XmlReader reader) : base(reader) {
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				switch (reader.Name) {
					case "stroke-color":
						// Values that do not resolve to a color are ignored, keeping any earlier
						// color.
						ColorAttribute color = AttributeParser.ResolveColor(null, null, FilterParser.Factory, null, reader.Value) as ColorAttribute;
						if (color != null) {
							if (this.StrokeColor == null) {
								this.StrokeColor = (RgbColor)System.Drawing.Color.Black;
							}
							RgbColor clr = (RgbColor)this.StrokeColor;
							clr.Red = color.R;
							clr.Green = color.G;
							clr.Blue = color.B;
							this.StrokeColor = clr;
						}
						return true;
					case "stroke-transparency":
						double tr = AttributeParser.ParseValue(FilterParser.Factory, reader.Value).ToLength(FilterParser.Factory.Resolver, 0).ToNumber(null);
						// Values outside 0 to 1, and NaN, are ignored; "0.4", for example, sets
						// alpha 0.4 on the stroke color.
						if (tr >= 0 && tr <= 1) {
							if (this.StrokeColor == null) {
								this.StrokeColor = (RgbColor)System.Drawing.Color.Black;
							}
							RgbColor clr = (RgbColor)this.StrokeColor;
							clr.Alpha = tr;
							this.StrokeColor = clr;
						}
						return true;
					case "fill-color":
						color = AttributeParser.ResolveColor(null, null, FilterParser.Factory, null, reader.Value) as ColorAttribute;
						if (color != null) {
							if (this.FillColor == null) {
								FillColor = (RgbColor)System.Drawing.Color.Black;
							}
							RgbColor clr = (RgbColor)this.FillColor;
							clr.Red = color.R;
							clr.Green = color.G;
							clr.Blue = color.B;
							this.FillColor = clr;
						}
						return true;
					case "fill-transparency":
						double tr2 = AttributeParser.ParseValue(FilterParser.Factory, reader.Value).ToLength(FilterParser.Factory.Resolver, 0).ToNumber(null);
						if (tr2 >= 0 && tr2 <= 1) {
							if (this.FillColor == null) {
								FillColor = (RgbColor)System.Drawing.Color.Black;
							}
							RgbColor clr = (RgbColor)FillColor;
							clr.Alpha = tr2;
							this.FillColor = clr;
						}
						return true;
					case "line-width":
						double lw = AttributeParser.ParseValue(FilterParser.Factory, reader.Value).ToLength(FilterParser.Factory.Resolver, 0).ToNumber(null);
						// Negative widths and NaN are rejected; 0 is accepted.
						if (lw >= 0) {
							this.LineWidth = lw;
						}
						return true;
					case "fill-rule":
						if (reader.Value == "even-odd") {
							this.UseNonZeroFill = false;
						}
						return true;
				}
				return false;
			}

			/// <summary>
			/// Sets whichever colors exist, then paints the current path with matching flags.
			/// Stroke plus fill adds the fill rule to Left, stroke alone uses Left, and fill alone
			/// uses the fill rule. With neither, PaintPath is still called, with None.
			/// </summary>
			protected virtual void ApplyFillStroke(PageOutput paintBox) {
				if (this.StrokeColor != null) {
					paintBox.CurrentDocument.SetStrokeColor(this.StrokeColor);
				}
				if (this.FillColor != null) {
					paintBox.CurrentDocument.SetFillColor(this.FillColor);
				}
				if (this.StrokeColor != null) {
					if (this.FillColor != null) {
						paintBox.CurrentDocument.PaintPath((((this.UseNonZeroFill ? PageFlags.NonZeroFill : PageFlags.EvenOddFill) | PageFlags.Left)));
					} else {
						paintBox.CurrentDocument.PaintPath(PageFlags.Left);
					}
				} else {
					if (this.FillColor != null) {
						paintBox.CurrentDocument.PaintPath((this.UseNonZeroFill ? PageFlags.NonZeroFill : PageFlags.EvenOddFill));
					} else {
						paintBox.CurrentDocument.PaintPath(PageFlags.None);
					}
				}
			}
		} // Attr

		/// <summary>
		/// Adds one rectangle for the chosen box of the area and paints it at once with the
		/// element's own colors and width.
		/// </summary>
		private class PaintBoxElement : PaintElementBase, IDebugElement { // Paint-Box
			private string box;
			public PaintBoxElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "box":
							this.box = reader.Value;
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				if (area != null) {
					// Without any color the element draws nothing and leaves the path as it was.
					if (this.StrokeColor != null || this.FillColor != null) {
						if (!double.IsNaN(this.LineWidth)) {
							paintBox.CurrentDocument.SetLineWidth(this.LineWidth);
						}
						switch (this.box) {
							case "content":
								paintBox.CurrentDocument.AddRectangle(area.ClipRange.GetBoundsAt(v));
								break;
							case "padding":
								if (area.Placement != null) {
									paintBox.CurrentDocument.AddRectangle(area.Placement.PaddedArea.GetBoundsAt(v));
								} else {
									paintBox.CurrentDocument.AddRectangle(area.ClipRange.GetBoundsAt(v));
								}
								break;
							case "border":
								if (area.Placement != null) {
									paintBox.CurrentDocument.AddRectangle(area.Placement.BorderArea.GetBoundsAt(v));
								} else {
									paintBox.CurrentDocument.AddRectangle(area.ClipRange.GetBoundsAt(v));
								}
								break;
							case "allocation":
								paintBox.CurrentDocument.AddRectangle(area.FlowRange.GetBoundsAt(v));
								break;
							// A missing or unknown box returns before painting, so no rectangle is
							// added and nothing is painted.
							default:
								return;
						}
						this.ApplyFillStroke(paintBox);
					}
				}
			}
		} // Paint Box

		/// <summary>
		/// Adds the chosen box's rectangle to the current path without painting, so several boxes
		/// can be collected and painted together by a later end-path. A missing or unknown box adds
		/// nothing.
		/// </summary>
		private class BoxElement : AttributeReaderBase, IDebugElement { // Box
			private string box;
			public BoxElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "box":
							this.box = reader.Value;
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				if (area != null) {
					switch (this.box) {
						case "content":
							paintBox.CurrentDocument.AddRectangle(area.ClipRange.GetBoundsAt(v));
							break;
						case "padding":
							if (area.Placement != null) {
								paintBox.CurrentDocument.AddRectangle(area.Placement.PaddedArea.GetBoundsAt(v));
							} else {
								paintBox.CurrentDocument.AddRectangle(area.ClipRange.GetBoundsAt(v));
							}
							break;
						case "border":
							if (area.Placement != null) {
								paintBox.CurrentDocument.AddRectangle(area.Placement.BorderArea.GetBoundsAt(v));
							} else {
								paintBox.CurrentDocument.AddRectangle(area.ClipRange.GetBoundsAt(v));
							}
							break;
						case "allocation":
							paintBox.CurrentDocument.AddRectangle(area.FlowRange.GetBoundsAt(v));
							break;
					}
				}
			}
		} // Box

		/// <summary>
		/// Adds the area's flow range, enlarged by the space on the selected edges, as a rectangle
		/// in the current path without painting.
		/// </summary>
		private class SpacesElement : AttributeReaderBase, IDebugElement { // Spaces
			/// <summary>
			/// When true, only the first part of a summed space is used.
			/// </summary>
			private bool onlyLineSpacings;
			/// <summary>
			/// "minimum" or "optimum"; anything else, including missing, means maximum.
			/// </summary>
			private string level;
			/// <summary>
			/// The default covers all four edges; "block" means before and after, "inline" means
			/// start and end, and a single edge name picks one edge.
			/// </summary>
			private string direction = "all";
			public SpacesElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "direction":
							this.direction = reader.Value;
							return true;
						case "only-line-spacings":
							this.onlyLineSpacings = (reader.Value == "true");
							return true;
						case "level":
							this.level = reader.Value;
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			/// <summary>
			/// Example: a space with minimum 2, peak 4 and maximum 6 gives 6, or 2 for level
			/// minimum and 4 for optimum. A None space contributes 0, and so does a space that is
			/// not a sum when only-line-spacings is set.
			/// </summary>
			private double GetValue(Dimension c) {
				FuzzyNumber r = c.Space;
				if (this.onlyLineSpacings) {
					SumLength s = c.Space as SumLength;
					if (s != null) {
						r = s.FirstLength;
					} else {
						r = FuzzyNumber.None;
					}
				}
				if (!FuzzyNumber.IsNone(r)) {
					switch (this.level) {
						case "minimum":
							return r.Minimum;
						case "optimum":
							return r.Peak;
						default:
							return r.Maximum;
					}
				} else {
					return 0;
				}
			}

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				// Areas that are not AreaBase have no edge spaces and draw nothing.
				AreaBase spc = area as AreaBase;
				if (spc != null) {
					FlowBox b = spc.FlowRange.Clone();
					if (this.direction == "before" || this.direction == "block" || this.direction == "all") {
						b.CrossStart += GetValue(spc.Edges.BeforeEdge);
					}
					if (this.direction == "after" || this.direction == "block" || this.direction == "all") {
						b.CrossEnd += GetValue(spc.Edges.AfterEdge);
					}
					if (this.direction == "start" || this.direction == "inline" || this.direction == "all") {
						b.Start += GetValue(spc.Edges.Start);
					}
					if (this.direction == "end" || this.direction == "inline" || this.direction == "all") {
						b.End += GetValue(spc.Edges.End);
					}
					paintBox.CurrentDocument.AddRectangle(b.Clone(spc.BlockProgression, -spc.ChildCount).GetBoundsAt(v));
				}
			}
		} // Spaces

		/// <summary>
		/// Paints the path collected by earlier elements, after setting any configured colors and
		/// width.
		/// </summary>
		private class EndPathElement : PaintElementBase, IDebugElement { // End-Path
			private string pathType;

			void IDebugElement.Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) { }

			public EndPathElement(System.Xml.XmlReader reader) : base(reader) {
				if (!reader.IsEmptyElement) {
					reader.Skip();
				}
				reader.Read();
			}

			protected override bool LoadAttribute(System.Xml.XmlReader reader) {
				if (!base.LoadAttribute(reader)) {
					switch (reader.Name) {
						case "type":
							this.pathType = reader.Value;
							return true;
					}
					return false;
				} else {
					return true;
				}
			}

			void IDebugElement.Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir) {
				if (this.StrokeColor != null) {
					paintBox.CurrentDocument.SetStrokeColor(this.StrokeColor);
				}
				if (this.FillColor != null) {
					paintBox.CurrentDocument.SetFillColor(this.FillColor);
				}
				if (!double.IsNaN(this.LineWidth)) {
					paintBox.CurrentDocument.SetLineWidth(this.LineWidth);
				}
				// A missing type is stored as "none", which paints with None flags, the same as
				// any unknown type.
				if (this.pathType == null) {
					this.pathType = "none";
				}
				// fill uses the fill rule, stroke uses Left, and stroke-fill combines both.
				switch (this.pathType) {
					case "fill":
						paintBox.CurrentDocument.PaintPath((this.UseNonZeroFill ? PageFlags.NonZeroFill : PageFlags.EvenOddFill));
						break;
					case "stroke":
						paintBox.CurrentDocument.PaintPath(PageFlags.Left);
						break;
					case "stroke-fill":
						paintBox.CurrentDocument.PaintPath(PageFlags.Left | (this.UseNonZeroFill ? PageFlags.NonZeroFill : PageFlags.EvenOddFill));
						break;
					default:
						paintBox.CurrentDocument.PaintPath(PageFlags.None);
						break;
				}
			}
		} // End-Path

		/// <summary>
		/// Two-pass contract: Prepare and Apply receive the area being debugged, the origin v it is
		/// drawn at, the page output and the shared DebugInfo. Containers decide which pass their
		/// children receive.
		/// </summary>
		public interface IDebugElement {
			void Apply(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir);
			void Prepare(AlignmentContext area, Point2D v, PageOutput paintBox, DebugInfo envir);
		}
	} // DebugNodeParser
}
