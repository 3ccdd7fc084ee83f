using System;

namespace Office.Binary.Packaging.Styles2
{
	/// <summary>
	/// Custom xml part
	/// </summary>
	internal class CustomXmlPropertiesPart : CustomXmlPartBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="package">XmlPackage</param>
		/// <param name="number">Number</param>
		public CustomXmlPropertiesPart(Package package, int number)
			: base(package, number)
		{
		}
		/// <summary>
		/// Content type
		/// </summary>
		public override String ContentType
		{
			get
			{
				// Office Open XML content type for custom XML properties; it must match exactly,
				// or readers will not recognise the part.
				return "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
			}
		}
		/// <summary>
		/// Relationship
		/// </summary>
		public override String RelationshipType
		{
			get
			{
				// Transitional relationship type that links a custom XML item to its properties
				// part.
				return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps";
			}
		}
		/// <summary>
		/// File
		/// </summary>
		public override String ItemPropsPath
		{
			get
			{
				return "itemProps" + this.PartIndex;
			}
		}
		/// <summary>
		/// Folder name
		/// </summary>
		public override String FolderName
		{
			get
			{
				// Custom XML items and their properties parts share this package folder.
				return "customXml";
			}
		}
	}
}
