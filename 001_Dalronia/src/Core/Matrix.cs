//System
using System;

namespace Dalronia.Core
{
    /// <summary>
    /// Dense matrix of doubles indexed [x, y]: x is the column (0 to Width-1) and y the row (0 to
    /// Height-1).
    /// </summary>
    internal class Matrix
    {

        private double[ , ] data;

        /// <summary>
        /// Both Set overloads return this so calls can be chained.
        /// </summary>
        public virtual Matrix Set(int x, int y, double value)
        {
            this[x, y] = value;
            return this;
        }

        public virtual Matrix Set(double value)
        {
            for(int i = 0; i < this.Width; i++)
                for (int j = 0; j < this.Height; j++)
                    this[i, j] = value;
            return this;
        }

        public virtual double Get(int x, int y)
        {
            return this[x, y];
        }

        public Matrix(int width, int height)
        {
            data = new double[width, height];
        }

        public int Width
        {
            get { return data.GetUpperBound(0) + 1; }
        }

        public int Height
        {
            get { return data.GetUpperBound(1) + 1; }
        }

        public virtual double this[int x, int y]
        {
            get { return data[x, y]; }
            set { data[x, y] = value; }
        }

        /// <summary>
        /// Row-by-column product: entry (column i, row j) sums A at (column k, row j) times B at
        /// (column i, row k), so A needs as many columns as B has rows. Example: A 3 wide and 2
        /// high times B 4 wide and 3 high gives a result 4 wide and 2 high.
        /// </summary>
        public static Matrix operator * (Matrix A, Matrix B)
        {
            if(A.Width != B.Height)
                throw new ArgumentException("Unable to multiply matrices due to size differences");

            Matrix C = new Matrix(B.Width, A.Height);
            //i
            for (int i = 0; i < C.Width; i++)
                //j
                for (int j = 0; j < C.Height; j++)
                {
                    C[i, j] = 0;
                    for (int k = 0; k < A.Width; k++)
                        C[i, j] = C[i, j] + A[k, j] * B[i, k];
                }
            return C;
        }

        /// <summary>
        /// A new array starts at zero, so only the diagonal is written.
        /// </summary>
        public static Matrix Identity(int size)
        {
            Matrix D = new Matrix(size, size);
            for(int i = 0; i < size; i++)
                D[i, i] = 1;
            return D;
        }

        /// <summary>
        /// Convert a matrix.
        /// </summary>
        /// <param name="matrix">Matrix to convert.</param>
        /// <returns>GDI+ matrix equivalent to given matrix.</returns>
        public static implicit operator System.Drawing.Drawing2D.Matrix(Matrix matrix)
        {
            // The top two rows form the linear part and the third row gives the translation (dx,
            // dy), so the matrix must be at least 2 wide and 3 high or the indexer throws.
            return new System.Drawing.Drawing2D.Matrix((float)matrix[0, 0], (float)matrix[1, 0], (float)matrix[0, 1], (float)matrix[1, 1], (float)matrix[0, 2], (float)matrix[1, 2]);
        }
    }
}
