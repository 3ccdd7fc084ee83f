/*
 * Holds per-shape state shared by ShapeRenderer, ShapeDefinition and ArrowShape. Guides and paths
 * are indexed by a number read from each element, and name-keyed dictionaries hold evaluated
 * values and nodes. The constructor builds both indexes from the key sets of two element maps and
 * passes along each element's paired element.
 */
using System.Collections.Generic;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Colors;

namespace Dalronia.Diagrams.Shapes {
	using StyledElement = Dalronia.Numbering.StyledElement;
	internal class ShapeContext {

		private StyledElement element;
		private Dictionary<int, ShapeDefinition> guides;
		private Dictionary<int, ArrowShape> paths;
		private string nodeType;
		private string kind;
		private ColorValue fillColor;

		public ShapeContext(StyledElement element, Dictionary<StyledElement, StyledElement> guideElements, Dictionary<StyledElement, StyledElement> pathElements, ShapeRenderer renderer) {
			this.element = element;

			this.guides = new Dictionary<int, ShapeDefinition>();
			this.paths = new Dictionary<int, ArrowShape>();

			int number;
			NumberAttribute numAttr;

			// Each key element must have the child read here. Elements whose attribute is not a
			// NumberAttribute are skipped. A repeated number replaces the earlier entry, so two
			// guides numbered 3 leave only the later one.
			foreach (StyledElement childElement in guideElements.Keys) {

				numAttr = childElement.FindChildByKey(436211818).Attributes[4136] as NumberAttribute;

				if (numAttr != null) {
					number = (int)numAttr.Number;
					this.guides[number] = new ShapeDefinition(childElement, guideElements[childElement], this, number);
				}
			}

			foreach (StyledElement childElement in pathElements.Keys) {

				numAttr = childElement.FindChildByKey(436211818).Attributes[4136] as NumberAttribute;

				if (numAttr != null) {
					number = (int)numAttr.Number;
					this.paths[number] = new ArrowShape(childElement, pathElements[childElement], this, number);
				}
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown index, as GetPath does; check HasGuide or
		/// HasPath first.
		/// </summary>
		public ShapeDefinition GetGuide(int index) {
			return guides[index];
		}

		public bool HasGuide(int index) {
			return guides.ContainsKey(index);
		}

		public bool HasPath(int index) {
			return paths.ContainsKey(index);
		}

		public ArrowShape GetPath(int index) {
			return paths[index];
		}

		public int GuideCount {
			get { return guides.Count; }
		}

		public int PathCount {
			get { return paths.Count; }
		}

		public string NodeType {
			get { return nodeType; }
			set { nodeType = value; }
		}

		public string Kind {
			get { return kind; }
			set { kind = value; }
		}

		public ColorValue FillColor {
			get { return fillColor; }
			set { fillColor = value; }
		}

		/// <summary>
		/// Public and replaceable: ShapeDefinition.Render assigns a new guideValues dictionary on
		/// every call.
		/// </summary>
		public Dictionary<string, double> guideValues = new Dictionary<string, double>();
		public Dictionary<string, double> derivedValues = new Dictionary<string, double>();
		public Dictionary<string, StyledElement> nodesByName = new Dictionary<string, StyledElement>();
	}
}
