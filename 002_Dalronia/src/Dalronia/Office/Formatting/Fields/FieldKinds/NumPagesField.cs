/*
 * Field that renders as a fixed keyword followed by each package item's name and content type.
 */
using System.Text;

namespace Dalronia.Office.Formatting.Fields.FieldKinds
{
	internal class NumPagesField : FieldBase
	{
		public NumPagesField( string name, string instruction )
			: base( name, instruction )
		{ }

		protected override string Render( PackageItem[] items )
		{
			StringBuilder builder = new StringBuilder( "DYNAMICPAGENUM" );
			// Each item appends " name contentType", so two items give "DYNAMICPAGENUM a x b y".
			// An empty array yields the keyword alone.
			for ( int i = 0; i < items.Length; i++ )
			{
				builder.Append( ' ' );
				builder.Append( items[ i ].Name );
				builder.Append( ' ' );
				builder.Append( items[ i ].ContentType );
			}
			return builder.ToString();
		}
	}
}
