using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Text;
using Dalronia.Drawing;
using System.IO;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering.Metadata;
using Dalronia.Publisher.Rendering;
using EmbeddingLicense = Dalronia.Fonts.FontEmbeddingPermissions;

namespace Dalronia.Fonts
{
	/// <summary>
	/// A default instance has hasValue false, so IsValid separates values that were set from a
	/// zeroed struct.
	/// </summary>
	internal struct ItalicInfo
	{
		private bool hasValue;

		private bool slanted;
		private double italicAngle;
		private double slantOffset;

		public ItalicInfo(bool slanted, double italicAngle, double slantOffset)
		{
			hasValue = true;
			this.slanted = slanted;
			this.italicAngle = italicAngle;
			this.slantOffset = slantOffset;
		}

		/// <summary>
        /// Gets a value indicating whether <see cref="ItalicAngle"/> and
        /// <see cref="SlantOffset"/>
		/// have values or not.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return hasValue;
			}
		}
		/// <summary>
        /// Gets a value indicating whether a font is italic by design or not.
		/// </summary>
		public bool IsSlanted
		{
			get
			{
				return slanted;
			}
		}
		/// <summary>
        /// Gets an italic angle. Italic angle is the angle in radians 
        /// between the Y axis of the glyph space of a font and
		/// the vertical direction
		/// </summary>
        public double ItalicAngle
		{
			get
			{
				return italicAngle;
			}
		}
		/// <summary>
        /// Gets standard italic skew. Standard italic skew is the ratio 
        /// between the X shift and the Y shift defining
		/// a standard amount of oblique distortion.
		/// </summary>
		public double SlantOffset
		{
			get
			{
				return slantOffset;
			}
		}
	}
}
