/*
 * Supplies the fixed content type and extended-properties relationship type that identify this
 * part inside an Open Packaging package, along with its folder and part name.
 */
namespace App.Packaging
{
	/// <summary>
	///   class extends CorePartBase and provides implementation for docProps/app.xml part.
	/// </summary>
	/// <exclude />
	public class ExtendedPropertiesPart : CorePartBase
	{
		/// <summary>
		/// The constructor is internal, so only code in this assembly can create the part; it
		/// passes 0 as the second base argument.
		/// </summary>
		internal ExtendedPropertiesPart(PackageContainer package) : base(package, 0) { }
		public override string ContentType
		{
			get { return "application/vnd.openxmlformats-officedocument.extended-properties+xml"; }
		}

		public override string RelationshipType
		{
			get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties"; }
		}

		public override string PartName
		{
			get { return "app"; }
		}
		public override string Folder
		{
			get { return "docProps"; }
		}
	}
}
