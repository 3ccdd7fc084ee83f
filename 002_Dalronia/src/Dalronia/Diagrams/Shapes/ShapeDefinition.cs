/*
 * Draws one numbered shape in three steps: it resolves the shape's preset type from the renderer's
 * NodeMap, evaluates that type's formula lists into the shared ShapeContext, and renders the
 * type's children under a temporary transform. When the element names no type,
 * ShapeContext.NodeType must hold a valid key, because it is the fallback lookup.
 */
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.Publisher;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Diagrams.Shapes.Attributes;

namespace Dalronia.Diagrams.Shapes {
	using StyledElement = Dalronia.Numbering.StyledElement;
	using AffineMatrix = Dalronia.Drawing.Matrix2;
	internal class ShapeDefinition {

		private StyledElement element;
		private StyledElement dataElement;
		private ShapeContext context;
		public int Number;

		public ShapeDefinition(StyledElement childElement, StyledElement datamodel, ShapeContext layoutChild, int number) {
			element = childElement;
			dataElement = datamodel;
			this.context = layoutChild;
			Number = number;
		}

		/// <summary>
		/// draws the shape centred at the given position
		/// </summary>
		public void Render(double centerX,double centerY, double layoutW, double layoutH, ShapeRenderer drawingML) {

			//save shape width and heigth
			context.guideValues = new Dictionary<string, double>();
			// Each render starts from a fresh dictionary holding only w and h, so values from a
			// previous shape never carry over.
			context.guideValues.Add("w", layoutW);
			context.guideValues.Add("h", layoutH);

			StyledElement shapeType = null;
			var cnvPr = element.FindChildByKey(436212675);

			if (cnvPr != null) {

				var cNvSpPr = cnvPr.FindChildByKey(620761198);

				if (cNvSpPr != null) {
					// A type named on the element wins over context.NodeType. A name missing from
					// NodeMap throws KeyNotFoundException.
					shapeType = drawingML.NodeMap[cNvSpPr.Attributes[4203].ToString()];
				}
			}

			shapeType = shapeType ?? drawingML.NodeMap[context.NodeType];


			var avLst = shapeType.FindChildByKey(620757346);

			if (avLst != null) {
				//save each shape component path position
				foreach (IXmlNode childElement in avLst.Children) {
					// Formulas are evaluated in document order and stored by name, and a repeated
					// name overwrites the earlier value. The second list is evaluated after the
					// first.
					context.guideValues[childElement.Attributes[3537].ToString()]
						= (childElement.Attributes[2140] as MathFunctionAttribute).GetLength(AttributeKind.None, drawingML, ShapeRenderer.ScalePhase.Outer);
				}
			}

			avLst = shapeType.FindChildByKey(620759315);

			if (avLst != null) {
				//save each shape component position
				foreach (IXmlNode childElement in avLst.Children) {
					context.guideValues[childElement.Attributes[3537].ToString()]
						= (childElement.Attributes[2140] as MathFunctionAttribute).GetLength(AttributeKind.None, drawingML, ShapeRenderer.ScalePhase.Outer);
				}
			}

			//draw shape and move to the center
			var oldMatrix = drawingML.Destination.SaveState();
			{
				// Moves the origin to the box's top-left corner, then flips the y axis and shifts
				// it down by the scaled height. For example, centre (100, 50) with size 40 × 20
				// gives an offset of (80, 40) before AngleScale.
				var xMatrix = new AffineMatrix(1, 0, 0, 1, (centerX - layoutW / 2) * DrawingMlConverter.AngleScale, (centerY - layoutH / 2) * DrawingMlConverter.AngleScale);

				drawingML.Destination.ConcatMatrix(xMatrix.Multiply(new AffineMatrix(1, 0, 0, -1, 0, layoutH * DrawingMlConverter.AngleScale)));
				drawingML.ApplyStrokeColor(dataElement, element, Number, ShapeRenderer.ScalePhase.Outer);
				drawingML.ApplyStrokeWidth(dataElement, element, Number, ShapeRenderer.ScalePhase.Outer);
				drawingML.ProcessChildren(shapeType, ShapeRenderer.ScalePhase.Outer);

				// Restoring the saved state keeps this transform from applying to later drawing.
				drawingML.Destination.RestoreTo(oldMatrix);
			}
		}
	}
}
