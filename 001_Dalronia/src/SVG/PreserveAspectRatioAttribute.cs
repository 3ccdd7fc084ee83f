/*
 * Parses an aspect-ratio alignment keyword and a slice flag. Instances come from the static Create
 * methods because the constructors are protected. Empty text and the no-value Create both return
 * one shared static instance. That instance is built with the owner of the first such call and
 * reused for every later owner.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class PreserveAspectRatioAttribute : XmlEnumAttribute
	{
		public const int None = 0;
		public const int XMinYMin = 1;
		public const int XMidYMin = 2;
		public const int XMaxYMin = 3;
		public const int XMinYMid = 4;
		public const int XMidYMid = 5;
		public const int XMaxYMid = 6;
		public const int XMinYMax = 7;
		public const int XMidYMax = 8;
		public const int XMaxYMax = 9;

		static private PreserveAspectRatioAttribute defaultInstance;
		private bool isSlice;

		protected PreserveAspectRatioAttribute(SvgElement element) : base(element)
		{
		}

		protected PreserveAspectRatioAttribute(SvgElement element, string value) : base(element, value)
		{
		}


		static private PreserveAspectRatioAttribute GetDefault(SvgElement owner)	
		{
			if(defaultInstance == null)
			{
				defaultInstance = new PreserveAspectRatioAttribute(owner);
			}
			return defaultInstance;
		}

		static public PreserveAspectRatioAttribute Create(SvgElement owner)
		{
			return GetDefault(owner);
		}

		static public PreserveAspectRatioAttribute Create(SvgElement owner, string value)
		{
			if (value == null || value.Length == 0)
				return GetDefault(owner);

			// Create passes only non-empty text to the value constructor.
			return new PreserveAspectRatioAttribute(owner, value);
		}

		protected override void Parse(string value)
		{
			// Substring search in a fixed order: "none" wins wherever it appears, otherwise the
			// first alignment found decides. For "xMidYMid slice" the code is XMidYMid and Slice
			// is true. Text that matches no keyword leaves the code unchanged.
			if(value.IndexOf("none") != -1 )
				enumValue = None;
			else if(value.IndexOf("xMaxYMax") != -1 )
				enumValue = XMaxYMax;
			else if(value.IndexOf("xMaxYMid") != -1 )
				enumValue = XMaxYMid;
			else if(value.IndexOf("xMaxYMin") != -1 )
				enumValue = XMaxYMin;
			else if(value.IndexOf("xMidYMax") != -1 )
				enumValue = XMidYMax;
			else if(value.IndexOf("xMidYMid") != -1 )
				enumValue = XMidYMid;
			else if(value.IndexOf("xMidYMin") != -1 )
				enumValue = XMidYMin;
			else if(value.IndexOf("xMinYMax") != -1 )
				enumValue = XMinYMax;
			else if(value.IndexOf("xMinYMid") != -1 )
				enumValue = XMinYMid;
			else if(value.IndexOf("xMinYMin") != -1 )
				enumValue = XMinYMin;
			if(value.IndexOf("slice") != -1 )
				isSlice = true;
		}

		public bool Slice
		{
			get
			{
				return isSlice;
			}
		}

		protected override void InitDefaults()
		{
			this.enumValue = None;
			isSlice = false;
		}
	}
}
