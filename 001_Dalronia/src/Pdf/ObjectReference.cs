/*
 * Wraps an object-reference dictionary that points at a page and a stream owner. The page is
 * stored as an indirect object and mapped back to a Page wrapper through the owning document's
 * Writer, while the owner is resolved through Resources.Get.
 */
using System;

namespace Dalronia.Pdf
{
	internal class ObjectReference :
		ActionBase
	{
		public const string Type = "OBJR";

		public ObjectReference( PdfDirectObject obj ) :
			base( obj )
		{
		}

		public static ActionBase Factory(
			PdfDirectObject obj )
		{
			return new ObjectReference( obj );
		}

		public Page Page
		{
			get
			{
				PdfIndirectObject value = 
					Dictionary[
					"Pg",
					false ] as PdfIndirectObject;
				// Gives null when Pg is missing, is not an indirect object, or is not attached to
				// a document.
				if (value == null || value.OwnerDocument == null)
					return null;
				return value.OwnerDocument.Writer[value];
			}
			set
			{
				Dictionary[ "Pg" ] = value.Content.HoldingObject;
			}
		}

		internal PdfObject Owner
		{
			get
			{
				PdfDirectObject reference = Dictionary["StmOwn"] as PdfDirectObject;
				if (reference == null)
					return null;
				else
					return
						Dalronia.Pdf.Resources.Get(
						reference,
						typeof( PdfObject ) ) as
						PdfObject;
			}
			set
			{
				Dictionary[ "StmOwn" ] = value.Direct;
			}
		}
	}
}
