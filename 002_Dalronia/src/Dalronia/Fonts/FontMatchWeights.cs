/*
 * Keeps one integer weight per FontCharset key. Create fills a set of weights from a
 * FontClassification, a font name and an italic angle, using 100 for a full match and 50 or 30 for
 * a partial one. Every constructor first seeds the keys cast from 1 through 5 with zero, so
 * reading those keys never fails.
 */
using System;
using System.Drawing.Text;
using System.Collections.Generic;
using Dalronia.Xml.Attributes;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Fonts
{
	public class FontMatchWeights
	{
		private Dictionary<FontCharset,int> weightModifiers = new Dictionary<FontCharset,int>();

		public FontMatchWeights()
		{
			InitializeWeightModifiers();
		}
		public FontMatchWeights( FontCharset modifier )
		{
			InitializeWeightModifiers();
			Add( modifier );
		}
		public FontMatchWeights( FontCharset modifier, int weight )
		{
			InitializeWeightModifiers();
			Add( modifier, weight );
		}
		private void InitializeWeightModifiers()
		{
			for( int i = 1; i <= 5; i++ )
				weightModifiers[(FontCharset) i]=0;
		}
		/// <summary>
		/// Example: a SemiBold face named "Times Italic" with angle 0 gets Weight 50 and Italic2
		/// 100, because its name contains "times". It gets Serif only if its FamilyKind is Serif,
		/// because the 30 fallback needs a negative angle.
		/// </summary>
		internal static FontMatchWeights Create( FontClassification classification, string fontName, double italicAngle )
		{
			FontMatchWeights weights = new FontMatchWeights();
			if( classification.WeightClass==FontClassification.FontWeightClass.Bold )
				weights.Add( FontCharset.Weight );
			else if( classification.WeightClass==FontClassification.FontWeightClass.SemiBold || classification.WeightClass==FontClassification.FontWeightClass.ExtraBold || classification.WeightClass==FontClassification.FontWeightClass.Black )
				weights.Add( FontCharset.Weight, 50 );

			if( classification.WidthClass==FontClassification.FontWidthClass.Condensed )
				weights.Add( FontCharset.Width2 );
			else if( classification.WidthClass==FontClassification.FontWidthClass.SemiCondensed || classification.WidthClass==FontClassification.FontWidthClass.ExtraCondensed || classification.WidthClass==FontClassification.FontWidthClass.UltraCondensed )
				weights.Add( FontCharset.Width2, 50 );

			// The name is lowercased before the search, so "Italic" and "ITALIC" both match. A
			// negative angle alone is also enough.
			if( italicAngle<0 || fontName.ToLower().IndexOf( "italic" )!=-1 )
			{
				if( classification.FamilyKind==FontClassification.FontFamilyKind.Script )
					weights.Add( FontCharset.Italic2 );
				else if( fontName.ToLower().IndexOf( "times" )!=-1 )
					weights.Add( FontCharset.Italic2 );
				else
					weights.Add( FontCharset.Italic2, 50 );
			}
			if( classification.PitchKind==FontClassification.FontPitchKind.Fixed )
				weights.Add( FontCharset.Monospace );
			if( classification.FamilyKind==FontClassification.FontFamilyKind.Serif )
				weights.Add( FontCharset.Serif );
			else if( italicAngle<0 )
				weights.Add( FontCharset.Serif, 30 );

			return weights;
		}

		/// <summary>
		/// Only nonzero entries are copied. The new instance reseeds the five keys as zero, but a
		/// key outside 1 to 5 that holds zero is not carried over.
		/// </summary>
		public FontMatchWeights Clone()
		{
            var r = new FontMatchWeights();
			foreach( var kvp in weightModifiers )
				if( kvp.Value != 0 )
					r.Add( kvp.Key, kvp.Value );
			return r;
		}

		/// <summary>
		/// Replaces any earlier weight for the key with 100.
		/// </summary>
		public void Add( FontCharset modifier )
		{
			weightModifiers[modifier] = 100;
		}
		public void Add( FontCharset modifier, int weight )
		{
			weightModifiers[modifier] = weight;
		}
		/// <summary>
		/// The getter throws KeyNotFoundException for a key outside the seeded five that was never
		/// added. The setter goes through Add.
		/// </summary>
		public int this[ FontCharset index ] {
			get { return weightModifiers[index]; }
			set { Add( index, value ); }
		}
	}
}
