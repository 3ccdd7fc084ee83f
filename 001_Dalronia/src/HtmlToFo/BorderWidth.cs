/*
 * Holds a border width length together with a conditionality and a record of where its value came
 * from. The value is parsed either from a raw string in a constructor or from reader attributes by
 * ParseAttribute. ParseAttribute resolves function references through InheritResolver before
 * handing the text to the CssLength parser.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Dalronia.Xml;
using Dalronia.Css;
namespace Dalronia.HtmlToFo
{
	using Conditionality = Dalronia.HtmlToFo.ConditionalityAttribute;
	internal class BorderWidth : CssLength
	{
		/// <summary>
		/// sourceKind starts at SourceLiteral (0), which IsUnset treats as no attribute read yet.
		/// </summary>
		public const int SourceLiteral = 0;
		public const int SourceInherited = 1;
		public const int SourceFromParent = 2;
		public const int SourceNearest = 3;
		public const int SourceTableColumn = 4;
		public const int SourceMerged = 5;
		
		private bool conditional;
		private Conditionality conditionality;
		private int sourceKind;

		public BorderWidth ( XmlLoader loader ) : base ( loader ) {}
		
		public BorderWidth ( XmlLoader loader, string value ) : base ( loader )
		{
			Parse ( value );
		}

		public BorderWidth ( XmlLoader loader, string value, int initialSourceKind ) : base ( loader )
		{
			sourceKind = initialSourceKind;
			Parse ( value );
		}
		
		protected override void Parse ( string value )
		{
			base.Parse ( value );
		}
		
		/// <summary>
		/// In SourceLiteral mode the defaults are reset first. A non-empty name.conditionality
		/// attribute takes priority and pulls the length from name.length; otherwise the bare
		/// attribute is used. Either hit marks the source as SourceMerged, except that a bare
		/// attribute in SourceTableColumn mode is marked SourceTableColumn. If neither attribute is
		/// present, nothing changes.
		/// </summary>
		public void ParseAttribute ( XmlReader reader, string attributeName, int mode )
		{
			if ( mode == SourceLiteral )
				InitDefault ();
			
			string value = "";
			
			value = reader.GetAttribute ( attributeName + ".conditionality" );
			if ( value != null && value.Length != 0 )
			{
				sourceKind = SourceMerged;
				value        = InheritResolver.ResolveValue ( Loader.GetResult (), value, attributeName + ".conditionality" );
				conditionality   = new Conditionality ( Loader, value );
				conditional = conditionality.Value.Equals ( 1 );
				
				//get 'xx.length' attribute
				value = reader.GetAttribute ( attributeName + ".length" );
				value = InheritResolver.ResolveValue ( Loader.GetResult (), value, attributeName + ".length" );
				// ResolveValue returns null for a missing name.length, so the length keeps its
				// previous value.
				if ( value != null)
					base.Parse ( value );
			}
			else
			{
				value = reader.GetAttribute ( attributeName );
				if ( value != null && value.Length != 0 )
				{
					sourceKind = SourceMerged;
					value = InheritResolver.ResolveValue ( Loader.GetResult (), value, attributeName );
					if ( mode == SourceTableColumn )
						sourceKind = SourceTableColumn;
					base.Parse ( value );
				}
			}
		}
		
		/// <summary>
		/// Leaves sourceKind alone, so resetting the defaults does not change IsUnset.
		/// </summary>
		protected override void InitDefault ()
		{
			conditionality = new Conditionality ( Loader );
			conditional = true;
			
			IsDefault = true;
		}
		
		public bool IsConditional
		{
			get { return conditional; }
		}
		
		public Conditionality GetConditionality ()
		{
			return conditionality;
		}
		
		public int GetSourceKind ()
		{
			return sourceKind;
		}
		
		public bool IsUnset
		{
			get { return this.sourceKind == SourceLiteral; }
		}
		
		/// <summary>
		/// Copies the amount and unit and clears the auto, percent and default flags, so afterwards
		/// the width counts as an explicit length; sourceKind is not changed.
		/// </summary>
		public void ApplyAttribute ( LengthAttribute value )
		{
			this.Amount = value.Value;
			this.Unit = value.UnitType;
			this.IsAuto = this.IsPercent = this.IsDefault = false;
		}

		public override string ToString()
		{
			string b = "";
			b = b + "\n                   conditionality=" + conditionality.ToString ();
			b += base.ToString ();
			return b;
		}
	}
}
