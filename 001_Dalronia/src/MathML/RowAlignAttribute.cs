/*
 * Parses a space-separated list of row alignment keywords into integer codes (top 0, bottom 1,
 * center 2, baseline 3, axis 4) and returns the code for a row index, reusing the last code past
 * the end. An empty or absent value gives a single baseline entry.
 */
namespace Dalronia.MathML
{
	using System;


	internal class RowAlignAttribute : Dalronia.Xml.XmlAttribute
	{
		public const int AlignTop = 0;
		public const int AlignBottom = 1;
		public const int AlignCenter = 2;
		public const int AlignBaseline = 3;
		public const int AlignAxis = 4;
		internal bool isDefault;
		protected bool keywordParsed;
		internal System.Collections.ArrayList alignments = new System.Collections.ArrayList();

		public RowAlignAttribute(MathMlParser context) : base((Dalronia.Xml.XmlLoader)context)
		{
		}

		public RowAlignAttribute(MathMlParser context, string value) : base((Dalronia.Xml.XmlLoader)context, value)
		{
		}

		public RowAlignAttribute(MathMlParser context, string value, string name) : base((Dalronia.Xml.XmlLoader)context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
			{
				InitDefaults();
				return;
			}
			isDefault = false;
			value = value.Trim() + " ";
			int spaceIndex;
			while ((spaceIndex = value.IndexOf(' ')) != -1)
			{
				string token = value.Substring(0, spaceIndex);
				value = value.Remove(0, spaceIndex + 1);
				// Set for each token, so after parsing Enabled reflects only whether the last
				// token was a known keyword.
				keywordParsed = true;
				string keyword;
				if ((keyword = token) != null)
				{
					switch (keyword)
					{
						case "top":
							alignments.Add(0);
							continue;
						case "bottom":
							alignments.Add(1);
							continue;
						case "center":
							alignments.Add(2);
							continue;
						case "baseline":
							alignments.Add(3);
							continue;
						case "axis":
							alignments.Add(4);
							continue;
					}
				}
				// An unknown token is logged with the text still left to parse and is stored as
				// baseline (3).
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown rowalign value", "Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context, value)));
				keywordParsed = false;
				alignments.Add(3);
			}
			// With two or more codes the first one is dropped, so "top axis" leaves only 4.
			if (alignments.Count > 1)
			{
				alignments.RemoveAt(0);
			}
		}

		public System.Collections.ArrayList Values
		{
			get
			{
				return alignments;
			}
		}

		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		protected override void InitDefaults()
		{
			isDefault = true;
			alignments.Add(3);
		}

		public int GetAlignment(int index)
		{
			if (index < alignments.Count)
			{
				return (int)alignments[index];
			}
			return (int)alignments[alignments.Count - 1];
		}

		/// <summary>
		/// Exposes the keyword flag; setting it changes only that flag and leaves the stored codes
		/// as they are.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return keywordParsed;
			}
			set
			{
				keywordParsed = value;
			}
		}
	}
}
