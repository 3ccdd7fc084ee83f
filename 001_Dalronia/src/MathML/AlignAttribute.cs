/*
 * Parses an align value into Left, Center or Right. Empty or unrecognised text falls back to
 * Center and marks the value invalid, and unrecognised text also adds a warning to the context's
 * warning list.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class AlignAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int Left = 0;
		public const int Center = 1;
		public const int Right = 2;
		internal bool isInvalid = false;

		public AlignAttribute(MathRoot context) : base(context)
		{
		}

		public AlignAttribute(MathRoot context, String w) : base(context, w)
		{
		}

		public AlignAttribute(MathRoot context, String w, String name) : base(context, w, name)
		{
		}

		protected override void Parse(String text)
		{
			if (text == null || text.Length == 0)
			{
				n28BA();
				return;
			}
			text = text.Trim();
			isInvalid = false;
			// Matching is case-sensitive after trimming, so 'Left' is unknown and ends as Center
			// with a warning.
			switch (text)
			{
				case "left":
					n28BF = Left;
					return;
				case "center":
					n28BF = Center;
					return;
				case "right":
					n28BF = Right;
					return;
			}
			isInvalid = true;
			n28BF = Center;
			n274A.n0067.Warnings.Add(new Dalronia.n0001.Warning("Unknown align value", "Dalronia.Xml", Dalronia.Xml.ErrorLocation.Create(n274A, text)));
		}

		/// <summary>
		/// Default for empty text: Center, flagged invalid, with no warning.
		/// </summary>
		protected override void n28BA()
		{
			isInvalid = true;
			n28BF = Center;
		}

		public bool IsInvalid
		{
			get
			{
				return isInvalid;
			}
		}
	}
}
