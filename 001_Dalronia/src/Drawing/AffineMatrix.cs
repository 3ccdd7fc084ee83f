namespace Dalronia.Drawing
{
using Quadrilateral = Dalronia.Core.Quadrilateral;

	/// <summary>
	/// Six elements in the order m11, m12, m21, m22, offsetX, offsetY; points are row vectors, x' =
	/// x*m11 + y*m21 + offsetX.
	/// </summary>
	internal class AffineMatrix
	{
		protected double[] elements;

		/// <summary>Default constructor, initialies to identity matrix.</summary>
		public AffineMatrix()
		{
			this.elements = new double[6] {1, 0, 0, 1, 0, 0};
		}
		
		/// <summary>A new identity matrix (a fresh instance: the matrix is mutable).</summary>
		public static AffineMatrix Identity
		{
			get { return new AffineMatrix(); }
		}

		/// <summary>Constructor with explicit element values.</summary>
		public AffineMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
		{
			this.elements = new double[6] {m11, m12, m21, m22, offsetX, offsetY};
		}
		
		/// <summary>Constructor with an existing 6-element array.</summary>
		public AffineMatrix(double[] elements)
		{
			// The array is kept, not copied, and must hold at least six elements.
			this.elements = elements;
		}

		public void CopyFrom(AffineMatrix matrix)
		{
			// Copies values into the existing array, so anyone sharing that array sees the change.
			matrix.elements.CopyTo(this.elements, 0);
		}

		/// <summary>Gets or sets the scale factor.</summary>
		public double M11
		{
			get { return this.elements[0]; }
			set { this.elements[0] = value; }
		}

		/// <summary>Gets or sets the shear factor.</summary>
		public double M12
		{
			get { return this.elements[1]; }
			set { this.elements[1] = value; }
		}

		/// <summary>Gets or sets the shear factor.</summary>
		public double M21
		{
			get { return this.elements[2]; }
			set { this.elements[2] = value; }
		}
		/// <summary>Gets or sets the scale factor.</summary>
		public double M22
		{
			get { return this.elements[3]; }
			set { this.elements[3] = value; }
		}

		/// <summary>Gets the determinant</summary>
		public double Determinant
		{
			get { return this.M11 * this.M22 - this.M21 * this.M12; }
		}

		/// <summary>Gets or sets the X translation factor.</summary>
		public double OffsetX
		{
			get { return this.elements[4]; }
			set { this.elements[4] = value; }
		}
		/// <summary>Gets or sets the Y translation factor.</summary>
		public double OffsetY
		{
			get { return this.elements[5]; }
			set { this.elements[5] = value; }
		}

		
		/// <summary>Gets the matrix as its 6-element double-precision array.</summary>
		public double[] Elements
		{
			get { return this.elements; }
		}

		/// <summary>Gets a value indicating whether this matrix is an identity matrix (Leaves the point unchanged).</summary>
		public bool IsIdentity
		{
			get
			{
				return this.elements[0] == 1 && this.elements[1] == 0 &&
					this.elements[2] == 0 && this.elements[3] == 1 &&
					this.elements[4] == 0 && this.elements[5] == 0;
			}
		}

		/// <summary>Gets whether the scale, shear and rotation part of this matrix is the identity.</summary>
		public bool IsLinearIdentity
		{
			get 
			{
				return this.elements[0] == 1 && this.elements[1] == 0 &&
					this.elements[2] == 0 && this.elements[3] == 1;
			}
		}
		
		
		/// <summary>Resets the matrix to the identity matrix.</summary>
		public virtual void Reset()
		{
			this.M11 = 1;
			this.M12 = 0;
			this.M21 = 0;
			this.M22 = 1;
			this.OffsetX = 0;
			this.OffsetY = 0;
		}

		/// <summary>true, if the value can be cast to AffineMatrix and each element is the same</summary>
		public override bool Equals(object obj)
		{
			AffineMatrix matrix = obj as AffineMatrix;
			if (matrix != null)
			{
				for (int i = 0; i < 6; ++i)
				{
					if (matrix.Elements[i] != this.elements[i])
						return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>Gets a unique hash code for an instance.</summary>
		public override int GetHashCode()
		{
			double m11 = this.M11;
			// Plain XOR of the parts, so swapping two equal-valued elements yields the same hash.
			return m11.GetHashCode() ^
					this.M12.GetHashCode() ^
					this.M21.GetHashCode() ^
					this.M22.GetHashCode() ^
					this.OffsetX.GetHashCode() ^
					this.OffsetY.GetHashCode();
		}

		/// <summary>Implicitly converts the matrix to GDI+ for ease of use.</summary>
		/// <param name="matrix">Matrix to convert.</param>
		/// <returns>GDI+ representation of the matrix.</returns>
		public static implicit operator System.Drawing.Drawing2D.Matrix(AffineMatrix matrix)
		{
			// Converts to float, so precision is lost on the way to GDI+.
			return new System.Drawing.Drawing2D.Matrix((float)matrix.M11, (float)matrix.M12,
					(float)matrix.M21, (float)matrix.M22, (float)matrix.OffsetX, (float)matrix.OffsetY);
		}

		/// <summary>Creates an instance of Matrix class from GDI+</summary>
		public static implicit operator AffineMatrix(System.Drawing.Drawing2D.Matrix matrix)
		{
			float[] values = matrix.Elements;
			return new AffineMatrix(values[0], values[1], values[2], values[3], values[4], values[5]);
		}
		/// <summary>Returns a copy of this matrix.</summary>
		public virtual AffineMatrix Clone()
		{
			return new AffineMatrix((double[])this.elements.Clone());
		}
		
		/// <summary>Gets whether this matrix is invertible.</summary>
		public bool IsInvertible
		{
			get { return (this.M11 * this.M22 - this.M12 * this.M21) != 0; }
		}

		/// <summary>Inverts the matrix, if it is invertible.</summary>
		/// <returns>Inverted matrix, if possible; null otherwise.</returns>
		public AffineMatrix Invert()
		{
			// determinant
			double det = this.M11 * this.M22 - this.M12 * this.M21;
		
			// Exact zero test only; a nearly singular matrix still inverts and can yield huge
			// values.
			if (det != 0)
			{
				return new AffineMatrix(
					  this.M22 / det, -this.M12 / det,
					- this.M21 / det, this.M11 / det,
					-(this.OffsetX * this.M22 - this.OffsetY * this.M21) / det,
					-(this.OffsetY * this.M11 - this.OffsetX * this.M12) / det
					);
			}

			return null;
		}

		public static AffineMatrix FromRectangles(Dalronia.Core.Rectangle2 source, Dalronia.Core.Rectangle2 dest)
		{
			// Maps source to dest by scaling and translation only. Example: source 0..10, dest
			// 100..120 gives scale 2 and offset 100. A zero-width or zero-height source divides by
			// zero.
			return new AffineMatrix(dest.Width / source.Width, 0, 0, dest.Height / source.Height
				, dest.Left - source.Left * (dest.Width / source.Width)
				, dest.Bottom - source.Bottom * (dest.Height / source.Height));
		}

		/// <summary>Multiplies two matrices given as 6-element arrays.</summary>
		/// <returns>The result matrix.</returns>
		public static double[] Multiply(double[] A, double[] B)
		{
			double[] R = new double[6]; // result matrix
			// Computes A then B: a point transformed by R equals one transformed by A, then by B.
			R[0] = A[0] * B[0] + A[1] * B[2];
			R[1] = A[0] * B[1] + A[1] * B[3];
			R[2] = A[2] * B[0] + A[3] * B[2];
			R[3] = A[2] * B[1] + A[3] * B[3];
			R[4] = A[4] * B[0] + A[5] * B[2] + B[4];
			R[5] = A[4] * B[1] + A[5] * B[3] + B[5];
			return R;
		}

		/// <summary>Multiplies two matrix objects.
		/// </summary>
		/// <returns>The result matrix.</returns>
		public static AffineMatrix Multiply(AffineMatrix A, AffineMatrix B)
		{
			return new AffineMatrix(Multiply(A.elements, B.elements));
		}

		/// <summary>Appends/Prepends the current matrix with the argument matrix.</summary>
		public virtual AffineMatrix Multiply(AffineMatrix matrix, MatrixOrder2 order)
		{
			switch (order)
			{
			case MatrixOrder2.Append:
				// Append means the argument acts after this matrix.
				Multiply(this.elements, matrix.elements).CopyTo(this.elements, 0);
				return this;
			case MatrixOrder2.Prepend:
				// Prepend means the argument acts before this matrix; the parameterless overloads
				// default to this.
				Multiply(matrix.elements, this.elements).CopyTo(this.elements, 0);
				return this;
			default:
				return this;
			}
		}

		public AffineMatrix Multiply(AffineMatrix matrix)
		{
			// This overload prepends, unlike the GDI+ style of appending by default.
			return this.Multiply(matrix, MatrixOrder2.Prepend);
		}

		/// <summary>Appends/Prepends a clockwise rotation of angle radians to the current matrix.</summary>
		public virtual AffineMatrix RotateAt(double angle, double x, double y, MatrixOrder2 order)
		{
			// The matrix (cos, -sin, sin, cos) with the offset terms keeps (x, y) fixed. Example:
			// angle pi/2 about (1,0) gives offset (1, 1), and (1,0) maps to itself.
			double cosa = System.Math.Cos(angle);
			double sina = System.Math.Sin(angle);
			switch(order)
			{
			case MatrixOrder2.Append: // apply the transform after 'this'
				Multiply(this.elements, new double[] { cosa, -sina, sina, cosa,
					x * (1 - cosa) - y * sina, 
					y * (1 - cosa) + x * sina }).
					CopyTo(this.elements, 0);
				return this;
			case MatrixOrder2.Prepend: // apply the transform before 'this'
				Multiply(new double[] { cosa, -sina, sina, cosa,
					x * (1 - cosa) - y * sina, 
					y * (1 - cosa) + x * sina },
					this.elements).
					CopyTo(this.elements, 0);
				return this;
			default:
				return this;
			}
		}

		/// <summary>Appends/Prepends a clockwise rotation of angle radians to the given matrix.</summary>
		public static AffineMatrix RotateAt(AffineMatrix matrix, double angle, double x, double y, MatrixOrder2 order)
		{
			double cosa = System.Math.Cos(angle);
			double sina = System.Math.Sin(angle);
			switch (order)
			{
				case MatrixOrder2.Append: // apply the transform after 'this'
					return new AffineMatrix(Multiply(matrix.elements, new double[] { cosa, -sina, sina, cosa,
						x * (1 - cosa) - y * sina, 
						y * (1 - cosa) + x * sina }));
				case MatrixOrder2.Prepend: // apply the transform before 'this'
					return new AffineMatrix(Multiply(new double[] { cosa, -sina, sina, cosa,
						x * (1 - cosa) - y * sina, 
						y * (1 - cosa) + x * sina },
						matrix.elements));
				default:
					// An unknown order yields null here, while the instance method returns itself
					// unchanged.
					return null;
			}
		}


		/// <summary>Rotates the coordinate system with angle.</summary>
		/// <param name="angle">Angle to rotate the coordinate system.</param>
		/// <param name="x">Center of the rotation.</param>
		/// <param name="y">Center of the rotation.</param>
		/// <returns>Rotated Matrix</returns>
		public static AffineMatrix CreateRotation(double angle, double x, double y)
		{
			double cosa = System.Math.Cos(angle);
			double sina = System.Math.Sin(angle);
			return new AffineMatrix(cosa, -sina, sina, cosa,
					x * (1 - cosa) - y * sina, 
					y * (1 - cosa) + x * sina);
		}

		/// <summary>Rotates the coordinate system with angle.</summary>
		/// <param name="angle">Angle to rotate the coordinate system.</param>
		/// <param name="x">Center of the rotation.</param>
		/// <param name="y">Center of the rotation.</param>
		/// <returns>Rotated Matrix</returns>
		public AffineMatrix RotateAt(double angle, double x, double y)
		{
			return this.RotateAt(angle, x, y, MatrixOrder2.Prepend);
		}

		/// <summary>Rotates the coordinate system with angle.</summary>
		/// <param name="angle">Angle to rotate the coordinate system.</param>
		/// <param name="order">Specify whether matrix should be appended or prepended.</param>
		/// <returns>Rotated Matrix</returns>
		public AffineMatrix Rotate(double angle, MatrixOrder2 order)
		{
			return this.RotateAt(angle, 0, 0, order);
		}
		/// <summary>Rotates the coordinate system with angle.</summary>
		/// <param name="angle">Angle to rotate the coordinate system.</param>
		/// <returns>Rotated Matrix</returns>
		public AffineMatrix Rotate(double angle)
		{
			return this.RotateAt(angle, 0, 0, MatrixOrder2.Prepend);
		}

		/// <summary>Appends/Prepends a scaling matrix to the current matrix.</summary>
		public virtual AffineMatrix Scale(double scaleX, double scaleY, MatrixOrder2 order)
		{
			switch (order)
			{
				case MatrixOrder2.Append:
					Multiply(this.elements, new double[] {scaleX, 0, 0, scaleY, 0, 0}).CopyTo(this.elements, 0);
					return this;
				case MatrixOrder2.Prepend:
					Multiply(new double[] {scaleX, 0, 0, scaleY, 0, 0}, this.elements).CopyTo(this.elements, 0);
					return this;
				default:
					return this;
			}
		}

		/// <summary>Scale the coordinate system with scalex and scaley.</summary>
		/// <param name="scaleX">Scale factor in x direction.</param>
		/// <param name="scaleY">Scale factor in y direction.</param>
		/// <returns>Scaled Matrix</returns>
		public static AffineMatrix CreateScale(double scaleX, double scaleY)
		{
			return new AffineMatrix(new double[] { scaleX, 0, 0, scaleY, 0, 0 });
		}

		/// <summary>Scale the coordinate system uniformly.</summary>
		/// <param name="scale">Scale factor.</param>
		/// <param name="order">Specify whether matrix should be appended or prepended.</param>
		/// <returns>Scaled Matrix</returns>
		public virtual AffineMatrix Scale(double scale, MatrixOrder2 order)
		{
			return this.Scale(scale, scale, order);
		}

		/// <summary>Scale the coordinate system with scalex and scaley.</summary>
		/// <param name="scaleX">Scale factor in x direction.</param>
		/// <param name="scaleY">Scale factor in y direction.</param>
		/// <returns>Scaled Matrix</returns>
		public virtual AffineMatrix Scale(double scaleX, double scaleY)
		{
			return this.Scale(scaleX, scaleY, MatrixOrder2.Prepend);
		}

		/// <summary>Appends/Prepends a translation matrix to the current matrix.</summary>
		public virtual AffineMatrix Translate(double dx, double dy, MatrixOrder2 order)
		{
			switch (order)
			{
				case MatrixOrder2.Append:
					Multiply(this.elements, new double[] { 1, 0, 0, 1, dx, dy }).CopyTo(this.elements, 0);
					return this;
				case MatrixOrder2.Prepend:
					Multiply(new double[] { 1, 0, 0, 1, dx, dy }, this.elements).CopyTo(this.elements, 0);
					return this;
				default:
					return this;
			}
		}

		/// <summary>Translates the coordinate system with dx and dy.</summary>
		/// <param name="dx">X of the offset.</param>
		/// <param name="dy">Y of the offset.</param>
		/// <returns>Translated Matrix</returns>
		public static AffineMatrix CreateTranslation(double dx, double dy)
		{
			return new AffineMatrix(new double[] { 1, 0, 0, 1, dx, dy });
		}
		/// <summary>Appends a translation matrix to the current matrix.</summary>
		public AffineMatrix Translate(double dx, double dy)
		{
			return this.Translate(dx, dy, MatrixOrder2.Prepend);
		}

		/// <summary>
		/// The inverse is built without checking the determinant; a singular matrix gives
		/// infinities or NaN instead of null.
		/// </summary>
		public void InverseTransform(ref double x, ref double y)
		{
			// determinant
			double det = this.M11 * this.M22 - this.M12 * this.M21;

			TransformPoint(ref x, ref y,
				new double[] {
						  this.M22 / det, -this.M12 / det,
						- this.M21 / det, this.M11 / det,
						-(this.OffsetX * this.M22 - this.OffsetY * this.M21) / det,
						-(this.OffsetY * this.M11 - this.OffsetX * this.M12) / det
				});
		}

		public Dalronia.Core.Point2D InverseTransform(Dalronia.Core.Point2D point)
		{
			// determinant
			double det = this.M11 * this.M22 - this.M12 * this.M21;

			// Point2D is passed by value, so only the copy is changed and returned.
			TransformPoint(ref point.X, ref point.Y, new double[] {
						  this.M22 / det, -this.M12 / det,
						- this.M21 / det, this.M11 / det,
						-(this.OffsetX * this.M22 - this.OffsetY * this.M21) / det,
						-(this.OffsetY * this.M11 - this.OffsetX * this.M12) / det
				});

			return point;
		}

		/// <summary>Transforms a Point using given matrix.</summary>
		/// <param name="point">Point to transform.</param>
		/// <param name="matrix">Matrix elements to use for transformation.</param>
		/// <returns>Result point.</returns>
		public static Dalronia.Core.Point2D TransformPoint(Dalronia.Core.Point2D point, double[] matrix)
		{
			return new Dalronia.Core.Point2D(
				 point.X * matrix[0] + point.Y * matrix[2] + matrix[4],
				 point.X * matrix[1] + point.Y * matrix[3] + matrix[5]
				 ); 
		}

		public static void TransformPoint(ref double x, ref double y, double[] matrix)
		{
			// X is saved first because the new y must still use the old x.
			double newX = x * matrix[0] + y * matrix[2] + matrix[4];
			y = x * matrix[1] + y * matrix[3] + matrix[5];
			x = newX;
		}

		/// <summary>Transforms a Point/PointF struct using this matrix.</summary>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		public void Transform(ref double x, ref double y)
		{
			TransformPoint(ref x, ref y, this.elements);
		}
		/// <summary>Transforms a Point using this matrix.</summary>
		public Dalronia.Core.Point2D Transform(Dalronia.Core.Point2D point)
		{
			return new Dalronia.Core.Point2D(
                this.M11 * point.X + this.M21 * point.Y + this.OffsetX,
                this.M12 * point.X + this.M22 * point.Y + this.OffsetY
                );
		}
		/// <summary>Transforms a Point using this matrix.</summary>
		public Dalronia.Core.Point Transform(Dalronia.Core.Point point)
		{
			return new Dalronia.Core.Point(
                this.M11 * point.X + this.M21 * point.Y + this.OffsetX,
                this.M12 * point.X + this.M22 * point.Y + this.OffsetY
                );
		}

		/// <summary>Transforms the two corners of a rectangle.</summary>
		public Dalronia.Core.Rectangle2 Transform(Dalronia.Core.Rectangle2 rect)
		{
			// Only the two stored corners are mapped; after rotation or shear the result is not
			// the bounding box of the rotated rectangle.
			return new Dalronia.Core.Rectangle2(
				this.M11 * rect.Left + this.M21 * rect.Bottom + this.OffsetX,
				this.M12 * rect.Left + this.M22 * rect.Bottom + this.OffsetY,
				this.M11 * rect.Right + this.M21 * rect.Top + this.OffsetX,
				this.M12 * rect.Right + this.M22 * rect.Top + this.OffsetY
				);
		}

		/// <summary>Transforms each corner of a quadrilateral.</summary>
		public Dalronia.Core.Quadrilateral Transform(Dalronia.Core.Quadrilateral quad)
		{
			// Quadrilateral is updated in place as a copy; the caller's value changes only through
			// the return value.
			TransformPoint(ref quad.X1, ref quad.Y1, this.elements);
			TransformPoint(ref quad.X2, ref quad.Y2, this.elements);
			TransformPoint(ref quad.X3, ref quad.Y3, this.elements);
			TransformPoint(ref quad.X4, ref quad.Y4, this.elements);
			return quad;
		}

		/// <summary>Specifies the order in which matrices are multiplied.</summary>
		public enum MatrixOrder2
		{
			/// <summary>Append the matrix to 'this' transformation.</summary>
			Append = +1,
			/// <summary>Prepend the matrix to 'this' transformation.</summary>
			Prepend = 0
		}

	}
}
