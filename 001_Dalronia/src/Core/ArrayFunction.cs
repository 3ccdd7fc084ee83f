/*
 * Combines several functions into one that returns one value per member function. The constructor
 * builds each member once, and the indexer then calls every member with the same inputs. Domain
 * and Range are not backed by any entry: reading them gives null and setting them throws.
 */
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class ArrayFunction : PdfFunction
	{
		/// <summary>
		/// One entry per element of the source array, kept in the same order; the indexer's output
		/// follows this order.
		/// </summary>
		public PdfFunction[] Functions;

		public ArrayFunction(PdfArray array)
			: base(array)
		{
			Functions = new PdfFunction[array.Count];
			// Inside a document, each element is obtained through the document's Resources lookup.
			// Outside one, each is built directly by the factory from the resolved object.
			if (array.Document != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					Functions[i] = (PdfFunction)array.Document.Resources[array[i], typeof(PdfFunction)];
				}
			}
			else
			{
				for (int j = 0; j < array.Count; j++)
				{
					Functions[j] = (PdfFunction)PdfFunction.Factory(array[j].Resolved);
				}
			}
		}

		public override double[] this[params double[] args]
		{
			get
			{
				double[] result = new double[Functions.Length];
				for (int i = 0; i < Functions.Length; i++)
				{
					// Only the first output of each member is kept, so the result length equals
					// Functions.Length, whatever the members return.
					result[i] = Functions[i][args][0];
				}
				return result;
			}
		}

		public override RangeArray Domain
		{
			get
			{
				return null;
			}
			set
			{
				throw new System.InvalidOperationException("Domain setting is not allowed on array pseudo-function");
			}
		}

		public override RangeArray Range
		{
			get
			{
				return null;
			}
			set
			{
				throw new System.InvalidOperationException("Range setting is not allowed on array pseudo-function");
			}
		}

		public override int FunctionType
		{
			get
			{
				// -1 sets this class apart from types 2 and 3, which the dictionary-backed
				// functions report.
				return -1;
			}
		}
	}
}
