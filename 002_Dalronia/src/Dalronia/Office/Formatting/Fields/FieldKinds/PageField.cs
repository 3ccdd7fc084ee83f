/*
 * Turns a list of package items into one space-separated string: the literal DYNAMICPAGE, then
 * each item's name and content type in array order.
 */
namespace Dalronia.Office.Formatting.Fields.FieldKinds
{
	using System.Text;

	internal class PageField : FieldBase
	{
		public PageField( string name, string instruction )
			: base( name, instruction )
		{
		}

		protected override string Render( PackageItem[] items )
		{
			StringBuilder builder = new StringBuilder( "DYNAMICPAGE" );

			// An empty array yields just "DYNAMICPAGE"; items (A, text) and (B, image) yield
			// "DYNAMICPAGE A text B image".
			for ( int n = 0; n < items.Length; n++ )
			{
				builder.Append( ' ' ); builder.Append( items[n].Name );
				builder.Append( ' ' ); builder.Append( items[n].ContentType );
			}

			return builder.ToString();
		}
	}
}
