/*
 * Typed views over halftone and transfer-map dictionaries. Each property reads or writes one
 * dictionary entry, and setters create PDF numbers, strings or names through PdfFactory. Entries
 * that hold other objects, such as a transfer function or a member halftone, are resolved through
 * Resources.Get so they come back as typed wrappers. The subclasses only add entries on top of the
 * inherited Dictionary.
 */
using System;

namespace Dalronia.Pdf
{
    internal class Halftone : ActionBase
    {
        public const string Type = "Halftone";
		public Halftone( PdfDirectObject obj ) :
			base( obj )
		{
		}

		public Weight HalftoneType
		{
			get
			{
				// The number's Precision is read as an integer and cast to Weight; the setter
				// stores the enum's integer value.
				return (Weight) ((PdfNumber2) Dictionary[ "HalftoneType" ]).Precision;
			}
			set
			{
				Dictionary[ "HalftoneType" ] =
					PdfFactory.CreateNumber( (int) value );
			}
		}

		public string HalftoneName
		{
			get
			{
				// A missing entry, or one that is not a string, gives null.
				PdfString value = Dictionary["HalftoneName"] as PdfString;
				if (value == null)
					return null;
				else
					return value.Value;
			}
			set
			{
				Dictionary[ "HalftoneName" ] =
					PdfFactory.CreateString( value );
			}
		}
    }

    internal class TransferMap : Halftone
	{
		public TransferMap( PdfDirectObject obj ) :
			base( obj )
		{
		}

		public string TransferFunctionName
		{
			get
			{
				// Only a name value is reported here, so this returns null when the entry holds a
				// function object. This property and TransferFunction share one key, so setting
				// either one replaces the other.
				PdfName value = Dictionary["TransferFunction"] as PdfName;
				if (value == null)
					return null;
				else
					return value.Value;
			}
			set
			{
				Dictionary[ "TransferFunction" ] =
					PdfFactory.CreateName( value );
			}
		}

		public PdfFunction TransferFunction
		{
			get
			{
				// The entry is resolved through the resource lookup, and the as-cast gives null if
				// the result is not a function.
				PdfDirectObject reference = Dictionary["TransferFunction"] as PdfDirectObject;
				if (reference == null)
					return null;
				else
					return
						Dalronia.Pdf.Resources.Get(
						reference,
						typeof( PdfFunction ) ) as
						PdfFunction;
			}
			set
			{
				Dictionary[ "TransferFunction" ] = value.Dictionary;
			}
		}

		public System.IO.Stream DataStream
		{
			get
			{
				// Works only when the wrapped content is a stream, because the cast requires one.
				return ((PdfStream) Content).GetStream();
			}
		}
	}
    internal class SizedTransferMap : TransferMap
    {
		public SizedTransferMap( PdfDirectObject obj ) :
			base( obj )
		{
		}


		public int Width
		{
			get
			{
				// Assumes the entry is present and numeric, unlike Width2 and Height2 in
				// DualSizedTransferMap.
				return
					((PdfNumber2) Dictionary[ "Width" ]).Precision;
			}
			set
			{
				Dictionary[ "Width" ] =
					PdfFactory.CreateNumber( value );
			}
		}

		public int Height
		{
			get
			{
				return
					((PdfNumber2) Dictionary[ "Height" ]).Precision;
			}
			set
			{
				Dictionary[ "Height" ] =
					PdfFactory.CreateNumber( value );
			}
		}
    }

    internal class SquareTransferMap : TransferMap
    {
		public SquareTransferMap( PdfDirectObject obj ) :
			base( obj )
		{
		}

		public int XSquare
		{
			get
			{
				return
					((PdfNumber2) Dictionary[ "XSquare" ]).Precision;
			}
			set
			{
				Dictionary[ "XSquare" ] =
					PdfFactory.CreateNumber( value );
			}
		}

		public int YSquare
		{
			get
			{
				return
					((PdfNumber2) Dictionary[ "YSquare" ]).Precision;
			}
			set
			{
				Dictionary[ "YSquare" ] =
					PdfFactory.CreateNumber( value );
			}
		}
    }

    internal class DualSizedTransferMap : TransferMap
    {
		public DualSizedTransferMap( PdfDirectObject obj ) :
			base( obj )
		{
		}

		public int Width
		{
			get
			{
				return
					((PdfNumber2) Dictionary[ "Width" ]).Precision;
			}
			set
			{
				Dictionary[ "Width" ] =
					PdfFactory.CreateNumber( value );
			}
		}

		public int Height
		{
			get
			{
				return
					((PdfNumber2) Dictionary[ "Height" ]).Precision;
			}
			set
			{
				Dictionary[ "Height" ] =
					PdfFactory.CreateNumber( value );
			}
		}

		public int Width2
		{
			get
			{
				// An absent or non-numeric entry returns int.MinValue so callers can tell the
				// entry is missing.
				PdfNumber2 value = Dictionary["Width2"] as PdfNumber2;
				if (value == null)
					return int.MinValue;
				return
					value.Precision;
			}
			set
			{
				Dictionary[ "Width2" ] =
					PdfFactory.CreateNumber( value );
			}
		}

		public int Height2
		{
			get
			{
				PdfNumber2 value = Dictionary["Height2"] as PdfNumber2;
				if (value == null)
					return int.MinValue;
				return
					value.Precision;
			}
			set
			{
				Dictionary[ "Height2" ] =
					PdfFactory.CreateNumber( value );
			}
		}
    }

    internal class HalftoneSet : Halftone
    {
		public HalftoneSet( PdfDirectObject obj ) :
			base( obj )
		{
		}

		public Halftone this[ string name ]
		{
			get
			{
				// Any key can name a member halftone. It is resolved to a typed Halftone, or gives
				// null when the key is absent or the entry is not a direct object.
				PdfDirectObject reference = Dictionary[name] as PdfDirectObject;
				if (reference == null)
					return null;
				else
					return
						Dalronia.Pdf.Resources.
						Get( reference,
						typeof( Halftone ) ) as
						Halftone;
			}
			set
			{
				Dictionary[ name ] = value.Dictionary;
			}
		}

		public Halftone Default
		{
			get
			{
				// Default is read through the same resource lookup as the named members.
				return
					Dalronia.Pdf.Resources.Get(
					Dictionary[ "Default" ],
					typeof( Halftone ) ) as
					Halftone;
			}
			set
			{
				Dictionary[ "Default" ] = value.Dictionary;
			}
		}
    }
}
