/*
 * Base for parts that host others: each Add method builds a part with this object as host and an
 * id from IdGenerator, then returns RegisterPart's result for it.
 */
namespace Document.Parts {

	internal abstract class PartHostBase: PartBase {

		public PartHostBase( PackageContext context ) :
			base( context, 0 ) { }

		public PartHostBase( PackageContext context, int index ):
			base( context, index )
		{
		}

		public ChildPart AddChildPart( ChildPart.ChildPartKind kind )
		{
			return RegisterPart< ChildPart >(  new ChildPart( kind, this, IdGenerator.NextChildPartId() ) );
		}

		public ResourcePart AddResourcePart( ResourcePart.ResourcePartKind kind )
		{
			return RegisterPart< ResourcePart >(  new ResourcePart( kind, this, IdGenerator.NextResourcePartId() ) );
		}
	}
}
