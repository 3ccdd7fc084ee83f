/*
 * Evaluates a one-input function whose coefficients C0, C1 and exponent N are stored in a PDF
 * dictionary. Create writes FunctionType 2, Domain, C0, C1 and N into a new dictionary and wraps
 * it. The indexer clamps its input to the first domain interval. It then blends C0 and C1 per
 * output and clamps each result to Range when one is set. C0 and C1 are read through wrappers
 * created lazily and cached on first access.
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class ExponentialFunction : PdfFunction
	{
		private PdfGamma c0Array;

		private PdfGamma c1Array;

		public static ExponentialFunction Create(double[] domain, double[] c0, double[] c1, double exponent)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["FunctionType"] = (PdfBaseObject)PdfObjectFactory.CreateInteger(2L);
			dictionary["Domain"] = (PdfBaseObject)PdfObjectFactory.CreateArray(false, domain);
			dictionary["C0"] = (PdfBaseObject)PdfObjectFactory.CreateArray(false, c0);
			dictionary["C1"] = (PdfBaseObject)PdfObjectFactory.CreateArray(false, c1);
			dictionary["N"] = (PdfBaseObject)PdfObjectFactory.CreateReal(exponent);
			return new ExponentialFunction(dictionary);
		}

		internal ExponentialFunction(PdfDirectObject obj)
			: base(obj)
		{
		}

		public override double[] this[params double[] args]
		{
			get
			{
				// Any argument count other than one throws before any value is read.
				if (args.Length != 1)
				{
					throw new ArgumentException("Incorrect number of arguments. For Type2 function it is always 1", "args");
				}
				double[] result = null;
				// The output count follows C0. C1 is read at the same index, so it must have at
				// least as many entries.
				result = ((C0 == null) ? new double[1] : new double[C0.Count]);
				double x = Math.Min(Math.Max(args[0], Domain[0].Min), Domain[0].Max);
				double exponent = Exponent;
				int i = 0;
				while (i < result.Length)
				{
					double start = ((C0 != null) ? C0[i] : 0.0);
					double end = ((C1 != null) ? C1[i] : 1.0);
					// For example, with C0 [0], C1 [1], N 2 and x 0.5, the result is 0 + 0.25 × (1
					// − 0) = 0.25.
					result[i] = start + Math.Pow(x, exponent) * (end - start);
					i++;
				}
				if (Range != null)
				{
					int j = 0;
					while (j < result.Length)
					{
						// Output j is clamped to the j-th range pair, so Range needs a pair for
						// every output.
						result[j] = Math.Min(Math.Max(result[j], Range[j].Min), Range[j].Max);
						j++;
					}
				}
				return result;
			}
		}

		public PdfNumberArray C0
		{
			get
			{
				if (c0Array == null)
				{
					ExponentialFunction function = this;
					PdfDictionary dictionary = Dictionary;
					string key = "C0";
					double[] array = new double[1];
					array[0] = 0.0;
					// The wrapper is bound to the "C0" key with a default of [0.0], which stands
					// in when the entry is absent.
					function.c0Array = new PdfGamma(dictionary, key, false, array);
				}
				return c0Array;
			}
			set
			{
				// Assigning copies into the cached wrapper rather than replacing it, so the
				// wrapper stays bound to the dictionary key.
				C0.Assign(value);
			}
		}

		public PdfNumberArray C1
		{
			get
			{
				if (c1Array == null)
				{
					ExponentialFunction function = this;
					PdfDictionary dictionary = Dictionary;
					string key = "C1";
					double[] array = new double[1];
					array[0] = 1.0;
					// The default [1.0] pairs with C0's default [0.0] to give the plain curve x^N.
					function.c1Array = new PdfGamma(dictionary, key, false, array);
				}
				return c1Array;
			}
			set
			{
				C1.Assign(value);
			}
		}

		public double Exponent
		{
			get
			{
				// The entry is cast directly, so a value that is not a PdfNumber throws
				// InvalidCastException.
				return ((PdfNumber)Dictionary["N"]).DoubleValue;
			}
			set
			{
				Dictionary["N"] = (PdfBaseObject)PdfObjectFactory.CreateReal(value);
			}
		}

		public override int FunctionType
		{
			get
			{
				return 2;
			}
		}
	}
}
