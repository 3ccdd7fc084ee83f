/*
 * A type 3 function that splits its one-dimensional domain at Bounds and passes each piece to a
 * sub-function. The constructor resolves the Functions array up front. The indexer clamps the
 * input, picks a sub-function by bound, and remaps the input into that sub-function's Encode range
 * before calling it.
 */
using System;

namespace Dalronia.Pdf
{
	internal class StitchingFunction : PdfFunction
	{
		private Dalronia.Core.RangeArray encode;
		private CalibrationParameter bounds;
		public PdfFunction[] functions;

		internal StitchingFunction( PdfDirectObject obj ) :
			base( obj )
		{
			PdfArray array = (PdfArray) Dictionary[ "Functions" ];
			functions = new PdfFunction[array.Count];
			for (int i = 0; i < array.Count; i++)
			{
				// When there is a document, sub-functions go through its resource cache; otherwise
				// each one is built directly by the factory.
				if (Container.Document != null)
					functions[i] =
						(PdfFunction) Container.Document.Resources[
						array[i],
						typeof( PdfFunction ) ];
				else
					functions[i] =
						(PdfFunction) PdfFunction.Factory( array[i].Content );
			}
		}

		public override double[] this[ params double[] args ]
		{
			get
			{
				if (args.Length != 1)
					throw new ArgumentException(
						"Incorrect number of arguments. For Type3 function it is always 1",
						"args" );
				double x =
					Math.Min(
					Math.Max( args[0], Domain[0].Min ),
					Domain[0].Max );
				int index = 0;
				// A value equal to a bound goes to the next function. For example, with Bounds
				// [0.5] and x 0.75, index stops at 1, the subinterval runs from 0.5 to the domain
				// maximum, and functions[1] receives the remapped x.
				for (; index < Bounds.Count; index++)
				{
					if (x < Bounds[index])
						break;
				}
				x = PdfFunction.Interpolate(
					x,
					index == 0 ? Domain[0].Min : Bounds[index - 1],
					index == Bounds.Count ? Domain[0].Max : Bounds[index],
					Encode[index].Min,
					Encode[index].Max );
				PdfFunction function = functions[index];
				return function[ x ];
			}
		}

		public Dalronia.Core.RangeArray Encode
		{
			get
			{
				// Created on first use over the same dictionary, so the setter assigns into this
				// wrapper.
				if (encode == null)
					encode =
						new Dalronia.Core.RangeArray(
						new CalibrationParameter(
						Dictionary,
						"Encode",
						false,
						new double[1] ) );
				return encode;
			}
			set
			{
				Encode.Assign( value );
			}
		}

		public Dalronia.Core.NumberArray Bounds
		{
			get
			{
				if (bounds == null)
					bounds =
						new CalibrationParameter(
						Dictionary,
						"Bounds",
						false,
						new double[1] );
				return bounds;
			}
			set
			{
				Bounds.Assign( value );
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
