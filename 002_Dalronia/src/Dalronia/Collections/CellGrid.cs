namespace Dalronia.Collections
{
    /// <summary>
    /// A two-dimensional grid of cells under the name the table layout (gen A's TableLayoutState,
    /// LayoutBox) and the worksheet grid call it by: the growable <see cref="DynamicArray2D{T}"/>,
    /// whose row count they read as Rows.
    /// </summary>
    public class CellGrid<T> : DynamicArray2D<T>
    {
        public CellGrid(int rowCapacity, int columnCapacity, bool isDynamic)
            : base(rowCapacity, columnCapacity, isDynamic)
        {
        }

        public CellGrid()
        {
        }

        public int Rows
        {
            get { return RowCount; }
        }
    }
}
