/*
 * Describes a custom XML properties part of an Open XML package, supplying its content type,
 * relationship type and a location in the customXml folder named from the part's index.
 */
using App.Packaging;

namespace App.Packaging.Parts
{
	public class CustomXmlPropertiesPart : CorePartBase
	{
		public CustomXmlPropertiesPart(PackageContainer package, int index)
			: base(package, index)
		{
		}

		public override string ContentType
		{
			get
			{
				return "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
			}
		}

		public override string RelationshipType
		{
			get
			{
				return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps";
			}
		}

		public override string PartFileName
		{
			get
			{
				// PartIndex is concatenated as is, so an index of 3 yields "itemProps3", with no
				// extension added here.
				return "itemProps" + PartIndex;
			}
		}

		public override string FolderName
		{
			get
			{
				return "customXml";
			}
		}
	}
}
