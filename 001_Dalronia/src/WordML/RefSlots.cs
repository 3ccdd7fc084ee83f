/*
 * Extends CellBorders with four extra BorderStyle slots. The two-argument constructor passes the
 * cell borders to the base. It fills the slots from the table borders: top, left, bottom and right
 * go into primary, secondary, tertiary and quaternary. CopyRefsFrom copies only the inherited
 * Left, Right, Top and Bottom values, not the slots. The parameterless constructor leaves the
 * slots null.
 */
namespace Dalronia.WordML 
{
	internal class RefSlots : CellBorders
	{		
		private BorderStyle primaryRef;
		private BorderStyle secondaryRef;
		private BorderStyle tertiaryRef;
		private BorderStyle quaternaryRef;
		
		public RefSlots()
		{
		} 
		public RefSlots(CellBorders cellBorders, TableBorders tableBorders):base(cellBorders)
		{
			primaryRef = tableBorders.GetTopBorder();
			secondaryRef = tableBorders.GetLeftBorder();
			tertiaryRef = tableBorders.GetBottomBorder();
			quaternaryRef = tableBorders.GetRightBorder();
		}

		public void CopyRefsFrom(CellBorders source)
		{
			Left = source.GetLeft();
			Right = source.GetRight();
			Top = source.GetTop();
			Bottom = source.GetBottom();
		}
		public BorderStyle GetPrimaryRef()
		{
			return primaryRef;
		}
		public void SetPrimaryRef(BorderStyle top)
		{
			primaryRef = top;
		}
		public  BorderStyle GetSecondaryRef()
		{
			return secondaryRef;
		}
		public  void SetSecondaryRef(BorderStyle left)
		{
			secondaryRef = left;
		}
		public  BorderStyle GetTertiaryRef()
		{
			return tertiaryRef;
		}
		public  void SetTertiaryRef(BorderStyle bottom)
		{
			tertiaryRef = bottom;
		}
		public  BorderStyle GetQuaternaryRef()
		{
			return quaternaryRef;
		}
		public  void SetQuaternaryRef(BorderStyle right)
		{
			quaternaryRef = right;
		}
	}
}
