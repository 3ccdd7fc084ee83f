using System;
using System.Collections.Generic;

namespace Dalronia.Collections
{
    /// <summary>
    /// Список идущих подряд диапазонов, каждому из которых сопоставлено значение
    /// </summary>
    public class SegmentList<T>
    {
        /// <summary>
        /// начало следующего диапазона
        /// </summary>
        internal int NextOffset;
        /// <summary>
        /// верхняя граница всех диапазонов
        /// </summary>
        internal int Limit;
        /// <summary>
        /// Segments are appended in ascending Start order with no gaps, which the binary search in
        /// the indexer relies on.
        /// </summary>
        internal List<Segment> Segments;

        public SegmentList(int start, T value)
            : this(start, int.MaxValue)
        {
            // Length is measured so the single range ends one below int.MaxValue. With start 0 it
            // covers [0, int.MaxValue - 1).
            AddRange(int.MaxValue - 1 - start, value);
            // AddRange has already added value to Values, so this adds the same value a second
            // time.
            Values.Add(value);
        }

        internal Set<T> Values = new Set<T>();

        /// <summary>
        /// Создание пустого списка диапазонов
        /// </summary>
        /// <param name="start">нижняя граница первого диапазона</param>
        /// <param name="limit">верхняя граница всех диапазонов</param>
        public SegmentList(int start, int limit)
        {
            // Each AddRange begins where the previous range ended, so ranges stay contiguous.
            this.NextOffset = start;
            this.Limit = limit;
            Segments = new List<Segment>();
        }

        /// <summary>
        /// Добавляет диапазон заданной длины вслед за последним,
        /// если он не выходит за верхнюю границу
        /// </summary>
        public bool AddRange(int length, T value)
        {
            // A length that pushes NextOffset + length past int.MaxValue overflows to a negative
            // sum, so this check passes for it.
            if (NextOffset + length <= Limit)
            {
                Segment segment = new Segment();
                segment.Start = NextOffset;
                segment.Length = length;
                segment.value = value;
                // A zero length adds an empty range that no key can match.
                NextOffset = NextOffset + length;
                Segments.Add(segment);
                Values.Add(value);
                return true;
            }
            else
                return false;
        }
        
        public T this[int key, bool useLast]
        {
            get
            {
                // CompareTo returns 0 for a key inside the range, and the search returns -1 for a
                // key outside every range.
                int index = Utils.BinarySearchIndex<Segment, int>(Segments, key);
                if (index != -1)
                    return Segments[index].value;
                // useLast answers any unmatched key with the last range's value, including keys
                // below the first range. With no ranges, Segments[-1] throws.
                if (useLast)
                    return Segments[Segments.Count - 1].value;
                else return default(T);
            }
        }

        /// <summary>
        /// Диапазон [Start, Start + Length) со значением
        /// </summary>
        internal struct Segment : IComparable<int>
        {
            public int Start;
            /// <summary>
            /// Длина диапазона
            /// </summary>
            public int Length;
            /// <summary>
            /// Значение диапазона
            /// </summary>          
            public T value;

            public int CompareTo(int i)
            {
                if (i < Start) return 1;
                // The end is exclusive, so a key equal to Start + Length belongs to the next
                // range.
                if (i >= Start + Length) return -1;
                return 0;
            }
        }

    }

    /// <summary>
    /// Динамический двумерный вектор
    /// </summary>
    public class DynamicArray2D<T>
    {
        private T[,] array;
        /// <summary>
        /// When false, any write outside the current bounds throws instead of growing.
        /// </summary>
        readonly bool isDynamic;

        /// <summary>
        /// Initialize a new instance of DynamicArray2D
        /// </summary>
        public DynamicArray2D(int rowCapacity, int columnCapacity, bool isDynamic)
        {
            array = new T[rowCapacity, columnCapacity];

            this.isDynamic = isDynamic;
        }

        /// <summary>
        /// Initialize a new instance of DynamicArray2D
        /// </summary>
        public DynamicArray2D(int rowCapacity, int columnCapacity) :
            this(rowCapacity, columnCapacity, true)
        {
        }

        /// <summary>
        /// Initialize a new instance of DynamicArray2D
        /// </summary>
        public DynamicArray2D() : this(2, 2)
        {
        }

        /// <summary>
        /// Grow the array
        /// </summary>
        private void Grow(int rowCapacity, int columnCapacity)
        {
            // Stored elements stay unchanged when this throws.
            if (!isDynamic)
                throw new InvalidOperationException(
                    "DynamicArray2D couldn't grow");

            // New cells outside the copied block keep default(T).
            T[,] newArray = new T[rowCapacity, columnCapacity];
            int curRows = RowCount;
            int curCols = Columns;
            for (int rows = 0; rows < curRows; rows++)
            {
                for (int cols = 0; cols < curCols; cols++)
                {
                    newArray[rows, cols] = array[rows, cols];
                }
            }
            array = newArray;
        }

        private void CheckIndices(int row, int column, out bool rowValid, out bool columnValid)
        {
            // Only the upper bound is checked, so a negative index fails later with
            // IndexOutOfRangeException rather than being treated as out of range.
            rowValid = row <= array.GetUpperBound(0);
            columnValid = column <= array.GetUpperBound(1);
        }

        /// <summary>
        /// Indexer for the array
        /// </summary>
        public T this[int row, int column]
        {
            get
            {
                bool rowValid, columnValid;
                CheckIndices(row, column, out rowValid, out columnValid);
                // Reading outside the bounds never grows the array and returns default(T).
                if (!rowValid || !columnValid)
                    return default(T);
                return array[row, column];
            }
            set
            {
                bool rowValid, columnValid;
                CheckIndices(row, column, out rowValid, out columnValid);
                if (!rowValid || !columnValid)
                {
                    // Each dimension at or past its bound grows to twice the requested index. For
                    // example, writing [5, 0] into a 2x2 array gives 10 rows and 2 columns. Index
                    // 0 grows to one more than the index, so a dimension of size 0 can still grow.
                    Grow(rowValid ? RowCount : Math.Max(row << 1, row + 1),
                        columnValid ? Columns : Math.Max(column << 1, column + 1));
                }
                array[row, column] = value;
            }
        }

        /// <summary>
        /// Number of columns
        /// </summary>
        public int Columns
        {
            get { return array.GetUpperBound(1) + 1; }
        }

        /// <summary>
        /// Number of rows
        /// </summary>
        public int RowCount
        {
            get { return array.GetUpperBound(0) + 1; }
        }
    }
}
