/*
 * Evaluates a one-input function built from a list of subfunctions, each covering a piece of the
 * domain. The constructor reads the "Functions" array and builds every subfunction once. The
 * indexer clamps the input and picks a piece using Bounds. It maps the input from that piece into
 * the matching Encode interval and evaluates the selected subfunction. Encode and Bounds are
 * lazily created wrappers over dictionary entries.
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class StitchingFunction : PdfFunction
	{
		private RangeArray encode;

		private PdfGamma bounds;

		public PdfFunction[] Functions;

		internal StitchingFunction(PdfDirectObject obj)
			: base(obj)
		{
			// A missing or non-array "Functions" entry makes this cast fail, so construction
			// throws.
			PdfArray functions = (PdfArray)Dictionary["Functions"];
			Functions = new PdfFunction[functions.Count];
			for (int i = 0; i < functions.Count; i++)
			{
				if (Source.Document != null)
				{
					Functions[i] = (PdfFunction)Source.Document.Resources[functions[i], typeof(PdfFunction)];
				}
				else
				{
					Functions[i] = (PdfFunction)PdfFunction.Factory(functions[i].Resolved);
				}
			}
		}

		public override double[] this[params double[] args]
		{
			get
			{
				if (args.Length != 1)
				{
					throw new ArgumentException("Incorrect number of arguments. For Type3 function it is always 1", "args");
				}
				double x = Math.Min(Math.Max(args[0], Domain[0].Min), Domain[0].Max);
				int index = 0;
				// This finds the first bound greater than x. With Bounds [0.5], x 0.75 gives index
				// 1, while x 0.5 also gives index 1, since an equal bound does not stop the loop.
				while (index < Bounds.Count && !(x < Bounds[index]))
				{
					index++;
				}
				// The piece runs from the previous bound (or the domain minimum at index 0) to the
				// next bound (or the domain maximum at the last index). For x 0.75 that is 0.5 to
				// 1.0 when the domain is [0, 1].
				double lower = ((index != 0) ? Bounds[index - 1] : Domain[0].Min);
				double upper = ((index != Bounds.Count) ? Bounds[index] : Domain[0].Max);
				// Encode needs one interval per subfunction, because index can reach Bounds.Count.
				double t = Interpolate(x, lower, upper, Encode[index].Min, Encode[index].Max);
				return Functions[index][t];
			}
		}

		public RangeArray Encode
		{
			get
			{
				if (encode == null)
				{
					StitchingFunction function = this;
					PdfDictionary dictionary = Dictionary;
					string key = "Encode";
					double[] array = new double[1];
					// Encode is read as pairs through RangeArray, with a one-element default of
					// [0.0] when the entry is absent.
					function.encode = new RangeArray(new PdfGamma(dictionary, key, false, array));
				}
				return encode;
			}
			set
			{
				Encode.Assign(value);
			}
		}

		public PdfNumberArray Bounds
		{
			get
			{
				if (bounds == null)
				{
					StitchingFunction function = this;
					PdfDictionary dictionary = Dictionary;
					string key = "Bounds";
					double[] array = new double[1];
					// When "Bounds" is absent, the default [0.0] is used, so x ≥ 0 selects index
					// 1.
					function.bounds = new PdfGamma(dictionary, key, false, array);
				}
				return bounds;
			}
			set
			{
				// This assigns into the cached wrapper, keeping it bound to the "Bounds" key.
				Bounds.Assign(value);
			}
		}

		public override int FunctionType
		{
			get
			{
				return 3;
			}
		}
	}
}
