/*
 * Output intent for the Default preset: it holds no profile, allows transparency, layers and color
 * spaces, and needs no ICC profile.
 */
using System;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Pdf
{
    internal class DefaultIntent : OutputIntentBase
    {
        #region Constructors

        /// <summary>
        /// Both profile fields stay null, so ColorModel throws. Save throws
        /// ArgumentOutOfRangeException, because Default matches no case in its switch.
        /// </summary>
        public DefaultIntent () {}

		#endregion

		#region Conformances

        public override ConfigurationPreset Conformance
		{
			get {return ConfigurationPreset.Default;}
		}

		public override bool SupportsTransparency
		{
			get {return true;}
		}

		public override bool SupportsLayers
		{
			get {return true;}
		}

		public override bool RequiresIccProfile
		{
			get {return false;}
		}

		public override bool AllowsColorSpaces
		{
			get {return true;}
		}

		public override bool Validate()
		{
			throw new NotSupportedException();
		}

		public override bool RequiresEmbeddedProfile()
		{
			return false;
		}

		public override string Version
		{
			get {return "default";}
		}

		#endregion
	}
}
