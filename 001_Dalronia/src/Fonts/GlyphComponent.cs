/*
 * Holds one reference from a composite glyph: the referenced glyph index and a six-value transform
 * kept in the nested Matrix2. Both the component and its matrix keep a modified flag that starts
 * true. Setters raise the flag, and ClearModified lowers both together.
 */
namespace Dalronia.Fonts
{
	using System;
	using System.Drawing.Text;
	using System.Xml.Serialization;

	/// <summary>
	/// Component of a composite glyph.
	/// </summary>
	/// This class holds the index of the referenced glyph and the
	/// transform, which handles moving, rotating and scaling of it.
	internal class GlyphComponent
	{
		/// <summary>
		/// Number of glyph, to which transform should be applied.
		/// </summary>
		/// <value> Int with value for glyph number. </value>
		public int GlyphIndex
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
				// Any assignment marks the component modified, even when the value is unchanged.
				modified = true;
			}
		}

		/// <summary>
		/// Gets or sets value for transform of the glyph.
		/// </summary>
		/// A list of six numbers that define a transform to be applied to
		/// the element
		/// and its descendants, if any. The interpreted matrix is represented 
		/// by: (a b 0)
		///     (c d 0)
		///     (e f 1)
		/// if a list of six values (a b c d e f ) is provided.
		/// <value> None </value>
		public GlyphComponent.Matrix2 Transform
		{
			get
			{
				return transform;
			}
			set
			{
				transform = value;
				modified = true;
			}
		}

		private GlyphComponent.Matrix2 transform = new GlyphComponent.Matrix2();

		/// <summary>
		/// Starts true, so every new component counts as dirty until ClearModified runs.
		/// </summary>
		internal bool modified = true;
		private int index;

		/// <summary>
		/// Class constructor.
		/// </summary>
		public GlyphComponent(int glyphIndex, double[] values)
		{
			this.GlyphIndex = glyphIndex;
			// Clones the array, so the caller may reuse its own array for the next component.
			Transform.Values = (double[]) values.Clone();
		}

		/// <summary>
		/// Gets whether the component was modified.
		/// </summary>
		/// <value> None </value>
		public bool IsDirty
		{
			get
			{
				return modified || transform.IsDirty;
			}
		}

		/// <summary>
		/// Set the flag that the component was modified.
		/// </summary>
		public void MarkModified()
		{
			modified = true;
		}

		/// <summary>
		/// Reset the flag that the component was modified.
		/// </summary>
		internal void ClearModified()
		{
			modified = false;
			// Clears the matrix flag too, because IsDirty reports either one.
			transform.modified = false;
		}

		/// <summary>
		/// Array of positional transform .
		/// </summary>
		public class Matrix2
		{
			private double[] values = new double[6];

			internal bool modified = true;

			/// <summary>
			/// Class constructor.
			/// </summary>
			public Matrix2()
			{
				// The matrix starts as all zeros, not as the identity.
				this.values[0] = this.values[1] = 0.0;
				this.values[2] = this.values[3] = 0.0;
				this.values[4] = this.values[5] = 0.0;
				this.modified = true;
			}

			/// <summary>
			/// Gets a copy of or sets the six matrix values.
			/// </summary>
			/// <value> Double array with the matrix values. </value>
			public double[] Values
			{
				get
				{
					// The getter returns a copy, so writing to the result changes nothing. The
					// setter keeps the given array itself.
					double[] copy = 
						(double[]) this.values.Clone();
					return copy;
				}
				set
				{
					this.values = value;
					this.modified = true;
				}
			}
			
			/// <summary>
			/// Indexer interface to array.
			/// </summary>
			/// <value> None </value>
			public double this[int index]
			{
				get
				{
					return values[index];
				}
				set
				{
					// Writes to an index above 5 are ignored. A negative index still throws from
					// the array access.
					if (index > 5) return;

					values[index] = value;
					modified = true;
				}
			}

			/// <summary>
			/// True: Data were changed
			/// False: Data were not changed
			/// </summary>
			/// <value> None </value>
			public bool IsDirty
			{
				get
				{
					return modified;
				}
			}
		};
	}
}
