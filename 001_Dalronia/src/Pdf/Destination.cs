/*
 * Wraps PDF destination objects. Factory picks a subclass by the raw object's kind: a string
 * becomes a named destination, an array an explicit one, and anything else gives null. A named
 * destination finds its target by looking its name up in the owning document's destination table.
 */
namespace Dalronia.Pdf
{
	internal class Destination :
		ActionBase
	{
		internal Destination( PdfDirectObject obj ) :
			base( obj )
		{
		}

		internal static ActionBase Factory(
			PdfDirectObject obj
			)
		{
			if (obj is PdfString)
				return new NamedDestination( obj );
			if (obj is PdfArray)
				return new ExplicitDestination( obj );
			return null;
		}
	}

    internal class NamedDestination : Destination
    {
        internal NamedDestination(PdfDirectObject obj)
            : base(obj)
        {
        }

        public static Destination Create(string name)
        {
            return new NamedDestination(PdfFactory.CreateString(name));
        }

        public string Name
        {
            get
            {
                return ((PdfString)Content).Value;
            }
            set
            {
                ((PdfString)Content).Value = value;
            }
        }

        public Destination Target
        {
            get
            {
                Document document = Content.OwnerDocument;
                // Without an owner document there is no table to search, and an empty name is
                // treated as having no target.
                if (document == null || Name == "")
                    return null;
                return document.Pages.Destinations[Name];
            }
        }
    }
}
