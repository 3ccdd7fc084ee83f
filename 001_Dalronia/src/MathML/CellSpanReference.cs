/*
 * Holds one MathTableCell in a small object whose public field callers can reassign.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Dalronia.Xml;


namespace Dalronia.MathML {
	internal class CellSpanReference {

			public MathTableCell Cell;

			public CellSpanReference(MathTableCell cell) {
				Cell = cell;
			}

		}
}
